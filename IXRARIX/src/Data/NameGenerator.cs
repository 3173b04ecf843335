using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.Data {
    public static class NameGenerator {
        /// <summary>
        /// baseName when no existing name matches it (ignoring case), otherwise "baseName 2", "baseName 3", ... the
        /// first that is free.
        /// </summary>
        public static string Generate(string baseName, IEnumerable<string> existingNames) {
            var taken = new HashSet<string>(existingNames.Where(n => n != null), StringComparer.OrdinalIgnoreCase);
            string name = baseName;
            for (int i = 2; taken.Contains(name); i++)
                name = baseName + " " + i;
            return name;
        }
    }
}
