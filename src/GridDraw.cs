/*
 * Draws a green editor gizmo grid whose lines fall on the edges of the 10-unit cells used by
 * CreateColliderPlanes, offset by 5 from the cell centers. The object removes itself in Awake once
 * the game runs, and multiple stacks 20 copies one unit apart.
 */
using UnityEngine;

public class GridDraw : MonoBehaviour
{
    public bool multiple = false;
    public float y = 0.1f;

    void Awake()
    {
        Destroy(gameObject);
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        int num = 1;
        if (multiple)
            num = 20;
        for (int j = 0; j < num; j++)
        {
            for (int i = -1000; i < 1000; i += 10)
            {
                Gizmos.DrawLine(new Vector3(i - 5, y + j, -100), new Vector3(i - 5, y + j, 1000));
            }
            for (int i = -100; i < 1000; i += 10)
            {
                Gizmos.DrawLine(new Vector3(-1000, y + j, i - 5), new Vector3(1000, y + j, i - 5));
            }
        }
    }
}
