namespace Intersoft.Crosslight
{
    /// <summary>
    /// A view that edits one property of a form.
    /// </summary>
    public interface IComponentView : IView
    {
        void Activate();

        void Deactivate();

        void WillDisplay();

        void ValueChanged(object value);
    }

    /// <summary>
    /// A view that holds the views of a form or of a form section.
    /// </summary>
    public interface IContainerView
    {
    }

    public enum ComponentType
    {
        Property
    }
}
