using System;

namespace FeatureGenerics.ViewModel
{
    /// <summary>
    /// A named setting of a view model with its validation status
    /// </summary>
    public abstract class Parameter
    {
        protected ParameterStatus _status = ParameterStatus.Normal;
        protected string _message = string.Empty;

        protected Parameter(string name, string readableName)
        {
            Name = name;
            ReadableName = readableName;
        }

        public virtual event EventHandler<ParameterChangedEventArgs> ParameterChanged;

        public string Name { get; }

        public string ReadableName { get; }

        public ParameterStatus Status
        {
            get => _status;
            set => _status = value;
        }

        public string StatusMessage
        {
            get => _message;
            set => _message = value;
        }

        public virtual bool IsValid => _status != ParameterStatus.Invalid;

        public abstract object Clone();

        /// <summary>
        /// Brings the value back into its limits
        /// </summary>
        public abstract void Clip();

        /// <summary>
        /// Sets <see cref="Status"/> and <see cref="StatusMessage"/> from the limits
        /// </summary>
        public abstract void Validate();

        public abstract SerializedFeatureItemData Serialize();

        public abstract void Copy(Parameter other);

        public abstract bool Equals(Parameter other);

        protected void InvokeParameterChanged(ParameterChangedEventArgs.PropertyName propertyName)
        {
            ParameterChanged?.Invoke(this, new ParameterChangedEventArgs(propertyName));
        }
    }
}
