using UnityEngine;

/// <summary>
/// Empty input component with no behaviour.
/// </summary>
public class PlayerInput : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
	{
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	void FixedUpdate ()
	{

	}
}
