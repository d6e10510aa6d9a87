/*
 * Snaps the object to its parent's origin on Awake and, if flagged, deactivates it.
 */
using UnityEngine;

public class CenterOnAwake : MonoBehaviour
{

    public bool disableOnAwake;

    void Awake()
    {
        transform.localPosition = Vector3.zero;

        if (disableOnAwake && this.gameObject != null)
        {
            this.gameObject.SetActive(false);
        }

    }
}
