namespace IXRARIX.Core.Utility
{
    /// <summary>
    /// Programming-error checks. A failed check is logged and thrown, so a broken assumption stops the job
    /// that made it instead of carrying bad data on.
    /// </summary>
    public static class Debugging
    {
        public static void AssertObject(object obj, string message)
        {
            if (obj == null)
                Fail("Null object: " + message);
        }

        public static void AssertCondition(bool condition, string message)
        {
            if (!condition)
                Fail("Condition failed: " + message);
        }

        public static void AssertString(string text, string message)
        {
            if (string.IsNullOrEmpty(text))
                Fail("Empty string: " + message);
        }

        public static void CheckCondition(bool condition)
        {
            if (!condition)
                Fail("Check failed");
        }

        private static void Fail(string message)
        {
            Log.Error(message);
            throw new IXRARIXException(message);
        }
    }
}
