using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using NUnit.Framework;
using Tao.OpenGl;
using Tao.Sdl;

namespace Talnetec.Tests
{
	/// <summary>
	/// Starts the engine once for all tests as KickStart.Main does: invariant culture, then
	/// Core.Init (window, plug-ins from data/effects, data/configuration.xml); quits SDL after.
	/// </summary>
	[SetUpFixture]
	public class Setup
	{
		[SetUp]
		public void Start()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			Core.Init();
		}

		[TearDown]
		public void Quit()
		{
			Sdl.SDL_Quit();
		}
	}

	static class Demo
	{
		/// <summary>
		/// Reads a script with the engine's Script class into a new manager that holds the plug-ins.
		/// </summary>
		public static EffectManager LoadScript(string filename)
		{
			EffectManager manager = new EffectManager();
			manager.LoadAllModules("data/effects");
			return LoadScript(filename, manager);
		}

		public static EffectManager LoadScript(string filename, EffectManager manager)
		{
			Type type = typeof(Core).Assembly.GetType("Talnetec.Script");
			object script = Activator.CreateInstance(type);
			type.GetField("effectManager").SetValue(script, manager);
			try {
				type.GetMethod("LoadXml").Invoke(script, new object[] { filename });
			} catch (TargetInvocationException e) {
				throw e.InnerException;
			}
			return manager;
		}

		/// <summary>
		/// Draws the frame at the given music time and reads back the colour at pixel (x, y).
		/// </summary>
		public static byte[] DrawAt(EffectManager manager, double seconds, int x, int y)
		{
			Music.start = DateTime.Now - TimeSpan.FromSeconds(seconds);
			manager.Draw(0);
			return Pixel(x, y);
		}

		public static byte[] Pixel(int x, int y)
		{
			byte[] rgb = new byte[3];
			Gl.glReadPixels(x, y, 1, 1, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, rgb);
			return rgb;
		}

		public static void AssertColour(int r, int g, int b, byte[] rgb)
		{
			string message = "colour " + rgb[0] + "," + rgb[1] + "," + rgb[2] + " is not " + r + "," + g + "," + b;
			Assert.That(Math.Abs(rgb[0] - r) <= 12 && Math.Abs(rgb[1] - g) <= 12 && Math.Abs(rgb[2] - b) <= 12, message);
		}
	}
}
