/*
 * Tests the AOC multi-channel view model on its own: defaults, validation of single currents, of
 * the active count and of the sum, correction, copy, clone, comparison, change events and
 * serialization. Each model comes from a feature built by AocMultiChannelStart.Create over a fresh
 * LedDriverStandIn.
 */
using System.Linq;
using FeatureAocMultiChannel;
using NetworkLayout;
using Stubs;
using Xunit;

public class ViewModelTests
{
    private static AocMultiChannelViewModel CreateModel()
    {
        return (AocMultiChannelViewModel)AocMultiChannelStart.Create(new LedDriverStandIn(), new NetworkNode(1)).Model;
    }

    /// <summary>
    /// Sets the active count first, then only the listed channels. The other channels keep their
    /// values, 150 by default.
    /// </summary>
    private static void SetCurrents(AocMultiChannelViewModelData model, int activeChannels, params int[] currents)
    {
        model.NumberOfActiveChannels.Value = activeChannels;
        for (var index = 0; index < currents.Length; index++)
        {
            model.Currents.Parameters[index].Channel.Value = currents[index];
        }
    }

    /// <summary>
    /// Two active channels at 150 sum to 300, inside the 150..2000 sum limits, so the defaults
    /// validate.
    /// </summary>
    [Fact]
    public void CreatesTheDefaults()
    {
        var model = CreateModel();

        Assert.False(model.FeatureEnabled);
        Assert.Equal(2, model.NumberOfActiveChannels.Value);
        Assert.Equal(6, model.MaxNumberOfChannels);
        Assert.Equal(6, model.Currents.Parameters.Count);
        Assert.All(model.Currents.Parameters, x => Assert.Equal((150, 2000, 150), (x.Channel.Min, x.Channel.Max, x.Channel.Value)));
        Assert.Equal((150, 2000), (model.SumMinValue, model.SumMaxValue));
        model.Validate();
        Assert.True(model.IsValid);
    }

    /// <summary>
    /// 2100 is above a channel's 2000 maximum, so that channel is invalid and Currents carries its
    /// message.
    /// </summary>
    [Fact]
    public void ValidateFlagsACurrentOutOfItsRange()
    {
        var model = CreateModel();
        SetCurrents(model, 1, 2100);

        model.Validate();

        Assert.False(model.IsValid);
        Assert.False(model.Currents.Parameters[0].IsValid);
        Assert.Equal("The value 2100 is outside 150..2000.", model.Currents.StatusMessage);
    }

    /// <summary>
    /// Seven active channels lies outside 1..6 and is flagged on Currents only. Three active
    /// channels at 900 sum to 2700, above 2000. Two at 150 sum to 300, below a minimum raised to
    /// 1000. Both sum messages go onto every channel.
    /// </summary>
    [Theory]
    [InlineData(7, 150, 150, Strings.NumberOfActiveChannelsOutOfRange, false)]
    [InlineData(3, 900, 150, Strings.SumOfCurrentsAboveMaximum, true)]
    [InlineData(2, 150, 1000, Strings.SumOfCurrentsBelowMinimum, true)]
    public void ValidateChecksTheActiveChannelsAndTheirSum(int activeChannels, int current, int sumMin, string message,
        bool onEveryChannel)
    {
        var model = CreateModel();
        model.SumMinValue = sumMin;
        SetCurrents(model, activeChannels, Enumerable.Repeat(current, 6).ToArray());

        model.Validate();

        Assert.False(model.IsValid);
        Assert.Equal(message, model.Currents.StatusMessage);
        Assert.Equal(onEveryChannel, model.Currents.Parameters.All(x => x.StatusMessage == message));
    }

    /// <summary>
    /// Correct brings the active count from 9 down to 6 and sets every current to its 150 minimum,
    /// so 6×150=900 lies within the sum limits.
    /// </summary>
    [Fact]
    public void CorrectClipsThenResetsTheActiveChannelsToTheirMinimum()
    {
        var model = CreateModel();
        SetCurrents(model, 9, 900, 900, 900, 900, 900, 2100);

        model.Correct();

        Assert.Equal(6, model.NumberOfActiveChannels.Value);
        Assert.All(model.Currents.Parameters, x => Assert.Equal(150, x.Channel.Value));
        model.Validate();
        Assert.True(model.IsValid);
    }

    [Fact]
    public void CopiesClonesComparesAndReportsChanges()
    {
        var model = CreateModel();
        var changes = 0;
        model.ViewModelChanged += (sender, parameterChanged) => changes++;
        SetCurrents(model, 3, 500, 600, 700);
        // Four events: one for the active count and one for each of the three currents.
        Assert.Equal(4, changes);

        var clone = (AocMultiChannelViewModelData)model.Clone();
        Assert.True(clone.ExtendedEquals(model));
        Assert.True(clone.EqualsViewModelFromDevice(model, true, true));

        clone.Currents.Parameters[5].Channel.Value = 800;
        clone.FeatureEnabled = true;
        Assert.False(clone.ExtendedEquals(model));
        // The clone's changed sixth current and enabled flag make both comparisons fail.
        Assert.False(clone.EqualsViewModelFromDevice(model, true, false));

        model.Copy(clone);
        Assert.True(model.ExtendedEquals(clone));
        Assert.True(model.EqualsViewModelFromDevice(clone, true, true));
        changes = 0;
        model.Currents.Parameters[5].Channel.Value = 900;
        // Exactly one event after Copy shows that the subscription on the original still works.
        Assert.Equal(1, changes);
    }

    [Fact]
    public void SerializesEveryValue()
    {
        var model = CreateModel();
        SetCurrents(model, 3, 500);

        // Serialize gives one item named by the readable name. Its Channels entry has an empty
        // value and lists each current with its mA unit.
        var item = Assert.Single(model.Serialize());

        Assert.Equal("AOC multi-channel", item.Name);
        Assert.Equal(new[] { "Enabled=False", "Number of active channels=3", "Channels=" },
            item.ItemValues.Select(x => $"{x.Name}={x.Value}"));
        Assert.Equal(new[] { "500 mA", "150 mA", "150 mA", "150 mA", "150 mA", "150 mA" },
            item.ItemValues[2].ItemValues.Select(x => x.Value));
    }
}
