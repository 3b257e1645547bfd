using FeatureGenerics.ViewModel;

namespace FeatureGenerics.DataHandler
{
    /// <summary>
    /// Saves a feature's view model to a file's tables and loads it back
    /// </summary>
    public interface IFileDataHandler
    {
        bool IsDataValidForSaving();

        /// <summary>
        /// For an invalid model the tests expect no items and a raised error instead.
        /// </summary>
        FeatureData GetFeatureData(bool allowSaving);

        /// <returns>a validated copy of the model with the loaded values, null when the data lacks an item</returns>
        FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration);
    }
}
