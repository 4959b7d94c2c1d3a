/*
 * Checks the effect plug-in registry, a render-target script and the Timer effect against the real
 * window. Plug-ins come from data/effects, scripts go through Demo.LoadScript, and colours are
 * read back with Demo.Pixel after a frame is drawn.
 */
using System;
using NUnit.Framework;

namespace Talnetec.Tests
{
	[TestFixture]
	public class EffectManagerTests
	{
		[Test]
		public void LoadAllModulesRegistersEveryEffectType()
		{
			EffectManager manager = new EffectManager();
			manager.LoadAllModules("data/effects");
			string[] names = { "Layer", "FilmRol", "Grid", "BlurPixelshaded", "Bump", "Distort", "Julia", "bolmp", "xml", "Timer" };
			foreach (string name in names) {
				// Creating each effect by name and comparing the runtime type's name shows that
				// each listed name maps to a class of that same name.
				Effect effect = manager.CreateEffect(name);
				Assert.AreEqual(name, effect.GetType().Name);
			}
			// An unknown name must throw, and the message must name it.
			Exception e = Assert.Throws<Exception>(delegate { manager.CreateEffect("NoSuchEffect"); });
			StringAssert.Contains("NoSuchEffect", e.Message);
		}

		[Test]
		public void RenderTargetIsDrawnIntoItsTextureOnly()
		{
			EffectManager manager = Demo.LoadScript("tests/data/effects.xml");
			// A full red layer draws into test-target; a quarter-size layer shows that texture.
			Demo.AssertColour(255, 0, 0, Demo.DrawAt(manager, 8.5, 400, 300));
			Demo.AssertColour(0, 0, 0, Demo.Pixel(5, 5));
		}

		[Test]
		public void TimerGivesTheSecondsSinceItWasMadeNegative()
		{
			Talnetec.Effects.Timer timer = new Talnetec.Effects.Timer();
			System.Threading.Thread.Sleep(200);
			// Draw takes a sample table and returns one holding "timer". After a 200 ms sleep the
			// value must be at or below -0.2 and above -1, so it is the elapsed seconds, negated.
			double seconds = (double)timer.Draw(new System.Collections.Hashtable())["timer"];
			Assert.That(seconds <= -0.2 && seconds > -1, "timer " + seconds);
		}
	}
}
