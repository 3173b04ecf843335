using System;
using System.Collections.Generic;

namespace IXRARIX.Core.Utility
{
    public static class EnumHelpers
    {
        /// <summary>
        /// Every value of the enum in declaration order, built on first use.
        /// </summary>
        public static Lazy<IReadOnlyList<T>> BuildLazyCollection<T>() where T : struct, Enum
        {
            return new Lazy<IReadOnlyList<T>>(() => Enum.GetValues<T>());
        }
    }
}
