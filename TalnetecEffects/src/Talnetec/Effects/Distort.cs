/*
 * Draws a full-screen quad through a GLSL program that reads one texture at coordinates shifted by
 * values taken from a second texture, averaging several such reads spaced around a circle. The
 * constructor compiles and links the program once and caches its uniform locations, so a GL
 * context must be current when the effect is created. Each Draw evaluates the three expression
 * parameters with the timer as variable 0 and uploads them as uniforms. It then binds the input
 * texture to unit 0 and the distortion map to unit 1, and draws the quad. Compile or link failures
 * print the GL info log and throw.
 */
using System;
using System.Collections;
using System.IO;
using Tao.OpenGl;

namespace Talnetec.Effects
{
    using Console = System.Console;
    /// <summary>
    /// Distort is an effect that distorts one image using the contents of another image.
    /// </summary>
    public class Distort : Effect
    {
       
        /// <summary>
        /// For each of blurPasses angles from 0 to about 2π, the shader reads Texture1 at a point
        /// blurRadius away in that direction and takes its red and green channels. It subtracts
        /// them from 0.5, scales the result by distortRadius, and adds it to the Texture0 lookup.
        /// With 7 passes the angle step is 6.28/7≈0.897, giving 7 reads whose sum is divided by 7.
        /// A map value of 0.5 means no shift, and 1.0 with distortRadius 0.5 shifts by -0.25.
        /// </summary>
        private string[] fragmentShaderString = new string[] {
@"uniform sampler2D Texture0;
uniform sampler2D Texture1;

varying vec2 texCoord;
uniform float blurRadius;
uniform float distortRadius;
uniform int blurPasses;


void main(void)
{
   vec4 c = vec4(0.0);
   for (float i = 0.0; i < 2.0*3.14; i += 2.0*3.14/float(blurPasses)) {
      c += texture2D( Texture0, 
         texCoord + 
                    distortRadius*(0.5-vec2(texture2D( Texture1,   texCoord + 
                                           blurRadius*vec2(sin(i),cos(i))
                             )))
                   )   ;
   }
   gl_FragColor = c/float(blurPasses);
}"};

        /// <summary>
        /// sign() snaps each vertex to a ±1 corner, and texCoord maps -1..1 onto 0..1, so vertex
        /// (-1,1) gets texCoord (0,1); the texture coordinates come from the position.
        /// </summary>
        private string[] vertexShaderString = new string[] { @"varying vec2  texCoord;

void main(void)
{
   gl_Position = vec4( gl_Vertex.xy, 0.0, 1.0 );
   gl_Position = sign( gl_Position );
    
   // Texture coordinate for screen aligned (in correct range):
   texCoord = (vec2( gl_Position.x, gl_Position.y ) + vec2( 1.0 ) ) / vec2( 2.0 );
      
}
" };

        /* program object id */
        private int p;
        /* first fragment and vertex shader object id's */
        private int handle1_vert;
        private int handle1_frag;
        /* uniform id's */
        private int u_texture0;
        private int u_texture1;
        private int u_steps;
        private int u_radius;
        private int u_distort;

        /// <summary>
        /// Draw evaluates these three each frame and casts passes to int, so 7.9 becomes 7; passes
        /// must stay at least 1, because the shader divides by it for both its angle step and its
        /// average.
        /// </summary>
        public Parameter passes = new Parameter("# of passes", typeof(Parser), new Parser("7"));
        public Parameter radius = new Parameter("blur radius", typeof(Parser), new Parser("0.5"));
        public Parameter distort = new Parameter("distort radius", typeof(Parser), new Parser("0.5"));
        /// <summary>
        /// Draw casts both values to Texture and binds their Id, so each must hold a Texture before
        /// drawing.
        /// </summary>
        public Parameter textureMap = new Parameter("texture object", typeof(Texture));
        public Parameter distortMap = new Parameter("map used for distortion", typeof(Texture));
        /// <summary>
        /// EffectManager fills this in each frame, and Draw feeds it to every expression.
        /// </summary>
        public Parameter timer = new Parameter("", typeof(double), 0.0);


        public Distort()
		{
			Console.WriteLine("distort constructor called");
			InitPixelShader();
		}
		~Distort()
		{
			Console.WriteLine("deinit called");
		}

        /// <summary>
        /// Returns a file's lines as an array, one shader source string per line.
        /// </summary>
        private string[] readFile(string filename)
        {
            ArrayList st = new ArrayList();
            TextReader r = new StreamReader(filename);
            string line;

            while ((line = r.ReadLine()) != null)
            {
                // Each line keeps its newline and gets a trailing NUL so it can be handed to
                // glShaderSourceARB as a separate source string.
                line += "\n\0";
                st.Add(line);
            }
            r.Close();

            return (string[])st.ToArray(typeof(string));
        }

        /// <summary>
        /// Extensions are loaded first so the ARB entry points exist. The fragment shader is
        /// compiled and attached, then the vertex shader, and the program is linked. Only after a
        /// successful link can uniform locations be queried.
        /// </summary>
        private void InitPixelShader()
        {
            Tao.OpenGl.GlExtensionLoader.LoadAllExtensions();


            /*create a program object */
            p = Gl.glCreateProgramObjectARB();
            /*create a fragment shader object */
            handle1_frag = Gl.glCreateShaderObjectARB(Gl.GL_FRAGMENT_SHADER_ARB);
            /*load the source strings */
            int stringLen = fragmentShaderString.Length; 
            // The whole array is passed as separate source strings; a null length array makes GL
            // read each one as null-terminated.
            Gl.glShaderSourceARB(handle1_frag, stringLen, fragmentShaderString, null);

            /*compile the shader */
            Gl.glCompileShaderARB(handle1_frag);
            /*print compile log. useful for debugging NVIDIA GL Pixel Shaders */
            int success, infoLength;
            Gl.glGetObjectParameterivARB(handle1_frag, Gl.GL_OBJECT_COMPILE_STATUS_ARB, out success);
            Gl.glGetObjectParameterivARB(handle1_frag, Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB, out infoLength);
            if (success == 0)
            {
                Console.WriteLine("Log Length:" + infoLength);
                PrintPixelshaderLog(handle1_frag);
                Console.WriteLine("Program:");
                foreach (String line in fragmentShaderString)
                {
                    Console.WriteLine(line);
                }

                throw new Exception("fragment shader compile error");
            }
            /*attach the shader to the program */
            Gl.glAttachObjectARB(p, handle1_frag);
            /*create a vertex shader object */
            handle1_vert = Gl.glCreateShaderObjectARB(Gl.GL_VERTEX_SHADER_ARB);

            /*load some constant strings
             */
            stringLen = vertexShaderString.Length;
            Gl.glShaderSourceARB(handle1_vert, stringLen, vertexShaderString, null);
            /*cpompile the vertex shader */
            Gl.glCompileShaderARB(handle1_vert);

            /* print compile log */
            Gl.glGetObjectParameterivARB(handle1_vert, Gl.GL_OBJECT_COMPILE_STATUS_ARB, out success);
            Gl.glGetObjectParameterivARB(handle1_vert, Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB, out infoLength);
            if (success == 0)
            {
                Console.WriteLine("Log Length:" + infoLength);
                PrintPixelshaderLog(handle1_vert);
                foreach (String line in vertexShaderString)
                {
                    Console.WriteLine(line);
                }
                throw new Exception("Vertex shader compile error");
            }
            /* attach vertex shaders to this program */
            Gl.glAttachObjectARB(p, handle1_vert);

            /* link the program p */
            Gl.glLinkProgramARB(p);
            /* check the link status of the program p */
            Gl.glGetObjectParameterivARB(p, Gl.GL_OBJECT_LINK_STATUS_ARB, out success);
            // The link log is printed whether or not linking succeeded.
            PrintPixelshaderLog(p);
            if (success == 0)
            {
                throw new Exception("shader link error");
            }
            /* get our uniform vars from pixel shader */
            u_texture0 = Gl.glGetUniformLocationARB(p, "Texture0");            
            u_texture1 = Gl.glGetUniformLocationARB(p, "Texture1");
            // A uniform name the linked program does not use yields -1, and glUniform calls with
            // location -1 are ignored.
            u_steps = Gl.glGetUniformLocationARB(p, "blurPasses");
            u_radius = Gl.glGetUniformLocationARB(p, "blurRadius");
            u_distort = Gl.glGetUniformLocationARB(p, "distortRadius");
      
        }



        /* pring infolog for a pixelshader handle */
        public void PrintPixelshaderLog(int handle1)
        {
            int maxLength;
            // The reported length includes the terminating null, and the StringBuilder capacity is
            // sized from it; the same query works for shader and program handles.
            Gl.glGetObjectParameterivARB(handle1, Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB, out maxLength);
            int length;
            var infolog = new System.Text.StringBuilder(maxLength);
            Gl.glGetInfoLogARB(handle1, maxLength, out length, infolog);

            Console.WriteLine("GLSL Infolog [" + infolog + "]");

        }
        /// <summary>
        /// The program must be in use before the glUniform calls, because they set uniforms on the
        /// current program. The matrix push and pop bracket the quad so the caller's matrix is
        /// restored. Always returns 0.
        /// </summary>
        public override object Draw()
        {
            Texture input = (Texture)textureMap.Value;
 
            (passes.Value as Parser).SetVar(0, (double)timer.Value);
            (radius.Value as Parser).SetVar(0, (double)timer.Value);
            (distort.Value as Parser).SetVar(0, (double)timer.Value );
            int _passes = (int)(passes.Value as Parser).Calculate();
            double _radius = (radius.Value as Parser).Calculate();
            double _distort = (distort.Value as Parser).Calculate();

            Gl.glUseProgramObjectARB(p);
            Gl.glUniform1iARB(u_steps, _passes);
            Gl.glUniform1fARB(u_radius, (float)_radius);
            Gl.glUniform1fARB(u_distort, (float)_distort );            
 

            Gl.glDisable(Gl.GL_DEPTH_TEST);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            // set inputTexture to active texture unit 0
            Gl.glUniform1iARB(u_texture0, 0);
            Gl.glActiveTextureARB(Gl.GL_TEXTURE0);

            Gl.glBindTexture(Gl.GL_TEXTURE_2D, input.Id);
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            // and the distortion map to unit 1
            Gl.glUniform1iARB(u_texture1, 1);
            Gl.glActiveTextureARB(Gl.GL_TEXTURE1);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, ((Texture)distortMap.Value).Id);
            // Unit 0 is made active again so later texture calls target it.
            Gl.glActiveTextureARB(Gl.GL_TEXTURE0);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2d(0, 1); Gl.glVertex2d(-1, -1);
            Gl.glTexCoord2d(1, 1); Gl.glVertex2d(1, -1);
            Gl.glTexCoord2d(1, 0); Gl.glVertex2d(1, 1);
            Gl.glTexCoord2d(0, 0); Gl.glVertex2d(-1, 1);

            Gl.glEnd();
            Gl.glPopMatrix();
            // Unbinding the program returns later drawing to the fixed-function pipeline.
            Gl.glUseProgramObjectARB(0);
            return 0;
        }
    }
}
