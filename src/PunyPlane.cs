/*
 * Builds a flat quad GameObject with its own mesh and a material shared by all planes; the shorter
 * Create overloads give a 1x1 plane, at the origin without a parent for the parameterless one.
 */
using UnityEngine;

public class PunyPlane : MonoBehaviour
{
    public static Material sharedMaterial;

    public static PunyPlane Create()
    {
        return Create(1f, 1f, Vector3.zero, null);
    }

    public static PunyPlane Create(Vector3 position, Transform parent)
    {
        return Create(1f, 1f, position, parent);
    }

    /// <summary>
    /// Width runs along x and height along z, centered on the object's origin; 10 by 10 gives
    /// corners at ±5.
    /// </summary>
    public static PunyPlane Create(float width, float height, Vector3 position, Transform parent)
    {
        GameObject go = new GameObject();
        go.name = "PunyPlane";



        MeshFilter mf = go.AddComponent<MeshFilter>();
        MeshRenderer mr = go.AddComponent<MeshRenderer>();
        PunyPlane pp = go.AddComponent<PunyPlane>();
        if (mf.sharedMesh == null)
        {
            mf.sharedMesh = new Mesh();
            
        }
        Mesh mesh = mf.sharedMesh;

        Vector3 p0 = new Vector3(-width * 0.5f, 0, -height * 0.5f);
        Vector3 p1 = new Vector3(-width * 0.5f, 0, height * 0.5f);
        Vector3 p2 = new Vector3(width * 0.5f, 0, height * 0.5f);
        Vector3 p3 = new Vector3(width * 0.5f, 0, -height * 0.5f);
        mesh.Clear();

        mesh.vertices = new Vector3[] { p0, p1, p2, p3 };
        // Both triangles wind clockwise when seen from above, so the quad's front face and its
        // recalculated normals point up along +y.
        mesh.triangles = new int[] { 0, 1, 3, 3, 1, 2 };
        mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();
        
        // The material is created once and reused by every plane, so a change to sharedMaterial
        // affects all of them.
        if (sharedMaterial == null)
        {
            sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        }
        mr.sharedMaterial = sharedMaterial;
        mr.sharedMaterial.shader = Shader.Find("Unlit/Texture");
        pp.transform.position = position;
        if (parent != null)
        {
            // The position is set before parenting, and SetParent keeps the world position by
            // default, so the position given stays a world coordinate.
            pp.transform.SetParent(parent);
        }

        return pp;
    }
}
