/*
 * Loads a scene file, plain and gzip-compressed, through Loader_xml and checks its materials,
 * compiled meshes and camera path. It then draws a scene through a script's xml effect and reads
 * the centre and corner pixels.
 */
using System;
using NUnit.Framework;
using Talnetec.Math3d;
using Talnetec.Mesh.Loader;

namespace Talnetec.Tests
{
	[TestFixture]
	public class SceneTests
	{
		[TestCase("scene.xml")]
		[TestCase("scene.xml.gz")]
		public void LoaderReadsMaterialsMeshesAndCameraPath(string filename)
		{
			Loader_xml loader = new Loader_xml();
			loader.DataDir = "tests/data/";
			Mesh.Object scene = loader.Load(filename);

			Assert.AreEqual(1, scene.Materials.Count);
			Assert.AreEqual("tests/data/red.png", scene.Materials[0].DiffuseMap.Filename);
			Assert.AreEqual(1, scene.Meshes.Count);
			// glGenLists gives 0 only on failure, so a nonzero id shows the mesh was compiled into
			// a display list.
			Assert.AreNotEqual(0, scene.Meshes[0].DisplayList);
			KeyFramer path = scene.Cameras["Camera01"].Path;
			// The expected positions step by 10 in x at times 0, 0.5 and 1, with lookat fixed at
			// the origin.
			Assert.AreEqual("(0,-100,0)", path.Position(0).ToString());
			Assert.AreEqual("(10,-100,0)", path.Position(0.5).ToString());
			Assert.AreEqual("(20,-100,0)", path.Position(1).ToString());
			Assert.AreEqual("(0,0,0)", path.Lookat(0.5).ToString());

			// The file is opened for reading only and closed, so a new loader reads it again and
			// nothing holds it open.
			loader = new Loader_xml();
			loader.DataDir = "tests/data/";
			Assert.AreEqual(1, loader.Load(filename).Meshes.Count);
			// Opening for read and write would fail if a loader still held the file.
			new System.IO.FileStream("tests/data/" + filename, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite).Close();

			// SelectCamera throws for a name missing from Cameras and puts the name in the
			// message.
			Exception e = Assert.Throws<Exception>(delegate { scene.SelectCamera("Camera02"); });
			StringAssert.Contains("Camera02", e.Message);
		}

		[Test]
		public void XmlEffectDrawsTheSceneThroughItsCamera()
		{
			EffectManager manager = Demo.LoadScript("tests/data/effects.xml");
			// data/models/scene/texture.png is #c04030.
			Demo.AssertColour(0xc0, 0x40, 0x30, Demo.DrawAt(manager, 5.5, 400, 300));
			Demo.AssertColour(0, 0, 0, Demo.Pixel(5, 5));
		}
	}
}
