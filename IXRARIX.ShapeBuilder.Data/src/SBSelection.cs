/*
 * Provides one lazily created selection for the shape-builder data. Selection changes are reported
 * as Change objects of type Selection, per-item Modify does nothing, and every item counts as
 * graphically visible.
 */
using System;

using IXRARIX.Data;
using IXRARIX.Data.Management;
using IXRARIX.Data.View;

namespace IXRARIX.ShapeBuilder.Data
{
    public class SBSelection : Selection<Change>
    {
        private static System.Lazy<SBSelection> mInstance = new System.Lazy<SBSelection>(() =>
        {
            return new SBSelection();
        });

        public static SBSelection Instance
        {
            get { return mInstance.Value; }
        }
        private SBSelection()
        {
        }

        protected override Change BuildSelectionChange()
        {
            return new Change(ChangeType.Selection);
        }

        protected override void Modify(Change change, BaseData item)
        {
        }

        protected override bool IsGraphicsVisible(BaseData item)
        {
            return true;
        }
    }
}
