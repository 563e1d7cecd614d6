/*
 * Exposes Name, Company and Email as direct child elements of the wrapped customer data. They are
 * read with GetTag and written with SetTag rather than stored as Name-keyed entries.
 */
using System.Xml.Linq;

namespace Intersoft.Crosslight.Mobile
{
	class CloudCustomerDataXmlAdapter : CustomerDataXmlAdapter
	{
		internal CloudCustomerDataXmlAdapter(XElement xmlData) : base (xmlData, "CustomerData") { }

		public string Name
		{
			get { return GetTag("Name"); }
			
			set 
			{ 
				SetTag("Name", value);
			}			
		}

		public string Company
		{
			get { return GetTag("Company"); }
			
			set 
			{ 
				SetTag("Company", value);
			}
		}
		
		public string Email
		{
			get { return GetTag("Email"); }
			
			set 
			{ 
				SetTag("Email", value);
			}
		}
	}
}
