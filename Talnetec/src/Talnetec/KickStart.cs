using System;
using System.Globalization;
using System.Threading;
using Tao.OpenGl;
using Tao.Sdl;

namespace Talnetec {
	/// <summary>
	/// main program..
	/// </summary>
	public class KickStart
	{
		public static Texture Background;
		public static Texture Spinner;
		public static bool loadingFinished;
		public static double Progress = 0;
		
		/// <summary>
		/// Runs on every console write during loading, so each log line redraws the loading screen
		/// and moves the bar.
		/// </summary>
		public static void DrawLoadingScreen(object sender, Talnetec.Console.WroteEventArgs e) {
			
			// save the attributes
			Gl.glPushAttrib(Gl.GL_ALL_ATTRIB_BITS);
			
			// save the matrix
			Gl.glPushMatrix();
			
			// draw the image
			Background.Bind();
			
			Gl.glEnable(Gl.GL_TEXTURE_2D);		
			
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2d(0.0, 0.0); Gl.glVertex2d(-1.0,-1.0);
				Gl.glTexCoord2d(1.0, 0.0); Gl.glVertex2d( 1.0,-1.0);
				Gl.glTexCoord2d(1.0, 1.0); Gl.glVertex2d( 1.0, 1.0);
				Gl.glTexCoord2d(0.0, 1.0); Gl.glVertex2d(-1.0, 1.0);
			Gl.glEnd();
				
			// draw the spinner
			Spinner.Bind();
			
			Gl.glDisable(Gl.GL_TEXTURE_2D);		
			Gl.glEnable(Gl.GL_BLEND);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);   
				
			Gl.glBegin(Gl.GL_QUADS);
			
			double startX = 0.7;
			// Bar end bounces: Progress 0 gives -0.7, 125 gives 0.7, 250 back to -0.7, so it
			// sweeps in a triangle wave, again every 250.
			double endX   = (1 - Math.Abs(((Progress % 250) /250)*2 - 1)) * 2 * startX - startX;
			
			// background
			Gl.glColor4d(0.8862745098039215, 0.7215686274509804, 0.19607843137254902, 0.3);
			Gl.glTexCoord2d(0.0, 0.0); Gl.glVertex2d(-startX - 0.01, -0.49);
			Gl.glTexCoord2d(1.0, 0.0); Gl.glVertex2d( startX + 0.01, -0.49);
			Gl.glTexCoord2d(1.0, 1.0); Gl.glVertex2d( startX + 0.01, -0.61);
			Gl.glTexCoord2d(0.0, 1.0); Gl.glVertex2d(-startX - 0.01, -0.61);
			
			// spinner
			Gl.glColor4d(0.8862745098039215, 0.7215686274509804, 0.19607843137254902, 0.7);
			Gl.glTexCoord2d(0.0, 0.0); Gl.glVertex2d(-startX, -0.5);
			Gl.glTexCoord2d(1.0, 0.0); Gl.glVertex2d( endX,   -0.5);
			Gl.glTexCoord2d(1.0, 1.0); Gl.glVertex2d( endX,  -0.6);
			Gl.glTexCoord2d(0.0, 1.0); Gl.glVertex2d(-startX,  -0.6);
			Gl.glEnd();

			Gl.glPopMatrix();
			// Each redraw adds 0.1, so one full sweep takes 2500 console writes.
			Progress += 0.1;
		
			Sdl.SDL_GL_SwapBuffers();

			// restore the attributes
			Gl.glPopAttrib();
		}
		
		public static void Main(String[] arguments)
		{
			System.Console.WriteLine("setting culture to neutral, fuck billy with his locales...");
			// Invariant culture keeps number parsing of the XML, such as 1.5 in start times,
			// independent of the system locale.
			System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			//echo commandline args..
			foreach (string s in arguments) {
				System.Console.WriteLine("command dingetje "+s);
			}
			Core.Init();
			
			//check if multitexture is present
			if(!Tao.OpenGl.GlExtensionLoader.IsExtensionSupported("GL_ARB_multitexture")){
				throw new System.Exception("i need multitexture support, buy a voodoo2 or something");
			}
			Tao.OpenGl.GlExtensionLoader.LoadExtension(null,"GL_ARB_multitexture",false);
			
			// setup the whole loading screen stuff
			Background = TextureManager.LoadTexture("loadingScreen",Core.Configuration.LoadingImage);
			Spinner    = TextureManager.LoadTexture("loadingScreen","data/loadingSpinner.png");
			// Hooked only while the script loads; removed before playback so logging no longer
			// draws the loading screen.
			Console.GeneralWroteEvent += new Console.WroteEventHandler(DrawLoadingScreen);
			
			// now load the music and script
			Script sc = new Script();
			sc.effectManager=Core.EffectManager;
			sc.LoadXml("data/script.xml");
			
			// Music is started after everything is loaded so playback time starts at zero when the
			// demo begins.
			Core.EffectManager.ResetTimer();
			Core.Music.Play("data/demo.ogg");
			
			// exit the loading screen peek 
			Console.GeneralWroteEvent -= new Console.WroteEventHandler(DrawLoadingScreen);
			
			Core.Video.Play(sc.effectManager);
			Core.Music.Stop();
			// The effects are let go and finalized here, while the console can still take their
			// last words.
			Core.EffectManager.Effects.Clear();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			TextureManager.DestroyAllTextures();
			Sdl.SDL_Quit();
			
		}
	}
}
