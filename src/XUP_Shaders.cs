using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class XUP_Shaders : MonoBehaviour {
	public enum ScreenMaps { 
		Disabled, Explicit, FirstDownSampled, LastDownSampled
	}
	
	public enum RenderOrder {
		Unchanged, Background, Geometry, AfterGeometry,
		AlphaTest, Transparent, Overlay
	}
	
	public enum BlendMode {
		Opaque, AlphaBlending, Additive, Modulative
	}
	
	[System.Serializable]
	public class Params {
		public float FogNear;
		public float FogFar;
		public float FogDensity;
		public bool to_initialize = true;
		
		public float LightProbesAttenuation = 1;
		public Color TerrainContrast = Color.white;
		public Color TerrainBrightness = Color.black;
		public Color DetailsContrast = Color.white;
		public Color DetailsBrightness = Color.black;
		public Color FogColor = Color.magenta;

		public void Update() {
			if (to_initialize) {
				FogColor = RenderSettings.fogColor;
				FogNear = RenderSettings.fogStartDistance;
				FogFar = RenderSettings.fogEndDistance;
				FogDensity = RenderSettings.fogDensity;
				to_initialize = false;
			}
			
			Shader.SetGlobalColor("_TerrainContrast", TerrainContrast);
			Shader.SetGlobalColor("_TerrainBrightness", TerrainBrightness);
			Shader.SetGlobalColor("_DetailsContrast", DetailsContrast);
			Shader.SetGlobalColor("_DetailsBrightness", DetailsBrightness);
			Shader.SetGlobalFloat("_XUP_LightProbesAttenuation", LightProbesAttenuation);
			
			RenderSettings.fogColor = FogColor;
			RenderSettings.fogStartDistance = FogNear;
			RenderSettings.fogEndDistance = FogFar;
			RenderSettings.fogDensity = FogDensity;
		}
	}

	public Params _params = new Params();
	public static XUP_Shaders current = null;
	
	void Start() {
		current = this;
	}
	void Update() {
		current = this;
		_params.Update();
	}
	
	public static int[] render_order_value = new int[] { 0, 1000, 2000, 2100, 2450, 3000, 4000 };
	
	public static void RefreshMaterials() {
		Renderer[] rs = (Renderer[]) Resources.FindObjectsOfTypeAll(typeof(Renderer));
		foreach (Renderer r in rs) {
			foreach (Material m in r.sharedMaterials) {
				if (m != null && m.HasProperty("_XUP_Shader_"))
					MaterialChanged(m);
			}
		}
	}
	
	public static void SetupMaterialWithBlendMode (Material material, BlendMode blendMode, bool skip_rq)
	{
		switch (blendMode)
		{
		case BlendMode.Opaque:
			material.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
			material.SetInt ("_ZWrite", 1);
			material.DisableKeyword ("TRANSPARENCY_MODE");
			if (!skip_rq)
			    material.renderQueue = render_order_value[(int)RenderOrder.Geometry];
			break;
		case BlendMode.AlphaBlending:
			material.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			material.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			material.SetInt ("_ZWrite", 0);
			material.EnableKeyword ("TRANSPARENCY_MODE");
			if (!skip_rq)
			    material.renderQueue = render_order_value[(int)RenderOrder.Transparent];
			break;
		case BlendMode.Additive:
			material.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt ("_ZWrite", 0);
			material.EnableKeyword ("TRANSPARENCY_MODE");
			if (!skip_rq)
			    material.renderQueue = render_order_value[(int)RenderOrder.Transparent];
			break;
		case BlendMode.Modulative:
			material.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.DstColor);
			material.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
			material.SetInt ("_ZWrite", 0);
			material.EnableKeyword ("TRANSPARENCY_MODE");
			if (!skip_rq)
			    material.renderQueue = render_order_value[(int)RenderOrder.Transparent];
			break;
		}
	}
	
	public static void SetupMaterialWithScreenMap(Material material, ScreenMaps map) {
		switch (map) {
		case ScreenMaps.Disabled:
			material.DisableKeyword ("SCREENMAP_ENABLED");
			material.SetTexture("_ScreenRT", null);
			break;
		case ScreenMaps.Explicit:
			material.EnableKeyword ("SCREENMAP_ENABLED");
			break;
		case ScreenMaps.FirstDownSampled:
			material.EnableKeyword ("SCREENMAP_ENABLED");
			material.renderQueue = 104;
			material.SetTexture("_ScreenRT", XUP_PostFX.First_Sampling_Frame);
			break;
		case ScreenMaps.LastDownSampled:
			material.EnableKeyword ("SCREENMAP_ENABLED");
			material.renderQueue = 104;
			material.SetTexture("_ScreenRT", XUP_PostFX.DOF_Frame);
			break;
		}
		#if UNITY_EDITOR
		material.SetFloat("_ScreenMap", (float) map);
		#endif
	}
	
	public static void SetMaterialKeywords(Material m) {
		
	}
	
	public static void MaterialChanged(Material m) {
		// FOG
		Color fog_col = RenderSettings.fogColor;
		Color self_col = m.GetColor("_FogColor");
		fog_col *= self_col;
		m.SetColor("_XUP_FogColor", fog_col);
		// EMISSIVE
		if (m.HasProperty("_EmissiveColor")) {
			Color ec = m.GetColor("_EmissiveColor");
			Color es = m.GetColor("_EmissiveSpike");
			float ei = m.GetFloat("_EmissiveIntensity");
			float ed = m.GetFloat("_EmissiveDistribution");
			m.SetColor("_EmissiveA", ec*ei);	// Base Emissive Color
			m.SetColor("_EmissiveBA", (es-ec)*ei);	// Emissive spike color
			Vector4 v = new Vector4(-ed, ei/(1f-ed), -ed/(1f-ed), ei);
			m.SetVector("_EmissiveParams", v);	// Position of the spike and his span
		}
		
		// VARIATIONS
		Color var_m = m.GetColor("_VarMult");
		Color var_a = m.GetColor("_VarAdd");
		float alpha_premult = m.GetFloat("_AlphaPremultiplier");
		float alpha_offset = m.GetFloat("_AlphaOffset");
		
		var_m.a = alpha_premult; var_a.a = alpha_offset;
		Color albedo_col = m.GetColor("_AlbedoColor");
		float i_col = (1f - albedo_col.a);
		var_m.r *= i_col; var_m.g *= i_col; var_m.b *= i_col;
		var_a.r += albedo_col.r*albedo_col.a; var_a.g += albedo_col.g*albedo_col.a; var_a.b += albedo_col.b*albedo_col.a;
		m.SetColor("_VarMultiplier", var_m);
		m.SetColor("_VarAdditioner", var_a);
		// Alpha falloff
		if (m.HasProperty("_AlphaFallOffIntensity")) {
			float afi = m.GetFloat("_AlphaFallOffIntensity");
			float afp = m.GetFloat("_AlphaFallOffPower");
			float afl = m.GetFloat("_AlphaFallOffLevel");
			Vector4 afval = new Vector4(afp, afl*afi, 1f-afi, 0);
			m.SetVector("_AlphaFallOffParams", afval);
		}
		// Specular
		if (m.HasProperty("_NTex")) {
			Color sc = m.GetColor("_SpecularColor");
			float si = m.GetFloat("_SpecularLevel")*m.GetFloat("_SpecularIntensity");
			m.SetVector("_SpecularColorPremult", sc*si);
		}
		// Albedo UVAnimator
		if (m.HasProperty("_UVAnimatorAlbedo")) {
			m.SetVector("_MainTex_animUV", m.GetVector("_UVAnimatorAlbedo"));
		}
		// Rim property
		if (m.HasProperty("_RimColor")) {
			Vector4 rim_col = m.GetColor("_RimColor");
			rim_col *= m.GetFloat("_RimIntensity")*m.GetFloat("_RimLevel");
			rim_col.w = m.GetFloat("_RimPower");
			m.SetVector("_RimColorPremult", rim_col);
		}
		
		// Queue Type & Transparency mode
		int order = (int) m.GetFloat("_RenderOrder");
		if (order >0)
			m.renderQueue = render_order_value[order];
		SetupMaterialWithBlendMode(m, (BlendMode) ((int)(m.GetFloat("_Mode"))), order>0);
		
		// Keywords
		
		SetMaterialKeywords(m);
	}

	public static void SetKeyword(Material m, string keyword, bool state) {
		if (state)
			m.EnableKeyword(keyword);
		else
			m.DisableKeyword(keyword);
	}
}
