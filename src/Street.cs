/*
 * Records a placed street piece's type, position and yaw, and for the two types instantiates the
 * given model at that position. GERADE uses the yaw as given, while KURVE uses 90 minus it, so 30
 * becomes 60 degrees. The position-only Init stores a position without creating any object, and
 * Remove destroys the created instance.
 */
using UnityEngine;

public class Street : ScriptableObject {

    private GameObject street;
    private Type m_type;
    private float m_rotation;
    private Vector3 m_position;

    public Type street_type { get { return m_type; } }
    public float rotation { get { return m_rotation; } }
    public Vector3 position { get { return m_position; } }

    public void Init(Type type, GameObject model, Vector3 position, float rotation)
    {
        m_type = type;
        m_position = position;
        m_rotation = rotation;

        switch (m_type)
        {
            case Type.GERADE:
                street = Instantiate(model, position, Quaternion.Euler(new Vector3(0, rotation, 0))) as GameObject;
                break;
            case Type.KURVE:
                street = Instantiate(model, position, Quaternion.Euler(new Vector3(0, (90.0f - rotation), 0))) as GameObject;
                break;
        }
    }

    public void Init(Vector3 position)
    {
        m_position = position;
    }

    public void Remove()
    {
        Destroy(street);
    }

    public enum Type
    {
        GERADE, KURVE
    }
}
