/*
 * Holds a vertex index, a normal index and a list of UV indices; the binary form is vertex,
 * normal, then the UV list prefixed by its count, an order that differs from the field order and
 * that Deserialise must match.
 */
using System.Collections.Generic;
using System.IO;

namespace Talnetec.Mesh
{
	public class VertexIndex : ISerialise
	{
		public int Vertex;
		public List<int> UV;
		public int Normal;

		public VertexIndex()
		{
			UV = new List<int>();
		}

		public object Deserialise(BinaryReader input)
		{
			Vertex = input.ReadInt32();
			Normal = input.ReadInt32();
			UV = SerialiserList.DeserialiseInt32(input);
			return this;
		}
		
		public void Serialise(BinaryWriter output)
		{
			output.Write(Vertex);
			output.Write(Normal);
			SerialiserList.Serialise<int>(output, UV);
		}

		public override string ToString()
		{
			return string.Format("(VertexIndex:{0},{1},{2})", Vertex, UV, Normal);
		}

	}
}
