/*
 * Holds lighting colours, a diffuse texture and mapping flags for a mesh surface. Only Name and
 * DiffuseMap take part in binary serialisation; the colour arrays and flags keep their constructor
 * values after a load.
 */
using System;
using System.IO;

namespace Talnetec.Mesh
{
	public class Material : ISerialise
	{
		/// <summary>
		/// Counts every Material constructed, across all instances, and feeds the label each one
		/// gives its console.
		/// </summary>
		public static int Count = 0;
		
		Console console;
		
		public String Name;
		public float[] Specular = new float[3];
		public float[] Diffuse = new float[3];
		public float[] Ambient = new float[3];
		public float[] Emission = new float[3];
		public float[] Shininess = new float[1];
		
		public Texture DiffuseMap;
		
		public bool EnvironmentMapping;
		public bool TextureMapping;
		public Material ()
		{	
			Count ++;
			console = new Console("material #"+Count);
		}

		public override string ToString()
		{
			return "name\t:" + Name +
							"\nambient\t: ("+Ambient[0]+","+Ambient[1]+","+Ambient[2]+")"+
							"\ndiffuse\t: ("+Diffuse[0]+","+Diffuse[1]+","+Diffuse[2]+")" +
							"\nspecular\t: ("+Specular[0]+","+Specular[1]+","+Specular[2]+")" +
							"\nshininess\t: ("+Shininess[0]+")" +
							"\nemission\t: ("+Emission[0]+")" +
							"\n";
		} 


		/// <summary>
		/// DiffuseMap is replaced by the object a fresh Texture returns from its Deserialise, after
		/// the name.
		/// </summary>
		public object Deserialise(BinaryReader input)
		{
			Name = input.ReadString();
			console.WriteLine("BAAAAA" + Name);
			DiffuseMap = new Texture();
			DiffuseMap = (Texture)DiffuseMap.Deserialise(input);
			return this;
		}
		public void Serialise(BinaryWriter output)
		{
			console.WriteLine("dadadodood : " + Name);
			// A null name is written as "", and DiffuseMap must be set before this is called.
			if (Name == null)
			{
				output.Write("");
			}
			else
			{
				output.Write(Name);
			}
			DiffuseMap.Serialise(output);
		}
	}
}
