using UnityEngine;

/// <summary>
/// Adding this component also adds a MeshFilter if one is missing.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public class XUP_MeshProjector : MonoBehaviour {
	public float PushFactor = .1f;
	public float MaxDistance = 1000f;

	// Use this for initialization
	void Start () {
	
	}
	void OnEnable() {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
