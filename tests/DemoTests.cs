using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NUnit.Framework;
using Tao.Sdl;

namespace Talnetec.Tests
{
	/// <summary>
	/// The demo as KickStart.Main plays it: the shipped script, the music and the frame loop.
	/// </summary>
	[TestFixture]
	public class DemoTests
	{
		[Test]
		public void ShippedScriptDrawsItsFirstEffect()
		{
			EffectManager manager = Demo.LoadScript("data/script.xml");
			// The intro Layer of data/textures/gold.png (#e2b832) turns at the centre.
			Demo.AssertColour(0xe2, 0xb8, 0x32, Demo.DrawAt(manager, 2, 400, 300));
			Demo.AssertColour(0, 0, 0, Demo.Pixel(5, 5));
		}

		[Test]
		public void PlaybackEndsWhenTheMusicEnds()
		{
			Core.Video.Quit = false;
			Core.Music.Play("tests/data/short.ogg");
			DateTime start = DateTime.Now;
			Core.Video.Play(new EffectManager());
			Core.Music.Stop();
			Assert.That(Core.Video.Quit);
			Assert.That(DateTime.Now - start < TimeSpan.FromSeconds(5), "played " + (DateTime.Now - start));
		}

		static void Push(byte type, int key, int w, int h)
		{
			Sdl.SDL_Event evt = new Sdl.SDL_Event();
			evt.type = type;
			if (type == Sdl.SDL_KEYDOWN) {
				evt.key.type = type;
				evt.key.keysym.sym = key;
			} else {
				evt.resize.type = type;
				evt.resize.w = w;
				evt.resize.h = h;
			}
			Sdl.SDL_PushEvent(out evt);
		}

		[Test]
		public void KeysSeekAndReachKeyBoardAndResizeSetsTheMode()
		{
			// Escape ends Display; what the window system sent since start-up keeps the
			// configured size.
			Core.Video.Quit = false;
			Push(Sdl.SDL_KEYDOWN, Sdl.SDLK_ESCAPE, 0, 0);
			Core.Video.Play(new EffectManager());
			Assert.AreEqual(800, Core.Video.Width);
			Assert.AreEqual(600, Core.Video.Height);

			List<char> keys = new List<char>();
			KeyBoard.KeyEventHandler handler = delegate(object sender, KeyBoard.KeyEventArgs e) { keys.Add(e.Key); };
			KeyBoard.KeyDown += handler;
			Music.start = DateTime.Now - TimeSpan.FromSeconds(20);
			Push(Sdl.SDL_KEYDOWN, 'a', 0, 0);
			Push(Sdl.SDL_KEYDOWN, 'x', 0, 0);
			Push(Sdl.SDL_KEYDOWN, 's', 0, 0);
			Push(Sdl.SDL_VIDEORESIZE, 0, 640, 400);
			Push(Sdl.SDL_KEYDOWN, Sdl.SDLK_ESCAPE, 0, 0);
			Core.Video.Quit = false;
			Core.Video.Play(new EffectManager());
			KeyBoard.KeyDown -= handler;

			Assert.AreEqual(30, Music.Pos.TotalSeconds, 0.5);
			Assert.AreEqual("axs\x1b", new string(keys.ToArray()));
			int[] viewport = new int[4];
			Tao.OpenGl.Gl.glGetIntegerv(Tao.OpenGl.Gl.GL_VIEWPORT, viewport);
			Assert.AreEqual(new int[] { 0, 0, 640, 400 }, viewport);
			Core.Video.Resize(800, 600);
			Core.Video.Quit = false;
			// The window system's late notices of the two sizes are dropped, not played back.
			for (int i = 0; i < 5; i++) {
				Sdl.SDL_Delay(50);
				Sdl.SDL_Event evt;
				while (Sdl.SDL_PollEvent(out evt) != 0) {
				}
			}
			// Each new mode keeps the window resizable by its user (flags are the surface's first field).
			Assert.AreEqual(Sdl.SDL_RESIZABLE, Marshal.ReadInt32(Sdl.SDL_GetVideoSurface()) & Sdl.SDL_RESIZABLE);
		}

		[Test]
		public void SyncSamplesFollowTheMusic()
		{
			// data/synchronizer.xml: beats every 2 s on channel 1, one event at 0 on channel 2.
			Music.start = DateTime.Now - TimeSpan.FromSeconds(5);
			Core.Music.UpdateSamples();
			Assert.AreEqual(1, (double)Core.Music.Samples[1], 0.2);
			Assert.AreEqual(5, (double)Core.Music.Samples[2], 0.2);
		}

		[Test]
		public void ConsoleWritesRedrawTheLoadingScreen()
		{
			List<string> wrote = new List<string>();
			Console.WroteEventHandler handler = delegate(object sender, Console.WroteEventArgs e) { wrote.Add(e.Wrote); };
			KickStart.Background = KickStart.Spinner = TextureManager.GetNewTexture("test-loading");
			double progress = KickStart.Progress;
			Console.GeneralWroteEvent += handler;
			Console.GeneralWroteEvent += new Console.WroteEventHandler(KickStart.DrawLoadingScreen);
			Console console = new Console("test");
			console.WroteEvent += handler;
			console.WriteLine("loading");
			Console.GeneralWroteEvent -= new Console.WroteEventHandler(KickStart.DrawLoadingScreen);
			Console.GeneralWroteEvent -= handler;
			// The shared subscribers and the console's own each receive the write.
			Assert.AreEqual(new string[] { "loading", "loading" }, wrote.ToArray());
			Assert.AreEqual(progress + 0.1, KickStart.Progress, 1e-9);
		}
	}
}
