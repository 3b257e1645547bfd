using System.Collections.Generic;

namespace FeatureGenerics.ViewModel
{
    /// <summary>
    /// A named value of a view model for a report, with the values below it
    /// </summary>
    public class SerializedFeatureItemData
    {
        public SerializedFeatureItemData(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }

        public List<SerializedFeatureItemData> ItemValues { get; } = new List<SerializedFeatureItemData>();
    }
}
