/*
 * Messenger over a change type that broadcasts changes, failures, and busy and ready states. It
 * also reports Ctrl and Shift state, checks delete visibility, saves and loads UI state on binary
 * streams, and shows preferences.
 */
using IXRARIX.Core.Utility;
using IXRARIX.Data.Load;
using IXRARIX.Data.Preferences;
using System.IO;

namespace IXRARIX.Data.Management {
    public interface IMessageBroadcaster<TChange> : IMessenger {
        void BroadcastChangeMessage(TChange change);
        void BroadcastFailure(string message);
        void BroadcastBusy(bool expectLong);
        void BroadcastReady();

        bool IsControlKeyDown { get; }
        bool IsShiftKeyDown { get; }

        bool IsVisibleForDelete(BaseData dataItem);

        void ReadUI(BinaryReader stream);
        void WriteUI(BinaryWriter stream);

        void ShowPreferencesUI(UserPreferences prefs, UserPreferences settings);
    }
}
