/*
 * Exercises the AOC multi-channel handler end to end. Each test builds a feature with
 * AocMultiChannelStart.Create and then saves, loads, writes or reads it. The driver is either the
 * in-memory LedDriverStandIn or FailingDriver, whose every call throws. On a read, the base
 * handler answers the script's FeatureDataReceived by correcting a clone and copying it into
 * Model, so the read tests check Model afterwards.
 */
using System;
using System.Data;
using System.Linq;
using CommLayer;
using CommLayerInterface;
using FeatureAocMultiChannel;
using FeatureGenerics.DataHandler;
using NetworkLayout;
using Stubs;
using Xunit;

public class HandlerTests
{
    private const ushort FEATURE_MB = 0xC103;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with empty banks, and the
    /// features within one test share this driver.
    /// </summary>
    private readonly LedDriverStandIn _driver = new LedDriverStandIn();
    private readonly NetworkNode _node = new NetworkNode(1);

    private FeatureDataHandlerBase CreateFeature(ICommunicationManager commManager = null)
    {
        return AocMultiChannelStart.Create(commManager ?? _driver, _node);
    }

    /// <summary>
    /// Only active channels count toward the sum. Here 500+600+700=1800 lies within the 2000
    /// maximum, while all six would give 3100 and make the model invalid.
    /// </summary>
    private static AocMultiChannelViewModel Configure(FeatureDataHandlerBase feature)
    {
        var model = (AocMultiChannelViewModel)feature.Model;
        model.FeatureEnabled = true;
        model.NumberOfActiveChannels.Value = 3;
        var currents = new[] { 500, 600, 700, 150, 150, 1000 };
        for (var index = 0; index < currents.Length; index++)
        {
            model.Currents.Parameters[index].Channel.Value = currents[index];
        }

        model.Validate();
        return model;
    }

    private static int[] Currents(AocMultiChannelViewModelData model)
    {
        return model.Currents.Parameters.Select(x => x.Channel.Value).ToArray();
    }

    [Fact]
    public void GetFeatureDataGivesThreeTables()
    {
        var feature = CreateFeature();
        Configure(feature);

        var data = ((IFileDataHandler)feature).GetFeatureData(true);

        Assert.Equal("AocMultiChannel", data.FeatureId);
        Assert.True((bool)data.ItemData["Enabled"].FeatureData.Rows[0][0]);
        Assert.Equal(3, data.ItemData["NumberOfActiveChannels"].FeatureData.Rows[0][0]);
        Assert.Equal(new[] { 500, 600, 700, 150, 150, 1000 },
            data.ItemData["Channels"].FeatureData.Rows.Cast<DataRow>().Select(x => (int)x["Current"]));
    }

    /// <summary>
    /// Channel 0 at 2000 is within its own range, but the active sum 2000+600+700=3300 exceeds
    /// 2000. Saving then raises ErrorMessage and gives FeatureData with no items, not null.
    /// </summary>
    [Fact]
    public void GetFeatureDataOfAnInvalidModelGivesTheErrorAndNoItems()
    {
        var feature = CreateFeature();
        Configure(feature).Currents.Parameters[0].Channel.Value = 2000;
        feature.Model.Validate();
        string error = null;
        feature.ErrorMessage += (message, exception) => error = message;

        var data = ((IFileDataHandler)feature).GetFeatureData(true);

        Assert.Empty(data.ItemData);
        Assert.NotNull(error);
    }

    /// <summary>
    /// Saves the defaults of a fresh feature (disabled, two active channels, every current 150) and
    /// loads them into a configured feature.
    /// </summary>
    [Fact]
    public void SetFeatureDataGivesAValidatedCopy()
    {
        var saved = CreateFeature();
        var data = ((IFileDataHandler)saved).GetFeatureData(true);
        var feature = CreateFeature();
        Configure(feature);
        // Column 0 of row 0 is the first channel's current. With 1900+150=2050, the two active
        // channels go above the 2000 sum maximum.
        data.ItemData["Channels"].FeatureData.Rows[0][0] = 1900;

        var loaded = (AocMultiChannelViewModelData)((IFileDataHandler)feature).SetFeatureData(data, true, true);

        Assert.False(loaded.FeatureEnabled);
        Assert.Equal(2, loaded.NumberOfActiveChannels.Value);
        Assert.Equal(new[] { 1900, 150, 150, 150, 150, 150 }, Currents(loaded));
        Assert.Equal(Strings.SumOfCurrentsAboveMaximum, loaded.Currents.StatusMessage);
        // Loading returns a separate validated model, and feature.Model keeps its three active
        // channels.
        Assert.Equal(3, ((AocMultiChannelViewModel)feature.Model).NumberOfActiveChannels.Value);
    }

    /// <summary>
    /// Without the Channels item, loading returns null and reports the feature id through
    /// ErrorMessage.
    /// </summary>
    [Fact]
    public void SetFeatureDataMissingAnItemGivesTheErrorAndNull()
    {
        var feature = CreateFeature();
        var data = ((IFileDataHandler)feature).GetFeatureData(true);
        data.ItemData.Remove("Channels");
        string error = null;
        feature.ErrorMessage += (message, exception) => error = message;

        Assert.Null(((IFileDataHandler)feature).SetFeatureData(data, true, true));
        Assert.Equal("Error while loading the values of feature AocMultiChannel.", error);
    }

    [Fact]
    public void WritesTheEnabledFlagAndTheConfigurationToBank0xC103()
    {
        var feature = CreateFeature();
        Configure(feature);

        feature.WriteEnabled();
        feature.WriteConfiguration();

        // From address 4 the bank holds: enabled as 1, three active channels, the six currents as
        // big-endian 16-bit words (500 is 0x01F4, 150 is 0x0096), then one zero byte.
        // LedDriverStandIn refuses writes to a locked bank, so these bytes also show the bank was
        // unlocked.
        Assert.Equal(new byte[] { 1, 3, 0x01, 0xF4, 0x02, 0x58, 0x02, 0xBC, 0, 150, 0, 150, 0x03, 0xE8, 0 },
            _driver.ReadMemoryBank(_node, FEATURE_MB, 4, 15).Data);
    }

    /// <summary>
    /// A second feature on the same driver reads back what the first wrote, and
    /// EqualsViewModelFromDevice(written.Model, true, true) holds.
    /// </summary>
    [Fact]
    public void ReadsTheWrittenValuesBack()
    {
        var written = CreateFeature();
        Configure(written);
        written.WriteEnabled();
        written.WriteConfiguration();
        var feature = CreateFeature();

        feature.ReadEnabled();
        feature.ReadConfiguration();

        var model = (AocMultiChannelViewModel)feature.Model;
        Assert.True(model.FeatureEnabled);
        Assert.Equal(3, model.NumberOfActiveChannels.Value);
        Assert.Equal(new[] { 500, 600, 700, 150, 150, 1000 }, Currents(model));
        Assert.True(model.EqualsViewModelFromDevice(written.Model, true, true));
    }

    /// <summary>
    /// Unwritten banks read as zeros. After correction, Model is disabled, has one active channel
    /// and has every current raised to 150, replacing the enabled flag set before.
    /// </summary>
    [Fact]
    public void ReadingADriverNeverWrittenGivesTheCorrectedModel()
    {
        var feature = CreateFeature();
        ((AocMultiChannelViewModel)feature.Model).FeatureEnabled = true;

        feature.ReadEnabled();
        feature.ReadConfiguration();

        var model = (AocMultiChannelViewModel)feature.Model;
        Assert.False(model.FeatureEnabled);
        Assert.Equal(1, model.NumberOfActiveChannels.Value);
        Assert.All(Currents(model), x => Assert.Equal(150, x));
    }

    /// <summary>
    /// The TimeoutException reaches ErrorMessage instead of the caller, and Model keeps its default
    /// of two active channels.
    /// </summary>
    [Fact]
    public void ADeviceErrorReachesTheErrorEvent()
    {
        var feature = CreateFeature(new FailingDriver());
        Exception error = null;
        feature.ErrorMessage += (message, exception) => error = exception;

        feature.ReadConfiguration();

        Assert.IsType<TimeoutException>(error);
        Assert.Equal(2, ((AocMultiChannelViewModel)feature.Model).NumberOfActiveChannels.Value);
    }

    private class FailingDriver : ICommunicationManager
    {
        public CommunicationMessage ReadMemoryBank(NetworkNode node, ushort bank, byte address, byte length) =>
            throw new TimeoutException();

        public void WriteMemoryBank(NetworkNode node, ushort bank, byte address, byte[] data) => throw new TimeoutException();

        public void UnlockMemoryBank(NetworkNode node, ushort bank) => throw new TimeoutException();

        public void LockMemoryBank(NetworkNode node, ushort bank) => throw new TimeoutException();
    }
}
