using System;
using System.Collections.Generic;

using Talnetec.Math3d;
using Tao.OpenGl;

namespace Talnetec.Mesh
{
    /// <summary>
    /// Vertices, texture coordinates per channel and faces, compiled into a display list that
    /// stays when the lists are dropped.
    /// </summary>
    public class Mesh
    {
        public List<Vertex> Vertices = new List<Vertex>();
        public List<List<TextureCoordinate>> Textures = new List<List<TextureCoordinate>>();
        public List<Face> Faces = new List<Face>();
        public int DisplayList;

        /// <summary>
        /// The faces point at the scene's materials themselves.
        /// </summary>
        public Mesh(List<Material> materials)
        {
        }

        /// <summary>
        /// Each face is a triangle with its channel-0 material's diffuse map, or untextured
        /// without one.
        /// </summary>
        public void MakeDisplayList()
        {
            DisplayList = Gl.glGenLists(1);
            Gl.glNewList(DisplayList, Gl.GL_COMPILE);
            foreach (Face face in Faces)
            {
                Material material = face.Material.Count > 0 ? face.Material[0] : null;
                if (material != null && material.DiffuseMap != null)
                {
                    material.DiffuseMap.Bind();
                    Gl.glEnable(Gl.GL_TEXTURE_2D);
                }
                else
                {
                    Gl.glDisable(Gl.GL_TEXTURE_2D);
                }
                Gl.glBegin(Gl.GL_TRIANGLES);
                for (int corner = 0; corner < 3; corner++)
                {
                    VertexIndex index = face[corner];
                    if (index.UV.Count > 0)
                    {
                        Textures[0][index.UV[0]].glLoad();
                    }
                    Vertices[index.Vertex].glLoad();
                }
                Gl.glEnd();
            }
            Gl.glEndList();
        }

        public void Draw()
        {
            Gl.glCallList(DisplayList);
        }

        public void DestroyInternalDataKeepDisplayList()
        {
            Vertices = null;
            Textures = null;
            Faces = null;
        }
    }
}
