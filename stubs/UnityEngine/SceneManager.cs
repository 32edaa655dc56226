// Stand-in for the Unity engine, not the engine itself: a scene is a list of game objects, and
// loading a scene makes a new, empty one active.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public class Scene
    {
        internal readonly List<GameObject> rootObjects = new List<GameObject>();

        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects() => rootObjects.ToArray();
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "" };

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => active = new Scene { name = sceneName };
    }
}
