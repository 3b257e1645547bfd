/*
 * A comparable value with inclusive Min and Max limits. Setting Value raises ParameterChanged only
 * when the value differs. Validate derives the status and message from the limits, and Clip pulls
 * the value to the nearer limit before validating. Copy transfers the value and limits but not the
 * status, which Clone copies separately.
 */
using System;
using System.Collections.Generic;

namespace FeatureGenerics.ViewModel
{
    /// <summary>
    /// A value with its limits
    /// </summary>
    /// <typeparam name="T">type of the value</typeparam>
    public class Parameter<T> : Parameter where T : IComparable<T>
    {
        private T _value;

        public Parameter(string name, string readableName) : base(name, readableName)
        {
        }

        public T Min { get; set; }

        public T Max { get; set; }

        public string Unit { get; set; }

        public T Value
        {
            get => _value;
            set
            {
                // Assigning an equal value raises no event, so copying identical data stays
                // silent.
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }

                _value = value;
                InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Value);
            }
        }

        public override object Clone()
        {
            var clone = new Parameter<T>(Name, ReadableName) { Unit = Unit };
            clone.Copy(this);
            clone._status = _status;
            clone._message = _message;
            return clone;
        }

        public override void Clip()
        {
            // With Min 0 and Max 100, a Value of 150 becomes 100 and raises ParameterChanged.
            // Validate then sets the status to Normal.
            if (Value.CompareTo(Min) < 0)
            {
                Value = Min;
            }
            else if (Value.CompareTo(Max) > 0)
            {
                Value = Max;
            }

            Validate();
        }

        public override void Validate()
        {
            // Both limits are inclusive, so 0 and 100 are valid for the range 0..100.
            var inRange = Value.CompareTo(Min) >= 0 && Value.CompareTo(Max) <= 0;
            _status = inRange ? ParameterStatus.Normal : ParameterStatus.Invalid;
            _message = inRange ? string.Empty : string.Format(FeatureGenericStrings.ViewModel_ValueOutOfRange, Value, Min, Max);
        }

        public override SerializedFeatureItemData Serialize()
        {
            return new SerializedFeatureItemData(Name, string.IsNullOrEmpty(Unit) ? $"{Value}" : $"{Value} {Unit}");
        }

        public override void Copy(Parameter other)
        {
            var otherParam = other as Parameter<T>;
            if (otherParam != null)
            {
                // The Value setter does not validate, so the status stays as it was until Validate
                // or Clip runs.
                Min = otherParam.Min;
                Max = otherParam.Max;
                Value = otherParam.Value;
            }
        }

        public override bool Equals(Parameter other)
        {
            var otherParam = other as Parameter<T>;
            if (otherParam == null)
            {
                return false;
            }

            var comparer = EqualityComparer<T>.Default;
            // The limits take part in equality, so equal values with different ranges are unequal.
            // The status is ignored.
            return comparer.Equals(Value, otherParam.Value) && comparer.Equals(Min, otherParam.Min) &&
                comparer.Equals(Max, otherParam.Max);
        }
    }
}
