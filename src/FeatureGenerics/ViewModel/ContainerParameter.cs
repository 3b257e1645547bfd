/*
 * Groups parameters of one type so they are validated, clipped, copied, compared and serialized as
 * a unit. Each operation is applied to every child, and the container's own status is derived from
 * the children's results. Copy and Clone rebuild the child list from clones, so two containers
 * never share child objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FeatureGenerics.ViewModel
{
    /// <summary>
    /// A list of parameters handled as one; whoever listens to it hears the changes of its children
    /// </summary>
    /// <typeparam name="T">type of the children</typeparam>
    public class ContainerParameter<T> : Parameter where T : Parameter
    {
        public ContainerParameter(string name, string readableName) : base(name, readableName)
        {
        }

        /// <summary>
        /// Subscriptions are forwarded to the children in the list at the moment of subscribing.
        /// The container itself never raises the event.
        /// </summary>
        public override event EventHandler<ParameterChangedEventArgs> ParameterChanged
        {
            add => Parameters.ForEach(x => x.ParameterChanged += value);
            remove => Parameters.ForEach(x => x.ParameterChanged -= value);
        }

        public List<T> Parameters { get; } = new List<T>();

        public override object Clone()
        {
            var clone = new ContainerParameter<T>(Name, ReadableName);
            clone.Copy(this);
            // Copy transfers only the children, so the container's own status and message are set
            // here.
            clone._status = _status;
            clone._message = _message;
            return clone;
        }

        public override void Clip()
        {
            Parameters.ForEach(x => x.Clip());
            // The container is invalid when any child is invalid after clipping, and its message
            // joins the distinct child messages line by line.
            _status = ViewModelUtility.GetCombinedStatus(Parameters.Cast<Parameter>().ToList(), ref _message);
        }

        public override void Validate()
        {
            Parameters.ForEach(x => x.Validate());
            _status = ViewModelUtility.GetCombinedStatus(Parameters.Cast<Parameter>().ToList(), ref _message);
        }

        public override SerializedFeatureItemData Serialize()
        {
            var serialized = new SerializedFeatureItemData(Name, string.Empty);
            Parameters.ForEach(x => serialized.ItemValues.Add(x.Serialize()));
            return serialized;
        }

        /// <summary>
        /// Replaces the children by clones of the other container's children
        /// </summary>
        public override void Copy(Parameter other)
        {
            // A parameter of another type leaves the children unchanged.
            var otherContainer = other as ContainerParameter<T>;
            if (otherContainer != null)
            {
                Parameters.Clear();
                Parameters.AddRange(otherContainer.Parameters.Select(x => (T)x.Clone()));
            }
        }

        public override bool Equals(Parameter other)
        {
            var otherContainer = other as ContainerParameter<T>;
            // The count check is needed because Zip stops at the shorter list. Children are
            // compared pairwise in order.
            return otherContainer != null && Parameters.Count == otherContainer.Parameters.Count &&
                Parameters.Zip(otherContainer.Parameters, (x, y) => x.Equals(y)).All(x => x);
        }
    }
}
