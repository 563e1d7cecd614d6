/*
 * Builds a view of type T from a host and a component definition, and exposes its editor
 * identifier and component type.
 */
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight
{
    public interface IViewBuilder
    {
        string EditorIdentifier { get; }

        ComponentType ComponentType { get; }

        T Build<T>(object viewHost, ComponentDefinitionBase definition) where T : class, IView;
    }
}
