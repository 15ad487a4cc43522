using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GooPlayer
{
	// The scenes by build index: 0 main, 1..4 the levels (named by their index), then intro, editor, ball.
	public static class Scenes
	{
		public static void RegisterAll()
		{
			// The project's layer collision matrix: the goo's legs (15) pass through boss 1 (9).
			Physics2D.IgnoreLayerCollision(15, 9);
			EngineHost.RegisterScene("main", MainScene.Build);
			for (int i = 1; i <= 4; i++)
			{
				int index = i;
				EngineHost.RegisterScene("" + index, () => LevelScene.Build(index));
			}
			EngineHost.RegisterScene("intro", IntroScene.Build);
			EngineHost.RegisterScene("editor", EditorScene.Build);
			EngineHost.RegisterScene("ball", BallScene.Build);
		}

		// The UI helpers of the scene builders (a position relative to the parent's centre).
		internal static RectTransform Ui(string name, Transform parent, float x, float y, float w = 90, float h = 40)
		{
			RectTransform rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
			rt.SetParent(parent, false);
			rt.sizeDelta = new Vector2(w, h);
			rt.anchoredPosition = new Vector2(x, y);
			return rt;
		}

		internal static Text Txt(string name, Transform parent, float x, float y, string text = "")
		{
			Text t = Ui(name, parent, x, y).gameObject.AddComponent<Text>();
			t.text = text;
			t.raycastTarget = false;
			return t;
		}

		// A button calling `action`, or labelled with its name when it has none.
		internal static Button Btn(string name, Transform parent, float x, float y, UnityAction action, float w = 90, float h = 40)
		{
			RectTransform rt = Ui(name, parent, x, y, w, h);
			rt.gameObject.AddComponent<Image>();
			Button b = rt.gameObject.AddComponent<Button>();
			if (action != null)
				b.onClick.AddListener(action);
			else
				Txt("Text", rt, 0, 0, name);
			return b;
		}
	}
}
