using System;

namespace Talnetec
{
	/// <summary>
	/// Marks an effect class whose summary documents it.
	/// </summary>
	public class xml_autodoc : Attribute
	{
	}
}
