/*
 * Loads a scene model from an XML file on first use and draws it each frame through a named camera
 * at the time held by the `timer` parameter. `Init` fetches the model from `MeshManager`, keyed on
 * filename plus directory, or loads and caches it there. `Draw` relies on `Init` having run first,
 * because it uses `mesh3d` without a null check.
 */
using System;
using Tao.OpenGl;

namespace Talnetec.Effects
{
    public class xml:Effect 
    {
        public Parameter timer = new Parameter("interne tijdseenheid", typeof(double), 0.0);
        public Parameter filename = new Parameter("filename of the xml file to load" , typeof(string));
        public Parameter rootDirectory = new Parameter("the directory where the model+texture are stored" ,typeof(string));
        public Parameter camera = new Parameter("filename of the serialized scene file to load", typeof(string),"Camera01");
        private Mesh.Object mesh3d;
        DateTime start;

        public xml()
        {
            mesh3d = null;
        }
        public override void Init()
        {
            // The cache key is the plain concatenation of both values, e.g. "scene.xml" + "data/"
            // gives "scene.xmldata/", so effects sharing file and directory share one loaded
            // model.
            string key = (string)filename.Value + (string)rootDirectory.Value ;
            System.Console.WriteLine("xml filename "+filename.Value ) ;
            Mesh.Loader.Loader_xml loader = new Mesh.Loader.Loader_xml();
            loader.DataDir = rootDirectory.Value  as string ;
            // A cache hit skips loading entirely, so `start` is only set by the effect instance
            // that did the load.
            mesh3d = MeshManager.Get(key); 
            if (mesh3d == null)
            {
                mesh3d = loader.Load(filename.Value as string);
                this.start = DateTime.Now;
                MeshManager.Add(key, mesh3d);
                // Stripping happens after the object is placed in the cache, so every later cache
                // hit receives the already stripped object that keeps only its display list.
                mesh3d.DestroyInternalDataKeepDisplayList();
            }
        }
        public override object Draw()
        {
            // Both matrices are reset to identity every frame, so transforms left by earlier
            // drawing do not accumulate into this scene.
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
                        
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
                        
            // With depth testing off, what ends up in front depends only on the order in which the
            // mesh draws its parts.
            Gl.glDisable(Gl.GL_DEPTH_TEST);

            mesh3d.SelectCamera( camera.Value as string )  ;
            // The cast requires `timer` to hold a double, which matches its declared type and its
            // default of 0.0.
            mesh3d.Draw((double)timer.Value); 

            return null;
        }
    }
}
