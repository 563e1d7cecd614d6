/*
 * Holds default attributes in a dictionary that the constructor creates empty, plus an applied
 * style.
 */
using System.Collections.Generic;

namespace Intersoft.Crosslight
{
	public class RuntimeStyles
	{
		
		public RuntimeStyles()
		{
			DefaultAttributes = new Dictionary<string, object>();
		}
		
		public Dictionary<string, object> DefaultAttributes
		{
			get;set;
		}
		
		public StyleAttributes AppliedStyle
		{
			get;set;
		}
		
		public void AddDefaultAttribute(string key, object value)
		{
			// The first value added for a key is kept; later calls with the same key are ignored
			// instead of overwriting it or throwing.
			if (!this.DefaultAttributes.ContainsKey(key))
				this.DefaultAttributes.Add(key, value);
		}
	}
}
