// Stand-in for Unity's standard assets: the blur image effect (its settings only; nothing is rendered).
namespace UnityStandardAssets.ImageEffects
{
	public class Blur : UnityEngine.Behaviour
	{
		public UnityEngine.Shader blurShader;
		public float blurSpread;
		public int iterations;
	}
}
