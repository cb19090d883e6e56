/*
 * Renders a shadow map every frame, in edit mode too, from a camera placed along the light
 * direction. It optionally blurs the map and publishes its matrices, texture, colour and bias as
 * global shader values. Start creates the map if none is assigned and disables mapping_cam, so
 * that camera draws only through the explicit Render call. Update scales the transform to the
 * sphere diameter and then calls RenderMap, which runs SetupCamera before rendering.
 */
using UnityEngine;

[AddComponentMenu("XUP/Rendering/ShadowMapper")]
[ExecuteInEditMode()]
public class XUP_ShadowMapper : MonoBehaviour {
	public Transform castingDirection;
	public float radius = 10.0f;
	public LayerMask castingLayers = 0;
	public RenderTexture map;
	
	public enum MapRes { _32, _64, _128, _256, _512, _1024, _2048 };
	public MapRes mapResolution = MapRes._1024;
	public Camera mapping_cam;
	public bool prospecticalProjection = false;
	public float z_near = 0.0001f;
	/// <summary>
	/// A negative z_far makes SetupCamera derive the far plane as radius × 2.1.
	/// </summary>
	public float z_far = -1.0f;
	public Color backgroundColor = Color.white;
	public Color mappedColor = Color.black;
	
	public float mappingBias = -0.0001f;
	
	public Shader replacingShader;
	
	public float blur_level = 0;
	public Material mapping_over_layer_rmaterial;
	public Texture mapping_over_layer_texture;
	
	RenderTexture blurred_rt = null;
	
	void Start () {
		if (map == null)
			map = createRenderTexture(mapResolution);
		if (mapping_cam != null)
			mapping_cam.enabled = false;
	}
	
	void OnDrawGizmos() {
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireSphere(Vector3.zero, .5f);
	}
		
	
	void Update () {
		float diameter = radius*2;
		transform.localScale = new Vector3(diameter, diameter, diameter);
		RenderMap();
	}
	
	static RenderTexture createRenderTexture(MapRes res) {
		// Resolution is 1 << (index + 5): _32 has index 0 and gives 32, while _1024 has index 5
		// and gives 1 << 10 = 1024.
		int map_res = 1 << ((int) res+5);
		RenderTexture newMap = new RenderTexture(map_res, map_res, 24, RenderTextureFormat.ARGB32);
		newMap.wrapMode = TextureWrapMode.Clamp;
		newMap.filterMode = FilterMode.Bilinear;
		newMap.name = "GeneratedRenderTarget";
		return newMap;
	}
	
	public void SetupCamera(Camera currCamera)
	{
		if (currCamera == null) return;
		currCamera.cullingMask = castingLayers;
		currCamera.orthographic = (!prospecticalProjection);
		currCamera.targetTexture = map;
		currCamera.depth = 100;
		currCamera.clearFlags = CameraClearFlags.SolidColor;
		currCamera.backgroundColor = backgroundColor;
		
		Vector3 lightDir = lightDirWorld();
		Vector3 objPos = transform.position;
		
		Transform camTransform = currCamera.transform;
		// The camera sits radius units back against the light and looks at the object: with radius
		// 10 and light (0,-1,0), it is placed 10 units above.
		camTransform.position = objPos - lightDir * radius;
		camTransform.LookAt(objPos);
		
		currCamera.orthographicSize = radius;
		currCamera.ResetAspect();
		// In orthographic mode the near plane is 0. With radius 10 and a negative z_far the far
		// plane is 21, so the published inverse is about 0.0476.
		currCamera.nearClipPlane = (prospecticalProjection)?z_near:0;
		currCamera.farClipPlane = (z_far<0)?radius*2.1f:z_far;
		Shader.SetGlobalFloat("_ShadowCameraFarPlaneInverse", 1.0f/currCamera.farClipPlane);
		
		if (replacingShader != null)
			currCamera.SetReplacementShader(replacingShader, string.Empty);
	}
	
	private Vector3 lightDirWorld ()
	{
		if (castingDirection == null)
			return new Vector3(0,-1,0);
		else
			return castingDirection.forward;
	}
	
	void RenderMap() {
		// Without a camera, no global shadow values are set for this frame.
		if (mapping_cam == null) return;
		Shader.SetGlobalColor("_ShadowColor", mappedColor);
		SetupCamera(mapping_cam);
		mapping_cam.Render();
	
		RenderTexture final_rt = mapping_cam.targetTexture;
		// A negative blur_level releases the blurred target and the old map, and recreates map.
		if (blur_level<0 && blurred_rt!=null) {
			map.Release();
			map = createRenderTexture(mapResolution);
			XUP_PostFX.DropRT(blurred_rt); blurred_rt = null;
		}
		// Blurring needs both a positive level and an overlay texture. The previous blurred_rt is
		// passed in, the returned texture is stored back, and it replaces the camera target as the
		// published shadow texture.
		if (blur_level > 0 && mapping_over_layer_texture != null) {
			Material MatOverlay = XUP_PostFX.TapMatOverlay;
			MatOverlay.SetTexture("_Overlay", mapping_over_layer_texture);
			
			blurred_rt = XUP_PostFX.DownsampleTex(
				mapping_cam.targetTexture,
				blur_level, MatOverlay, blurred_rt
			);
			final_rt = blurred_rt;
		}
		
		// Projection times view maps world positions into the shadow camera's clip space for
		// shader lookups.
		Shader.SetGlobalMatrix("_XUP_World2Shadow", mapping_cam.projectionMatrix*mapping_cam.worldToCameraMatrix);
		Shader.SetGlobalMatrix("_XUP_World2ShadowLocal", mapping_cam.worldToCameraMatrix);
		Shader.SetGlobalTexture("_XUP_ShadowTexture", final_rt);
		Shader.SetGlobalFloat("_ShadowZCompareBias", mappingBias);
	}

	void OnPreCull() {
	}
	void OnPreRender() {
	}
	void OnPostRender() {
	}
}
