/*
 * Draws a texture as a full-screen quad through a GLSL blur program built from two shader files
 * with the ARB shader-object extensions. Init must run before Draw: InitPixelShader loads the
 * extensions, reads both sources through readFile, compiles and attaches them to program p, links
 * it and looks up the two uniform locations that Draw fills. Each Draw evaluates the radius
 * expression with the timer value as variable 0, passes the result as the "bf" uniform, binds the
 * texture to unit 0 and draws the quad with depth testing off. A compile or link failure prints
 * the info log and throws.
 */
using System;
using System.Collections;
using Tao.OpenGl;


namespace Talnetec.Effects{
using Console = System.Console;
public class BlurPixelshaded : Effect
{
	private Texture t;
	int p;
	
	//vertexprogram
	int handle1_vert;
	//fragmentprogram
	int handle1_frag;
	
	/// <summary>
	/// Uniform locations set by InitPixelShader; Draw writes them only while program p is in use,
	/// since glUniform calls act on the current program.
	/// </summary>
	int u_texture0;	
	int u_bf;
	
	/// <summary>
	/// An expression, not a plain number; with the default "0.1" Draw yields 0.1 whatever the timer
	/// is.
	/// </summary>
	public Parameter radius = new Parameter("radius van de blur (0..1)",typeof(Parser),new Parser("0.1"));
	public Parameter texture = new Parameter("texture",typeof(Texture));
	public Parameter timer = new Parameter("",typeof(double),0.0);

public BlurPixelshaded()
{
	Console.WriteLine("blur constructor called");
}




~BlurPixelshaded()
{
	Console.WriteLine ("deinit called");	
}


/// <summary>
/// Returns one array entry per source line, so the array length is the string count given to
/// glShaderSourceARB. A missing file makes the StreamReader constructor throw.
/// </summary>
private string[] readFile(string filename)
{
  
         ArrayList shader_source = new ArrayList();
         System.IO.TextReader tr = new System.IO.StreamReader(filename);
         string line;

         while ((line = tr.ReadLine()) != null)
         {
             // Each line keeps its newline, so a // comment or # line ends with it, and gets a
             // terminating '\0' so every string passed to glShaderSourceARB with a null length
             // array is read up to it.
             line += "\n\0";
             shader_source.Add(line);
         }
         tr.Close();
         
         // The typed string[] is needed because glShaderSourceARB takes a string array, not an
         // ArrayList.
         return (string[]) shader_source.ToArray(typeof(string));
}

public override void Init()
{
	InitPixelShader();
}

public override object Draw()
{

	
	t = (Texture)texture.Value;
	
	
	//radius parameter verwerken
	Parser radius_parser = (Parser)radius.Value;
	//timer parameter instellen
	radius_parser.SetVar(0,(double)timer.Value);
	double blur_radius = radius_parser.Calculate();
	
	
	// Depth testing is switched off so the quad is not rejected by the depth buffer, and it is
	// switched back on at the end.
	Gl.glDisable(Gl.GL_DEPTH_TEST);
	// The matrix pushed here is restored by glPopMatrix after the quad is drawn.
	Gl.glPushMatrix();
	Gl.glLoadIdentity();
	
	

	    Gl.glBindTexture(Gl.GL_TEXTURE_2D,t.Id);
	
	Gl.glUseProgramObjectARB(p);
  	Gl.glUniform1fARB ( u_bf,(float)blur_radius );
	
	// Sampler T0 reads unit 0, which matches the GL_TEXTURE0 unit activated next.
	Gl.glUniform1iARB ( u_texture0,0);
	
	Gl.glActiveTextureARB(Gl.GL_TEXTURE0);
    	Gl.glBindTexture(Gl.GL_TEXTURE_2D,t.Id);
    	Gl.glEnable(Gl.GL_TEXTURE_2D);
 	
 	

	Gl.glMatrixMode ( Gl.GL_MODELVIEW );
	Gl.glLoadIdentity();
	// Corners run from -1 to 1 on both axes, and the t coordinate is inverted: vertex (-1,-1) gets
	// (0,1) and vertex (-1,1) gets (0,0), so the image is flipped vertically.
	Gl.glBegin ( Gl.GL_QUADS );
	
	  Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE0, 0, 1);
          Gl.glVertex2d(-1, -1);
          Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE0, 1, 1);
          Gl.glVertex2d(1, -1);
          Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE0, 1, 0);
          Gl.glVertex2d(1, 1);
          Gl.glMultiTexCoord2dARB(Gl.GL_TEXTURE0, 0, 0);
          Gl.glVertex2d(-1, 1);
	
	Gl.glEnd();
	
	Gl.glPopMatrix();
	
	// Unbinding the program returns later drawing to fixed-function rendering.
	Gl.glUseProgramObjectARB(0);
	
	  Gl.glEnable (Gl.GL_DEPTH_TEST);

	
	return 0;
}

private void InitPixelShader()
{
// Extension entry points must be loaded before any ARB shader call below.
Tao.OpenGl.GlExtensionLoader.LoadAllExtensions();

string[] vert_src=readFile("data/pixelshaders/blur.vertex");
		string[] frag_src=readFile("data/pixelshaders/blur.fragment");

     p  = Gl.glCreateProgramObjectARB();



         //frag
        handle1_frag = Gl.glCreateShaderObjectARB (Gl.GL_FRAGMENT_SHADER_ARB);
         int  IsCompiled, maxLength;
         int length = frag_src.Length;
         Gl.glShaderSourceARB (handle1_frag,length, frag_src, null  );
         Gl.glCompileShaderARB (handle1_frag);
         Gl.glGetObjectParameterivARB (handle1_frag, Gl.GL_OBJECT_COMPILE_STATUS_ARB, out IsCompiled);
         Gl.glGetObjectParameterivARB (handle1_frag, Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB, out maxLength);
         if(IsCompiled == 0)
         {
             Console.WriteLine("Log Length:" + maxLength);
             PrintPixelshaderLog(handle1_frag);
             Console.WriteLine("Program:");
             foreach (string  line in frag_src )
             {
             	Console.WriteLine(line);
             } 
             throw new Exception("fragment shader compile error");
         }
         Gl.glAttachObjectARB  ( p ,handle1_frag);
         
         

         
         
         //vertex
        handle1_vert = Gl.glCreateShaderObjectARB (Gl.GL_VERTEX_SHADER_ARB);
         length = vert_src.Length;
         Gl.glShaderSourceARB (handle1_vert,length, vert_src,null );
         Gl.glCompileShaderARB ( handle1_vert);
         Gl.glGetObjectParameterivARB (handle1_vert, Gl.GL_OBJECT_COMPILE_STATUS_ARB, out IsCompiled);
         Gl.glGetObjectParameterivARB (handle1_vert, Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB, out maxLength);
         if(IsCompiled == 0)
         {
             Console.WriteLine("Log Length:" + maxLength);
             PrintPixelshaderLog(handle1_vert);
             foreach (string  line in vert_src )
             	Console.WriteLine(line);  

             throw new Exception("Vertex shader compile error");
		}
         Gl.glAttachObjectARB  ( p ,handle1_vert);
         
         // Linking comes only after both shaders compiled and were attached.
         Gl.glLinkProgramARB  ( p );
         
         
         int  IsLinked;
         Gl.glGetObjectParameterivARB (p, Gl.GL_OBJECT_LINK_STATUS_ARB, out IsLinked);
         // The log is printed whether or not the link succeeded.
         PrintPixelshaderLog(p);
         if(IsLinked == 0)
         {
             throw new Exception("shader link error");
         }

         // Names must match uniforms in the shader files; an unknown name gives -1, and GL ignores
         // uniform writes to -1.
         u_texture0 = Gl.glGetUniformLocationARB (p, "T0");
         u_bf = Gl.glGetUniformLocationARB (p, "bf");
}

/// <summary>
/// Takes a shader or program handle; both have an info log read the same way.
/// </summary>
private void PrintPixelshaderLog(int handle1)
{

         int length=0;
         
         Gl.glGetObjectParameterivARB (handle1, Gl.GL_OBJECT_INFO_LOG_LENGTH_ARB, out length );
         int chars_written;
         
         // The info log needs a buffer of length characters for glGetInfoLogARB to fill.
         var info_log = new System.Text.StringBuilder(length);
         Gl.glGetInfoLogARB ( handle1, length, out chars_written, info_log );

         Console.WriteLine("GLSL Infolog [" + info_log + "]");

}



/// <summary>
/// Throws on the first of the three required extensions that is not supported.
/// </summary>
private void checkShader()
{

	Console.WriteLine("shader language version: " + Gl.glGetString( Gl.GL_SHADING_LANGUAGE_VERSION_ARB ) );

	bool b=GlExtensionLoader.IsExtensionSupported("GL_ARB_shading_language_100");
	if(!b)
		throw new Exception("i need GL_ARB_shading_language_100");

	b=GlExtensionLoader.IsExtensionSupported("GL_ARB_vertex_shader");
	if(!b)
		throw new Exception("i need GL_ARB_vertex_shader");

	b=GlExtensionLoader.IsExtensionSupported("GL_ARB_fragment_shader");
	if(!b)
		throw new Exception("i need GL_ARB_fragment_shader");




}



}

}
