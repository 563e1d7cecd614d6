/*
 * Wraps an XElement as a keyed string store. Each entry is a child element named childName whose
 * Name attribute holds the key and whose text holds the value, e.g. <CustomerData
 * Name="Phone">123</CustomerData>. Add, Get, Contains and Remove find entries by that attribute,
 * while SetTag and GetTag read and write direct child elements named by the tag itself. Every edit
 * changes the wrapped element in place.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using System.Xml.Linq;

using Debug = System.Diagnostics.Debug;

namespace Intersoft.Crosslight.Mobile
{
	class CustomerDataXmlAdapter
	{
		protected readonly XElement xmlData;
		protected readonly XName childName;

		internal CustomerDataXmlAdapter(XElement xmlData, XName childName)
		{
			// A null element is replaced by a detached placeholder, so every method runs without
			// null checks and edits stay inside the adapter.
			this.xmlData = xmlData ?? new XElement("null");
			this.childName = childName;
		}
		
		public virtual void Add(string key, string value)
		{
			SetChildTag(key, value);
		}
		
		public virtual void AddAttributeForKey(string key, string attributeName, string attributeValue)
		{
			// Creates an empty entry first, so the key always has an element to carry the
			// attribute.
			if (!Contains(key))
			{
				Add(key, "");
			}

			XElement child = GetChild(key);
			if (child != null)
			{
				if (child.Attribute(attributeName) != null)
				{
					child.SetAttributeValue(attributeName, attributeValue);
				}
				else
				{
					var attribute = new XAttribute(attributeName, attributeValue);
					child.Add(attribute);
				}
			}
		}
		
		public virtual void AddAll(IDictionary<string, string> features)
		{
			foreach (var pair in features)
			{
				Add(pair.Key, pair.Value);
			}
		}
		
		public virtual void Remove(string key)
		{
			// Removes only the first entry whose Name matches; any duplicates stay.
			var element = xmlData.Elements(childName).FirstOrDefault(e =>
				{
					var nameAttribute = e.Attribute("Name");
					return nameAttribute == null ? false : nameAttribute.Value == key;
				});

			if (element != null)
			{
				element.Remove();
			}
		}
		
		public virtual void RemoveAll()
		{
			// Clears every child and attribute of the root, including entries and plain tags
			// alike.
			xmlData.RemoveAll();
		}
		
		public virtual string Get(string key)
		{
			return GetChildTag(key);
		}
		
		public virtual IDictionary<string, string> GetAll()
		{
			// Throws if any entry lacks a Name attribute or if two entries share the same Name.
			return xmlData.Elements(childName)
					.ToDictionary(e => e.Attribute("Name").Value, e => e.Value);
		}
		
		public virtual bool Contains(string key)
		{
			return xmlData.Elements(childName)
				.Any(e =>
					{
						var nameAttribute = e.Attribute("Name");
						return nameAttribute == null ? false : nameAttribute.Value == key;
					});
		}
		
		public virtual bool ContainsAll(string[] keys)
		{
			return keys.All(Contains);
		}
		
		protected virtual XElement GetChild(string key)
		{
			return xmlData.Elements(childName)
				.FirstOrDefault(e => 
					{
						var nameAttribute = e.Attribute("Name");
						return nameAttribute == null ? false : nameAttribute.Value == key;
					});
		}

		protected virtual string GetChildAttributeValue(string key, string attributeName)
		{
			var customerData = GetChild(key);
			if (customerData != null)
			{
				var attribute = customerData.Attribute(attributeName);
				if (attribute != null)
				{
					return attribute.Value;
				}
			}

			return null;
		}

		protected virtual void SetTag(string name, string value)
		{
			var element = xmlData.Element(name);
			if (element == null)
			{
				element = new XElement(name);
				xmlData.Add(element);
			}
			// A null value still creates the element but leaves an existing value unchanged.
			if (value != null)
			{
				element.Value = value;
			}
		}
		
		protected virtual void SetAttribute(string name, string value)
		{
		}

		protected virtual void SetChildTag(string name, string value)
		{
			XElement child = xmlData.Elements(childName).FirstOrDefault(e => { 
					return e.Attribute("Name") == null ? false : e.Attribute("Name").Value == name; 
				});
			if (child == null)
			{
				child = new XElement(childName);
				child.Add(new XAttribute("Name", name));
				xmlData.Add(child);
			}

			// Same rule as SetTag: a null value adds the entry without changing its text.
			if (value != null)
			{
				child.Value = value;
			}
		}

		protected virtual string GetTag(string name)
		{
			XElement element = xmlData.Element(name);
			if (element != null)
			{
				return element.Value;
			}
			
			return null;
		}

		protected virtual string GetChildTag(string name)
		{
			XElement element = xmlData.Elements(childName).FirstOrDefault(e =>
				{
					return e.Attribute("Name") == null ? false : 
						e.Attribute("Name").Value == name;
				});
			if (element != null)
			{
				return element.Value;
			}

			return null;
		}
	}
}
