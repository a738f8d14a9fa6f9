// Stands in for Unity's Post Processing stack v1 (UnityEngine.PostProcessing: PostProcessingBehaviour,
// GraphicsUtils, BloomModel, DepthOfFieldModel) and its PostProcessingController utility. Nothing renders.
// MaterialFactory and FocusPuller are the game's own sources under src/.
using System;

namespace UnityEngine.PostProcessing
{
	public class PostProcessingBehaviour : MonoBehaviour {}

	public static class GraphicsUtils
	{
		public static void Destroy(Object obj)
		{
			if (obj != null) Object.Destroy(obj);
		}
	}

	public class BloomModel
	{
		[Serializable] public struct BloomSettings { public float intensity; }
		[Serializable] public struct Settings { public BloomSettings bloom; }
	}

	public class DepthOfFieldModel
	{
		[Serializable] public struct Settings { public float focusDistance; }
	}
}

namespace UnityEngine.PostProcessing.Utilities
{
	public class PostProcessingController : MonoBehaviour
	{
		public BloomModel.Settings bloom = new BloomModel.Settings { bloom = new BloomModel.BloomSettings { intensity = 0.5f } };
		public DepthOfFieldModel.Settings depthOfField = new DepthOfFieldModel.Settings { focusDistance = 10f };

		/// <summary>Turns off the PostProcessingBehaviour on this object.</summary>
		public void DisableBehaviour()
		{
			var behaviour = GetComponent<PostProcessingBehaviour>();
			if (behaviour != null) behaviour.enabled = false;
		}
	}
}
