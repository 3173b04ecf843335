/*
 * Supplies a headless implementation of the messenger and change-broadcaster interfaces for use
 * while validation runs. One instance is built in the static constructor and reached through
 * Instance, and the private constructor prevents any other copies. Change broadcasts are passed on
 * to MessageEvent subscribers as the change's type. Failure, busy, ready, message, UI stream and
 * preferences calls do nothing, questions get a negative answer, modifier keys report not pressed,
 * and visibility queries throw.
 */
using System;
using System.IO;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Management;
using IXRARIX.Data.Preferences;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.UI.Validation;

namespace IXRARIX.ShapeBuilder.Validation
{
    public class SBValidationUI : IMessageBroadcaster<Change>, IMessenger
    {
        private static readonly SBValidationUI mInstance;

        public static SBValidationUI Instance => mInstance;

        private SBValidationUI()
        {
        }

        public event EventHandler<ChangeType> MessageEvent;

        public void BroadcastChangeMessage(Change type)
        {
            // Subscribers receive only the Type of the change; with no subscribers the
            // null-conditional makes this a no-op.
            MessageEvent?.Invoke(this, type.Type);
        }

        public bool IsControlKeyDown => false;

        public bool IsShiftKeyDown => false;

        public void BroadcastFailure(string message)
        {
        }

        public void BroadcastBusy(bool expectLong)
        {
        }

        public void BroadcastReady()
        {
        }

        public void ReadUI(BinaryReader stream)
        {
        }

        public void WriteUI(BinaryWriter stream)
        {
        }

        public void ShowPreferencesUI(UserPreferences prefs, UserPreferences settings)
        {
        }

        public void BroadcastMessage(string format, params object[] args)
        {
        }

        public bool AskQuestion(string format, params object[] args)
        {
            // Every question is answered no, so code asking for confirmation takes its negative
            // path without waiting on a user.
            return false;
        }

        public int? AskMultipleChoice(string question, string[] options)
        {
            return null;
        }

        public bool IsObjectVisible(BaseData dataItem)
        {
            // Throws instead of answering, so any visibility query made during validation surfaces
            // as an IXRARIXException carrying the message built by Msg.
            throw new IXRARIXException(Msg("IsObjectVisible"));
        }

        private string Msg(string funcName)
        {
            return "Shouldn't call " + funcName + " during validation.";
        }

        public bool IsVisibleForDelete(BaseData dataItem)
        {
            throw new IXRARIXException(Msg("IsVisibleForDelete"));
        }

        static SBValidationUI()
        {
            mInstance = new SBValidationUI();
        }
    }
}
