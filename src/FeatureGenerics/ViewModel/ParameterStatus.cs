/*
 * Validation state of a parameter. Invalid makes IsValid false.
 */
namespace FeatureGenerics.ViewModel
{
    public enum ParameterStatus
    {
        Normal,
        Invalid
    }
}
