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
				Effect effect = manager.CreateEffect(name);
				Assert.AreEqual(name, effect.GetType().Name);
			}
			Exception e = Assert.Throws<Exception>(delegate { manager.CreateEffect("NoSuchEffect"); });
			StringAssert.Contains("NoSuchEffect", e.Message);
		}
	}
}
