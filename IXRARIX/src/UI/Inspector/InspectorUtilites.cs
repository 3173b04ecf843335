using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Utility;

namespace IXRARIX.UI.Inspector
{
    public static class InspectorUtilites
    {
        /// <summary>
        /// The modification pairs of the inspected objects that have one (pairOf returns null for an unmodified
        /// object).
        /// </summary>
        public static ModificationSet<TData> CollectModifiedObjects<TData, TObject>(IEnumerable<TObject> objects, Func<TObject, ModificationPair<TData>> pairOf) where TData : class
        {
            return ModificationSet.Create(objects.Select(pairOf).Where(p => p != null));
        }
    }
}
