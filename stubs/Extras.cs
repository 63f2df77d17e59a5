// Stand-ins of the packages beside the engine that the game uses: a UI text, an image effect to
// switch on and off, and the ad service (no ad is shown; a rewarded ad reports it was watched to
// the end).
using System;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour { }
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Graphic
	{
		public string text = "";
	}
}

namespace UnityStandardAssets.ImageEffects
{
	public class ScreenSpaceAmbientOcclusion : UnityEngine.MonoBehaviour { }
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool initialized;
		public static bool isSupported => true;
		public static void Initialize(string gameId) => initialized = true;
		public static bool IsReady(string placementId) => initialized;
		public static void Show() => Debug.Log("Ad service stand-in: no ad is shown");
		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("Ad service stand-in: " + placementId + " watched to the end");
			showOptions?.resultCallback?.Invoke(ShowResult.Finished);
		}
	}
}
