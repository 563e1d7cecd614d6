using System;
using System.Collections.Generic;
using System.Linq;
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight
{
    public interface IFormBuilderService : IService
    {
        void Register<TBuilder>() where TBuilder : class, IViewBuilder, new();

        object Build(object viewHost, object form);

        IViewBuilder GetViewBuilder(PropertyDefinition property);
    }

    /// <summary>
    /// A marker for the objects that help the views of a form.
    /// </summary>
    public interface IComponentViewDelegate
    {
    }

    public enum FormState
    {
        Add,
        Edit
    }
}

namespace Intersoft.Crosslight.Services
{
    /// <summary>
    /// Builds the views of a form with the view builders registered for its editors.
    /// </summary>
    public abstract class FormBuilderServiceBase<TForm> : IFormBuilderService where TForm : class
    {
        private readonly List<IViewBuilder> builders = new List<IViewBuilder>();

        public void Register<TBuilder>() where TBuilder : class, IViewBuilder, new()
        {
            builders.RemoveAll(o => o.GetType() == typeof(TBuilder));
            builders.Add(new TBuilder());
        }

        public abstract TForm Build(object viewHost, TForm form);

        object IFormBuilderService.Build(object viewHost, object form)
        {
            return Build(viewHost, (TForm)form);
        }

        /// <summary>
        /// Gets the builder registered for the property's custom editor, else for its editor type, else the default one.
        /// </summary>
        public IViewBuilder GetViewBuilder(PropertyDefinition property)
        {
            EditorType editorType;

            if (property.CustomEditorSource == CustomEditorSource.ViewBuilder)
                return builders.LastOrDefault(o => o.EditorIdentifier == property.CustomEditorIdentifier);

            return builders.LastOrDefault(o => Enum.TryParse(o.EditorIdentifier, out editorType) && editorType == property.EditorType)
                ?? builders.LastOrDefault(o => o.EditorIdentifier == "Default");
        }
    }
}
