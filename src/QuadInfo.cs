/*
 * Tracks whether a placement quad is valid, showing a green or red marker to match. Entering a
 * trigger tagged InvalidQuad marks it invalid until Reset or SetValid is called.
 */
using UnityEngine;

public class QuadInfo : MonoBehaviour
{
	public GameObject InfoGreen;
	public GameObject InfoRed;
	
	private bool m_valid = false;
	
	private Vector3 init_position;

	void Awake()
	{
		GameObject go = GameObject.Find("/Level/Start");
		// The reset position is the sum of this object's position and the Start object's position.
		init_position = go.transform.position+transform.position;
	}
	
	void Start ()
	{
		SetValid();
	}

	void Update ()
	{
	}
	
	public void Reset()
	{
		transform.position = init_position;
		SetValid();
	}

	public void SetPosition(Vector3 position)
	{
		transform.position = position;
	}

	public bool valid
	{
		get
		{
			return m_valid;
		}
	}

	public void SetInvalid()
	{
		m_valid = false;
		InfoGreen.SetActive(false);
		InfoRed.SetActive(true);
	}

	public void SetValid()
	{
		m_valid = true;
		InfoGreen.SetActive(true);
		InfoRed.SetActive(false);
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.tag=="InvalidQuad")
		{
			SetInvalid();
		}
	}

	public void Show()
	{
		renderer.enabled = true;
	}
	
	public void Hide()
	{
		renderer.enabled = false;
	}
}
