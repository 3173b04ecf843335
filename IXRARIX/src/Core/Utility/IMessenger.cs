namespace IXRARIX.Core.Utility
{
    /// <summary>
    /// Messages and questions for the user, whatever front end shows them.
    /// </summary>
    public interface IMessenger
    {
        void BroadcastMessage(string format, params object[] args);

        /// <summary>
        /// True when the user answers yes.
        /// </summary>
        bool AskQuestion(string format, params object[] args);

        /// <summary>
        /// The index of the option the user picked, or null when the user cancelled.
        /// </summary>
        int? AskMultipleChoice(string question, string[] options);
    }
}
