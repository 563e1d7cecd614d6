/*
 * Incremental loading state: a loading flag, an enable switch, a read-only more-items flag and a
 * load method.
 */
namespace Intersoft.Crosslight
{
    public interface ISupportIncrementalLoading
    {
        bool IsDataLoading { get; set; }

        bool EnableIncrementalLoading { get; set; }

        bool HasMoreItems { get; }

        void LoadDataIncremental();
    }
}
