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
		public float angle = 50f;
	}

	public class Vortex : ImageEffectBase
	{
		public float angle = 50f;
	}

	public class SepiaTone : ImageEffectBase { }

	public class VignetteAndChromaticAberration : PostEffectsBase
	{
		public float intensity = 0.036f;
	}

	public class Bloom : PostEffectsBase
	{
		public float bloomIntensity = 0.5f;
	}
}
