using System;

namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// A preference item whose value is an Action delegate that can be replaced.
    /// </summary>
    public interface IDialogPreference : IPreferenceItem
    {
        Action DialogValue { get; set; }
    }
}
