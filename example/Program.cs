/*
 * Reads the active-channel count from the first argument and per-channel currents from the rest
 * into an AOC multi-channel view model, then validates it. When the model is invalid, it prints
 * each distinct status message and returns 1. Otherwise it writes the enabled flag and
 * configuration to node 1, reads them back through a second handler and prints the result.
 */
using System;
using System.Linq;
using FeatureAocMultiChannel;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Stubs;

// Usage: dotnet run --project example -- ACTIVE_CHANNELS [CURRENT_MA ...] (up to six currents)
var driver = new LedDriverStandIn();
var node = new NetworkNode(1);

var feature = AocMultiChannelStart.Create(driver, node);
feature.ErrorMessage += (message, exception) => Console.Error.WriteLine($"{message} {exception?.Message}");
var model = (AocMultiChannelViewModel)feature.Model;
model.FeatureEnabled = true;
model.NumberOfActiveChannels.Value = int.Parse(args[0]);
// Argument i fills channel i-1, so arguments beyond the number of current channels are ignored.
for (var index = 1; index < args.Length && index <= model.Currents.Parameters.Count; index++)
{
    model.Currents.Parameters[index - 1].Channel.Value = int.Parse(args[index]);
}

model.Validate();
if (!model.IsValid)
{
    var parameters = model.Parameters.Values.Concat(model.Currents.Parameters);
    foreach (var message in parameters.Select(x => x.StatusMessage).Where(x => x.Length > 0).Distinct())
    {
        Console.WriteLine(message);
    }

    return 1;
}

feature.WriteEnabled();
feature.WriteConfiguration();

// A new handler with its own view model, so the printed values come from the read and not from the
// written model.
var readBack = AocMultiChannelStart.Create(driver, node);
readBack.ReadEnabled();
readBack.ReadConfiguration();

void Print(SerializedFeatureItemData item, string indent)
{
    Console.WriteLine($"{indent}{item.Name}: {item.Value}");
    // Each nesting level is indented by two more spaces.
    item.ItemValues.ForEach(x => Print(x, indent + "  "));
}

readBack.Model.Serialize().ForEach(x => Print(x, string.Empty));
Console.WriteLine($"Equal to the written model: {readBack.Model.EqualsViewModelFromDevice(model, true, true)}");
return 0;
