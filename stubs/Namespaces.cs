// Stand-in for Unity's UI and scene management, not Unity itself: what src/ calls.
namespace UnityEngine.UI
{
	public class Text : Component { }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };

		// The new scene replaces every object at the end of the frame.
		public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
	}
}
