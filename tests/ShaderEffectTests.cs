using System;
using NUnit.Framework;

namespace Talnetec.Tests
{
	/// <summary>
	/// The effects that draw with the shaders in data/pixelshaders, made by tests/data/effects.xml.
	/// Each fragment shader starts with a // comment, which compiles only if its newline is kept.
	/// </summary>
	[TestFixture]
	public class ShaderEffectTests
	{
		EffectManager manager;

		[TestFixtureSetUp]
		public void Load()
		{
			manager = Demo.LoadScript("tests/data/effects.xml");
		}

		[Test]
		public void BumpLightsTheImageByTheNormalMap()
		{
			// A flat normal map lit from (0.3, 0.3, 1) keeps 0.92 of the red image.
			Demo.AssertColour(235, 0, 0, Demo.DrawAt(manager, 1.5, 400, 300));
		}

		[Test]
		public void BlurMixesTheTwoHalvesNearTheirBorder()
		{
			Demo.AssertColour(0, 0, 0, Demo.DrawAt(manager, 2.5, 200, 300));
			Demo.AssertColour(255, 255, 255, Demo.Pixel(600, 300));
			byte grey = Demo.Pixel(340, 300)[0];
			Assert.That(grey > 60 && grey < 160, "blurred " + grey);
		}

		[Test]
		public void JuliaDiffersInsideAndOutsideTheSet()
		{
			Demo.AssertColour(255, 255, 255, Demo.DrawAt(manager, 3.5, 400, 300));
			Demo.AssertColour(0, 0, 0, Demo.Pixel(5, 5));
		}

		[Test]
		public void BolmpDrawsTheBallWithItsMaps()
		{
			Demo.AssertColour(255, 0, 0, Demo.DrawAt(manager, 4.5, 400, 300));
			Demo.AssertColour(0, 0, 0, Demo.Pixel(5, 5));
		}

		[Test]
		public void DistortShiftsTheImageByItsDistortionMap()
		{
			// Left half black, right half white: a flat (grey) map shifts nothing, a red one
			// shifts u by 0.4 * (0.5 - 1).
			Demo.AssertColour(255, 255, 255, Demo.DrawAt(manager, 6.5, 480, 300));
			Demo.AssertColour(0, 0, 0, Demo.DrawAt(manager, 7.5, 480, 300));
		}
	}
}
