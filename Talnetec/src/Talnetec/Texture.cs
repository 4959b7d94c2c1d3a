/*
 * Keeps a name-keyed registry of OpenGL 2D textures and the Texture class that owns each GL
 * texture name. TextureManager creates and registers a texture on the first request for a name and
 * returns the registered instance after that. A Texture gets a GL name in its constructor. Given a
 * file, it loads the image through SDL_image and uploads it with mipmaps under a fresh GL name.
 * Deserialise goes through the registry, so a name read twice comes back as one instance.
 */
using System;
using System.Collections.Generic;
using Tao.Sdl;
using Tao.OpenGl;
using System.Drawing;
using System.Drawing.Imaging;

namespace Talnetec
{
  public static class TextureManager
  {
    public static bool Contains(string name)
    {
      return Textures.ContainsKey(name);
    }
    public static void Add(Texture texture)
    {
      // A duplicate name is only logged: the first texture stays registered and the new one does
      // not.
      if(!Contains(texture.Name))
      {
        Textures.Add(texture.Name, texture);
      }
      else
      {
        System.Console.WriteLine("texture already exists : " + texture.Name);
      }

    }
    public static Texture Get(string name)
    {
      // Throws instead of returning null, so call Contains first when a name may be missing.
      if(!Textures.ContainsKey(name))
      {
        throw new Exception("texture with name '" + name + "' does not exist");
      }
      return Textures[name];
    }

    public static Texture LoadTexture(string name, string filename)
    {
      // On a hit the filename is ignored, so a name keeps the file it was first loaded from.
      if(Textures.ContainsKey(name))
      {
        return Get(name);
      }
      else
      {
        var texture = new Talnetec.Texture(filename);
        texture.Name = name;
        Add(texture);
        return texture;
      }
    }
    static Dictionary<string, Texture> Textures = new Dictionary<string, Texture>();

    static List<Texture> textures = new List<Texture>();
    public static int count = 0;
    /// <summary>
    /// Creates and registers an empty texture of the given size.
    /// </summary>
    public static Texture GetTexture(string name, int w, int h)
    {

      var texture = new Texture(w, h);
      // Counted even when Add rejects a duplicate name, and the texture is returned either way.
      count++;
      texture.Name = name;

      Add (texture);
      return texture;
    }
    public static Texture GetNewTexture(string name)
    {

      var texture = new Texture();
      count++;
      texture.Name = name;

      Add (texture);
      return texture;
    }
    public static void RemoveTexture(Texture t)
    {
    }
    public static void DestroyAllTextures()
    {
      // Destroys every registered texture and empties the registry.
      foreach(var item in Textures.Values)
      {
        item.Destroy();
      }
      // With the map replaced, later LoadTexture calls reload from file instead of returning
      // destroyed textures.
      Textures = new Dictionary<string, Texture>();

    }
  }
  [Serializable]
  public class Texture :ISerialise
  {
    Console console;


    public struct SFilter
    {
      public string Horizontal;
      public string Vertical;
    }
    public SFilter Filter;

    public string Name;
    public string Filename;
    public int Id;
    public int Width;
    public int Height;
    public bool Active = false;


    public void Serialise(System.IO.BinaryWriter output)
    {
      // BinaryWriter.Write(string) writes a length-prefixed string and cannot take null, so
      // "EMPTY" takes the place of a missing value.
      if (Name == null)
      {
        output.Write("EMPTY");
      }
      else
      {
        output.Write(Name);
      }
      if (Filename == null)
      {
        output.Write("EMPTY");
      }
      else
      {
        output.Write(Filename);
      }
    }

    public object Deserialise(System.IO.BinaryReader input)
    {
      Name = input.ReadString();
      console.WriteLine("FOOFOFOFO:" + Name);
      if(TextureManager.Contains(Name))
      {
        // The filename is still read so the stream ends after this record. The registered instance
        // is returned instead of this, so callers must use the return value.
        input.ReadString();
        return TextureManager.Get(Name);
      }
      Filename = input.ReadString();

      console.WriteLine("deserializing " + Filename);
      generateId ();
      Load(Filename);

      // Reached only when Load did not throw, so a failed image never enters the registry.
      TextureManager.Add(this);
      return this;
    }
    /// <summary>
    /// Binding at once makes this the current GL_TEXTURE_2D, which the constructor's
    /// glTexParameteri calls rely on.
    /// </summary>
    void generateId()
    {
      Active = true;
      Gl.glGenTextures (1, out Id);
      Bind ();
    }

    /// <summary>
    /// Needs a current OpenGL context. The filters are linear without mipmaps, since no mipmap
    /// levels exist yet.
    /// </summary>
    public Texture()
    {
      console = new Console();
      generateId ();
      Gl.glTexParameteri (Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
      Gl.glTexParameteri (Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);

    }
    /// <summary>
    /// Returns a new bitmap the caller owns; the source bitmap is left as it is.
    /// </summary>
    public Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight)
    {
      Bitmap result = new Bitmap(nWidth, nHeight);
      using (Graphics g = Graphics.FromImage(result))
      {
        g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        g.DrawImage(b, 0, 0,  nWidth, nHeight);
      }
      return result;
    }

    public Texture(string filename) : this()
    {
      Load (filename);
    }
    /// <summary>
    /// Only records the size; nothing is allocated on the GL side here.
    /// </summary>
    public Texture(int width, int height) : this()
    {
      Width = width;
      Height = height;
    }
    /// <summary>
    /// The created Texture is not registered, so only its GL name is handed back.
    /// </summary>
    public static int LoadStatic(string filename)
    {
      var s = new Texture(filename);
      return s.Id;
    }
    public void Bind()
    {
      Gl.glBindTexture (Gl.GL_TEXTURE_2D,Id);
    }
    public void LoadSdl(string filename)
    {
      console.WriteLine("attempting to load "+ filename);

      Filename = filename;

      IntPtr image = Tao.Sdl.SdlImage.IMG_Load(filename);


      if(image == IntPtr.Zero)
      {
        console.WriteLine(Tao.Sdl.Sdl.SDL_GetError());
        throw new Exception("error loading image :" + filename );
      }
      var surface = (SdlSurface)System.Runtime.InteropServices.Marshal.PtrToStructure(image, typeof(SdlSurface));
      console.WriteLine("H = " + surface.h);

      var textureFormat = 0;

      var format = (SdlPixelFormat)System.Runtime.InteropServices.Marshal.PtrToStructure(surface.format, typeof(SdlPixelFormat));
      // 32 bits per pixel maps to GL_RGBA and 24 to GL_RGB. Any other depth frees the surface and
      // throws before the existing GL name is touched.
      switch(format.BitsPerPixel)
      {
        case 32:
          textureFormat = Tao.OpenGl.Gl.GL_RGBA;
          break;
        case 24:
          textureFormat = Tao.OpenGl.Gl.GL_RGB;

          break;
        default:
          Sdl.SDL_FreeSurface(image);
          throw new System.Exception("bits per pixel " + format.BitsPerPixel + " not suppooeruto");
      }

      // The constructor's GL name is deleted and a fresh one is bound, so Id changes and the
      // upload below goes to the new texture.
      Destroy();
      generateId();
      Bind();
      console.WriteLine(surface.w + " " + surface.h + " " + textureFormat);
      Width = surface.w;
      Height = surface.h;

      // gluBuild2DMipmaps builds the full mipmap chain that the GL_LINEAR_MIPMAP_LINEAR minifying
      // filter below needs.
      Tao.OpenGl.Glu.gluBuild2DMipmaps (Tao.OpenGl.Gl.GL_TEXTURE_2D, textureFormat, surface.w, surface.h, textureFormat, Tao.OpenGl.Gl.GL_UNSIGNED_BYTE, surface.pixels);
      Gl.glTexParameteri (Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR_MIPMAP_LINEAR);
      Gl.glTexParameteri (Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);

      // The surface is freed only after upload.
      Sdl.SDL_FreeSurface(image);



    }
    /// <summary>
    /// The head of SDL 1.2's SDL_Surface, laid out as SDL lays it on 32 and 64-bit machines alike;
    /// Tao's own struct is packed to 4 bytes and misreads format on 64-bit machines.
    /// </summary>
    struct SdlSurface
    {
      /// <summary>
      /// PtrToStructure reads fields by position, so their order must follow SDL's layout; only
      /// these leading fields are read.
      /// </summary>
      public uint flags;
      public IntPtr format;
      public int w, h;
      public ushort pitch;
      public IntPtr pixels;
    }
    /// <summary>
    /// The head of SDL 1.2's SDL_PixelFormat.
    /// </summary>
    struct SdlPixelFormat
    {
      public IntPtr palette;
      public byte BitsPerPixel;
    }
    public void Load(string filename)
    {
      LoadSdl(filename);
    }
    public void Destroy()
    {
      Active = false;
      Gl.glDeleteTextures(1, ref Id);
    }

    ~Texture()
    {
      console.WriteLine("destroying texture! " + Filename);
      Destroy();
    }



    /// <summary>
    /// Floors log2 of n and raises 2 to that power. For 100, log2 is about 6.64, which floors to 6
    /// and gives 64. An n of 0 gives 0.
    /// </summary>
    public static int MakePow2(int n)
    {
      var f = Math.Log (n) / Math.Log (2);
      return (int) Math.Pow (2, Math.Floor(f));
    }
    public override string ToString()
    {
      return "[Talnetec.Texture name=" + Name +
        "id='" + Id +
        "' width='" + Width +
        "' height='" + Height +
        "']";
    }
  }
}
