// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera components
// Twirl, Vortex, VignetteAndChromaticAberration, SepiaTone and Bloom. Nothing is drawn; each keeps its
// settings and its enabled flag.
namespace UnityStandardAssets.ImageEffects
{
	using UnityEngine;

	public class ImageEffectBase : MonoBehaviour { }
	public class PostEffectsBase : MonoBehaviour { }

	public class Twirl : ImageEffectBase
	{
		public Vector2 radius = new Vector2(0.3f, 0.3f);
		public float angle = 50f;
		public Vector2 center = new Vector2(0.5f, 0.5f);
	}

	public class Vortex : ImageEffectBase
	{
		public Vector2 radius = new Vector2(0.4f, 0.4f);
		public float angle = 50f;
		public Vector2 center = new Vector2(0.5f, 0.5f);
	}

	public class SepiaTone : ImageEffectBase { }

	public class VignetteAndChromaticAberration : PostEffectsBase
	{
		public float intensity = 0.036f;
		public float chromaticAberration = 0.2f;
		public float blur = 0f;
	}

	public class Bloom : PostEffectsBase
	{
		public float bloomIntensity = 0.5f;
		public float bloomThreshold = 0.5f;
	}
}
