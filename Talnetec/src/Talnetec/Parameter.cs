/*
 * A described, typed slot filled through Effect.SetParam; Type is stored beside Value, and the
 * two-argument constructor leaves Value null, which Effect.ValidateParameters reports as unset.
 */
using System;

namespace Talnetec
{
	public class Parameter
	{
		public String Description;
		public Type Type;
		public object Value;
		
		public Parameter (String description, Type type) : this(description, type, null)
		{
		}
		public Parameter (String description, Type type, object value)
		{
			Description = description;
			Type = type;
			Value = value;
		}
		public override string ToString()
		{
			return "(\"" + Description + "\", " + Type+", " + Value + ")";
		}
	}
}
