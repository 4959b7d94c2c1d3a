using System;
using NUnit.Framework;

namespace Talnetec.Tests
{
	/// <summary>
	/// Configuration writes into Core.Video; here that is a Video that sets no SDL mode, so the
	/// test window keeps its size.
	/// </summary>
	[TestFixture]
	public class ConfigurationTests
	{
		Video window;

		[SetUp]
		public void UseVideoWithoutWindow()
		{
			window = Core.Video;
			Core.Video = new Video();
		}

		[TearDown]
		public void RestoreWindow()
		{
			Core.Video = window;
		}

		[Test]
		public void ConfigurationSetsTitleAndSize()
		{
			Configuration configuration = new Configuration();
			configuration.DataPath = "tests/data/";
			configuration.Load("configuration.xml");
			Assert.AreEqual("Configured", Core.Video.Title);
			Assert.AreEqual(640, Core.Video.Width);
			Assert.AreEqual(400, Core.Video.Height);
		}

		[Test]
		public void UnknownElementStopsLoading()
		{
			Configuration configuration = new Configuration();
			configuration.DataPath = "tests/data/";
			Exception e = Assert.Throws<Exception>(delegate { configuration.Load("bad-configuration.xml"); });
			StringAssert.Contains("depth", e.Message);
		}
	}
}
