/*
 * Single-method contract for clearing validation errors.
 */
namespace Intersoft.Crosslight
{
    public interface IDataValidationErrorManager
    {
        void ClearErrors();
    }
}
