using System.Threading.Tasks;

namespace IXRARIX.Data.Management {
    /// <summary>
    /// Scripting host bound to the project.
    /// </summary>
    public interface IScript {
        void OnError();

        /// <summary>
        /// Clears all previous scripting variables.
        /// </summary>
        void Clear();

        /// <summary>
        /// Evalute the script asynchronously.
        /// </summary>
        /// <returns>Return at the end of the execution, which is the script result.</returns>
        Task<string> Evaluate(string text);

        /// <summary>
        /// Ends the scripting session.
        /// </summary>
        void Quit();

        /// <summary>
        /// Called with each project change so scripts can react to it.
        /// </summary>
        void OnChange(IChange change);
    }
}
