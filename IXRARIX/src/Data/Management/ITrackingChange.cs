/*
 * Change that exposes read-only Added and Removed lists and records modified or removed BaseData
 * one at a time or as ranges.
 */
using System.Collections.Generic;

namespace IXRARIX.Data.Management {
    public interface ITrackingChange : IChange {
        IReadOnlyList<BaseData> Added { get; }
        IReadOnlyList<BaseData> Removed { get; }

        void Modify(BaseData data);
        void ModifyRange(IEnumerable<BaseData> data);
        void Remove(BaseData data);
        void RemoveRange(IEnumerable<BaseData> data);
    }
}
