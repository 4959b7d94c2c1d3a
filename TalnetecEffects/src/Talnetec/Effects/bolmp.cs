/*
 * Draws a static triangle mesh from bolMpData through a GLSL program built from a vertex file and
 * a fragment file, with three float uniforms and two texture samplers. Init must run first. It
 * loads the extensions, compiles and links the program, resolves the uniform locations into
 * Uniforms, and records the mesh into a display list. Each Draw feeds the timer into the x, y and
 * z parsers and uploads their results. It then binds the environment texture to unit 0 and the
 * base texture to unit 1, and replays the list. Compile, link or uniform lookup failures throw out
 * of Init.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Tao.OpenGl;


using Texture = Talnetec.Texture;

namespace Talnetec.Effects
{
	using Console = System.Console;
	public class bolmp : Talnetec.Effect
	{
		/// <summary>
		/// p is the linked program object and the two handles are its shader objects, all set by
		/// InitPixelShader.
		/// </summary>
		int p,handle1_vert,handle1_frag;
		/// <summary>
		/// The constructor seeds each name with -1, and InitPixelShader replaces it with a real
		/// location, so every key here must be an active uniform in the shader.
		/// </summary>
		Dictionary<string,int> Uniforms;
		
		/// <summary>
		/// Recorded once in Init and replayed by every Draw.
		/// </summary>
		public int DisplayList;

		/// <summary>
		/// In Draw, variable 0 of each parser receives the timer, and its calculated result is sent
		/// as the matching float uniform.
		/// </summary>
		public Parameter x = new Parameter("", typeof(Parser), new Parser("0"));
		public Parameter y = new Parameter("", typeof(Parser), new Parser("0"));
		public Parameter z = new Parameter("", typeof(Parser), new Parser("0"));
	
		public Parameter baseMap = new Parameter("texture object", typeof(Texture));
		public Parameter environmentMap = new Parameter("texture object", typeof(Texture));

		/// <summary>
		/// Draw unboxes this with a double cast, so the value must stay a double.
		/// </summary>
		public Parameter timer = new Parameter("", typeof(double), 0.0);
		
		public bolmp()
		{
			Console.WriteLine("bolmp constructor called");
			Uniforms = new Dictionary<string, int>();
			
			Uniforms["x"] = -1;
			Uniforms["y"] = -1;
			Uniforms["z"] = -1;
			
			Uniforms["baseMap"] = -1;
			Uniforms["environmentMap"] = -1;
		}
		
		~bolmp()
		{
			Console.WriteLine("deinit called");
		}
		
		/// <summary>
		/// Returns one array element per source line, as glShaderSourceARB expects; StreamReader
		/// throws if the file is missing.
		/// </summary>
		string[] readFile(string filename)
		{
			List<string> buffer = new List<string>();
			TextReader tr = new StreamReader(filename);
			string line;
			while ((line = tr.ReadLine()) != null)
			{
				// Each line keeps its newline and gets a trailing NUL so the GL source array reads
				// each entry as a terminated string when the length array passed is null.
				line = line + "\n\0";
				buffer.Add(line);
			}
			tr.Close();
			return buffer.ToArray();
		}

		/// <summary>
		/// Shader setup comes first because it loads the extensions the ARB calls depend on.
		/// </summary>
		public override void Init ()
		{
			InitPixelShader("bolmp");
			
			DisplayList = Gl.glGenLists(1);
			Gl.glNewList(DisplayList, Gl.GL_COMPILE);
			buildDisplayList();
			Gl.glEndList();		
		}
		
		/// <summary>
		/// facesv and facest hold 1-based indices, hence the subtractions. facesv indexes both
		/// normals and vertices, and facest indexes texcoords. Length/3 is the face count with
		/// three columns per row, so a 12-element array gives 4 triangles.
		/// </summary>
		void buildDisplayList()
		{
			Gl.glColor4d(1.0,1.0,0.0,0.5);
			Gl.glBegin(Gl.GL_TRIANGLES);
			Gl.glColor4d(0.0,1.0,0.0,0.5);
			for (int i=0; i<bolMpData.facesv.Length/3; i++)
			{
				int n1 = bolMpData.facesv[i,0] - 1;
				int n2 = bolMpData.facesv[i,1] - 1;
				int n3 = bolMpData.facesv[i,2] - 1;
				
				int t1 = bolMpData.facest[i,0] - 1;
				int t2 = bolMpData.facest[i,1] - 1;
				int t3 = bolMpData.facest[i,2] - 1;
				
				Gl.glNormal3d(bolMpData.normals[n1,0],bolMpData.normals[n1,1],bolMpData.normals[n1,2]);
				Gl.glTexCoord2d(bolMpData.texcoords[t1,0],bolMpData.texcoords[t1,1]);
				Gl.glVertex3d(bolMpData.vertices[n1,0],bolMpData.vertices[n1,1],bolMpData.vertices[n1,2]);
				
				Gl.glNormal3d(bolMpData.normals[n2,0],bolMpData.normals[n2,1],bolMpData.normals[n2,2]);
				Gl.glTexCoord2d(bolMpData.texcoords[t2,0],bolMpData.texcoords[t2,1]);
				Gl.glVertex3d(bolMpData.vertices[n2,0],bolMpData.vertices[n2,1],bolMpData.vertices[n2,2]);
				
				Gl.glNormal3d(bolMpData.normals[n3,0],bolMpData.normals[n3,1],bolMpData.normals[n3,2]);
				Gl.glTexCoord2d(bolMpData.texcoords[t3,0],bolMpData.texcoords[t3,1]);
				Gl.glVertex3d(bolMpData.vertices[n3,0],bolMpData.vertices[n3,1],bolMpData.vertices[n3,2]);
			}
			Gl.glEnd();
		}

		/// <summary>
		/// Parser variables are set before Calculate so each uniform reflects the current timer.
		/// </summary>
		public override object Draw ()
		{	
			Texture tenv = (Texture)environmentMap.Value;
			Texture tbase = (Texture)baseMap.Value;
			
			((Parser)x.Value).SetVar(0,(double)timer.Value);
			((Parser)y.Value).SetVar(0,(double)timer.Value);
			((Parser)z.Value).SetVar(0,(double)timer.Value);
			
			
			// glUniform calls apply to the program currently in use, so it is bound before them.
			Gl.glUseProgramObjectARB(p);
			Gl.glUniform1fARB(Uniforms["x"], (float)((Parser)x.Value).Calculate() );
			Gl.glUniform1fARB(Uniforms["y"], (float)((Parser)y.Value).Calculate() );
			Gl.glUniform1fARB(Uniforms["z"], (float)((Parser)z.Value).Calculate() );
			
			// These sampler values match the texture units bound below: environmentMap reads unit
			// 0 and baseMap reads unit 1.
			Gl.glUniform1iARB(Uniforms["environmentMap"],0);
			Gl.glUniform1iARB(Uniforms["baseMap"],1);
			
			
			///draw the model

			Gl.glEnable(Gl.GL_DEPTH_TEST);
			// Push and pop keep the caller's matrix intact around the identity load and
			// translation.
			Gl.glPushMatrix();
			
			Gl.glLoadIdentity();
			Glu.gluPerspective(260,1.0,.01,666.0);
			Gl.glActiveTextureARB(Gl.GL_TEXTURE0_ARB);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, tenv.Id);
			Gl.glDisable(Gl.GL_TEXTURE_2D);
			Gl.glActiveTextureARB(Gl.GL_TEXTURE1_ARB);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, tbase.Id);
			Gl.glDisable(Gl.GL_TEXTURE_2D);
			
			Gl.glDisable(Gl.GL_BLEND);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
			
			// Moves the model 85 units along negative z before replaying the list.
			Gl.glTranslated(0.0,0.0,-85.0);
			Gl.glCallList(DisplayList);
			Gl.glPopMatrix();
			
			// Unbinding the program returns later drawing to the fixed-function pipeline.
			Gl.glUseProgramObjectARB(0);
			return 0;
		}
		
		/// <summary>
		/// Compiles the fragment shader and then the vertex shader, attaching each only after it
		/// compiles. It then links and fetches the uniform locations. A failed compile prints the
		/// log and the source before throwing.
		/// </summary>
		void InitPixelShader(string name)
		{
			Tao.OpenGl.GlExtensionLoader.LoadAllExtensions();

			///load shaders
			var vertexProgram = readFile("data/pixelshaders/" + name + ".vertex");
			var fragmentProgram = readFile("data/pixelshaders/" + name + ".fragment");
			
			p = Gl.glCreateProgramObjectARB();
			handle1_frag = Gl.glCreateShaderObjectARB(Gl.GL_FRAGMENT_SHADER);
			// With a null length array, each entry is read up to its trailing NUL.
			int programsize = fragmentProgram.Length;
			Gl.glShaderSourceARB(handle1_frag, programsize, fragmentProgram, null);
			Gl.glCompileShaderARB(handle1_frag);
			int compiled, loglen;
			Gl.glGetObjectParameterivARB(handle1_frag, Gl.GL_OBJECT_COMPILE_STATUS_ARB, out compiled);
			Gl.glGetObjectParameterivARB(handle1_frag, Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB, out loglen);
			if (compiled == 0)
			{
				Console.WriteLine("Log Length:" + loglen);
				PrintPixelshaderLog(handle1_frag);
				
				Console.WriteLine("Program:");
				foreach(string line in fragmentProgram)
				{
					Console.WriteLine(line);
				}	
				throw new Exception("fragment shader compile error");
			}

			Gl.glAttachObjectARB(p, handle1_frag);
			
			
			
			handle1_vert = Gl.glCreateShaderObjectARB(Gl.GL_VERTEX_SHADER);
			programsize = vertexProgram.Length;
			Gl.glShaderSourceARB(handle1_vert, programsize, vertexProgram, null);
			Gl.glCompileShaderARB(handle1_vert);

			Gl.glGetObjectParameterivARB(handle1_vert, Gl.GL_OBJECT_COMPILE_STATUS_ARB, out compiled);
			Gl.glGetObjectParameterivARB(handle1_vert, Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB, out loglen);
			if (compiled == 0)
			{
				Console.WriteLine("Log Length:" + loglen);
				PrintPixelshaderLog(handle1_vert);
				
				foreach(string line in vertexProgram)
				{
					Console.WriteLine(line);
				}	
				throw new Exception("Vertex shader compile error");
			}
			
			Gl.glAttachObjectARB(p, handle1_vert);
			
			Gl.glLinkProgramARB(p);
			int linkstatus;
			Gl.glGetObjectParameterivARB(p, Gl.GL_OBJECT_LINK_STATUS_ARB, out linkstatus);
			// The log is printed whether or not the link succeeded.
			PrintPixelshaderLog(p);
			
			if (linkstatus == 0)
			{
				throw new Exception("shader link error");
			}

			///get the ids for the uniform variables
			var keys = new List<string>();
			// Keys are copied first because assigning Uniforms[key] while enumerating Keys would
			// invalidate the enumerator.
			foreach(string key in Uniforms.Keys)
			{
				keys.Add(key);
			}
			
			foreach(string key in keys)
			{
				int id = Gl.glGetUniformLocationARB(p,key);
				// A result of -1 means the name is not an active uniform, for instance one
				// declared but unused and removed by the GLSL compiler.
				if (id == -1)
				{
					throw new Exception("error getting uniform id : " + key);
				}
				Uniforms[key] = id;
			}		
		}

		/// <summary>
		/// Works for shader and program objects alike, sizing the buffer from the reported log
		/// length.
		/// </summary>
		void PrintPixelshaderLog(int handle1)
		{
			int len;
			Gl.glGetObjectParameterivARB(handle1, Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB, out len);
			int charsWritten;
			// A buffer of len characters for the log to be written into.
			var log = new System.Text.StringBuilder(len);
			Gl.glGetInfoLogARB(handle1,len, out charsWritten, log);
			Console.WriteLine("GLSL Infolog ["+log+"]");
		}
		
		/// <summary>
		/// Prints the GLSL version and throws if any of the three listed ARB extensions is
		/// unsupported.
		/// </summary>
		void checkShader()
		{
			string shaderversion = Gl.glGetString (Gl.GL_SHADING_LANGUAGE_VERSION_ARB);
			Console.WriteLine("shader language version: " + shaderversion);
			
			///check for the extensions needed
			if ( Tao.OpenGl.GlExtensionLoader.IsExtensionSupported("GL_ARB_shading_language_100") == false)
			{ throw new Exception("i need GL_ARB_shading_language_100"); }
			
			if ( Tao.OpenGl.GlExtensionLoader.IsExtensionSupported("GL_ARB_vertex_shader") == false)
			{ throw new Exception("i need GL_ARB_vertex_shader"); }
			
			if ( Tao.OpenGl.GlExtensionLoader.IsExtensionSupported("GL_ARB_fragment_shader") == false)
			{ throw new Exception("i need GL_ARB_fragment_shader"); }
		}
	}
}
