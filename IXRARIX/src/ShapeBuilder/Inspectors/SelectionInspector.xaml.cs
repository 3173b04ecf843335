using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Inspector;
using static IXRARIX.ShapeBuilder.Data.ChangeType;
using Inspector = IXRARIX.UI.Inspector.Inspector;

namespace IXRARIX.ShapeBuilder.Inspectors
{
    /// <summary>
    /// Interaction logic for SelectionInspector.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    public partial class SelectionInspector : UserControl
    {
        private List<SBBaseInspector> mCachedInspectors;

        /// <summary>
        /// Collections of inspectors which are displayed in the selection inspector. They
        /// are ordered based on the amount of object selected (descending) and in the event
        /// of a tie the instance which is declared first will be chosen.
        /// </summary>
        private static readonly IEnumerable<Func<SBBaseInspector>> InspectorFactories =
            new List<Func<SBBaseInspector>>
            {
                ParametricPartInspector.TryConstruct,
                DatabasePartInspector.TryConstruct,
                ImportPartInspector.TryConstruct,
                ArrayPartInspector.TryConstruct,
                DimensionInspector.TryConstruct,
                AnnotationInspector.TryConstruct,
                DimensionTargetInspector.TryConstruct,
                ProjectSettingsInspector.TryConstruct
            };

        /// <summary>
        /// A dropdown which is used to select which of the available inspectors
        /// to display.
        /// </summary>
        private class UISelection : UIObject
        {
            private readonly SelectionInspector mParent;

            /// <inheritdoc />
            public UISelection(SelectionInspector parent)
            {
                mParent = parent;
            }

            [StringComboBox]
            public string SelectedInspector
            {
                get
                {
                    return mParent.mCurrentInspector?.Heading;
                }
                set
                {
                    // A heading not found in the cache, or the one already shown, changes nothing.
                    var current = mParent.mCachedInspectors.FirstOrDefault(ins => ins.Heading == value);
                    if (current != null && current != mParent.mCurrentInspector)
                    {
                        mParent.mCurrentInspector = current;
                    }
                }
            }

            /// <inheritdoc />
            public override IReadOnlyList<string> StringDropDownOptions(string propertyName)
            {
                // The dropdown lists headings in cache order, so the first entry is the preferred
                // inspector.
                return mParent.mCachedInspectors.Select(insp => insp.Heading).ToList();
            }

            /// <inheritdoc />
            public override string DisplayName(string propertyName)
            {
                return "Modify";
            }

            /// <inheritdoc />
            public override string Category(string propertyName)
            {
                return "Modify";
            }

            /// <inheritdoc />
            public override string Description(string propertyName)
            {
                return "Select a subset of the graphically selected objects you would like to modify in the Project Manager";
            }
        }

        /// <inheritdoc />
        public SelectionInspector()
        {
            mCachedInspectors = new List<SBBaseInspector>();
            InitializeComponent();
            mSelectionInspector.Inspector = new SingleInspector(new UISelection(this));
        }

        public void OnChange(ChangeType change)
        {
            if (SB.Controller.IsProjectOpen)
            {
                // A selection change, or the first change with no inspector yet shown, rebuilds
                // the whole cache and shows the top-ranked inspector.
                if (FirstChangeWithProjectOpen || change == Selection)
                {
                    mCachedInspectors = CreateInspectors();
                    mCurrentInspector = mCachedInspectors.FirstOrDefault();
                }
                else
                {
                    // Other changes keep the cache and let each inspector refresh itself or drop
                    // out.
                    RebuildOrRefresh(change);
                }
                // Refreshes the dropdown so it shows the current headings and selection.
                mSelectionInspector.Inspector.Refresh();
            }
            else
            {
                // With no project open, the display and the cache are both emptied, so the next
                // change after opening counts as the first.
                mCurrentInspector = null;
                mCachedInspectors.Clear();
            }
        }

        /// <summary>
        /// The amount of inspectors being cached for the selection inspector.
        /// Test only property.
        /// </summary>
        public int InspectorCount => mCachedInspectors.Count;

        /// <summary>
        /// Refreshes the current cached inspectors based on the given change.
        /// If the change can't be handled the inspector will be removed from the
        /// cache.
        /// </summary>
        private void RebuildOrRefresh(ChangeType change)
        {
            var needToSwitch = false;
            // Goes backwards so RemoveAt does not shift the entries still to be visited.
            for (int i = mCachedInspectors.Count - 1; i >= 0; i--)
            {
                if (!mCachedInspectors[i].HandleChange(change))
                {
                    needToSwitch = true;
                    mCachedInspectors.RemoveAt(i);
                }
            }

            if (needToSwitch)
            {
                // Once any inspector is dropped, display jumps to the first remaining one, or null
                // if none remain, even if the shown one survived.
                mCurrentInspector = mCachedInspectors.FirstOrDefault();
            }
        }

        private UI.Inspector.Inspector mCurrentInspector
        {
            get => mInspector.Inspector;
            set
            {
                mInspector.Inspector = value;
                // Setting null clears the display, and the null check skips the refresh.
                mInspector.Inspector?.Refresh();
            }
        }

        /// <summary>
        /// True when no inspector is currently displayed, i.e. the first change after the project is opened.
        /// </summary>
        private bool FirstChangeWithProjectOpen => mCurrentInspector == null;

        /// <summary>
        /// Creates a list of objects which may fail to be created. It then os ordered
        /// by descending numbers of objects and if a tie occurs than the first element
        /// defined int eh list will take preference. This will appropriately config things
        /// such that if a section and line are selected simultaneously the section will be 
        /// preferred.
        /// </summary>
        private List<SBBaseInspector> CreateInspectors()
        {
            // The factory index is taken before filtering so ties on ObjectCount keep declaration
            // order. For example, if two inspectors each hold 3 objects, the earlier factory wins.
            return InspectorFactories.Select((func, index) => new { Func = func, Index = index })
                                     .Select(pair => new { Insp = pair.Func.Invoke(), pair.Index })
                                     .Where(pair => pair.Insp != null)
                                     .OrderByDescending(pair => pair.Insp.ObjectCount)
                                     .ThenBy(pair => pair.Index)
                                     .Select(pair => pair.Insp)
                                     .ToList();
        }
    }
}
