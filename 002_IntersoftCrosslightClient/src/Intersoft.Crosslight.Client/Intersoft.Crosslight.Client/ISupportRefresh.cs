/*
 * Refresh state: a loading flag, refresh and incremental refresh switches, and a refresh method.
 */
namespace Intersoft.Crosslight
{
    public interface ISupportRefresh
    {
        bool IsDataLoading { get; set; }

        bool EnableRefresh { get; set; }

        bool EnableIncrementalRefresh { get; set; }

        void RefreshData();
    }
}
