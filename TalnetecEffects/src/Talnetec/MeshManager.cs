using System;
using System.Collections.Generic;

namespace Talnetec
{
    /// <summary>
    /// Registry of loaded scenes by key, so a scene file is loaded once per process.
    /// </summary>
    public static class MeshManager
    {
        static Dictionary<string, Mesh.Object> scenes = new Dictionary<string, Mesh.Object>();

        /// <summary>
        /// Null when nothing was added under the key.
        /// </summary>
        public static Mesh.Object Get(string key)
        {
            Mesh.Object scene;
            scenes.TryGetValue(key, out scene);
            return scene;
        }

        public static void Add(string key, Mesh.Object scene)
        {
            scenes[key] = scene;
        }
    }
}
