using UnityEngine;

// Downsampled frames shared by the XUP shaders, and the downsample of a render target through a material.
public static class XUP_PostFX {

	public static RenderTexture First_Sampling_Frame;
	public static RenderTexture DOF_Frame;

	static Material tap_mat_overlay;

	// the tap material with overlay (blurred shadows), made on first use.
	public static Material TapMatOverlay {
		get {
			if (tap_mat_overlay == null)
				tap_mat_overlay = new Material(Shader.Find("Hidden/XUP/TapOverlay"));
			return tap_mat_overlay;
		}
	}

	// releases a temporary target.
	public static void DropRT(RenderTexture rt)
	{
		if (rt != null)
			RenderTexture.ReleaseTemporary(rt);
	}

	// blits src into dst through mat; dst is src's size divided by 2^level, made (or remade)
	// when missing or of another size.
	public static RenderTexture DownsampleTex(RenderTexture src, float level, Material mat, RenderTexture dst)
	{
		float div = Mathf.Pow(2f, level);
		int width = Mathf.Max(1, (int)(src.width / div));
		int height = Mathf.Max(1, (int)(src.height / div));

		if (dst != null && (dst.width != width || dst.height != height))
		{
			DropRT(dst);
			dst = null;
		}
		if (dst == null)
			dst = RenderTexture.GetTemporary(width, height);

		Graphics.Blit(src, dst, mat);
		return dst;
	}
}
