/*
 * Keeps the effects that make up the show, the registry of effect classes found in plugin
 * assemblies, and the per-frame rendering. LoadModule or LoadAllModules registers Effect
 * subclasses by class name, and CreateEffect instantiates them. Draw(float) renders each frame:
 * visible effects with a render target are drawn first, grouped by target texture and copied into
 * it, then visible effects without one are drawn to the screen. Music.Pos drives which effects
 * show and their timer value.
 */
using System;
using Tao.OpenGl;
using Talnetec;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace Talnetec{

	public class EffectManager{
        Console console;
		public List<Effect> Effects;


        /// <summary>
        /// Maps a class name (Type.Name, without namespace) to its Effect subclass; LoadModule
        /// fills it and CreateEffect reads it.
        /// </summary>
        private Dictionary<string, Type> effect_types;
		
        public Dictionary<int, string> GlErrors;
        
        public Video Video;
        
        public EffectManager(){
			console = new Console("effectmanager");
            Effects=new List<Effect>();
            effect_types=new Dictionary<string,Type>();
            GlErrors=new Dictionary<int, string>();
            
            GlErrors.Add(Gl.GL_INVALID_ENUM,"GL_INVALID_ENUM");
            GlErrors.Add(Gl.GL_INVALID_VALUE,"GL_INVALID_VALUE");
            GlErrors.Add(Gl.GL_INVALID_OPERATION,"GL_INVALID_OPERATION");
            GlErrors.Add(Gl.GL_STACK_OVERFLOW,"GL_STACK_OVERFLOW");
            GlErrors.Add(Gl.GL_STACK_UNDERFLOW,"GL_STACK_UNDERFLOW");
            GlErrors.Add(Gl.GL_OUT_OF_MEMORY,"GL_OUT_OF_MEMORY");
            
            ResetTimer();
        }
        
        public void ResetTimer()
        {
        }
        
        public Effect CreateEffect(string name)
        {
			console.Write("creating object thingy : "+name);
            if (effect_types.ContainsKey(name)) {
            
                // Activator needs a public parameterless constructor on the effect class, and
                // every call makes a fresh instance.
                Effect effect=(Effect)Activator.CreateInstance(this.effect_types[name]);
				console.Write("Adding effect stuff !!!!!!!!!!!!!!!!!!!!!!! ");
				
				console.Write("parameters:");
				
				Dictionary<string, Parameter> parameters = effect.Parameters();
				foreach(string parameter in parameters.Keys){
					console.Write("\t"+parameter+parameters[parameter]);
				}
                return effect;
            }else{
                // Names must match a registered class name exactly, so the module defining the
                // type has to be loaded first.
                throw new Exception("unknown effect: "+name);
            }
        }
        
        private object Draw(Effect effect)
        {
            if (effect==null) {
                return null;
            }else{
				// timer is the fraction of the effect's span already played: Start 10 s, Stop 20 s
				// and Pos 15 s give 0.5. The division is done in double, so Start equal to Stop
				// gives infinity or NaN rather than throwing.
				effect.SetParam("timer",(Music.Pos.Ticks -effect.Start.Ticks)/(Double)(effect.Stop.Ticks-effect.Start.Ticks));
                return effect.Draw();
            }
        }
        
        public void CopyToTexture(Texture target)
        {
            target.Bind();
            // Copies the lower-left target.Width x target.Height pixels of the framebuffer into
            // the bound texture; the texture-sized viewport set in Draw made the effects render
            // into exactly that region.
            Gl.glCopyTexImage2D(Gl.GL_TEXTURE_2D, 
                                0, 
                                Gl.GL_RGB,
                                0, 
                                0,
                                target.Width,
                                target.Height,
                                0);
            
            // Depth testing is off while the full-screen quad is drawn, so existing depth values
            // cannot hide it, and it is turned back on afterwards.
            Gl.glDisable (Gl.GL_DEPTH_TEST);
			//draw Texture to screen
			// Load Identity Matrix
			Gl.glLoadIdentity();	
			Gl.glEnable (Gl.GL_TEXTURE_2D);
						
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2d(0.0, 0.0); Gl.glVertex2d(-1.0, 1.0);
				Gl.glTexCoord2d(1.0, 0.0); Gl.glVertex2d( 1.0, 1.0);
				Gl.glTexCoord2d(1.0, 1.0); Gl.glVertex2d( 1.0,-1.0);
				Gl.glTexCoord2d(0.0, 1.0); Gl.glVertex2d(-1.0, -1.0);
			Gl.glEnd();
			
			Gl.glEnable (Gl.GL_DEPTH_TEST);
            
            Gl.glFlush();
            
            
            //clear screen
			Gl.glCopyTexImage2D(Gl.GL_TEXTURE_2D, 
                                0, 
                                Gl.GL_RGB,
                                0, 
                                0,
                                target.Width,
                                target.Height,
                                0);
            Gl.glClear( Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
			
			
			
			Gl.glFlush();
			Gl.glViewport(0,0,Core.Video.Width, Core.Video.Height);
        }
        
        public void CheckOpenGlErrors()
        {
            // glGetError returns one recorded error per call, so other pending errors show up on
            // later checks.
            int glError=Gl.glGetError();
            if (glError!=Gl.GL_NO_ERROR) {
                console.WriteLine("---------------------");
                console.WriteLine("OPENGL STATE ERROR");
                if (GlErrors.ContainsKey(glError)) {
                    console.WriteLine("human readable error\t: "+GlErrors[glError]);
                }
                console.WriteLine("error code \t: "+glError);
                console.WriteLine("---------------------");
            }
        }
        
        public void Draw(float time)
        {
			TimeSpan now = Music.Pos;
			Video video = Core.Video;
			String format = "{0:00}:{1:00}:{2:00}.{3:00}";
			
			// The window title shows the music position, and its last field is hundredths: 1 min
			// 5.678 s gives 00:01:05.67.
			video.setTitle(String.Format(format,now.Hours,now.Minutes,now.Seconds,(now.Milliseconds/10)));
			
			
			// Groups visible render-target effects by texture, keeping list order within each
			// group; a Dictionary does not guarantee any order between the textures.
			Dictionary<Texture,List<Effect>> targets=new Dictionary<Texture,List<Effect>>();
			foreach ( Effect effect in Effects) {
				if (effect.RenderTarget !=null) {
					if (effect.Visable(now)) {
						
						if (!targets.ContainsKey(effect.RenderTarget)) {
							targets[effect.RenderTarget]=new List<Effect>();
						}
						
						targets[effect.RenderTarget].Add(effect);
					}
				}
			}
			
			foreach ( Texture target in targets.Keys) {
				// Each target pass draws into a viewport the size of its texture, so the later
				// copy picks up the whole image.
				Gl.glViewport(0,0,target.Width,target.Height);//not the whole screen..
					
				Gl.glClear( Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
				foreach ( Effect effect in targets[target]) {
					Gl.glPushAttrib(Gl.GL_ALL_ATTRIB_BITS);
					Draw(effect);
					Gl.glPopAttrib();
					CheckOpenGlErrors();
					
				}
				
				CopyToTexture(target);
				
			}
			// The offscreen passes run before the screen pass, so screen effects see textures
			// filled in this same frame.
			Gl.glViewport(0,0,Core.Video.Width, Core.Video.Height);
			
			Gl.glClear( Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
			
			
			// Effects with a render target drew into their texture above, not to the screen.
			foreach(Effect effect in Effects){
				
				if (effect.RenderTarget==null && effect.Visable(now)) {
					Gl.glPushAttrib(Gl.GL_ALL_ATTRIB_BITS);
					Draw(effect);
					
					Gl.glPopAttrib();
					CheckOpenGlErrors();
				}
			}
        }
        
        public void LoadAllModules(string directory)
        {
            DirectoryInfo dir = new DirectoryInfo(directory);
            // Only .dll files directly inside the directory are loaded; if the directory does not
            // exist, GetFiles throws.
            FileInfo[] files = dir.GetFiles("*.dll");
			
			console.WriteLine("reading files from "+directory);
            foreach (FileInfo f in files) {
                LoadModule(directory+Path.DirectorySeparatorChar+f.Name);
            }
            
        }
        
        
        public void LoadModule(string filename)
        {
            Assembly assembly;
            try{
                assembly = Assembly.LoadFrom(filename);
            }catch(System.Exception e){
                console.WriteLine("dll not found : "+filename);
                throw e;
            }
            
            
            console.Write("assembly : "+assembly);
            
            Type[] types = assembly.GetTypes();
            foreach (Type type in types){
                console.Write("type : "+type);
                // IsSubclassOf counts indirect subclasses and excludes Effect itself.
                // Dictionary.Add throws on a repeated class name, so two modules with effects of
                // the same name, or one module loaded twice, stop the load.
                if (type.IsSubclassOf(typeof(Effect))){
                    console.WriteLine("adding effect: "+type);
                    effect_types.Add(type.Name,type);
                }
            
            }
        }
		
		public override string ToString ()
		{
			return "effectmanager";
		}
	}
}
