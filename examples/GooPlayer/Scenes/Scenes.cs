using UnityEngine;

namespace GooPlayer
{
	// The scenes by build index: 0 main, 1..4 the levels (named by their index), then intro, editor, ball.
	public static class Scenes
	{
		public static void RegisterAll()
		{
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
	}
}
