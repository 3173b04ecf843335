using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Utility;

namespace IXRARIX.Data.Management
{
    /// <summary>
    /// Counts the commands a session carried out; the report goes to the log when the program exits.
    /// </summary>
    public class UserMetrics
    {
        private readonly Dictionary<string, int> mCommandCounts = new Dictionary<string, int>();

        public void CountCommand(string title)
        {
            mCommandCounts.TryGetValue(title, out int count);
            mCommandCounts[title] = count + 1;
        }

        public void SendReport()
        {
            if (mCommandCounts.Count == 0)
            {
                return;
            }
            Log.Information("Session commands: " + string.Join(", ", mCommandCounts.OrderByDescending(c => c.Value).Select(c => c.Key + " x" + c.Value)));
            mCommandCounts.Clear();
        }
    }
}
