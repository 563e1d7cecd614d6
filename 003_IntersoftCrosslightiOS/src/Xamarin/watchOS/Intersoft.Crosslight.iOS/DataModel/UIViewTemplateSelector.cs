/*
 * Pairs a dictionary of named view templates with a callback that takes an IndexPath and an item
 * and returns the key of the template to use.
 */
using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight.iOS
{
	public sealed class UIViewTemplateSelector
	{
		Dictionary<string, UIViewTemplate> cellTemplates;

        public Dictionary<string, UIViewTemplate> CellTemplates
		{
			get { return cellTemplates; }
            private set { cellTemplates = value; }
		}

		/// <summary>
		/// Set by the constructor; it is internal, so only this assembly can read or replace it.
		/// </summary>
		Func<IndexPath, object, string> selectorCallback;

		internal Func<IndexPath, object, string> SelectorCallback
		{
			get { return selectorCallback; }
			set { selectorCallback = value; }
		}

        public UIViewTemplateSelector(Dictionary<string, UIViewTemplate> cellTemplates,  Func<IndexPath, object, string> selectorCallBack)
		{
            this.CellTemplates = cellTemplates;
            this.SelectorCallback = selectorCallBack;
		}
	}
}
