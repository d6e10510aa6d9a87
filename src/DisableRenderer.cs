/*
 * Turns off this object's renderer when the scene starts, leaving the object itself active.
 */
using UnityEngine;

public class DisableRenderer : MonoBehaviour
{

	void Start ()
	{
		renderer.enabled = false;
	}
}
