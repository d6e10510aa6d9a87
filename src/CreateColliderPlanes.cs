/*
 * Editor tool that acts when the create flag is ticked. It samples a grid of 10-unit cells at
 * height y and adds a 10x10 PunyPlane as a child for each cell where enough sample points find a
 * surface that is not at y. Ticking cleanup destroys all children. Both flags reset themselves, so
 * each action runs once per tick.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CreateColliderPlanes : MonoBehaviour
{
    public bool create;
    public bool cleanup;
    public int y;
    public int hits = 1;
    public float centerDistance = 4;
    public string collissionName = string.Empty;
    private void Start() 
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
		if (create)
        {
            create = false;
            // The outer loop walks world z from -100 to 990 and the inner walks world x from -1000
            // to 990, in 10-unit steps that match the 10x10 planes.
            for(int z = -100; z < 1000; z+=10)
            {
                for (int x = -1000; x < 1000; x+=10)
                {
                    TestQuad(new Vector3(x, y, z));
                }
            }
            Debug.Log("Planes created.");
        }
        if (cleanup)
        {
            cleanup = false;
            int childs = transform.childCount;
            for (var i = 0; i < childs; i++)
                DestroyImmediate(transform.GetChild(0).gameObject);
            Debug.Log("Cleanup done.");
		}
	}

    /// <summary>
    /// Casts down from 100 units above the point. It is true only when the first hit lies more than
    /// 0.1 away from y and, if collissionName is set, the hit object has that name. Hitting a
    /// surface at y, or hitting nothing, gives false.
    /// </summary>
    bool TestPosition(Vector3 position)
    {
        RaycastHit hit;
        Ray ray = new Ray(position + new Vector3(0,100f, 0), Vector3.down);
        if (Physics.Raycast(ray, out hit))
        {
            if (Mathf.Abs(hit.point.y - position.y) > 0.1f)
            {
                if (collissionName != string.Empty)
                {
                    if (hit.transform.name != collissionName)
                        return false;
                }
                return true;
            }
        }
        else
        {
            return false;
        }
        return false;
    }

    /// <summary>
    /// Tests the center and the four diagonal points centerDistance away and counts the matches;
    /// with hits at 1 any single match makes a plane, and with 5 all five points must match.
    /// </summary>
    void TestQuad(Vector3 center)
    {
        int done = 0;
        if (TestPosition(center))
            done++;
        if (TestPosition(center + new Vector3(-centerDistance, 0, -centerDistance)))
            done++;
        if (TestPosition(center + new Vector3(-centerDistance, 0, centerDistance)))
            done++;
        if (TestPosition(center + new Vector3(centerDistance, 0, -centerDistance)))
            done++;
        if (TestPosition(center + new Vector3(centerDistance, 0, centerDistance)))
            done++;
        if (done >= hits)
            PunyPlane.Create(10, 10, center, transform);
    }

    void DebugInfo(Vector3 center)
    {
        Vector3 dir = new Vector3(0, 2, 0);
        Debug.DrawLine(center + dir, center);
    }
}
