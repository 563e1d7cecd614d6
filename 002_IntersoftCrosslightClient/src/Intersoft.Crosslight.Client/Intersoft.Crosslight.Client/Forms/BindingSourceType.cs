/*
 * Names three binding sources: Model (0), ViewModel (1) and Self (2).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum BindingSourceType
    {
        Model,
        ViewModel,
        Self
    }
}
