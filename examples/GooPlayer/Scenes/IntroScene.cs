using UnityEngine;
using UnityEngine.UI;
using static GooPlayer.Scenes;

namespace GooPlayer
{
	// Scene "intro": the cut scene's three pages over a full-screen touch area; each tap shows the next
	// page and a tap on the last loads level 1.
	public static class IntroScene
	{
		public static void Build()
		{
			RectTransform canvas = Ui("IntroCanvas", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
			canvas.gameObject.AddComponent<Canvas>();
			SFCutScene cut = canvas.gameObject.AddComponent<SFCutScene>();
			RectTransform touch = Ui("IntroTouch", canvas, 0, 0, Screen.width, Screen.height);
			touch.gameObject.AddComponent<Image>();
			touch.gameObject.AddComponent<SFTouchNotifier>().CutScene = cut;
			string[] pages =
			{
				"Deep in the lab, a drop of goo wakes up in its jar.",
				"The jar cracks. The goo slips out and starts to crawl.",
				"Blobs of goo lie everywhere. Gather them and find the way out!"
			};
			cut.Pages = new GameObject[pages.Length];
			for (int i = 0; i < pages.Length; i++)
				cut.Pages[i] = Txt("IntroPage" + (i + 1), canvas, 0, 0, pages[i]).gameObject;
		}
	}
}
