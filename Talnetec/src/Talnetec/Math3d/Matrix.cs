/*
 * A 4x4 matrix held as 16 doubles in the layout OpenGL's matrix calls read and write, so glLoad,
 * glMul and the two Load methods pass the array across directly. this[x, y] reads row x of column
 * y, and the single index reaches the raw array.
 */
using System;
using Tao.OpenGl;

namespace Talnetec.Math3d
{
	[Serializable]
		public class Matrix
		{
		double[] data;

		/// <summary>
		/// Starts as identity: entries 0, 5, 10 and 15 are set to 1.
		/// </summary>
		public Matrix()
		{
			data = new double[16];
			for (int i = 0; i < 4; i++)
			{
				data[i * 4 + i] = 1;
			}
		}
		public void zero()
		{
			for (int i = 0; i < 16; i++)
			{
				data[i] = 0;
			}
		}

		public double this[int x]
		{
			get { return data[x]; }
			set { data[x] = value; }

		}
		public double this[int x, int y]
		{
			get { return data[x + y * 4]; }
			set { data[x + y * 4] = value; }
		}

		public void LoadProjectionView()
		{
			Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, data);
		}
		public void LoadModelview()
		{
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, data);
		}
		public void glMul()
		{
			Gl.glMultMatrixd(data);
		}
		public void glLoad()
		{
			Gl.glLoadMatrixd(data);
		}
		/// <summary>
		/// Angles are in radians, as Math.Tan expects. Q_z = far/(far-near), so near 1 and far 101
		/// give 1.01 for this[2, 2] and -1.01 for this[3, 2].
		/// </summary>
		public void Projection(double near, double far, double fov_x, double fov_y)
		{

			double Q_x = 1 / Math.Tan(fov_x * 0.5);
			double Q_y = 1 / Math.Tan(fov_y * 0.5);
			double Q_z = far / (far - near);


			zero();
			this[0, 0] = Q_x;
			this[1, 1] = Q_y;
			this[2, 2] = Q_z;
			this[3, 2] = -Q_z * near;
			this[2, 3] = 1;
		}

		/// <summary>
		/// Each bracket holds four consecutive array entries, which is one column.
		/// </summary>
		public override String ToString()
		{
			String res = "";
			for (int i = 0; i < 16; i++)
			{
				if (i % 4 == 0)
				{
					res += "[";
				}
				res += data[i];
				if ((i % 4) == 3)
				{
					res += "]\n";
				}
				else
				{
					res += ",";
				}
			}
			return res;
		}

		/// <summary>
		/// Puts left, Up and the reversed forward vector into columns 0 to 2 and the eye into
		/// column 3, so the result maps camera space into world space. F is normalised in place
		/// before the cross products, which keeps left and the rebuilt Up at unit length.
		/// </summary>
		public void LookAt(double eyex, double eyey, double eyez,
		     				double atx, double aty, double atz,
				     		double upx, double upy, double upz)
		{
			Vertex Up = new Vertex(upx, upy, upz);
			Vertex F = new Vertex(atx - eyex, aty - eyey, atz - eyez);
			F.Normalize();
			Vertex left = Vertex.Cross(F, Up);
			left.Normalize();
			Up = Vertex.Cross(left, F);
			F *= -1;

			this[0, 0] = left.X;
			this[1, 0] = left.Y;
			this[2, 0] = left.Z;
			this[3, 0] = 0;

			this[0, 1] = Up.X;
			this[1, 1] = Up.Y;
			this[2, 1] = Up.Z;
			this[3, 1] = 0;


			this[0, 2] = F.X;
			this[1, 2] = F.Y;
			this[2, 2] = F.Z;
			this[3, 2] = 0;

			this[0, 3] = eyex;
			this[1, 3] = eyey;
			this[2, 3] = eyez;
			this[3, 3] = 1;
		}
	}
}
