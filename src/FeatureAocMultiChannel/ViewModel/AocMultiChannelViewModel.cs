/*
 * Models a multi-channel current-limit feature as a view model holding a channel count and a fixed
 * set of per-channel current parameters, plus overall sum limits. The data class builds its
 * parameter dictionary first, then wires validation and correction delegates, then fills in
 * defaults. Clone, Copy and the equality methods all work on that dictionary plus the two sum
 * fields. Each AocChannel wraps one integer parameter and re-raises its change events. The sealed
 * class adds event subscription around construction and Copy.
 */
using System;
using System.Linq;
using FeatureGenerics.ViewModel;
using FeatureGenerics.Validator;
using Utility;

namespace FeatureAocMultiChannel
{
    public sealed class AocMultiChannelViewModel : AocMultiChannelViewModelData
    {
        public AocMultiChannelViewModel(string featureId, string readableName, int featureVersion = 1,
            int? featureIdExtension = null) : base(featureId, readableName, featureVersion,
            featureIdExtension)
        {
            // Runs only after the base constructor has built the parameters and defaults, so those
            // are in place before subscribing.
            SubscribeEvents();
        }

        public override void Copy(FeatureViewModel model)
        {
            // Events are detached while base.Copy overwrites values, and reattached afterwards.
            UnsubscribeEvents();
            base.Copy(model);
            var aocMultiChannelVm = model as AocMultiChannelViewModelData;
            if (aocMultiChannelVm == null)
            {
                throw new ArgumentException(Strings.ThisIsNotTheRightModelData);
            }
            SubscribeEvents();
            InvokeViewModelChanged(false);
        }
    }

    public class AocMultiChannelViewModelData : FeatureViewModel
    {
        public AocMultiChannelViewModelData(string featureId, string readableName, int featureVersion = 1,
            int? featureIdExtension = null) : base(featureId, readableName, featureVersion,
            featureIdExtension)
        {
            // Must come before anything that reads NumberOfActiveChannels or Currents, because
            // both look up entries in Parameters.
            InitializeParameterDictionary();

            ValidateModelDelegate = AocMultiChannelValidator.ValidateChannelLimits;
            CorrectModelDelegate = AocMultiChannelValidator.ValidateChannelSum;
            SetDefaultState();
        }

        /// <summary>
        /// Used by Clone to give the copy its own parameter dictionary, so the clone and the source
        /// share no Parameter instances.
        /// </summary>
        private AocMultiChannelViewModelData(AocMultiChannelViewModelData model) : base(model.FeatureId,
            model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            InitializeParameterDictionary();

            SumMaxValue = model.SumMaxValue;
            SumMinValue = model.SumMinValue;
            NumberOfActiveChannels.Copy(model.NumberOfActiveChannels);
            Currents.Copy(model.Currents);
            ValidateModelDelegate = AocMultiChannelValidator.ValidateChannelLimits;
            CorrectModelDelegate = AocMultiChannelValidator.ValidateChannelSum;
            base.Copy(model);
        }

        /// <summary>
        /// Defaults: the channel count may range from 1 to 6 and starts at 2. The sum limits and
        /// each channel's limits span 150 to 2000, and each channel starts at 150.
        /// </summary>
        private const int MIN_NUMBER_CHANNELS_SUPPORTED = 1;
        private const int MAX_NUMBER_CHANNELS_SUPPORTED = 6;
        private const int DEFAULT_MAX_NUMBER_ACTIVE_CHANNELS = 2;
        private const int DEFAULT_SUM_MIN_VALUE = 150;
        private const int DEFAULT_SUM_MAX_VALUE = 2000;
        private const int DEFAULT_MIN_VALUE = 150;
        private const int DEFAULT_MAX_VALUE = 2000;
        private const bool DEFAULT_FEATURE_ENABLED = false;

        public int SumMaxValue { get; set; }

        public int SumMinValue { get; set; }

        /// <summary>
        /// Has no field of its own; reading or writing it goes straight to the upper limit of
        /// NumberOfActiveChannels.
        /// </summary>
        public int MaxNumberOfChannels
        {
            get => NumberOfActiveChannels.Max;
            set => NumberOfActiveChannels.Max = value;
        }

        /// <summary>
        /// Looked up and cast on every access, so it throws if Parameters lacks this key or holds
        /// another type under it.
        /// </summary>
        public Parameter<int> NumberOfActiveChannels =>
            (Parameter<int>) Parameters[AocMultiChannelParameters.NumberOfActiveChannels];

        public ContainerParameter<AocChannel> Currents =>
            (ContainerParameter<AocChannel>) Parameters[AocMultiChannelParameters.AocChannels];

        /// <summary>
        /// Emits one top-level item named after ReadableName with an empty value. Its children are
        /// the enabled flag as bool.ToString() text, then one serialized item per parameter in
        /// dictionary enumeration order.
        /// </summary>
        public override System.Collections.Generic.List<SerializedFeatureItemData> Serialize()
        {
            var serializedViewModel = new System.Collections.Generic.List<SerializedFeatureItemData>();
            var currentFeatureModel = new SerializedFeatureItemData(ReadableName, "");
            currentFeatureModel.ItemValues.Add(new SerializedFeatureItemData(Utility.FeatureSet.AocMultiChannel.Enabled,
                FeatureEnabled.ToString()));

            foreach (var parameter in Parameters)
            {
                currentFeatureModel.ItemValues.Add(parameter.Value.Serialize());
            }

            serializedViewModel.Add(currentFeatureModel);
            return serializedViewModel;
        }

        public override object Clone()
        {
            return new AocMultiChannelViewModelData(this);
        }

        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable,
            bool compareConfiguration)
        {
            var otherViewModel = other as AocMultiChannelViewModelData;
            if (otherViewModel == null)
            {
                return false;
            }

            // HasEnabled and FeatureVersion are checked first, but the early return below ignores
            // them.
            var otherEquals = HasEnabled == otherViewModel.HasEnabled;
            otherEquals &= FeatureVersion == otherViewModel.FeatureVersion;

            // When enabled state is compared and both sides are disabled, the models count as
            // equal whatever else differs. For example, versions 1 and 2, both disabled,
            // compareEnable true gives true.
            if (compareEnable && !FeatureEnabled && !otherViewModel.FeatureEnabled)
            {
                return true;
            }

            if (compareConfiguration)
            {
                otherEquals &= SumMaxValue == otherViewModel.SumMaxValue;
                otherEquals &= SumMinValue == otherViewModel.SumMinValue;
            }

            // The parameter-level comparison runs only if every check so far matched.
            return otherEquals
                ? base.EqualsWithParams(otherViewModel, compareEnable, compareConfiguration)
                : false;
        }

        public override void Copy(FeatureViewModel model)
        {
            // Direct cast, so a model of another type fails here with a cast exception rather than
            // being ignored.
            var otherViewModel = (AocMultiChannelViewModelData) model;
            SumMinValue = otherViewModel.SumMinValue;
            SumMaxValue = otherViewModel.SumMaxValue;
            base.Copy(otherViewModel);
            InvokeViewModelChanged(false);
        }

        /// <summary>
        /// Compares only the active-channel value (not its limits), the channel container and the
        /// sum limits. Enabled state and version are not part of this check.
        /// </summary>
        public override bool ExtendedEquals(FeatureViewModel other)
        {
            var otherViewModel = other as AocMultiChannelViewModelData;
            if (otherViewModel == null)
            {
                return false;
            }

            var equal = NumberOfActiveChannels.Value == otherViewModel.NumberOfActiveChannels.Value;
            equal &= Currents.Equals(otherViewModel.Currents);
            equal &= SumMinValue== otherViewModel.SumMinValue;
            equal &= SumMaxValue== otherViewModel.SumMaxValue;

            return equal;
        }
        
        /// <summary>
        /// Sealed because the constructors call it; each call replaces Parameters with a new
        /// dictionary holding exactly the two keyed entries.
        /// </summary>
        public sealed override void InitializeParameterDictionary()
        {
            Parameters =
                new System.Collections.Generic.Dictionary<string, Parameter>
                {
                    { AocMultiChannelParameters.NumberOfActiveChannels, new Parameter<int>(AocMultiChannelParameters.NumberOfActiveChannels, "") },
                    { AocMultiChannelParameters.AocChannels, new ContainerParameter<AocChannel>(AocMultiChannelParameters.AocChannels, "") },
                };
        }

        private void SetDefaultState()
        {
            FeatureEnabled = DEFAULT_FEATURE_ENABLED;
            SumMinValue = DEFAULT_SUM_MIN_VALUE;
            SumMaxValue = DEFAULT_SUM_MAX_VALUE;
            // Limits are set before Value so the default count is assigned against the final
            // range.
            NumberOfActiveChannels.Min = MIN_NUMBER_CHANNELS_SUPPORTED;
            NumberOfActiveChannels.Max = MAX_NUMBER_CHANNELS_SUPPORTED;
            NumberOfActiveChannels.Value = DEFAULT_MAX_NUMBER_ACTIVE_CHANNELS;

            // Always creates six channel slots regardless of the default active count of 2.
            for (int i = 0; i < MAX_NUMBER_CHANNELS_SUPPORTED; i++)
            {
                Currents.Parameters.Add(new AocChannel(DEFAULT_MIN_VALUE, DEFAULT_MAX_VALUE, DEFAULT_MIN_VALUE));
            }
        }
    }

    /// <summary>
    /// Keeps its single integer parameter in a dictionary so that Clip and Validate can use the
    /// shared combined-status helper.
    /// </summary>
    public class AocChannel : Parameter
    {
        private readonly System.Collections.Generic.Dictionary<string, Parameter> _parameters = new System.Collections.Generic.Dictionary<string, Parameter>();
        /// <summary>
        /// This initializer runs for both constructors; the copy constructor then replaces it with
        /// a clone.
        /// </summary>
        private readonly Parameter<int> _channel = new Parameter<int>(AocMultiChannelParameters.AocChannel, Strings.ChannelCurrent){Unit = FeatureGenerics.FeatureGenericStrings.ViewModel_MilliAmpere};

        public AocChannel(int minValue, int maxValue, int value) : base(AocMultiChannelParameters.AocChannel, "")
        {
            _parameters.Add(AocMultiChannelParameters.AocChannel, _channel);
            _channel.Min = minValue;
            _channel.Max = maxValue;
            _channel.Value = value;
            // Subscribing after the initial Min, Max and Value assignments means those setup
            // changes are not re-raised.
            SubscribeEvents();
        }

        public AocChannel(AocChannel other) : base(other.Name, other.ReadableName)
        {
            UnsubscribeEvents();
            _channel = (Parameter<int>)other.Channel.Clone();
            // Status and message come over from the source along with the cloned value, so the
            // copy starts with the same validation state.
            _status = other.Status;
            _message = other.StatusMessage;
            _parameters.Add(AocMultiChannelParameters.AocChannel, _channel);
            SubscribeEvents();
        }

        public Parameter<int> Channel => _channel;

        public override bool IsValid => Channel.IsValid;

        public override object Clone()
        {
            return new AocChannel(this);
        }

        public override void Clip()
        {
            foreach (var parameter in _parameters.Values)
            {
                parameter.Clip();
            }

            // After clipping, status and message are rebuilt from the child parameter; _message is
            // updated through the ref argument.
            _status = ViewModelUtility.GetCombinedStatus(_parameters.Values.ToList(), ref _message);
        }

        public override SerializedFeatureItemData Serialize()
        {
            // Only the inner channel item is emitted; the AocChannel's own name does not appear in
            // the output.
            return Channel.Serialize();
        }

        public override void Validate()
        {
            foreach (var parameter in _parameters.Values)
            {
                parameter.Validate();
            }

            _status = ViewModelUtility.GetCombinedStatus(_parameters.Values.ToList(), ref _message);
        }

        public override void Copy(Parameter other)
        {
            // A Parameter that is not an AocChannel is ignored without error. Only the channel
            // value is copied, not status.
            var otherParam = other as AocChannel;
            if (otherParam != null)
            {
                Channel.Copy(otherParam.Channel);
            }
        }

        public override bool Equals(Parameter other)
        {
            var otherParam = other as AocChannel;
            if (otherParam == null)
            {
                return false;
            }

            return Channel.Equals(otherParam.Channel);
        }

        private void ParameterChanged(object sender, ParameterChangedEventArgs parameterChangedEventArgs)
        {
            // Any child change is reported upward as a Value change of this channel, so listeners
            // on the container see it.
            InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Value);
        }

        private void SubscribeEvents()
        {
            foreach (var parameter in _parameters.Values)
            {
                parameter.ParameterChanged += ParameterChanged;
            }
        }

        private void UnsubscribeEvents()
        {
            foreach (var parameter in _parameters.Values)
            {
                parameter.ParameterChanged -= ParameterChanged;
            }
        }
    }

    public static class AocMultiChannelParameters
    {
        /// <summary>
        /// Resource strings serve both as dictionary keys and as parameter names; they are read on
        /// each access.
        /// </summary>
        public static string AocChannels => AocMultiChannelStrings.ViewModelAocChannels;
        public static string AocChannel => AocMultiChannelStrings.ViewModelAocChannel;
        public static string NumberOfActiveChannels => AocMultiChannelStrings.ViewModelNumberOfActiveChannels;
    }
}
