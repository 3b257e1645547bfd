using System;
using System.Collections.Generic;
using System.Linq;

namespace FeatureGenerics.ViewModel
{
    public static class ViewModelUtility
    {
        /// <summary>
        /// Combines the status of several parameters: invalid when any of them is invalid
        /// </summary>
        /// <param name="parameters">the parameters to combine</param>
        /// <param name="message">set to the distinct messages of the invalid parameters, one a line</param>
        /// <returns>the combined status</returns>
        public static ParameterStatus GetCombinedStatus(List<Parameter> parameters, ref string message)
        {
            var invalid = parameters.Where(x => !x.IsValid).ToList();
            message = string.Join(Environment.NewLine, invalid.Select(x => x.StatusMessage).Distinct());

            return invalid.Count == 0 ? ParameterStatus.Normal : ParameterStatus.Invalid;
        }
    }
}
