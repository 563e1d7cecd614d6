/*
 * Exposes a Validate call and a HasErrors flag for its outcome.
 */
namespace Intersoft.Crosslight
{
    public interface IDataValidation
    {
        bool HasErrors { get; }

        void Validate();
    }
}
