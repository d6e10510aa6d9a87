/*
 * Editor helper that casts a ray straight down every frame to report the world height of the
 * surface below and the gap to it. The name, tag and local height of the hit object are refreshed
 * only after the object has moved.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class HeightInfo : MonoBehaviour 
{
    public float height = 0;
    public float distance = 0;
    public float localHeight;
    public string objectName = string.Empty;
    public string objectTag = string.Empty;
    bool update = true;
    Vector3 position;
    bool gothit = false;
	
	// Update is called once per frame
	void Update ()
    {
        RaycastHit hit;
        Ray ray = new Ray(transform.position, Vector3.down);
        if (Physics.Raycast(ray, out hit))
        {
            Debug.DrawLine(transform.position, hit.point, Color.cyan);
            height = hit.point.y;
            distance = transform.position.y - hit.point.y;
            gothit = true;
        }
        else
        {
            gothit = false;
        }
        if (update)
        {
            position = transform.position;
            if (gothit)
            {
                objectName = hit.transform.name;
                objectTag = hit.transform.tag;
                // The hit height is measured relative to the hit object's pivot, not its bounds.
                localHeight = (hit.point.y - hit.transform.position.y);
            }
            else
            {
                objectName = "No object (collider)";
                localHeight = 0;
                objectTag = string.Empty;
            }
        }
        // position holds the last refreshed spot, so a move is seen at the end of one Update and
        // the object details are updated on the next frame.
        update = position != transform.position;
    }
}
