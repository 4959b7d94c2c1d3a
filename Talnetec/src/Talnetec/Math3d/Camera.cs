/*
 * Places the OpenGL view either from the camera's own position and basis vectors or from a
 * KeyFramer path sampled at a fraction of its length. The Move, Rotate and Strafe methods change
 * Position, Direction, RightVector and UpVector for manual use, and DoCamera then applies
 * perspective and look-at from them. Only Name and Path take part in binary serialisation.
 */
using System;
using System.IO;
using Tao.OpenGl;
using Tao.Sdl;

namespace Talnetec.Math3d
{
	[Serializable]
		public class Camera : ISerialise
		{

		/// <summary>
		/// When true, DoCamera(double) ignores Path and uses the manual position and vectors.
		/// </summary>
		public bool Manual;
		public Vertex Position;
		public Vertex Direction;
		public Vertex RightVector;
		public Vertex UpVector;
		
		public KeyFramer Path;
		public String Name;
		public Vertex Rotation;
		public double Fov;
		public double ClipNear;
		public double ClipFar;
		public double AspectRatio;
		
		public Camera()
		{
			init();
		}
		public Camera(String name)
		{
			init();
			Name = name;
		}

		/// <summary>
		/// Reads Name then Path, the order Serialise writes them; Fov, clip planes and basis
		/// vectors keep whatever this instance already holds.
		/// </summary>
		public object Deserialise(BinaryReader input)
		{
			Name = input.ReadString();
			Path = new KeyFramer();
			Path.Deserialise(input);
			return this;
		}
		
		public void Serialise(BinaryWriter output)
		{
			// A null name is written as an empty string, so it reads back as "" rather than null.
			if (Name == null)
			{
				output.Write("");
			}
			else
			{
				output.Write(Name);
			}
			Path.Serialise(output);
		}
		
		/// <summary>
		/// Sets a Z-up basis looking along +Y with +X to the right, consistent with the cross
		/// products the Rotate methods use to rebuild vectors.
		/// </summary>
		private void init()
		{
			Position = new Vertex(0, 0, 0);
			Path = new KeyFramer();
			Rotation = new Vertex(0, 0, 0);
			RightVector = new Vertex(1, 0, 0);
			UpVector = new Vertex(0, 0, 1);
			Direction = new Vertex(0, 1.0, 0);
			Fov = 45.0;
			ClipNear = 2.0;
			ClipFar = 1500.0;
			AspectRatio = 1.0;
			Manual = false;
		}
		public void Move(Vertex direction)
		{
			Position += direction;
		}
		/// <summary>
		/// The angle is scaled by 3.14 before sin and cos, so 0.5 turns about 90 degrees;
		/// Rotation.Z keeps only the latest angle, but the vectors rotate from their current state,
		/// so repeated equal calls accumulate.
		/// </summary>
		public void RotateZ(double angle)
		{
			Rotation.Z = angle;
			RightVector = 
			((RightVector * Math.Cos(Rotation.Z * 3.14) + (UpVector * Math.Sin(Rotation.Z * 3.14)))).Normalize();
			UpVector = -1 * Vertex.Cross(Direction, RightVector);
		}
		/// <summary>
		/// Turns Direction away from RightVector, then rebuilds RightVector from the new Direction
		/// and the unchanged UpVector.
		/// </summary>
		public void RotateY(double angle)
		{
			Rotation.Y = angle;
			
			Direction = (Direction * Math.Cos(Rotation.Y * 3.14) - (RightVector * Math.Sin(Rotation.Y * 3.14))).Normalize();
			
			RightVector = Vertex.Cross(Direction, UpVector);
		}
		/// <summary>
		/// Tilts Direction toward UpVector, then recomputes UpVector from the new Direction and the
		/// unchanged RightVector.
		/// </summary>
		public void RotateX(double angle)
		{
			Rotation.X = angle;
			
			Direction =
			((Direction * Math.Cos(Rotation.X * 3.14) + (UpVector * Math.Sin(Rotation.X * 3.14)))).Normalize();
			UpVector = -1 * Vertex.Cross(Direction, RightVector);
		}

		/// <summary>
		/// Every call multiplies onto the current matrix, so the caller must load a suitable matrix
		/// first.
		/// </summary>
		public void DoCamera()
		{
			Glu.gluPerspective(Fov, AspectRatio, ClipNear, ClipFar);
			Vertex c = Position + Direction;
			Glu.gluLookAt(
			Position.X, Position.Y, Position.Z,
			c.X, c.Y, c.Z,
			UpVector.X, UpVector.Y, UpVector.Z);
		}
		/// <summary>
		/// keyFrame is a fraction along the path, 0 at the first key and 1 at the last. In path
		/// mode Position is overwritten with the sample and the roll, in degrees, is applied about
		/// Z before the look-at, while UpVector still comes from the field.
		/// </summary>
		public void DoCamera(double keyFrame)
		{
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			
			if (Manual)
			{
				DoCamera();
			}
			else
			{
				Glu.gluPerspective(Fov, AspectRatio, ClipNear, ClipFar);
				Position = Path.Position(keyFrame);
				Vertex lookat = Path.Lookat(keyFrame);

				double rot = Path.Roll(keyFrame);
				
				Gl.glRotated(rot, 0,0,1);
				Glu.gluLookAt(
				Position.X, Position.Y, Position.Z,
				lookat.X, lookat.Y, lookat.Z,
				UpVector.X, UpVector.Y, UpVector.Z);
				
			}
		}
		public void MoveForward(double Distance)
		{
			Position += Direction *Distance;
		}
		public void StrafeRight(double Distance)
		{
			Position += RightVector * Distance;
		}
		public void MoveUpward(double Distance)
		{
			Position += UpVector * Distance;
		}


		public override String ToString()
		{
			String res = "";
			res += "path : " + Path;
			return res;
		}

	}
}
