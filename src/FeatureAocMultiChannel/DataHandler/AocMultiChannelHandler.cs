/*
 * Moves a multi-channel AOC feature's settings between its view model, saved feature files and a
 * device script. GetFeatureData packs the enabled flag, the active channel count and the
 * per-channel currents into named DataTables inside a FeatureData. SetFeatureData reads those
 * tables back into a validated clone of the current model. Device reads and writes run through
 * ExecuteReadWriteFunction with the script methods at the end of the class.
 * HandleFeatureDataReceived copies returned tables into the temporary model, and configuration is
 * sent as a byte array built by SerializeAocData.
 */
using System.Data;
using System.Linq;
using FeatureAocMultiChannel;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using Utility;

/// <summary>
/// Data Handler for the <seealso cref="FeatureAocMultiChannel.AocMultiChannelViewModel"/>
/// </summary>
internal class AocMultiChannelHandler : FeatureDataHandlerBase, IFileDataHandler
{
    /// <summary>
    /// Moves the high byte of a channel value into the low eight bits, so SerializeAocData writes
    /// each current high byte first.
    /// </summary>
    private const int FIRST_BYTE_SHIFT = 8;

    /// <summary>
    /// Initializes a new instance of the <see cref="AocMultiChannelHandler"/> class
    /// </summary>
    /// <param name="viewModel"><seealso cref="AocMultiChannelViewModel"/> for which the data Handling functionality will be implemented</param>
    public AocMultiChannelHandler(AocMultiChannelViewModel viewModel) : base(viewModel, FeatureSet.AocMultiChannel)
    {
    }

    /// <summary>
    /// Casts the base Model to the AOC data type; an InvalidCastException follows if the base holds
    /// a different model type.
    /// </summary>
    private AocMultiChannelViewModelData ViewModelData => (AocMultiChannelViewModelData)Model;

    /// <summary>
    /// Target of values received from the device in HandleFeatureDataReceived, kept apart from the
    /// edited Model.
    /// </summary>
    private AocMultiChannelViewModelData ViewModelTempData => (AocMultiChannelViewModelData)TempModel;

    #region IFileDataHandler Implementation

    /// <inheritdoc/>
    public bool IsDataValidForSaving()
    {
        return Model.IsValid;
    }

    /// <inheritdoc/>
    public FeatureData GetFeatureData(bool allowSaving)
    {
        // Carries only id, extension and version until item tables are added, so both the invalid
        // path and a call with allowSaving false return it without items.
        var featureData = new FeatureData(this.FeatureId, Model.FeatureIdExtension, Model.FeatureVersion);

        if (!this.ViewModelData.IsValid)
        {
            InvokeErrorMessage("Feature Model is invalid. Please resolve existing errors and try again!", null);

            return featureData;
        }

        if (allowSaving)
        {
            var enabledData = new DataTable(FeatureSet.AocMultiChannel.Enabled);

            enabledData.Columns.Add(FeatureSet.AocMultiChannel.Enabled, typeof(bool));
            enabledData.Rows.Add(ViewModelData.FeatureEnabled);

            var enabledItem = new FeatureItemData { ItemName = FeatureSet.AocMultiChannel.Enabled, FeatureData = enabledData };
            featureData.ItemData.Add(enabledItem.ItemName, enabledItem);

            var activeChannelsData = new DataTable(FeatureSet.AocMultiChannel.NumberOfActiveChannels);

            activeChannelsData.Columns.Add(FeatureSet.AocMultiChannel.NumberOfActiveChannels, typeof(int));
            // Stored as an int column, which SetFeatureData later unboxes with an (int) cast.
            activeChannelsData.Rows.Add(ViewModelData.NumberOfActiveChannels.Value);

            var activeChannelsItem = new FeatureItemData { ItemName = FeatureSet.AocMultiChannel.NumberOfActiveChannels, FeatureData = activeChannelsData };
            featureData.ItemData.Add(activeChannelsItem.ItemName, activeChannelsItem);

            var channelsData = new DataTable(FeatureSet.AocMultiChannel.Channels);

            channelsData.Columns.Add(FeatureSet.AocMultiChannel.Current, typeof(int));
            // One row per channel parameter in parameter order; GetAocChannels reads rows back by
            // the same index into column 0.
            this.ViewModelData.Currents.Parameters.ForEach(x => channelsData.Rows.Add(x.Channel.Value));

            var channelsItem = new FeatureItemData { ItemName = FeatureSet.AocMultiChannel.Channels, FeatureData = channelsData };
            featureData.ItemData.Add(channelsItem.ItemName, channelsItem);
        }

        return featureData;
    }

    /// <inheritdoc/>
    public FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration)
    {
        // All three keys must be present even when only one loading flag is set; otherwise null is
        // returned and nothing is loaded.
        if (!CheckForMinimumVerification(data))
        {
            InvokeErrorMessage(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, this.FeatureId), null);

            return null;
        }

        // Loaded values go into a clone, so the live model stays unchanged and the caller receives
        // the new model.
        var clonedModelData = (AocMultiChannelViewModelData)this.ViewModelData.Clone();

        if (allowLoadingEnabled)
        {
            var enabledInfo = data.ItemData[FeatureSet.AocMultiChannel.Enabled];
            clonedModelData.FeatureEnabled = (bool)enabledInfo.FeatureData.Rows[0][FeatureSet.AocMultiChannel.Enabled];
        }

        if (allowLoadingConfiguration)
        {
            var activeChannelsInfo = data.ItemData[FeatureSet.AocMultiChannel.NumberOfActiveChannels];
            clonedModelData.NumberOfActiveChannels.Value = (int)activeChannelsInfo.FeatureData.Rows[0][FeatureSet.AocMultiChannel.NumberOfActiveChannels];

            var channelValuesInfo = data.ItemData[FeatureSet.AocMultiChannel.Channels];
            // GetAocChannels supplies a cloned container whose values are filled from the table
            // rows.
            clonedModelData.Currents.Copy(GetAocChannels(channelValuesInfo.FeatureData));
        }

        // Runs after loading so the returned model's validity reflects the file values, including
        // when neither flag was set.
        clonedModelData.Validate();
        return clonedModelData;
    }

    #endregion

    #region DataHandlerBase Implementation

    /// <inheritdoc/>
    public override void ReadEnabled()
    {
        this.ExecuteReadWriteFunction(ReadAocEnabled, FeatureSet.AocMultiChannel.Enabled);
    }

    /// <inheritdoc/>
    public override void WriteEnabled()
    {
        ExecuteReadWriteFunction(WriteAocEnabled, FeatureSet.AocMultiChannel.Enabled);
    }

    /// <inheritdoc/>
    public override void ReadConfiguration()
    {
        ExecuteReadWriteFunction(ReadAocValues, FeatureSet.AocMultiChannel.Values);
    }

    /// <inheritdoc/>
    public override void WriteConfiguration()
    {
        ExecuteReadWriteFunction(WriteAocValues, FeatureSet.AocMultiChannel.Values);
    }

    /// <inheritdoc/>
    public override void HandleFeatureDataReceived(string featureName)
    {
        if (featureName == FeatureSet.AocMultiChannel.Enabled)
        {
            var rxEnabledData = this.Script.GetData(featureName);
            this.ViewModelTempData.FeatureEnabled = rxEnabledData.Rows[0].Field<bool>(FeatureSet.AocMultiChannel.Enabled);
        }
        else if (featureName == FeatureSet.AocMultiChannel.Values)
        {
            // The Values reply is read as two tables fetched by their own names, not by
            // featureName.
            var rxActiveChannelData = this.Script.GetData(FeatureSet.AocMultiChannel.NumberOfActiveChannels);
            this.ViewModelTempData.NumberOfActiveChannels.Value = rxActiveChannelData.Rows[0].Field<int>(FeatureSet.AocMultiChannel.NumberOfActiveChannels);

            var rxData = this.Script.GetData(FeatureSet.AocMultiChannel.Channels);

            // Iterates over MaxNumberOfChannels rather than the active count, so the received
            // table needs at least that many rows or the row indexer throws.
            for (int index = 0; index < this.ViewModelTempData.MaxNumberOfChannels; ++index)
            {
                this.ViewModelTempData.Currents.Parameters[index].Channel.Value = (int)rxData.Rows[index][0];
            }
        }
    }

    #endregion

    #region Private Functions

    private byte[] SerializeAocData(AocMultiChannelViewModelData model)
    {
        // Layout is one count byte followed by two bytes per channel; with 4 channels the array is
        // 1 + 4 * 2 = 9 bytes.
        var rBytes = new byte[sizeof(byte) + (model.MaxNumberOfChannels * sizeof(ushort))];

        // The byte cast keeps only the low eight bits of the count.
        rBytes[0] = (byte)model.NumberOfActiveChannels.Value;

        for (var index = 0; index < model.MaxNumberOfChannels; index++)
        {
            var intData = model.Currents.Parameters[index].Channel.Value;

            var byteIndex = 1 + (index * sizeof(ushort));

            // For channel 0 with value 300 (0x012C), bytes 1 and 2 become 0x01 and 0x2C; bits
            // above the low sixteen are dropped.
            rBytes[byteIndex + 0] = (byte)((intData >> FIRST_BYTE_SHIFT) & 0xFF);
            rBytes[byteIndex + 1] = (byte)(intData & 0xFF);
        }

        return rBytes;
    }

    private ContainerParameter<AocChannel> GetAocChannels(DataTable data)
    {
        // Cloning the current container fixes the channel count; the table must have at least that
        // many rows.
        var rValue = (ContainerParameter<AocChannel>)this.ViewModelData.Currents.Clone();

        for (var index = 0; index < rValue.Parameters.Count; index++)
        {
            rValue.Parameters[index].Channel.Value = (int)data.Rows[index][0];
        }

        return rValue;
    }

    private static bool CheckForMinimumVerification(FeatureData data)
    {
        string[] minimumVerificationKeys =
        {
            FeatureSet.AocMultiChannel.NumberOfActiveChannels,

            FeatureSet.AocMultiChannel.Channels,

            FeatureSet.AocMultiChannel.Enabled
        };

        // True only when every key is found; a missing key makes SetFeatureData reject the data.
        return minimumVerificationKeys.All(data.ItemData.ContainsKey);
    }

    /// <summary>
    /// Passed to ExecuteReadWriteFunction by ReadEnabled and used there as the read action for the
    /// enabled flag.
    /// </summary>
    private void ReadAocEnabled()
    {
        ((AocMultiChannelScript)this.Script).ReadEnabled(this.ReadNode);
    }

    /// <summary>
    /// Sends the enabled flag of Model, not the temporary model filled from device replies.
    /// </summary>
    private void WriteAocEnabled()
    {
        ((AocMultiChannelScript)this.Script).WriteEnabled(this.Model.FeatureEnabled, this.WriteNode);
    }

    /// <summary>
    /// Requests the configuration; HandleFeatureDataReceived reads the two reply tables when
    /// featureName equals Values.
    /// </summary>
    private void ReadAocValues()
    {
        ((AocMultiChannelScript)this.Script).ReadValues(this.ReadNode);
    }

    /// <summary>
    /// Serializes the edited model, not TempModel, so unsaved edits are what reaches the device.
    /// </summary>
    private void WriteAocValues()
    {
        ((AocMultiChannelScript)this.Script).WriteValues(this.SerializeAocData(this.ViewModelData), this.WriteNode);
    }

    #endregion
}
