using FeatureGenerics.ViewModel;

namespace FeatureGenerics.Validator
{
    /// <summary>
    /// Validates or corrects a whole view model, beyond the checks of its single parameters
    /// </summary>
    /// <param name="viewModel">the view model to validate or correct</param>
    public delegate void ModelDelegate(FeatureViewModel viewModel);
}
