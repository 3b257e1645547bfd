/*
 * Event data for ParameterChanged, naming the changed property. Value is its only member.
 */
using System;

namespace FeatureGenerics.ViewModel
{
    public class ParameterChangedEventArgs : EventArgs
    {
        public enum PropertyName
        {
            Value
        }

        public ParameterChangedEventArgs(PropertyName property)
        {
            Property = property;
        }

        public PropertyName Property { get; }
    }
}
