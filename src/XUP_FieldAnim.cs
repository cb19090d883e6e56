/*
 * Reads and writes one shader property on this object's material, packed as a Vector4 whatever its
 * real type. It runs in edit mode as well as play mode. Start resolves the property ID and takes
 * the material only when from is MaterialField. MaterialGetValue and MaterialSetValue then convert
 * between the Vector4 and the type chosen by FieldType.
 */
using UnityEngine;

[ExecuteInEditMode]
public class XUP_FieldAnim : MonoBehaviour {

	#region PLUMBING

	public enum FromType { GameObjectField, MaterialField };
	public enum FieldType {AsFloat, AsColorRGBA, AsColorRGB, AsColorA, AsVector4};
	
	public enum AnimationType { None, Pulse};
	
	// Structure of the uniform
	public FromType from;
	public FieldType type;
	public string field_name = string.Empty;
	/// <summary>
	/// Property ID from Shader.PropertyToID in Start; it stays 0 unless from is MaterialField.
	/// </summary>
	int _id = 0;
	public float time_scale = 1.0f;
	
	public AnimationType animation_type = AnimationType.None;
	public Transform locked_to = null;
	
	public float min_range = -1f;
	public float max_range = -1f;
	
	#endregion
	
	Material _material = null;
	Vector4 _original_value = new Vector4 (0,0,0,0);
	
	void Start () {
		switch(from) {
		case FromType.MaterialField:
			_id = Shader.PropertyToID(field_name);
		
			Renderer R = GetComponent<Renderer>();
			// Renderer.material returns this object's own material instance, so writes here leave
			// the shared asset untouched.
			if (R != null)
				_material = R.material;
			break;
		}
	}
	
	void Update () {
		
	}
	
	Vector4 MaterialGetValue() {
		// Packing: a float goes in x, and a colour fills x, y, z, w as r, g, b, a.
		Vector4 v = new Vector4(0,0,0,0);
		
		switch(type) {
		case FieldType.AsFloat:
			v.x = _material.GetFloat(_id);
			break;
		case FieldType.AsColorRGBA:
		case FieldType.AsColorRGB:
		case FieldType.AsColorA:
			Color col = _material.GetColor(_id);
			v.Set(col.r, col.g, col.b, col.a);
			break;
		case FieldType.AsVector4:
			v = _material.GetVector(_id);
			break;
		}
		
		return v;
	}
	
	void MaterialSetValue(Vector4 r) {
		switch(type) {
		case FieldType.AsFloat:
			_material.SetFloat(_id, r.x);
			break;
		case FieldType.AsColorRGBA:
			Color c = new Color(r.x, r.y, r.z, r.w);
			_material.SetColor(_id, c);
			break;
		case FieldType.AsColorRGB:
			// RGB mode keeps the material's current alpha and replaces only r, g and b.
			c = _material.GetColor(_id);
			r.w = c.a;
			_material.SetColor(_id, r);
			break;
		case FieldType.AsColorA:
			// Alpha mode keeps the current r, g and b and takes only r.w as the alpha.
			c = _material.GetColor(_id);
			c.a = r.w;
			_material.SetColor(_id, c);
			break;
		case FieldType.AsVector4:
			_material.SetVector(_id, r);
			break;
		}
	}
	
	void OnWillRenderObject() {
		switch (from) {
		default:
			break;
		}
	}
}
