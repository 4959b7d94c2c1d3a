/*
 * Parses a scene XML file, plain or gzip-compressed, into an `Object` holding materials, meshes
 * and cameras. `Load` creates a fresh `scene` and reads the sections in a fixed order. Materials
 * come first because faces index into `scene.Materials`, and targets come before cameras because
 * each camera looks its target up by name. The private loaders write into the shared `scene`
 * field, so they only work when called from `Load`. The `position` string is a breadcrumb prefix
 * for log and exception text, extended on entry to a loader and restored on exit.
 */
using System ;
using System.Xml ;
using System.IO ;
using System.IO.Compression ;
using System.Collections.Generic; //List<T>, Dictionary<T>

using Talnetec;
using Talnetec.Math3d ;

using Tao.OpenGl ;
using Tao.Platform.Windows;

using Talnetec.Mesh ;

namespace Talnetec.Mesh.Loader 
{
    public class Loader_xml
    {
        private Talnetec .Console console ;
        /// <summary>
        /// File paths are built by plain string concatenation with this prefix, so a directory
        /// value needs its trailing separator.
        /// </summary>
        public string DataDir = "./";
        private string position ;
        private Object scene;

        public Loader_xml()
        {
            console = new Talnetec.Console() ;
        }

        /// <summary>
        /// Fills row i from the x, y and z attributes of the i-th `Row` child, parsed as integers;
        /// a root that is not named `Matrix` throws before anything is read.
        /// </summary>
        private Matrix loadMatrix( XmlNode root )
        {
            String tmpPosition = position;
            position += " loadMatrix() >";
            if (root.Name != "Matrix") { throw new Exception(position + "attempting to load a non matrix xml node as a matrix"); }
            Matrix matrix = new Matrix();
            int i = 0;

            foreach (XmlNode item in root.SelectNodes("./Row"))
            {
                console.WriteLine(position+"| "+ item.Name );
                matrix[i, 0] = int.Parse(item.Attributes["x"].Value);
                matrix[i, 1] = int.Parse(item.Attributes["y"].Value);
                matrix[i, 2] = int.Parse(item.Attributes["z"].Value);

                i++;
            }
            console.WriteLine(matrix.ToString());
            position = tmpPosition;
            return matrix;
        }

        /// <summary>
        /// Maps each target name to its list of animation key positions. A target without keys gets
        /// a one-element list holding its default position. A repeated name overwrites the earlier
        /// entry, because the indexer assigns rather than adds.
        /// </summary>
        private Dictionary<string,List<Vertex>> loadTarget( XmlNodeList root )
        {
         
            Dictionary<string, List<Vertex>> targets = new Dictionary<string,List<Vertex>>();
            foreach (XmlNode target in root)
            {
                string name = target.Attributes["name"].Value;

                //load a default position
                XmlNode pos = target.SelectSingleNode("Position");
                double x = double.Parse(pos.Attributes["x"].Value);
                double y = double.Parse(pos.Attributes["y"].Value);
                double z = double.Parse(pos.Attributes["z"].Value);
                Vertex position = new Vertex(x,y,z) ;
                
                //now load it's path/animation
                List<Vertex> path = new List<Vertex>();
                foreach (XmlNode sub in pos.SelectNodes("Anim/Position_XYZ/Key"))
                {
                    x = double.Parse(sub.Attributes["x"].Value);
                    y = double.Parse(sub.Attributes["y"].Value);
                    z = double.Parse(sub.Attributes["z"].Value);

                    Vertex tmp = new Vertex(x,y,z) ;
                    path.Add(tmp); 
                }
                //if there are no anim or lookat data, create a artificial set with one element
                if (path.Count<1 ) path.Add(position) ;

                targets[name] = path;              
             }
        
            return targets ;
        }


        /// <summary>
        /// Each camera's look-at path is copied from its named target, so `targets` must contain
        /// that name or the dictionary lookup throws `KeyNotFoundException`. Position keys and roll
        /// keys are appended in document order.
        /// </summary>
        private void loadCamera(XmlNodeList root, Dictionary<String,List<Vertex>> targets)
        {
            foreach (XmlNode item in root)
            {
                string name = item.Attributes["name"].Value;
                string targetName = item.SelectSingleNode("Target").Attributes["name"].Value;
                List<Vertex> target = targets[targetName];
                Camera camera = new Camera() ;
                
                foreach (var place in target)
                {
                    camera.Path.AddLookat(place);
                }
                XmlNode CurrentPos = item.SelectSingleNode("Position");
                double x = double.Parse(CurrentPos.Attributes["x"].Value);
                double y = double.Parse(CurrentPos.Attributes["y"].Value);
                double z = double.Parse(CurrentPos.Attributes["z"].Value);
                camera.Position = new Vertex(x,y,z) ;


                foreach (XmlNode path in CurrentPos.SelectNodes("Anim/Position_XYZ/Key"))
                {
                    x = double.Parse(path.Attributes["x"].Value);
                    y = double.Parse(path.Attributes["y"].Value);
                    z = double.Parse(path.Attributes["z"].Value);
                    Vertex tmp = new Vertex(x,y,z) ;
                    camera.Path.AddPosition(tmp);


                }

                foreach (XmlNode roll in item.SelectNodes("Roll/Anim/Bezier_XYZ/Key"))
                {
                    double value = double.Parse(roll.Attributes["v"].Value);
                    console.WriteLine(value.ToString());
                    camera.Path.AddRoll(value);

                }



                // Cameras are stored by name, so a duplicate name replaces the earlier camera.
                scene.Cameras[name] = camera; // whohoe!!

            }
        }
        /// <summary>
         /// loadMaterials
         /// Create and load the materials list
         /// </summary>
        private void loadMaterials( XmlNode root )
        {
            // For a material with several `Bitmap` children, each child overwrites `DiffuseMap`,
            // so only the last one remains.
            foreach (XmlNode material in root.SelectNodes("./Standard"))
            {
                
                Material theMaterial = new Material();
                string ID = material.Attributes["name"].Value ;
                console.WriteLine( "loading material :"+ID );
                foreach (XmlNode feed in material.SelectNodes("./Bitmap")) //load file as a texture
                {
                    string filename = feed.Attributes["filename"].Value;
                    string tmp = feed.Attributes["name"].Value;
                    theMaterial.DiffuseMap = Talnetec.TextureManager.LoadTexture(DataDir + filename, DataDir + filename);
                }

                // The material's name is parsed as an integer and used as the insert position. The
                // list must already hold at least that many entries, and an insert shifts any
                // entries at or after that position.
                scene.Materials.Insert(int.Parse(ID) ,  theMaterial); 
            }
        }
        private void loadGeometry( XmlNode root )
        {
            string tmpPosition = position;
            position += " Geometry >";
            foreach (XmlNode item in root.SelectNodes("./Object3d"))
            {
                // Each mesh receives the scene's shared material list, so face material lookups
                // below resolve against materials that were loaded earlier.
                Mesh geometry = new Mesh( scene.Materials);

                console.WriteLine("attempting to load :" + item.Attributes["name"].Value); 
                int ID ;
                //get de vertex coordinates
                foreach (XmlNode coord in item.SelectNodes("./Vertices/Vertex"))
                {
                            // The `id` is parsed but not used for placement: vertices go into the
                            // list in document order. Face indices therefore only match when
                            // vertices appear with ids 1..n in sequence.
                            ID = int.Parse(coord.Attributes["id"].Value);
                            Vertex location = new Vertex();
                            location.X = double.Parse(coord.Attributes["x"].Value);
                            location.Y = double.Parse(coord.Attributes["y"].Value);
                            location.Z = double.Parse(coord.Attributes["z"].Value);
                            geometry.Vertices.Add(location);

                            Vertex normal = new Vertex();
                            normal.X= double.Parse(coord.Attributes["nx"].Value);
                            normal.Y= double.Parse(coord.Attributes["ny"].Value);
                            normal.Z= double.Parse(coord.Attributes["nz"].Value);

              }
                foreach (XmlNode theTextures in item.SelectNodes("./TexVertices"))
                {
                            int channel  = int.Parse(theTextures.Attributes["channel"].Value);
                            // The channel number is an insert position, so channels are expected
                            // to appear in ascending order starting at 0.
                            geometry.Textures.Insert(channel, new List<TextureCoordinate>() );
                            foreach (XmlNode uv in theTextures.SelectNodes("./TexVertex"))
                            {
                                 ID = int.Parse(uv.Attributes["id"].Value);
                                 TextureCoordinate uvmap = new TextureCoordinate();
                                 uvmap.u = double.Parse(uv.Attributes["u"].Value);
                                 // The vertical coordinate is flipped, e.g. a stored v of 0.25
                                 // becomes 0.75.
                                 uvmap.v = 1.0 - double.Parse(uv.Attributes["v"].Value);
                                 double w= double.Parse(uv.Attributes["w"].Value);

                                 geometry.Textures[channel].Add(uvmap); 
                            }   
                }
                foreach (XmlNode faceNode in item.SelectNodes("./Faces/Face"))
                {
                        Face theFace = new Face();

                        theFace.Material = new List<Material>(); 

                        foreach (XmlNode element in faceNode.ChildNodes)
                        {
                            // `index` counts the face corners, restarting at 0 for each index
                            // block, so the n-th texture index lands on the same corner as the
                            // n-th vertex index.
                            int index = 0;  //vertex, or texture
                            switch (element.Name)
                            {
                                case "VertIndices"  :
                                {
                                    index = 0 ; 
                                    foreach (XmlNode vertex in element.ChildNodes)
                                    {
                                        VertexIndex tmp = new VertexIndex();
                                        // Ids in the file are 1-based and the lists are 0-based,
                                        // so id 1 becomes index 0.
                                        tmp.Vertex= int.Parse(vertex.Attributes["id"].Value) -1;
                                        theFace[index] = tmp ;
                                        index++;

                                    }
                                }break;
                                // This block writes into corners created by `VertIndices`, so it
                                // must follow that block inside the face.
                                case "TexVertIndices":
                                {
                                    index = 0 ; 
                                    int channel = int.Parse(element.Attributes["channel"].Value);
                                    string materialIndex = element.Attributes["material"].Value;

                                    // A material of "-1" stores null for that channel; any other
                                    // value indexes `scene.Materials` directly.
                                    if ( materialIndex != "-1") 
                                        theFace.Material.Insert(channel , scene.Materials[ int.Parse(materialIndex)] );
                                    else 
                                        theFace.Material.Insert(channel, null);

                                    foreach (XmlNode texVertex in element.ChildNodes)
                                    {
                                        theFace[index].UV.Insert(channel, int.Parse(texVertex.Attributes["id"].Value)-1);
                                        index++;
                                    }
                                    
                                }break;
                 
                                // Normal elements are accepted and ignored, while any element name
                                // not handled by this switch aborts the load with an exception.
                                case "Normal":
                                    break;
                                default:
                                   throw new Exception("hsd : unknwon faceelement " + element.Name );
                            }; //Switch element.Name
                        }// foreach (XmlNode element in faceNode->ChildNodes)
                        geometry.Faces.Add(theFace);
                }// foreach (xmlNode Item in Object3d.Childs)


                // The display list is built from the mesh's complete face list before the mesh
                // joins the scene.
                geometry.MakeDisplayList();
                scene.Meshes.Add(geometry);



            }// foreach (XmlNode item in root.SelectNodes("./Object3d"))
            position = tmpPosition;

        }
 
        /// <summary>
        /// Laad een xml bestand met scene-data in en converteer het naar de juiste formaat
        /// </summary>
         public Object Load(string filename)
        {
            scene = new Object();
            XmlDocument doc = new XmlDocument();
            // With no resolver, the document loader does not fetch external resources such as DTDs
            // referenced by the file.
            doc.XmlResolver = null;

            console.WriteLine( Path.GetExtension(filename) ) ;
            switch (Path.GetExtension(filename) )
            {
                case ".gz" :
                {
                   Stream file = new FileStream(DataDir + filename, FileMode.Open, FileAccess.Read);
                   GZipStream instrm = new GZipStream(file, CompressionMode.Decompress, false) ;
                   doc.Load(instrm);
                   instrm.Close();
                } break ;
                default :
                {
                   Stream file = new FileStream(DataDir + filename, FileMode.Open, FileAccess.Read);
                   doc.Load(file);
                   file.Close();
                }break ;
            }//switch 
            XmlNodeList root  ;
            root = doc.SelectNodes("/Scene/Materials");
            foreach (XmlNode item in root)
            {
                loadMaterials(item);                 
            }
            
            
            // Geometry is read after every `Materials` section, because faces look materials up by
            // index.
            root = doc.SelectNodes("/Scene/Geometry");
            foreach (XmlNode item in root)
            {
                loadGeometry(item); 

            
            }
            console.WriteLine("einde van de geometrie");
            root = doc.SelectNodes("/Scene/Targets/Target");

            // All targets are collected into one dictionary before any camera is read, so a camera
            // can reference a target by name.
            Dictionary< String, List<Vertex>> target = loadTarget(root);
            console.WriteLine("en dan nu de targets");
 
            // This loop only logs each target and its path and leaves the data unchanged.
            foreach (var item in target)
            {
                
                console.WriteLine("bezig met");
                console.WriteLine(item.Key);

                foreach (var thePlace in item.Value)
                {
                    console.WriteLine(thePlace.ToString());
                }

            }
            
            root = doc.SelectNodes("/Scene/Cameras/TargetCamera");            
            loadCamera(root,target) ;

            // Runs after the meshes have built their display lists, so the returned scene draws
            // from those lists.
            scene.DestroyInternalDataKeepDisplayList();  //maak alvast een displaylijst proper
            return scene;
        }//methode Load

    }//class Loader_xml
}//namespace
