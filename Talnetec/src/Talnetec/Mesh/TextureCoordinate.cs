/*
 * A u, v texture coordinate stored and serialised as two doubles, and sent to OpenGL either for
 * the default texture unit or, through the ARB multitexture call, for unit 0 or 1.
 */
using System;
using System.IO;
using Tao.OpenGl;

namespace Talnetec.Mesh
{
	public class TextureCoordinate : ISerialise
	{
		public double u;
		public double v;

		public void glLoad()
		{
			Gl.glTexCoord2d(u, v);
		}
		public void glLoad(int channel)
		{
			// Channels other than 0 and 1 throw.
			switch (channel)
			{
				case 0:
					Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE0_ARB, u, v);
					break;
				case 1:
					Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE1_ARB, u, v);
					break;
				default:
					throw new Exception("too much texture channels defined, your model suxorz");
			}
		}
		public object Deserialise(BinaryReader input)
		{
			u = input.ReadDouble();
			v = input.ReadDouble();
			return this;
		}
		
		public void Serialise(BinaryWriter output)
		{
			output.Write(u);
			output.Write(v);
		}
		
		public override string ToString()
		{
			return "(" + u + "," + v + ")";
		}
	}
}
