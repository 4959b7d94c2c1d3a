/*
 * Checks camera path interpolation, camera movement and the binary round trip of cameras and
 * materials. KeyFramer spreads its position, lookat and roll tracks over 0..1, each by its own
 * number of keys. Camera and Material are written with Serialise onto one stream and read back
 * with Deserialise.
 */
using System;
using System.IO;
using NUnit.Framework;
using Talnetec.Math3d;
using Talnetec.Mesh;

namespace Talnetec.Tests
{
	[TestFixture]
	public class Math3dTests
	{
		[Test]
		public void KeyFramerSpreadsEachTrackOverItsOwnKeys()
		{
			KeyFramer path = new KeyFramer();
			path.AddPosition(new Vertex(0, 0, 0));
			path.AddPosition(new Vertex(10, 0, 0));
			path.AddLookat(new Vertex(0, 0, 0));
			path.AddLookat(new Vertex(0, 5, 0));
			path.AddLookat(new Vertex(0, 10, 0));
			path.AddRoll(0);
			path.AddRoll(10);
			// The two position keys sit at 0 and 1, and the three lookat and roll keys at 0, 0.5
			// and 1. At 0.5 the position is therefore halfway, (5,0,0), while lookat and roll land
			// exactly on their middle keys: (0,5,0) and 10.
			path.AddRoll(20);
			Assert.AreEqual("(5,0,0)", path.Position(0.5).ToString());
			Assert.AreEqual("(0,5,0)", path.Lookat(0.5).ToString());
			Assert.AreEqual("(0,10,0)", path.Lookat(1).ToString());
			Assert.AreEqual(10, path.Roll(0.5), 1e-9);
			Assert.AreEqual(20, path.Roll(1), 1e-9);
		}

		[Test]
		public void CameraMovesAlongItsVectors()
		{
			Camera camera = new Camera();
			// Starting from the origin, the asserted (3,2,4) puts forward on y, right on x and
			// upward on z.
			camera.MoveForward(2);
			camera.StrafeRight(3);
			camera.MoveUpward(4);
			Assert.AreEqual("(3,2,4)", camera.Position.ToString());
		}

		[Test]
		public void CameraAndMaterialComeBackFromTheirBinaryForm()
		{
			Camera camera = new Camera("Camera01");
			camera.Path.AddPosition(new Vertex(1, 2, 3));
			camera.Path.AddPosition(new Vertex(4, 5, 6));
			camera.Path.AddLookat(new Vertex(7, 8, 9));
			Material material = new Material();
			material.Name = "wall";
			material.DiffuseMap = TextureManager.LoadTexture("test-serialised", "tests/data/red.png");
			MemoryStream stream = new MemoryStream();
			BinaryWriter output = new BinaryWriter(stream);
			camera.Serialise(output);
			material.Serialise(output);

			// The stream is rewound before reading, and the two objects must be read in the order
			// they were written.
			stream.Position = 0;
			BinaryReader input = new BinaryReader(stream);
			// Deserialise is called on a fresh instance and its result is cast back to the
			// concrete type.
			Camera camera2 = (Camera)new Camera().Deserialise(input);
			Material material2 = (Material)new Material().Deserialise(input);
			Assert.AreEqual("Camera01", camera2.Name);
			// The last of two position keys is the value at 1. With a single lookat key, lookat is
			// that key at any time, here 0.5.
			Assert.AreEqual("(4,5,6)", camera2.Path.Position(1).ToString());
			Assert.AreEqual("(7,8,9)", camera2.Path.Lookat(0.5).ToString());
			Assert.AreEqual("wall", material2.Name);
			// The texture name is loaded already, so that texture is reused.
			Assert.AreSame(material.DiffuseMap, material2.DiffuseMap);
		}
	}
}
