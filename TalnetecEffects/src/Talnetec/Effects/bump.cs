/*
 * Draws a textured square through a GLSL program built from two shader files, sampling a base
 * texture on unit 0 and a normal texture on unit 1 whose coordinates scroll over time. Init has to
 * run before Draw, because it loads the OpenGL extensions, compiles and links the shaders, and
 * stores the program handle and sampler uniform locations that Draw reads. On every Draw call, the
 * timer parameter is passed into three Parser expressions as variable 0. Their results become
 * texture offsets and a translation.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using Tao.OpenGl;

namespace Talnetec.Effects
{
    using Console = System.Console;
    public class Bump : Effect
    {
        /// <summary>
        /// Program object handle set by InitPixelShader. It stays 0 until Init has run.
        /// </summary>
        int p;
        int handle1_vert;
        int handle1_frag;
        /// <summary>
        /// Sampler uniform locations looked up after linking. Per GL rules they are -1 if the
        /// shader has no active uniform of that name.
        /// </summary>
        int u_texture0;
        int u_texture1;
        /// <summary>
        /// Expressions evaluated with the timer as variable 0. x and y shift the normal texture's
        /// coordinates and also translate the square.
        /// </summary>
        public Parameter x = new Parameter("",typeof(Parser),new Parser("0"));
        public Parameter y = new Parameter("",typeof(Parser),new Parser("0"));
        /// <summary>
        /// Expression giving the vertical offset of the base texture's coordinates.
        /// </summary>
        public Parameter par_yofs = new Parameter("",typeof(Parser),new Parser("0"));
        public Parameter textureNormal = new Parameter("normal texture",typeof(Texture));
        public Parameter textureEnvironment = new Parameter("environment texture",typeof(Texture));
        public Parameter texture = new Parameter("texture",typeof(Texture));
		public Parameter timer = new Parameter("",typeof(double),0.0);
        Texture t1;
        Texture t2;
	    /// <summary>
	    /// Offsets cached from the last Draw for the unit 1 coordinates.
	    /// </summary>
	    double lXofs;
	    double lYofs;
        double yofs;

        public Bump()
        {
            Console.WriteLine("bump constructor called");
        }

        ~Bump()
        {
            Console.WriteLine("deinit called");
        }

        /// <summary>
        /// Reads a text file into an array with one entry per line. An empty file gives an empty
        /// array. StreamReader throws if the file cannot be opened.
        /// </summary>
        private string[] readFile(string filename) {
            ArrayList arl = new ArrayList();
            TextReader textreader = new StreamReader(filename);
            String line;
            while ((line = textreader.ReadLine()) != null)
            {
                // Each line keeps its newline and gets an explicit NUL terminator before it is
                // handed to glShaderSourceARB with a null length array, which reads every string
                // up to its terminator.
                line = line + "\n\0";
                arl.Add(line);
            }
            textreader.Close();
            return (string[]) arl.ToArray(typeof(string)); 
        }

	/// <summary>
	/// Must complete before the first Draw, since Draw binds the program and sets uniforms created
	/// here.
	/// </summary>
	public override void Init(){
	    InitPixelShader();
	}

        public override Object Draw()
        {
            // Both texture parameters must hold Textures, otherwise the Id reads below throw.
            t1 = (Texture) texture.Value; 
            t2 = (Texture) textureNormal.Value; 
            ((Parser)x.Value).SetVar(0,(double)timer.Value);
            ((Parser)y.Value).SetVar(0,(double)timer.Value);
            ((Parser)par_yofs.Value).SetVar(0,(double)timer.Value);
	    lXofs = ((Parser)x.Value).Calculate();
	    lYofs = ((Parser)y.Value).Calculate();
	    yofs = ((Parser)par_yofs.Value).Calculate();
            // Depth testing is off while the square is drawn and switched back on at the end
            // whatever its previous state was.
            Gl.glDisable(Gl.GL_DEPTH_TEST);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
   	    Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_ACCUM_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D,t1.Id);
            Gl.glUseProgramObjectARB(p);
            // glUniform applies to the bound program, so glUseProgramObjectARB has to come before
            // these calls.
            Gl.glUniform1iARB(u_texture0,0);
            Gl.glActiveTextureARB(Gl.GL_TEXTURE0_ARB);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D,t1.Id);
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glUniform1iARB(u_texture1,1);
            Gl.glActiveTextureARB(Gl.GL_TEXTURE1_ARB);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D,t2.Id);
            Gl.glEnable(Gl.GL_TEXTURE_2D);

            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            // Calculate runs again here. With unchanged variables it should give the same values
            // as lXofs and lYofs, so the square moves along with the normal texture's coordinates.
            Gl.glTranslated(((Parser)x.Value).Calculate(),((Parser)y.Value).Calculate(),0);
            // A square from -1 to 1 on both axes. For example, with yofs 0.5 the unit 0 t
            // coordinate goes from 1.5 at the bottom edge to 0.5 at the top. With lXofs 0.25, the
            // unit 1 s coordinate spans 0.25 to 1.25.
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE0_ARB,0.0d,yofs+1);
    	    Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE1_ARB,lXofs,lYofs+1);
            Gl.glVertex2d(-1f,-1f);
            Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE0_ARB,1,yofs+1);
    	    Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE1_ARB,lXofs+1,lYofs+1);
            Gl.glVertex2d(1f,-1f);
            Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE0_ARB,1,yofs);
    	    Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE1_ARB,lXofs+1,lYofs);
            Gl.glVertex2d(1f,1f);
            Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE0_ARB,0.0d,yofs);
    	    Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE1_ARB,lXofs,lYofs);
            Gl.glVertex2d(-1f,1f);
            Gl.glEnd();

            Gl.glPopMatrix();
            // Unbinds the program so later drawing uses the fixed-function pipeline again.
            Gl.glUseProgramObjectARB(0);
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            return 0;
        }

        /// <summary>
        /// Compiles the fragment shader and then the vertex shader, attaches both to p, links, and
        /// caches the sampler locations. A compile or link failure throws after printing
        /// diagnostics.
        /// </summary>
        void InitPixelShader()
        {
            // Extension entry points have to be loaded before any of the ARB shader calls below.
            Tao.OpenGl.GlExtensionLoader.LoadAllExtensions();

            // Paths are relative to the process working directory.
            string[] vert = readFile("data/pixelshaders/bump.vertex");
            string[] frag = readFile("data/pixelshaders/bump.fragment");

            int status;
            int infoLength;

            p = Gl.glCreateProgramObjectARB();

            handle1_frag = Gl.glCreateShaderObjectARB(Gl.GL_FRAGMENT_SHADER);

            int size = frag.Length;
            Gl.glShaderSourceARB(handle1_frag, size, frag, null);
            Gl.glCompileShaderARB(handle1_frag);

            Gl.glGetObjectParameterivARB(handle1_frag,Gl.GL_OBJECT_COMPILE_STATUS_ARB,out status);
            Gl.glGetObjectParameterivARB(handle1_frag,Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB,out infoLength);
            if (status == Gl.GL_FALSE)
            {
                Console.WriteLine("Log Length:" + infoLength);
                PrintPixelshaderLog(handle1_frag);

	            Console.WriteLine("Program:");
                foreach (string st in frag)
                    Console.WriteLine(st);

                throw new Exception("fragment shader compile error");
            }
            Gl.glAttachObjectARB(p, handle1_frag);

            handle1_vert = Gl.glCreateShaderObjectARB(Gl.GL_VERTEX_SHADER);

            size = vert.Length;
            Gl.glShaderSourceARB(handle1_vert, size, vert, null);
            Gl.glCompileShaderARB(handle1_vert);

            Gl.glGetObjectParameterivARB(handle1_vert,Gl.GL_OBJECT_COMPILE_STATUS_ARB,out status);
            Gl.glGetObjectParameterivARB(handle1_vert,Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB,out infoLength);
            if (status == Gl.GL_FALSE)
            {
               Console.WriteLine("Log Length:" + infoLength);
               PrintPixelshaderLog(handle1_vert);

               foreach (string st in vert)
                   Console.WriteLine(st);

               throw new Exception("Vertex shader compile error");
            }
            Gl.glAttachObjectARB(p, handle1_vert);

            // Linking only happens after both shaders have compiled and been attached.
            Gl.glLinkProgramARB(p);

            int linkvar;

            Gl.glGetObjectParameterivARB(p,Gl.GL_OBJECT_LINK_STATUS_ARB,out linkvar);

            // The link log is printed even when linking succeeds.
            PrintPixelshaderLog(p);

            if (linkvar == Gl.GL_FALSE)
            {
               throw new Exception("shader link error");
            }

            // These names must match sampler uniforms declared in the shader sources, otherwise
            // the locations come back as -1.
            u_texture0 = Gl.glGetUniformLocationARB(p, "Texture0");
	        u_texture1 = Gl.glGetUniformLocationARB(p, "Texture1");
        }


        /// <summary>
        /// Prints the info log of a shader or program object, since both are queried through the
        /// same ARB calls.
        /// </summary>
        void PrintPixelshaderLog(int handle1)
        {
            int InfoLogLength;
            Gl.glGetObjectParameterivARB(handle1, Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB,out InfoLogLength);

            int charsWritten;
            // A buffer of InfoLogLength characters for the driver to write into.
            var buffer = new System.Text.StringBuilder(InfoLogLength);
            Gl.glGetInfoLogARB(handle1, InfoLogLength, out charsWritten, buffer);
            Console.WriteLine("GLSL Infolog ["+buffer+"]");
        }

        /// <summary>
        /// Prints the shading language version, then checks three ARB extensions in order. It
        /// throws for the first one that is missing.
        /// </summary>
        void checkShader(){
            Console.WriteLine("shader language version: "+
                                Gl.glGetString(Gl.GL_SHADING_LANGUAGE_VERSION_ARB));

	    bool result = Tao.OpenGl.GlExtensionLoader.IsExtensionSupported("GL_ARB_shading_language_100");
            if(!result)
                throw new Exception("i need GL_ARB_shading_language_100");
	    result = Tao.OpenGl.GlExtensionLoader.IsExtensionSupported("GL_ARB_vertex_shader");
            if(!result)
                throw new Exception("i need GL_ARB_vertex_shader");
	    result = Tao.OpenGl.GlExtensionLoader.IsExtensionSupported("GL_ARB_fragment_shader");
            if(!result)
                throw new Exception("i need GL_ARB_fragment_shader");
	}
    }
}
