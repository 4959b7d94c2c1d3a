/*
 * Provides an SDL and OpenGL window and the frame loop that drives the effects. Video keeps size,
 * title and flags, and passes size and title changes to virtual hooks that Video_sdl fills with
 * SDL calls. Play stores an EffectManager and calls Display. In Video_sdl, Display loops, polling
 * input, sending keys to KeyBoard and seek keys to Music, updating music samples and drawing one
 * frame per pass, until Quit is set or the music's Einde returns true.
 */
using System;
using Tao.Sdl;
using Tao.OpenGl;

namespace Talnetec {
	public class Video {
		Console console;
		public bool Quit;
		public bool FullScreen = false;
		public bool MotionBlur = false;
		public int Counter = 10;

		public int width;
		public int height;
		public string title;

		/// <summary>
		/// Setting an equal value skips resize. A changed value calls resize at once, even if the
		/// other dimension is not yet set.
		/// </summary>
		public int Width {
			set{
				if(width!=value){
					width = value;
					resize();
				}
			}
			get {
				return this.width;
			}
		}

		public int Height {
			set{
				if(height!=value){
					height = value;
					resize();
				}
			}
			get {
				return this.height;
			}
		}

		public String Title {
			set {
				this.title = value;
				setTitle (value);
			}
			get {
				return this.title;
			}
		}

		virtual public void setTitle(string title){
		}

		public DateTime lastDrawn = DateTime.Now;
		public EffectManager effectManager;
		public double fps;
		public Core Core;

		/// <summary>
		/// Each instance subscribes to the static KeyBoard.KeyDown event, so it logs every key
		/// pressed.
		/// </summary>
		public Video () {
			console = new Console ();
			console.WriteLine ("initing video");
			KeyBoard.KeyDown += new KeyBoard.KeyEventHandler (KeyDownEventHandler);
		}

		public void KeyDownEventHandler (object sender, KeyBoard.KeyEventArgs kea){
			console.WriteLine (Title+" event fired "+kea.Key);
		}

		public void Initialize() {
			Gl.glClearColor(0, 0, 0, 0);
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
			// Maps x and y to 0..1. Video_sdl.resize loads identity into the projection, so this
			// mapping lasts only until the next resize.
			Gl.glOrtho(0.0, 1.0, 0.0, 1.0, -1.0, 1.0);
			Gl.glShadeModel(Gl.GL_SMOOTH);
			Gl.glClearDepth(1.0f);
			Gl.glEnable(Gl.GL_DEPTH_TEST);
			Gl.glDepthFunc(Gl.GL_LEQUAL);
			Gl.glHint(Gl.GL_PERSPECTIVE_CORRECTION_HINT, Gl.GL_NICEST);
		}

		public virtual void Display() {}
		public virtual void Init(){}

		/// <summary>
		/// Unlike the property setters, this sets both fields and then always calls resize, even
		/// when neither value changed.
		/// </summary>
		public void Resize(int _width, int _height) {
			width = _width;
			height = _height;
			resize ();
		}

		public virtual void resize() {	
		}

		/// <summary>
		/// effectManager must be stored before Display runs, because Display's loop draws through
		/// it. In Video_sdl this call blocks until the loop ends.
		/// </summary>
		public void Play(EffectManager effectManager) {
			this.effectManager = effectManager;
			Display();
		}

		public override string ToString() {
			return 
				"width\t: " + Width + "\n" +
				"height\t: " + Height + "\n" +
				"fullscreen\t: " + FullScreen + "\n" +
				"MotionBlur\t: " + MotionBlur + "\n" +
				"title\t: " + Title + "\n";
		}

	}

	public class Video_sdl : Video {
		private static string glVersion;
		private static string vendor;
		private static string videoCard;
		public Video_sdl() {
			Sdl.SDL_Init(Sdl.SDL_INIT_VIDEO);
			// A 640x480 window exists before any size is configured. Init or a later size change
			// replaces it through resize.
			Sdl.SDL_SetVideoMode(640, 480, 0, Sdl.SDL_OPENGL | Sdl.SDL_RESIZABLE);
		}
		
		public override void setTitle (string title)
		{
			Sdl.SDL_WM_SetCaption(title, null);
		}

		public override void Init ()
		{
			System.Console.WriteLine ("video init called");
			resize ();
		}

		public override void resize() {
			// Configuration sets width and height one by one: no mode is set while one is still 0.
			if (Width == 0 || Height == 0) return;
			System.Console.WriteLine("resizing to "+Width+"x"+Height);
			int flags = Sdl.SDL_OPENGL | Sdl.SDL_DOUBLEBUF | Sdl.SDL_RESIZABLE;
			if (FullScreen) flags = flags | Sdl.SDL_FULLSCREEN;
			Sdl.SDL_SetVideoMode(Width, Height, 0, flags); 
				  
			Sdl.SDL_ShowCursor(Sdl.SDL_DISABLE);
			
				  // These strings are read after SDL_SetVideoMode has set up the OpenGL mode.
				  glVersion = Gl.glGetString(Gl.GL_VERSION); 
			videoCard = Gl.glGetString(Gl.GL_RENDERER); 
			vendor 	  = Gl.glGetString(Gl.GL_VENDOR);
			
			System.Console.WriteLine("GL_VERSION:"+glVersion); 
			System.Console.WriteLine("GL_RENDERER:"+videoCard); 
			System.Console.WriteLine("GL_VENDOR:"+vendor);
						
			Gl.glViewport(0, 0, Width, Height);
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glLoadIdentity();
		}
		
		public override void Display() {
			while (!Quit) {
				Sdl.SDL_Event evt;
				while (Sdl.SDL_PollEvent(out evt) != 0) {
					switch (evt.type) {
					case Sdl.SDL_QUIT:
						System.Console.WriteLine("user wants to escape");
						Quit = true;
						break;

					case Sdl.SDL_VIDEORESIZE:
	    				System.Console.WriteLine("user wants to resize");
						Resize(evt.resize.w, evt.resize.h);
	    				break;

					case Sdl.SDL_KEYDOWN:

						// Setting Quit does not stop this frame: seeks, forwarding and drawing still
						// run, and the loop ends at its next check.
						if (evt.key.keysym.sym == Sdl.SDLK_ESCAPE) {
							Quit = true;
						}

						switch(evt.key.keysym.sym){
						case Sdl.SDLK_a:
							Music.Seek(1);
							System.Console.WriteLine("seek -1");
							break;
						case Sdl.SDLK_s:
							Music.Seek(-1);
							System.Console.WriteLine("seek +1");
							break;

						case Sdl.SDLK_z:
							Music.Seek(10);
							System.Console.WriteLine("seek -10");
							break;
						case Sdl.SDLK_x:
							Music.Seek(-10);
							System.Console.WriteLine("seek +10");
							break;

						case Sdl.SDLK_y:
							break;
						}
						// Every key-down event reaches KeyBoard, including Escape and the seek
						// keys. The SDL key symbol is passed cast to char.
						KeyBoard.KeyPressed((char)evt.key.keysym.sym);
						break;
					case Sdl.SDL_KEYUP:
						break;
					case Sdl.SDL_MOUSEMOTION:
						break;
					case Sdl.SDL_MOUSEBUTTONDOWN:
						break;
					case Sdl.SDL_MOUSEBUTTONUP:
						break;
					default:
					break;
					}
				}
			  	
				Talnetec.Core.Music.UpdateSamples();
				// When the music reports its end, the method returns at once and skips the draw
				// and buffer swap for this pass.
				if (Core.Music.Einde()) {
					return;
				}

				// Counter is passed unchanged every frame. It stays 10 unless set elsewhere.
				effectManager.Draw(Counter);

				Gl.glFlush();
				Sdl.SDL_GL_SwapBuffers();
			}
		}
	}	
}
