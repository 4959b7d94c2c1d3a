/*
 * Plays the soundtrack through SDL_mixer and keeps the demo clock. Pos is the wall-clock time
 * since the static start stamp set in Play, not the mixer's own position. The Samples table is
 * shared with a Synchronizer loaded at construction, and UpdateSamples fills it for the current
 * Pos. Script hands the same table to its expression parsers.
 */
using System;
using System.Collections;
using Tao.Sdl;


namespace Talnetec{
	public class Music{
		public Hashtable Samples;
		
		Synchronizer synchronizer;

		bool seeked = false;
		
		// Held while the music plays, so the mixer's callback is not collected.
		SdlMixer.MusicFinishedDelegate finish_handler;
		
		public void UpdateSamples()
	    {

	        
	        synchronizer.SetTime(Pos.TotalSeconds);	    
	    }
	
	
	    public static DateTime start;
	    
	    /// <summary>
	    /// Rewinds, shifts start by the given seconds, then sets the mixer to the resulting Pos, so
	    /// the clock and playback stay together.
	    /// </summary>
	    public static void Seek(double seconds) {
			SdlMixer.Mix_RewindMusic();
			start+=TimeSpan.FromSeconds(seconds);
			SdlMixer.Mix_SetMusicPosition(Pos.TotalSeconds);
		}
	    
	    public bool Einde()
		{
			if (Pos.TotalSeconds>209)
			{
				return true;
			} else return false;
		}
	    
	    
		public Music()
		{
			
	        Samples=new Hashtable();
            
	        Samples[0]=2f;
	        
	        // force sdl initialisation.
			Sdl.SDL_Init(Sdl.SDL_INIT_AUDIO);
			// initialize the default audio device
			int result = SdlMixer.Mix_OpenAudio(
					SdlMixer.MIX_DEFAULT_FREQUENCY,
					(short)SdlMixer.MIX_DEFAULT_FORMAT,
					SdlMixer.MIX_DEFAULT_CHANNELS,
					1024);
			// Mix_OpenAudio returns -1 on failure; 1024 is the mixer chunk size in samples.
			if(result==-1)
			{
				throw new Exception("error initing sound stuff");
			}
			
			
			synchronizer = new Synchronizer(Samples);
			synchronizer.Load("data/synchronizer.xml");
		}
		
		public static TimeSpan Pos
		{
			get
			{
				// Until Play sets start it holds DateTime's default, so Pos is very large.
				return DateTime.Now-start;
			}	
        }
        
		
		public void Play(string fileName) {	
			IntPtr music_obj = SdlMixer.Mix_LoadMUS(fileName);
			finish_handler=MusicFinished;
			SdlMixer.Mix_HookMusicFinished(finish_handler);

			// start the music
			start=DateTime.Now;//really suck thisone.....
			int error = SdlMixer.Mix_PlayMusic(music_obj, 0);
			if(error==-1)
			{
				throw new Exception("error loading music");
			}
		}
		
		public void Stop()
		{
			SdlMixer.Mix_HaltMusic();
		}
		
		public void MusicFinished()
		{
			Core.Video.Quit=true;
		}
		
	}
}
