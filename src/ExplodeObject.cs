using UnityEngine;

/// <summary>
/// An obstacle tagged Explode; a car that hits it takes power as damage.
/// </summary>
public class ExplodeObject : MonoBehaviour {

	public float power;
}
