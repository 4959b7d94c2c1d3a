/*
 * Holds the demo's shared services in static fields and builds them in a fixed order in Init:
 * video, music, effects with modules from data/effects, then configuration, which writes into
 * Video, and last Video.Init.
 */
namespace Talnetec{
    /// <summary>
    /// demo core
    /// </summary>
	public class Core{
        public static Video Video;
        public static Configuration Configuration;
        
        public static EffectManager EffectManager;
        public static Music Music;
        
        
	   public static void Init()
       {
                
            //Loading 'n stuff
            Video=new Video_sdl();
			Music=new Music();
			EffectManager=new EffectManager();
            EffectManager.LoadAllModules("data/effects");
            
            Configuration=new Configuration();
            Configuration.Load("configuration.xml");
            
			
			Video.Init();
			
		}
    }
}
