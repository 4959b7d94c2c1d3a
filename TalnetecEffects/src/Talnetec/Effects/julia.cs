/*
 * Draws a full-screen quad through a GLSL program built with the ARB shader-object calls, feeding
 * it four float uniforms that are recomputed every frame. Init loads the extension entry points
 * and reads data/pixelshaders/julia.vertex and julia.fragment. It compiles, attaches and links
 * them, then stores the program handle and uniform locations in fields. Draw relies on those
 * fields, so Init has to run first. Each frame, Draw sets variable 0 of every parser to the timer,
 * evaluates it, binds the program, uploads the values and draws. It then returns to the fixed
 * pipeline and enables depth testing.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using Tao.OpenGl;

namespace Talnetec.Effects {
	using Console = System.Console;
	public class Julia:Effect {
		/// <summary>
		/// Program object handle, set by InitPixelShader and bound in Draw.
		/// </summary>
		int p;
		int handle1_vert;
		int handle1_frag;

		/// <summary>
		/// Uniform locations looked up after linking; a name the linked program lacks yields -1,
		/// and GL ignores glUniform calls on -1.
		/// </summary>
		int u_xofs;
		int u_yofs;
		int u_zofs;
		int u_iter;

		/// <summary>
		/// Expressions of the script time: Draw stores timer in variable 0 before each Calculate,
		/// so the defaults give constants 0, 0, 1 and 128.
		/// </summary>
		public Parameter x = new Parameter ("", typeof(Parser), new Parser ("0"));
		public Parameter y = new Parameter ("", typeof(Parser), new Parser ("0"));
		public Parameter z = new Parameter ("", typeof(Parser), new Parser ("1"));
		public Parameter iter = new Parameter ("", typeof(Parser), new Parser ("128"));
		public Parameter timer = new Parameter ("", typeof(double), 0.0); // current time of script

		public Julia () {
			Console.WriteLine ("julia constructor called");
		}
		~Julia () {
			Console.WriteLine ("deinit called");
		}

		private string[] readFile (string filename) {
			// reads a textfile
			ArrayList list = new ArrayList ();
			TextReader tr = new StreamReader (filename);
			string line;
			while ((line = tr.ReadLine()) != null) {
				// Each line keeps its newline and gets its own terminator because glShaderSourceARB
				// is given a null length array, so each string is read up to a null character.
				line += "\n\0";
				list.Add (line);
			}
			tr.Close ();
			// One element per source line; an empty file yields an empty array, which reaches
			// glShaderSourceARB as a count of zero.
			return (string[])list.ToArray (typeof(string));
		}

		public override void Init () {
			InitPixelShader ("julia");
		}

		/// <summary>
		/// Evaluates all four parameters before touching GL state; the return value is always 0.
		/// </summary>
		public override object Draw () {
			((Parser)x.Value).SetVar (0, (double)timer.Value);
			double xofs = ((Parser)x.Value).Calculate ();
			((Parser)y.Value).SetVar (0, (double)timer.Value);
			double yofs = ((Parser)y.Value).Calculate ();
			((Parser)z.Value).SetVar (0, (double)timer.Value);
			double zofs = ((Parser)z.Value).Calculate ();
			((Parser)iter.Value).SetVar (0, (double)timer.Value);
			double it = ((Parser)iter.Value).Calculate ();


			// The quad must not be depth-tested, so depth testing is switched off here and enabled
			// again at the end whatever its earlier state.
			Gl.glDisable (Gl.GL_DEPTH_TEST);
			Gl.glPushMatrix ();
			Gl.glLoadIdentity ();

			// use shader
			Gl.glUseProgramObjectARB (p);


			// set parameters
			Gl.glUniform1fARB (u_xofs, (float)xofs);
			Gl.glUniform1fARB (u_yofs, (float)yofs);
			Gl.glUniform1fARB (u_zofs, (float)zofs);
			// The iteration count travels as a float; a fractional parser result such as 127.6 is
			// passed unrounded.
			Gl.glUniform1fARB (u_iter, (float)it);

			// draw a quad
			Gl.glMatrixMode (Gl.GL_MODELVIEW);
			Gl.glLoadIdentity ();

			Gl.glBegin (Gl.GL_QUADS);
			// Corners run from -1 to 1 on both axes, and the t coordinate is flipped, so texture
			// (0,0) lands on the top-left vertex (-1,1).
			Gl.glTexCoord2d (0, 1); Gl.glVertex2d (-1, -1);
			Gl.glTexCoord2d (1, 1); Gl.glVertex2d (1, -1);
			Gl.glTexCoord2d (1, 0); Gl.glVertex2d (1, 1);
			Gl.glTexCoord2d (0, 0); Gl.glVertex2d (-1, 1);
			Gl.glEnd ();

			Gl.glPopMatrix ();

			// back to fixed
			Gl.glUseProgramObjectARB (0);

			Gl.glEnable (Gl.GL_DEPTH_TEST);

			return 0;
		}


		private void InitPixelShader(string name) {
			// load ext
			Tao.OpenGl.GlExtensionLoader.LoadAllExtensions();



			string[] lines_vert = readFile ("data/pixelshaders/"+name+".vertex");
			string[] lines_frag = readFile ("data/pixelshaders/"+name + ".fragment");

			// The fragment shader is compiled and attached first, then the vertex shader, then the
			// program is linked; each stage throws before the next starts.
			p = Tao.OpenGl.Gl.glCreateProgramObjectARB ();



			handle1_frag = Tao.OpenGl.Gl.glCreateShaderObjectARB (Tao.OpenGl.Gl.GL_FRAGMENT_SHADER_ARB);
			int compiled = 0;
			int infoLength = 0;
			int length = lines_frag.Length;


			Tao.OpenGl.Gl.glShaderSourceARB (handle1_frag, length, lines_frag, null);
			Tao.OpenGl.Gl.glCompileShaderARB (handle1_frag);

			Tao.OpenGl.Gl.glGetObjectParameterivARB (handle1_frag, Tao.OpenGl.Gl.GL_OBJECT_COMPILE_STATUS_ARB, out compiled);
			Tao.OpenGl.Gl.glGetObjectParameterivARB (handle1_frag, Tao.OpenGl.Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB, out infoLength);

			// A failed compile prints the log length, the GL log and the source lines with their
			// added terminators, then throws.
			if (compiled == 0) {
				Console.WriteLine ("Log Length:"+infoLength);
				PrintPixelshaderLog (handle1_frag);
				Console.WriteLine ("Program:");
				foreach (string l in lines_frag) {
					Console.WriteLine (l);
				}
				throw new Exception ("fragment shader compile error");
			}

			Tao.OpenGl.Gl.glAttachObjectARB (p, handle1_frag);



			handle1_vert = Tao.OpenGl.Gl.glCreateShaderObjectARB (Tao.OpenGl.Gl.GL_VERTEX_SHADER_ARB);
			length = lines_vert.Length;


			Tao.OpenGl.Gl.glShaderSourceARB (handle1_vert, length, lines_vert, null);
			Tao.OpenGl.Gl.glCompileShaderARB (handle1_vert);

			Tao.OpenGl.Gl.glGetObjectParameterivARB (handle1_vert, Tao.OpenGl.Gl.GL_OBJECT_COMPILE_STATUS_ARB, out compiled);
			Tao.OpenGl.Gl.glGetObjectParameterivARB (handle1_vert, Tao.OpenGl.Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB, out infoLength);
			if (compiled == 0) {
				Console.WriteLine ("Log Length:"+infoLength);
				PrintPixelshaderLog (handle1_vert);
				foreach (string l in lines_vert) {
					Console.WriteLine (l);
				}
				throw new Exception ("Vertex shader compile error");
			}


			Tao.OpenGl.Gl.glAttachObjectARB (p, handle1_vert);




			Tao.OpenGl.Gl.glLinkProgramARB (p);

			// check link status
			int linkStatus;
			Tao.OpenGl.Gl.glGetObjectParameterivARB(p, Tao.OpenGl.Gl.GL_OBJECT_LINK_STATUS_ARB, out linkStatus);
			// The log is printed whatever the link status, so linker warnings also appear on
			// success.
			PrintPixelshaderLog (p);
			if (linkStatus == 0) {
				throw new Exception ("shader link error");
			}

			// These names must match the uniform declarations in the two shader files.
			u_xofs = Tao.OpenGl.Gl.glGetUniformLocationARB (p, "xofs");
			u_yofs = Tao.OpenGl.Gl.glGetUniformLocationARB (p, "yofs");
			u_zofs = Tao.OpenGl.Gl.glGetUniformLocationARB (p, "zofs");
			u_iter = Tao.OpenGl.Gl.glGetUniformLocationARB (p, "iter");


		}

		/// <summary>
		/// Reads and prints the info log of a shader or program object.
		/// </summary>
		private void PrintPixelshaderLog (int handle1) {
			int infoLength;
			Tao.OpenGl.Gl.glGetObjectParameterivARB (handle1, Tao.OpenGl.Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB, out infoLength);
			int length;
			// The buffer must hold infoLength characters, the terminator included, before
			// glGetInfoLogARB writes into it; zero gives an empty log.
			StringBuilder str = new StringBuilder (infoLength);
			Tao.OpenGl.Gl.glGetInfoLogARB (handle1, infoLength, out length, str);
			string infoLog = str.ToString ();
			Console.WriteLine ("GLSL Infolog [" + infoLog+"]");
		}

		/// <summary>
		/// Prints the shading language version, then throws on the first of the three required ARB
		/// extensions the driver does not report.
		/// </summary>
		private void checkShader() {
			Console.WriteLine ("shader language version: "+Tao.OpenGl.Gl.glGetString (Tao.OpenGl.Gl.GL_SHADING_LANGUAGE_VERSION_ARB));

			// check support
			bool supported = Tao.OpenGl.GlExtensionLoader.IsExtensionSupported ("GL_ARB_shading_language_100");
			if (!supported) {throw new Exception("i need GL_ARB_shading_language_100");}
			supported = Tao.OpenGl.GlExtensionLoader.IsExtensionSupported ("GL_ARB_vertex_shader");
			if (!supported) {throw new Exception("i need GL_ARB_vertex_shader");}
			supported = Tao.OpenGl.GlExtensionLoader.IsExtensionSupported ("GL_ARB_fragment_shader");
			if (!supported) {throw new Exception("i need GL_ARB_fragment_shader");}

		}

	}
}
