/*
 * Checks and repairs the channel settings of an AocMultiChannelViewModelData.
 * ValidateChannelLimits only marks problems. A count outside 1 to the maximum, or beyond the
 * listed channels, flags the current group, and then the sum check may flag every channel.
 * ValidateChannelSum instead rewrites values back into range and clears the statuses.
 */
using System;
using FeatureAocMultiChannel;
using FeatureGenerics;
using FeatureGenerics.ViewModel;

internal static class AocMultiChannelValidator
{
    internal static void ValidateChannelLimits(FeatureViewModel viewModel)
    {
        // Both public methods reject a null or wrongly typed view model with ArgumentException
        // before touching any data.
        if (viewModel == null)
            throw new ArgumentException(FeatureGenericStrings.Validator_ViewModelIsNull);

        var modelData = viewModel as AocMultiChannelViewModelData;
        if (modelData == null)
            throw new ArgumentException(string.Format(FeatureGenericStrings.Validator_IncorrectModelProvided, typeof(AocMultiChannelViewModelData)));

        if (modelData.NumberOfActiveChannels.Value < 1 || modelData.NumberOfActiveChannels.Value > modelData.MaxNumberOfChannels ||
            modelData.NumberOfActiveChannels.Value > modelData.Currents.Parameters.Count)
        {
            modelData.Currents.StatusMessage = Strings.NumberOfActiveChannelsOutOfRange;
            modelData.Currents.Status = ParameterStatus.Invalid;
        }

        // Runs even after a count failure; CheckSumParameters returns early itself when
        // Currents.IsValid is false.
        CheckSumParameters(modelData);
    }

    internal static void ValidateChannelSum(FeatureViewModel viewModel)
    {
        if (viewModel == null)
            throw new ArgumentException(FeatureGenericStrings.Validator_ViewModelIsNull);

        var modelData = viewModel as AocMultiChannelViewModelData;
        if (modelData == null)
            throw new ArgumentException(string.Format(FeatureGenericStrings.Validator_IncorrectModelProvided, typeof(AocMultiChannelViewModelData)));

        if (modelData.NumberOfActiveChannels.Value < 1 || modelData.NumberOfActiveChannels.Value > modelData.MaxNumberOfChannels ||
            modelData.NumberOfActiveChannels.Value > modelData.Currents.Parameters.Count)
        {
            // An out-of-range count is replaced by MaxNumberOfChannels, so 0 with a maximum of 6
            // becomes 6 and the summing loop below uses that count.
            modelData.NumberOfActiveChannels.Value = modelData.MaxNumberOfChannels;
            modelData.NumberOfActiveChannels.Status = ParameterStatus.Normal;
            modelData.NumberOfActiveChannels.StatusMessage = string.Empty;
        }

        int sum = 0;

        for (int i = 0; i < modelData.NumberOfActiveChannels.Value; i++)
            sum += modelData.Currents.Parameters[i].Channel.Value;

        // With SumMaxValue 100 and active currents 60 and 50, the sum 110 is too high, so each
        // active channel drops to its own Min; channels past the active count keep their values.
        if (sum > modelData.SumMaxValue || sum < modelData.SumMinValue)
        {
            for (int i = 0; i < modelData.NumberOfActiveChannels.Value; i++)
            {
                modelData.Currents.Parameters[i].Channel.Value = modelData.Currents.Parameters[i].Channel.Min;
                modelData.Currents.Parameters[i].Channel.Status = ParameterStatus.Normal;
                modelData.Currents.Parameters[i].Channel.StatusMessage = string.Empty;
            }
        }

        // The group status is cleared whatever happened above.
        modelData.Currents.StatusMessage = string.Empty;
        modelData.Currents.Status = ParameterStatus.Normal;
    }

    private static void CheckSumParameters(AocMultiChannelViewModelData viewModel)
    {
        if (!viewModel.Currents.IsValid)
            return;

        string message = string.Empty;
        bool incorrect = false;

        int sum = 0;
        // Only the first NumberOfActiveChannels currents count toward the sum.
        for (int i = 0; i < viewModel.NumberOfActiveChannels.Value; i++)
        {
            sum += viewModel.Currents.Parameters[i].Channel.Value;
        }

        if (sum > viewModel.SumMaxValue)
        {
            incorrect = true;
            message = Strings.SumOfCurrentsAboveMaximum;
        }

        // Checked after the maximum, so if both limits are broken this message is the one kept.
        if (sum < viewModel.SumMinValue)
        {
            incorrect = true;
            message = Strings.SumOfCurrentsBelowMinimum;
        }

        if (incorrect)
        {
            // Every listed channel is flagged, including those beyond the active count.
            foreach (var channel in viewModel.Currents.Parameters)
            {
                channel.StatusMessage = message;
                channel.Status = ParameterStatus.Invalid;
            }

            viewModel.Currents.StatusMessage = message;
            viewModel.Currents.Status = ParameterStatus.Invalid;
        }
    }
}
