/*
 * Prepares a form for display by attaching a view to each property. Fieldset sections are first
 * collapsed into one composite property that holds all their properties. Each property then gets
 * its view from a matching view builder or, failing that, from a nib for static-library custom
 * editors.
 */
namespace Intersoft.Crosslight.iOS.Services
{
	using System.Linq;
	using UIKit;
	using Intersoft.Crosslight.Forms;
	using Intersoft.Crosslight.Services;
	using Intersoft.Crosslight.iOS.Views;


	public class FormBuilderService : FormBuilderServiceBase<FormDefinition>
	{
		public FormBuilderService()
			: base()
		{
		}

		public override FormDefinition Build(object viewHost, FormDefinition form)
		{
			foreach (var section in form.Sections)
			{
				switch(section.Style)
				{
					case SectionLayoutStyle.Fieldset:
						var compositeProperty = new PropertyDefinition(section, section.Properties.ToArray());
						section.Properties.Clear();
						section.Properties.Add(compositeProperty);
						break;
				}
				foreach (var property in section.Properties)
				{
					var builder = GetViewBuilder(property);
					if (builder != null)
					{
						property.View = builder.Build<IComponentView>(viewHost, property);
						continue;
					}
					if(property.CustomEditorSource != CustomEditorSource.StaticLibrary)
						continue;
					// The nib is named by CustomEditorIdentifier and only its first top-level
					// object is wrapped; a nib with no objects leaves the property without a view.
					var identifier = UIKit.UINib.FromName(property.CustomEditorIdentifier, null).Instantiate(null, null);
					if (identifier == null)
						continue;
					if (identifier.Length > 0)
					{
						property.View = new ViewWrapper((UITableViewController)viewHost, property, identifier[0] as UIView);
					}
				}
			}
			return form;
		}
	}
}
