/*
 * Loads scripts through Demo.LoadScript to check what Script reads: modules, sized and filtered
 * textures and includes, plus the errors for an unknown element or a missing parameter.
 */
using System;
using NUnit.Framework;

namespace Talnetec.Tests
{
	[TestFixture]
	public class ScriptTests
	{
		[Test]
		public void ScriptReadsModulesTexturesAndIncludes()
		{
			// The module element brings the plug-ins into a manager that has none.
			EffectManager manager = Demo.LoadScript("tests/data/script.xml", new EffectManager());
			// Exactly one effect results, named "included", stopping at 2 s.
			Assert.AreEqual(1, manager.Effects.Count);
			Effect effect = manager.Effects[0];
			Assert.AreEqual("included", effect.Name);
			Assert.AreEqual(TimeSpan.FromSeconds(2), effect.Stop);
			Texture texture = TextureManager.Get("test-sized");
			// The texture parameter holds the very instance registered as test-sized.
			Assert.AreSame(texture, effect.Parameters()["texture"].Value);
			Assert.AreEqual(32, texture.Width);
			Assert.AreEqual(16, texture.Height);
			Assert.AreEqual("nearest", texture.Filter.Horizontal);
		}

		[Test]
		public void UnknownElementAndMissingParameterStopLoading()
		{
			// Each message must name the problem: the sequence element in the first case and the
			// missing required parameters in the second.
			Exception e = Assert.Throws<Exception>(delegate { Demo.LoadScript("tests/data/unknown-element.xml"); });
			StringAssert.Contains("sequence", e.Message);
			e = Assert.Throws<Exception>(delegate { Demo.LoadScript("tests/data/missing-parameter.xml"); });
			StringAssert.Contains("required parameters", e.Message);
		}
	}
}
