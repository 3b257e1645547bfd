using System;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;

namespace FeatureGenerics.DataHandler
{
    /// <summary>
    /// Reads a feature's view model from a driver and writes it to the driver through a <see cref="FeatureScript"/>
    /// </summary>
    public abstract class FeatureDataHandlerBase
    {
        private FeatureScript _script;

        protected FeatureDataHandlerBase(FeatureViewModel model, Feature feature)
        {
            Model = model;
            FeatureId = feature.Id;
        }

        /// <summary>
        /// Raised with a message and the exception, if any, when saving, loading, reading or writing fails
        /// </summary>
        public event Action<string, Exception> ErrorMessage;

        public string FeatureId { get; }

        public FeatureViewModel Model { get; }

        /// <summary>
        /// The model that a read fills before it is corrected and copied into <see cref="Model"/>
        /// </summary>
        public FeatureViewModel TempModel { get; private set; }

        public FeatureScript Script
        {
            get => _script;
            set
            {
                _script = value;
                _script.FeatureDataReceived += OnFeatureDataReceived;
            }
        }

        public NetworkNode ReadNode { get; set; }

        public NetworkNode WriteNode { get; set; }

        public abstract void ReadEnabled();

        public abstract void WriteEnabled();

        public abstract void ReadConfiguration();

        public abstract void WriteConfiguration();

        /// <summary>
        /// Puts the values that the script read for <paramref name="featureName"/> into <see cref="TempModel"/>
        /// </summary>
        public abstract void HandleFeatureDataReceived(string featureName);

        protected void InvokeErrorMessage(string message, Exception exception)
        {
            ErrorMessage?.Invoke(message, exception);
        }

        protected void ExecuteReadWriteFunction(Action function, string featureName)
        {
            TempModel = (FeatureViewModel)Model.Clone();
            try
            {
                function();
            }
            catch (Exception exception)
            {
                InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileAccessingDevice, featureName),
                    exception);
            }
        }

        private void OnFeatureDataReceived(string featureName)
        {
            HandleFeatureDataReceived(featureName);
            TempModel.Correct();
            Model.Copy(TempModel);
        }
    }
}
