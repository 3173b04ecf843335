/*
 * Base for every typed preference: it exposes its value as text, takes new text through SetValue,
 * and has a settable tooltip.
 */
namespace IXRARIX.Data.Preferences
{
    public interface IPreferenceItem
    {
        /// <summary>
        /// Physical text value.
        /// </summary>
        string ValueText { get; }
        string Name { get; }
        void ResetDefault();
        /// <summary>
        /// Returns a success flag rather than throwing.
        /// </summary>
        bool SetValue(string text);
        string ToolTip { get; set; }
    }
}
