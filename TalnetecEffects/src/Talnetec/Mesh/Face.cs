using System;
using System.Collections.Generic;

namespace Talnetec.Mesh
{
    /// <summary>
    /// A triangle: its three corners and its material per texture channel.
    /// </summary>
    public class Face
    {
        public List<Material> Material;
        private VertexIndex[] corners = new VertexIndex[3];

        public VertexIndex this[int corner]
        {
            get { return corners[corner]; }
            set { corners[corner] = value; }
        }
    }
}
