/*
 * Reads and writes lists in a count-prefixed binary layout: an Int32 element count, then each
 * element in order, so a reader must mirror the call sequence of the writer that produced the
 * stream.
 */
using System.Collections.Generic;
using System.IO;

static class SerialiserList
{
	public static List<T> Deserialise<T>(BinaryReader input) where T : ISerialise, new()
	{
		// A zero or negative count yields an empty list, since the loop runs only while size is
		// positive.
		int size = input.ReadInt32();
		List<T> list = new List<T>();
		while(size>0) {
			var t = (new T());
			// The object returned by the element's Deserialise, cast back to T, is what gets
			// stored, not necessarily the blank instance created above.
			t = (T)t.Deserialise(input);
			list.Add(t);
			size--;
		}
		return list;
	}
	
	public static List<int> DeserialiseInt32(BinaryReader input)
	{
		int size = input.ReadInt32();
		List<int> list = new List<int>();
		while(size>0) {
			list.Add(input.ReadInt32());
			size--;
		}
		return list;
	}
	
	public static void SerialiseSubobjects<T>(BinaryWriter output, List<T> list) where T : ISerialise, new()
	{
		int size = list.Count;
		output.Write(size);
		foreach(T t in list) {
			t.Serialise(output);
		}
	}
	
	// do not use for objects that need Subobject-serialisation
	public static void Serialise<T>(BinaryWriter output, List<int> list)
	{
		int size = list.Count;
		output.Write(size);
		foreach(int t in list) {
			output.Write(t);
		}
	}
}
