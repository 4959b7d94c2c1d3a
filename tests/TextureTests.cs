/*
 * Checks PNG loading, the TextureManager name cache and the bitmap font, reading each result back
 * from GL.
 */
using System;
using NUnit.Framework;
using Tao.OpenGl;

namespace Talnetec.Tests
{
	[TestFixture]
	public class TextureTests
	{
		[Test]
		public void PngLoadsWithItsSizeAndColour()
		{
			Texture texture = new Texture("tests/data/red.png");
			Assert.AreEqual(8, texture.Width);
			Assert.AreEqual(4, texture.Height);
			// The buffer holds 8 by 4 pixels at 3 bytes each for GL_RGB unsigned bytes;
			// AssertColour looks only at the first pixel.
			byte[] pixels = new byte[8 * 4 * 3];
			texture.Bind();
			Gl.glGetTexImage(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);
			Demo.AssertColour(255, 0, 0, pixels);
		}

		[Test]
		public void TextureManagerKeepsOneTextureAName()
		{
			Texture texture = TextureManager.LoadTexture("test-once", "tests/data/red.png");
			// A second load under a name already taken returns the cached texture and ignores the
			// new file.
			Assert.AreSame(texture, TextureManager.LoadTexture("test-once", "tests/data/twocolour.png"));
			Assert.AreSame(texture, TextureManager.Get("test-once"));
			Exception e = Assert.Throws<Exception>(delegate { TextureManager.Get("test-never"); });
			StringAssert.Contains("test-never", e.Message);

			Texture sized = TextureManager.GetTexture("test-sized-empty", 64, 32);
			Assert.AreEqual(64, sized.Width);
			Assert.AreEqual(32, sized.Height);
			// 300 rounds down to 256, not up to 512.
			Assert.AreEqual(256, Texture.MakePow2(300));
		}

		[Test]
		public void FontWritesTextAtItsPosition()
		{
			// Both matrices are reset, so no transform left by earlier drawing moves the text.
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glLoadIdentity();
			new FontBitmapped().Write(40, 25, "I");
			// The I's stem is the 4th and 5th of its 8 columns, from the raster position up.
			Demo.AssertColour(255, 255, 255, Demo.Pixel(403, 305));
			// Column 0 at the same height must stay black, so the white really comes from the
			// stem.
			Demo.AssertColour(0, 0, 0, Demo.Pixel(400, 305));
		}
	}
}
