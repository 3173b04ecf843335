using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Data.Management;

namespace IXRARIX.Data.View {
    /// <summary>
    /// Selection of project objects in the manner of a list: a plain pick replaces the selection, Ctrl toggles
    /// the picked objects and Shift adds the range from the last pick. Each call returns one change describing
    /// it, and every object whose selection changed is passed to Modify.
    /// </summary>
    public abstract class Selection<TChange> where TChange : IChange {
        /// <summary>
        /// The last object picked without Shift, where a Shift range starts.
        /// </summary>
        private BaseData mAnchor;

        protected abstract TChange BuildSelectionChange();

        protected abstract void Modify(TChange change, BaseData item);

        protected virtual bool IsGraphicsVisible(BaseData item) => item.IsGraphicsVisible;

        public TChange UnselectAllData(IEnumerable<BaseData> items) {
            var change = BuildSelectionChange();
            foreach (var item in items)
                Set(change, item, false);
            mAnchor = null;
            return change;
        }

        /// <summary>
        /// Flips the objects that are shown; hidden ones keep their state.
        /// </summary>
        public TChange InvertSelection(IEnumerable<BaseData> items) {
            var change = BuildSelectionChange();
            foreach (var item in items.Where(IsGraphicsVisible).ToList())
                Set(change, item, !item.IsSelected);
            return change;
        }

        public TChange ChangeSelection(IEnumerable<BaseData> items, IEnumerable<BaseData> list, bool isCtrlKeyDown) {
            var change = BuildSelectionChange();
            var picked = list.Where(i => i != null).Distinct().ToList();
            if (isCtrlKeyDown) {
                foreach (var item in picked)
                    Set(change, item, !item.IsSelected);
            }
            else {
                foreach (var item in items.Except(picked).ToList())
                    Set(change, item, false);
                foreach (var item in picked)
                    Set(change, item, true);
            }
            mAnchor = picked.LastOrDefault();
            return change;
        }

        /// <summary>
        /// A null item with no key down clears the selection.
        /// </summary>
        public TChange ChangeSelection(IEnumerable<BaseData> items, BaseData item, bool isCtrlKeyDown, bool isShiftKeyDown) {
            var all = items.ToList();
            int from = mAnchor == null ? -1 : all.IndexOf(mAnchor);
            int to = item == null ? -1 : all.IndexOf(item);
            if (isShiftKeyDown && from >= 0 && to >= 0) {
                var change = BuildSelectionChange();
                var range = all.GetRange(Math.Min(from, to), Math.Abs(to - from) + 1).Where(IsGraphicsVisible).ToList();
                foreach (var other in all)
                    Set(change, other, range.Contains(other) || (isCtrlKeyDown && other.IsSelected));
                return change;
            }
            if (isCtrlKeyDown || isShiftKeyDown) {
                var change = BuildSelectionChange();
                if (item != null) {
                    Set(change, item, isShiftKeyDown || !item.IsSelected);
                    mAnchor = item;
                }
                return change;
            }
            return ChangeSelection(all, item == null ? Enumerable.Empty<BaseData>() : new[] { item }, false);
        }

        private void Set(TChange change, BaseData item, bool select) {
            if (item.IsSelected == select)
                return;
            item.PrivateProjectSelect(select ? BaseData.SelectAction.Select : BaseData.SelectAction.Unselect);
            Modify(change, item);
        }
    }
}
