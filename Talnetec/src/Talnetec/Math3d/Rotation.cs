/*
 * Five doubles, x, y, z, roll and upVector, that can be applied to the current OpenGL matrix and
 * combined with component-wise arithmetic, which is what lets KeyFramer run its Catmull-Rom
 * formula over rotations.
 */
using System;
using Tao.OpenGl;

namespace Talnetec.Math3d
{
	[Serializable]
	public class Rotation
	{
		public double upVector;
		public double x;
		public double y;
		public double z;
		public double roll;

		public Rotation()
		{
		}

		/// <summary>
		/// Arguments come as roll, upVector, x, y, z, unlike the field order; every operator below
		/// passes values in this order.
		/// </summary>
		public Rotation(double roll, double upVector, double x, double y, double z)
		{
			this.upVector = upVector;
			this.x = x;
			this.y = y;
			this.z = z;
			this.roll = roll;
		}

		/// <summary>
		/// Applies x, y and z in degrees about their axes in that order, then roll about Z again;
		/// upVector plays no part.
		/// </summary>
		public void glLoad()
		{
			Gl.glRotated(x, 1, 0, 0);
			Gl.glRotated(y, 0, 1, 0);
			Gl.glRotated(z, 0, 0, 1);
			Gl.glRotated(roll, 0, 0, 1);
		}

		public static Rotation operator-(Rotation v)
		{
			return new Rotation(-v.roll, -v.upVector, -v.x, -v.y, -v.z);
		}
		public static Rotation operator*(Rotation v, double scale)
		{
			return new Rotation(v.roll * scale, v.upVector * scale, v.x * scale, v.y * scale, v.z * scale);
		}
		public static Rotation operator*(double scale, Rotation v)
		{
			return new Rotation(v.roll * scale, v.upVector * scale, v.x * scale, v.y * scale, v.z * scale);
		}
		public static Rotation operator-(Rotation v1, Rotation v2)
		{
			return new Rotation(v1.roll - v2.roll, v1.upVector - v2.upVector, v1.x - v2.x, v1.y - v2.y, v1.z - v2.z);
		}
		public static Rotation operator+(Rotation v1, Rotation v2)
		{
			return new Rotation(v1.roll + v2.roll, v1.upVector + v2.upVector, v1.x + v2.x, v1.y + v2.y, v1.z + v2.z);
		}

		/// <summary>
		/// Only x, y and z are printed; roll and upVector are left out.
		/// </summary>
		public override string ToString()
		{
			return "x:" + x + "y:" + y + "z:" + z + "\n";
		}
	}
}
