/// <summary>
/// Writes an object to a binary stream and reads one back from it.
/// </summary>
interface ISerialise
{
  void Serialise(System.IO.BinaryWriter output);
  object Deserialise(System.IO.BinaryReader input);
}
