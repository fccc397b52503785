// Stand-in for Unity's scene manager (namespace UnityEngine.SceneManagement): a load is done at the end of the
// frame by the host's builder of that scene (see UnityEngine.Engine).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene (string _SceneName)
		{
			Engine.LoadScene (_SceneName);
		}
	}
}
