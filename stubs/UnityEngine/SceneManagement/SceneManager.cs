// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): a scene is a builder that the host
// registers by name; a load asked for destroys the current scene's objects at the end of the frame and
// runs the builder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static string pending;

        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void Load()
        {
            if (pending == null)
            {
                return;
            }
            string sceneName = pending;
            pending = null;
            Engine.objects.ToList().ForEach(Engine.Kill);
            scenes[sceneName]();
        }
    }
}
