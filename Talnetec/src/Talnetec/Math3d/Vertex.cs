/*
 * A mutable 3D point or direction with component-wise operators, a cross product, in-place
 * normalisation and OpenGL vertex and normal output. It serialises as three doubles, 24 bytes, in
 * X, Y, Z order, which Deserialise reads back the same way.
 */
using System;
using System.IO;
using Tao.OpenGl;

namespace Talnetec.Math3d
{
	public class Vertex : ISerialise
	{
		public double X, Y, Z;
		
		public Vertex()
		{
			X = 0;
			Y = 0;
			Z = 0;
			
		}
		
		public Vertex(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}
		/// <summary>
		/// Right-handed cross product built through the indexer: (1,0,0) x (0,1,0) gives (0,0,1).
		/// </summary>
		public static Vertex Cross(Vertex a, Vertex b)
		{
			Vertex res = new Vertex();
			res[0] = a[1] * b[2] - a[2] * b[1];
			res[1] = a[2] * b[0] - a[0] * b[2];
			res[2] = a[0] * b[1] - a[1] * b[0];
			return res;
		}
		/// <summary>
		/// Changes this vertex in place and returns it, so chained calls such as (a +
		/// b).Normalize() work on the new sum. A zero-length vector is left unchanged.
		/// </summary>
		public Vertex Normalize()
		{
			double length = Math.Sqrt(X * X + Y * Y + Z * Z);

			if(length != 0)
			{
				X /= length;
				Y /= length;
				Z /= length;
			}
			
			return this;
		}
		/// <summary>
		/// Each operator returns a new Vertex and leaves its operands untouched.
		/// </summary>
		public static Vertex operator+(Vertex v1, Vertex v2)
		{
			return new Vertex(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
		}
		public static Vertex operator-(Vertex v1, Vertex v2)
		{
			return new Vertex(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
		}
		public static Vertex operator-(Vertex v)
		{
			Vertex r = new Vertex();
			r.X = 0 - v.X;
			r.Y = 0 - v.Y;
			r.Z = 0 - v.Z;
			return r;
		}
		public static Vertex operator*(Vertex v, double scale)
		{
			return new Vertex(v.X * scale, v.Y * scale, v.Z * scale);
		}
		public static Vertex operator*(double scale, Vertex v)
		{
			return new Vertex(v.X * scale, v.Y * scale, v.Z * scale);
		}
		public static Vertex operator/(Vertex v, double scale)
		{
			return new Vertex(v.X / scale, v.Y / scale, v.Z / scale);
		}
				
		public void glLoadNormal()
		{
			Gl.glNormal3d(X, Y, Z);
		}

		public void glLoad()
		{
			Gl.glVertex3d(X, Y, Z);
		}
		
		
		
		/// <summary>
		/// Indices 0, 1 and 2 map to X, Y and Z; any other index reads as 0 and ignores writes.
		/// </summary>
		public double this[int x]
		{
			get
			{
				double res = 0;
				switch (x)
				{
					case 0:
						res = X;
						break;
					case 1:
						res = Y;
						break;
					case 2:
						res = Z;
						break;
				}
				return res;
			}
			set
			{
				switch (x)
				{
					case 0:
						X = value;
						break;
					case 1:
						Y = value;
						break;
					case 2:
						Z = value;
						break;
				}
			}
		}

		public object Deserialise(BinaryReader input)
		{
			X = input.ReadDouble();
			Y = input.ReadDouble();
			Z = input.ReadDouble();
			return this;
		}
		
		public void Serialise(BinaryWriter output)
		{
			output.Write(X);
			output.Write(Y);
			output.Write(Z);
		}
		
		public override string ToString()
		{
			return "(" + X + "," + Y + "," + Z + ")";
		}
	}
}
