using System;
using System.Collections.Generic;

using Talnetec.Math3d;

namespace Talnetec.Mesh
{
    /// <summary>
    /// A loaded scene: its cameras by name, its materials by number and its meshes, drawn through
    /// the selected camera.
    /// </summary>
    public class Object
    {
        public Dictionary<string, Camera> Cameras = new Dictionary<string, Camera>();
        public List<Material> Materials = new List<Material>();
        public List<Mesh> Meshes = new List<Mesh>();
        private Camera camera;

        public void SelectCamera(string name)
        {
            if (!Cameras.ContainsKey(name))
            {
                throw new Exception("scene has no camera : " + name);
            }
            camera = Cameras[name];
        }

        /// <summary>
        /// time is the 0..1 fraction along the selected camera's path.
        /// </summary>
        public void Draw(double time)
        {
            camera.DoCamera(time);
            foreach (Mesh mesh in Meshes)
            {
                mesh.Draw();
            }
        }

        public void DestroyInternalDataKeepDisplayList()
        {
            foreach (Mesh mesh in Meshes)
            {
                mesh.DestroyInternalDataKeepDisplayList();
            }
        }
    }
}
