using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.Data.Annotations {
    /// <summary>
    /// Values by dimension target, kept in the order the targets were added (the order they are saved in);
    /// replacing a value keeps the target's place.
    /// </summary>
    public class TargetDictionary<T> : OrderedDictionary<DimensionTarget, T> {
        /// <summary>
        /// The first target, in order, whose value equals the one given; null when none does.
        /// </summary>
        public DimensionTarget FirstKeyForValue(T value) {
            return this.FirstOrDefault(pair => EqualityComparer<T>.Default.Equals(pair.Value, value)).Key;
        }
    }
}
