using IXRARIX.Core.Interfaces;
using IXRARIX.Data.Materials;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRARIX.Data.Management {
    /// <summary>
    /// Project lifecycle: background work control, persistence and regeneration.
    /// </summary>
    public interface IProject {
        /// <summary>
        /// Discards all background work, unlike StopAllWork, which only halts it.
        /// </summary>
        void BlastAllWork();
        void RestartAllWork();
        void Write(BinaryWriter writer);
        /// <summary>
        /// Returns a message string describing the read result; the reader must be positioned where
        /// Write started.
        /// </summary>
        string Read(BinaryReader reader);
        void StopAllWork();

        /// <summary>
        /// Regenerates analysis, design, and reporting.
        /// NOTE: This method should **ONLY** be called by
        /// the testing code.  DO NOT CALL THIS from elsewhere.
        /// </summary>
        void JumpAll(IProject previous);

        /// <summary>
        /// Regenerates only the design and reporting.
        /// NOTE: This method should **ONLY** be called by
        /// the testing code.  DO NOT CALL THIS from elsewhere.
        /// </summary>
        void JumpToDesign(IProject previous);

        /// <summary>
        /// True when at least one data item is selected.
        /// </summary>
        bool HaveSelection { get; }

        /// <summary>
        /// Global axis treated as up for gravity and vertical loads.
        /// </summary>
        Cartesian VerticalDirection { get; }
    }

    /// <summary>
    /// Selection operations return a change describing the result for broadcasting and undo.
    /// </summary>
    public interface IProject<TChange> : IProject where TChange : IChange {
        TChange UnselectAllData();
        TChange InvertSelection();
        /// <summary>
        /// Ctrl and Shift flags select toggle and range behaviour in the style of list selection.
        /// </summary>
        TChange ChangeSelection(BaseData item, bool isCtrlKeyDown, bool isShiftKeyDown);
        TChange ChangeSelection(IEnumerable<BaseData> itemList, bool isCtrlKeyDown);
    }
}
