/*
 * Holds one feature's enabled flag and named parameters, and raises ViewModelChanged when either
 * changes. Validate and Correct first run on every parameter, then on the optional model-wide
 * delegate, so the delegate sees the per-parameter statuses. IsValid only reads the statuses that
 * the last Validate or Clip left, so callers validate first. Copy writes into the existing
 * parameter objects, which keeps the subscriptions made by SubscribeEvents in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FeatureGenerics.Validator;

namespace FeatureGenerics.ViewModel
{
    /// <summary>
    /// The settings of one feature of a driver: its enabled flag and its parameters
    /// </summary>
    public abstract class FeatureViewModel
    {
        private bool _featureEnabled;

        protected FeatureViewModel(string featureId, string readableName, int featureVersion = 1,
            int? featureIdExtension = null)
        {
            FeatureId = featureId;
            ReadableName = readableName;
            FeatureVersion = featureVersion;
            FeatureIdExtension = featureIdExtension;
        }

        /// <summary>
        /// Raised when a value of the model changes; true when a parameter's value changed
        /// </summary>
        public event EventHandler<bool> ViewModelChanged;

        public string FeatureId { get; }

        public string ReadableName { get; }

        public int FeatureVersion { get; }

        public int? FeatureIdExtension { get; }

        public bool HasEnabled { get; set; } = true;

        public bool FeatureEnabled
        {
            get => _featureEnabled;
            set
            {
                // Setting the same value raises nothing, so Copy with an unchanged flag stays
                // silent.
                if (_featureEnabled != value)
                {
                    _featureEnabled = value;
                    InvokeViewModelChanged(true);
                }
            }
        }

        /// <summary>
        /// Null until a subclass assigns it. IsValid, Validate, Correct, Copy and the comparisons
        /// all enumerate it.
        /// </summary>
        public Dictionary<string, Parameter> Parameters { get; protected set; }

        /// <summary>
        /// Checks the model as a whole, run by <see cref="Validate"/> after the parameters
        /// </summary>
        public ModelDelegate ValidateModelDelegate { get; protected set; }

        /// <summary>
        /// Corrects the model as a whole, run by <see cref="Correct"/> after the parameters are clipped
        /// </summary>
        public ModelDelegate CorrectModelDelegate { get; protected set; }

        /// <summary>
        /// No validation happens here. A parameter that was never validated keeps its Normal status
        /// and counts as valid.
        /// </summary>
        public bool IsValid => Parameters.Values.All(x => x.IsValid);

        public void Validate()
        {
            foreach (var parameter in Parameters.Values)
            {
                parameter.Validate();
            }

            // This runs after each parameter has been validated, so the delegate can inspect or
            // override their statuses.
            ValidateModelDelegate?.Invoke(this);
        }

        /// <summary>
        /// Clips each parameter into its limits, then corrects the model as a whole
        /// </summary>
        public void Correct()
        {
            foreach (var parameter in Parameters.Values)
            {
                parameter.Clip();
            }

            // This runs after clipping, so the delegate works on values that are already inside
            // their limits.
            CorrectModelDelegate?.Invoke(this);
        }

        public virtual void Copy(FeatureViewModel model)
        {
            FeatureEnabled = model.FeatureEnabled;
            foreach (var parameter in Parameters)
            {
                // The other model must hold every key of this one, or the indexer throws. Values
                // go into this model's own parameter objects.
                parameter.Value.Copy(model.Parameters[parameter.Key]);
            }
        }

        public abstract object Clone();

        public abstract List<SerializedFeatureItemData> Serialize();

        public abstract bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable,
            bool compareConfiguration);

        public abstract bool ExtendedEquals(FeatureViewModel other);

        public abstract void InitializeParameterDictionary();

        protected bool EqualsWithParams(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            // With compareEnable false, the flags count as equal.
            var equal = !compareEnable || FeatureEnabled == other.FeatureEnabled;
            if (compareConfiguration)
            {
                // Only this model's keys are checked. A key that the other model lacks makes the
                // result false, and keys only the other model has are ignored.
                equal &= Parameters.All(x => other.Parameters.TryGetValue(x.Key, out var parameter) &&
                    x.Value.Equals(parameter));
            }

            return equal;
        }

        /// <summary>
        /// Each call adds another handler, so subscribing twice reports each change twice.
        /// </summary>
        protected void SubscribeEvents()
        {
            foreach (var parameter in Parameters.Values)
            {
                parameter.ParameterChanged += OnParameterChanged;
            }
        }

        protected void UnsubscribeEvents()
        {
            foreach (var parameter in Parameters.Values)
            {
                parameter.ParameterChanged -= OnParameterChanged;
            }
        }

        protected void InvokeViewModelChanged(bool parameterChanged)
        {
            ViewModelChanged?.Invoke(this, parameterChanged);
        }

        /// <summary>
        /// Any parameter change is reported with parameterChanged true. The event args are not
        /// inspected.
        /// </summary>
        private void OnParameterChanged(object sender, ParameterChangedEventArgs e)
        {
            InvokeViewModelChanged(true);
        }
    }
}
