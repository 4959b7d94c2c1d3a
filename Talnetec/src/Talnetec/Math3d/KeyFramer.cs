/*
 * Stores key frames for position, look-at, roll and rotation and interpolates each with
 * Catmull-Rom splines. A sample takes either a fraction in [0,1] of the whole track or a key index
 * plus an in-between fraction, fetches four neighbouring keys with indices clamped to the list,
 * and blends them. Only Method and the position and look-at lists are serialised; roll and
 * rotation keys live only in memory. Each track is indexed by its own key count, so tracks of
 * different lengths may be sampled at different segments for the same fraction.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Tao.OpenGl;

namespace Talnetec.Math3d
{
	[Serializable]
		public class KeyFramer
		{

		public String Method;

		private List<Vertex> position = new List<Vertex>();
		private List<Vertex> lookAt = new List<Vertex>();
		private List<double> roll = new List<double>();
		private List<Rotation> rotation = new List<Rotation>();

		public KeyFramer()
		{
		
		
		}

		/// <summary>
		/// Reads Method, then position, then look-at, matching Serialise; roll and rotation lists
		/// are left as they were.
		/// </summary>
		public object Deserialise(BinaryReader input)
		{
			Method = input.ReadString();

			position = SerialiserList.Deserialise<Vertex>(input);
			lookAt = SerialiserList.Deserialise<Vertex>(input);
			return this;
		}

		public void Serialise(BinaryWriter output)
		{
			// A null Method is written as "", so it reads back as an empty string.
			if (Method == null)
			{
				output.Write("");
			}
			else
			{
				output.Write(Method);
			}
			SerialiserList.SerialiseSubobjects(output, position);
			SerialiserList.SerialiseSubobjects(output, lookAt);
		}

		public void AddRoll(double v)
		{
			roll.Add(v);
		}

		public void AddPosition(Vertex y)
		{
			position.Add(y);
		}

		public void AddLookat(Vertex y)
		{
			lookAt.Add(y);
		}

		public void AddRotation(Rotation y)
		{
			rotation.Add(y);
		}
		/// <summary>
		/// Clamps an index into the list: negative becomes 0, and at or past the last index returns
		/// the last key. With 4 keys, pos -1 gives key 0 and pos 5 gives key 3. A single key is
		/// always returned; an empty list throws, unlike the double overload.
		/// </summary>
		private Vertex getKeyFrame(int pos, List<Vertex> keyFrames)
		{
			if (keyFrames.Count > 1)
			{
				if (pos < 0)
				{
					pos = 0;
				}
				else
					if (pos >= keyFrames.Count - 1)
					{
						return keyFrames[keyFrames.Count - 1];
					}

				return keyFrames[pos];
			}
			else
			{
				return keyFrames[0];
			}
		}

		/// <summary>
		/// Same clamping for scalar keys, but an empty list yields 0, so Roll returns 0 when no
		/// roll keys were added.
		/// </summary>
		private double getKeyFrame(int pos, List<double> keyFrames)
		{
			if (keyFrames.Count > 1)
			{
				if (pos < 0)
				{
					pos = 0;
				}
				else
					if (pos >= keyFrames.Count - 1)
					{
						return keyFrames[keyFrames.Count - 1];
					}
				return keyFrames[pos];
			}
			else
			{
				if(keyFrames.Count==0) {
					return 0;
				}
				return keyFrames[0];
			}
		}
		/// <summary>
		/// Clamps like getKeyFrame; an empty list gives a fresh Rotation whose fields are all zero.
		/// </summary>
		private Rotation getRotationKeyFrame(int pos)
		{
			if (rotation.Count > 1)
			{
				if (pos < 0)
				{
					pos = 0;
				}
				else
					if (pos > rotation.Count - 1)
					{
						pos = rotation.Count - 1;
					}
				return rotation[pos];
			}
			else
			{
				if(rotation.Count==0) {
					return new Rotation();
					}
				return rotation[0];
			}
		}

		/// <summary>
		/// Uniform cubic B-spline in nested form: at t=0 it gives (p1+4p2+p3)/6, so the curve
		/// approximates the keys rather than passing through them.
		/// </summary>
		private Vertex BSpline(Vertex p1, Vertex p2, Vertex p3, Vertex p4, double t)
		{
			Vertex ret = (p1 + p2 * 4 + p3) / 6 +
				t * ((-p1 * 3 + p3 * 3) / 6 +
				t * ((p1 * 3 - p2 * 6 + p3 * 3) / 6 +
				t * ((-p1 + p2 * 3 - p3 * 3 + p4) / 6)));

			return ret;
		}
		/// <summary>
		/// Straight blend from p2 at t=0 to p3 at t=1; p1 and p4 are ignored.
		/// </summary>
		private Vertex Linear(Vertex p1, Vertex p2, Vertex p3, Vertex p4, double t)
		{
			return p3 * t + p2 * (1 - t);
		}
		/**
* \fn CatmullRomSpline
* \brief computes 1D position along the Catmull-Rom spline according to the current progression fraction
* \param(in) t: progression ([0,1])
* \param(in) p1, p2, p3, p4: control points of the (segment of) Catmull-Rom spline to go through
* \param(out) return value: 1D coordinate along the spline according to the progression
* Watch out: Do not specify p1 as control point, otherwise you can't "feel" the weight of p1!!!!
* all points in the same dimension (f.i. the x-values)
*/
		private static Vertex CatmullRomSpline(Vertex p1, Vertex p2, Vertex p3, Vertex p4, double t)
		{
			// Tension 0.5 form: the result runs from p2 at t=0 to p3 at t=1, with p1 and p4 only
			// shaping the tangents. For scalars 0, 1, 2, 3 at t=0.5 it gives 1.5.
			Vertex ret = 0.5
				* (

				(
				(2 * p2) +
				(-p1 + p3) * t +
				(2 * p1 - 5 * p2 + 4 * p3 - p4) * t * t +
				(-p1 + 3 * p2 - 3 * p3 + p4) * t * t * t)

				);

			return ret;
		}
		/// <summary>
		/// Same formula applied to all five fields through Rotation's operators, including roll and
		/// upVector.
		/// </summary>
		private static Rotation CatmullRomSpline(Rotation p1, Rotation p2, Rotation p3, Rotation p4, double t)
		{
			Rotation ret = 0.5
				* (

				(
				(2 * p2) +
				(-p1 + p3) * t +
				(2 * p1 - 5 * p2 + 4 * p3 - p4) * t * t +
				(-p1 + 3 * p2 - 3 * p3 + p4) * t * t * t)

				);

			return ret;
		}

		private static double CatmullRomSpline(double p1, double p2, double p3, double p4, double t)
		{
			double ret = 0.5 * 
			(
				(2 * p2) +
				(-p1 + p3) * t +
				(2 * p1 - 5 * p2 + 4 * p3 - p4) * t * t +
				(-p1 + 3 * p2 - 3 * p3 + p4) * t * t * t
			);
			return ret;
		}

		/// <summary>
		/// k is scaled by key count minus one: with 5 keys, k=0.6 becomes 2.4, so x=2 and t=0.4,
		/// and keys 1 to 4 are the control points. k=1 gives x=4 and t=0, returning the last key. A
		/// single key is returned unchanged for any k.
		/// </summary>
		public Vertex Position(double k)
		{
			k *= position.Count - 1;
			int x = (int)k;
			double _t = k - x;
			return CatmullRomSpline(
						getKeyFrame(x - 1, position),
						getKeyFrame(x, position),
						getKeyFrame(x + 1, position),
						getKeyFrame(x + 2, position), _t);
		}

		/// <summary>
		/// Same sampling as Position, but over the look-at keys and their own count.
		/// </summary>
		public Vertex Lookat(double k)
		{
			k *= lookAt.Count - 1;
			int x = (int)k;
			double _t = k - x;
			return CatmullRomSpline(
						getKeyFrame(x - 1, lookAt),
						getKeyFrame(x, lookAt),
						getKeyFrame(x + 1, lookAt),
						getKeyFrame(x + 2, lookAt), _t);
		}

		/// <summary>
		/// Splits the scaled fraction into key index and in-between exactly as Position does, then
		/// defers to the indexed overload.
		/// </summary>
		public Rotation Rotation(double keyFrame)
		{
			keyFrame *= rotation.Count - 1;
			return Rotation((int)keyFrame, keyFrame - (int)keyFrame);
		}

		/// <summary>
		/// Direct form: keyframe picks the segment start and inbetween, in [0,1], the point within
		/// it, with no scaling by key count.
		/// </summary>
		public Vertex Lookat(int keyframe, double inbetween)
		{
			return CatmullRomSpline(
						getKeyFrame(keyframe - 1, lookAt),
						getKeyFrame(keyframe, lookAt),
						getKeyFrame(keyframe + 1, lookAt),
						getKeyFrame(keyframe + 2, lookAt), inbetween);
		}
		public Vertex Position(int keyframe, double inbetween)
		{
			return CatmullRomSpline(
						getKeyFrame(keyframe - 1, position),
						getKeyFrame(keyframe, position),
						getKeyFrame(keyframe + 1, position),
						getKeyFrame(keyframe + 2, position), inbetween);
			
		}

		/// <summary>
		/// Sampled like Position; with no roll keys every control point is 0, so the result is 0.
		/// </summary>
		public double Roll(double k)
		{
			k *= roll.Count - 1;
			int x = (int)k;
			double _t = k - x;
			return CatmullRomSpline(
						getKeyFrame(x - 1, roll),
						getKeyFrame(x, roll),
						getKeyFrame(x + 1, roll),
						getKeyFrame(x + 2, roll),
						_t);
		}


		public double Roll(int keyframe, double inbetween)
		{
			return CatmullRomSpline(
						getKeyFrame(keyframe - 1, roll),
						getKeyFrame(keyframe, roll),
						getKeyFrame(keyframe + 1, roll),
						getKeyFrame(keyframe + 2, roll),
						inbetween);
		}
		public Rotation Rotation(int keyframe, double inbetween)
		{
			return CatmullRomSpline(
						getRotationKeyFrame(keyframe - 1),
						getRotationKeyFrame(keyframe),
						getRotationKeyFrame(keyframe + 1),
						getRotationKeyFrame(keyframe + 2),
						inbetween);
		}

		/// <summary>
		/// Draws the position path as a red line strip, then white points at the same samples, with
		/// texturing, blending and depth test turned off and turned on again afterwards whatever
		/// their prior state. Rounding in the repeated 0.1 steps lets the inner loop reach about
		/// 0.9, giving ten samples per segment, so the final key is never drawn itself.
		/// </summary>
		public void Draw()
		{
			Gl.glDisable(Gl.GL_TEXTURE_2D);
			Gl.glDisable(Gl.GL_BLEND);
			Gl.glDisable(Gl.GL_DEPTH_TEST);
			Gl.glLineWidth(4.0f);
			Gl.glBegin(Gl.GL_LINE_STRIP);
			Gl.glColor3f(1.0f, 0.0f, 0.0f);
			for (int pos = 0; pos < position.Count - 1; pos++)
			{

				for (double i = 0; i < 0.9; i += 0.1)
				{
					Vertex p = Position(pos, i);
					p.glLoad();
				}
			}
			Gl.glEnd();
			Gl.glPointSize(10.0f);
			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			Gl.glLineWidth(4.0f);
			Gl.glBegin(Gl.GL_POINTS);

			for (int pos = 0; pos < position.Count - 1; pos++)
			{

				for (double i = 0; i < 0.9; i += 0.1)
					Position(pos, i).glLoad();
			}
			Gl.glEnd();

			Gl.glEnable(Gl.GL_DEPTH_TEST);
			Gl.glEnable(Gl.GL_BLEND);
			Gl.glEnable(Gl.GL_TEXTURE_2D);
		}
	}

}
