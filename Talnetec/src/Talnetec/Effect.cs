/*
 * Base class for timed render effects: subclasses expose their settings as public Parameter
 * fields, which SetParam, Parameters and ValidateParameters find by reflection on the runtime
 * type. Visable decides from Start and Stop whether the effect shows at a given time, while Draw
 * and Init are overridable hooks that do nothing here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
namespace Talnetec
{
	public class Effect
	{
		public String Name;
		public uint StartSequence;
		public uint StartRow;
		public TimeSpan Start;
		public TimeSpan Stop;
		public bool Running;
		public bool Inited;
		public Dictionary<String,Effect> subEffects;
		public Dictionary<String,Parameter> parameters;
		public Texture RenderTarget;
		public bool Debug;
		
	
		public Effect ()
		{
			System.Console.WriteLine("effect contructor called");
			RenderTarget = null;
			subEffects = new Dictionary<String, Effect> ();
			parameters = new Dictionary<String, Parameter>();
			Debug = false;
			Inited = false;
		}
		
		/// <summary>
		/// True only when Start &lt; t &lt;= Stop; with Start 2s and Stop 5s, t=2s gives false and
		/// t=5s gives true. Inited turns on the first time t passes Start, even if t is already
		/// past Stop.
		/// </summary>
		public bool Visable (TimeSpan t)
		{			
			bool res = false;
			if (Start < t) {
				if(!Inited) {
					Inited = true;
					
				}
				
				if (Stop >= t) {
					res = true;
				}
			}
			return res;
		}
		public virtual object Draw()
		{
			return null;	
		}

		/// <summary>
		/// key must name a public field holding a Parameter; only that Parameter's Value is
		/// replaced. A missing field throws with type and key in the message, and a field of
		/// another type fails the cast.
		/// </summary>
		public void SetParam(String key, object value)
		{
			Type t = GetType();
			FieldInfo fieldInfo = t.GetField(key);
			if (fieldInfo == null) {
				throw new Exception(t + " does not have the parameter: \"" + key + "\""); 
			}
			Parameter p = (Parameter)fieldInfo.GetValue(this);
			p.Value = value;
		}
		
		public override String ToString ()
		{
			return "effectx0r:";
		}
		
		public virtual void Init ()
		{

		}
		
		/// <summary>
		/// Logs and returns false at the first Parameter whose Value is null, so later ones go
		/// unchecked; the local map shadows the parameters field.
		/// </summary>
		public bool ValidateParameters()
		{
			Dictionary<String, Parameter> parameters = this.Parameters();
			foreach(String s in parameters.Keys) 
			{
				if(parameters[s].Value == null)
				{
					System.Console.WriteLine(this.Name +" "+ s + " is null!");
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Matches only fields declared exactly as Parameter, so subclass-typed fields and the
		/// parameters dictionary are left out; the map is rebuilt on each call.
		/// </summary>
		public Dictionary<String, Parameter> Parameters()
		{
			Dictionary<String, Parameter> r = new Dictionary<string, Parameter>();
			Type t = this.GetType();
			FieldInfo[] fi = t.GetFields(BindingFlags.Public | BindingFlags.Instance);
			for(int i = 0; i< fi.Length; i++)
			{
				FieldInfo f = fi[i];
				if(f.FieldType == typeof(Parameter))
				{
					r[f.Name] = (Parameter)f.GetValue(this);
				}
			}
			return r;
		}
	}
}
