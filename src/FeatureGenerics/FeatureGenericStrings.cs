/*
 * Message texts shared by the view models, validator and data handlers. The {0}, {1} and {2}
 * placeholders are filled by string.Format.
 */
namespace FeatureGenerics
{
    /// <summary>
    /// Texts shared by all features
    /// </summary>
    public static class FeatureGenericStrings
    {
        public const string ViewModel_MilliAmpere = "mA";
        /// <summary>
        /// Parameter&lt;T&gt;.Validate fills this with the value, Min and Max, giving for example
        /// "The value 150 is outside 0..100."
        /// </summary>
        public const string ViewModel_ValueOutOfRange = "The value {0} is outside {1}..{2}.";
        public const string Validator_ViewModelIsNull = "The view model is null.";
        public const string Validator_IncorrectModelProvided = "The view model is not of type {0}.";
        public const string DataHandler_Error_WhileLoadingFeatureValues = "Error while loading the values of feature {0}.";
        /// <summary>
        /// ExecuteReadWriteFunction fills this with the feature name.
        /// </summary>
        public const string DataHandler_Error_WhileAccessingDevice = "Error while reading or writing {0} on the device.";
    }
}
