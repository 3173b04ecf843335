using System.Linq;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Inspector;
using Inspector = IXRARIX.UI.Inspector.Inspector;

namespace IXRARIX.ShapeBuilder.Inspectors
{
    /// <summary>
    /// Inspector with addition fields and methods useful for SBApplication.
    /// </summary>
    public abstract class SBBaseInspector : Inspector
    {
        /// <summary>
        /// Resets the current objects which are wrapping the underlying
        /// model in the property inspector. This was initially created
        /// to deal with the case where an object is deleted, but the inspector
        /// holds onto the pointer and attempts to write out the information on
        /// refresh. This method makes it so that this condition is handled
        /// and can be in the inspector handle change method.
        /// </summary>
        protected abstract bool ResetObjects();

        /// <summary>
        /// Indicates whether or not the inspector includes a delete
        /// operation so that it can by disabled when the project is not
        /// open.
        /// </summary>
        protected abstract bool IncludesDelete();

        /// <summary>
        /// Handles a data change for the inspector (i.e. attempts to regenerate itself)
        /// 
        /// If the inspector fails to handle the change and returns false it is removed from
        /// the cache.
        /// </summary>
        internal virtual bool HandleChange(ChangeType change)
        {
            switch (change)
            {
                // A data change can remove wrapped items; then the objects are rebuilt, otherwise
                // a plain refresh is enough.
                case ChangeType.Data:
                    if (IncludesDelete())
                    {
                        return ResetObjects();
                    }
                    Refresh();
                    return true;
                // Analysis and meshing results do not change the inspected objects, so the
                // inspector is kept unchanged.
                case ChangeType.FlatteningDone:
                case ChangeType.SimpleAnalysisDone:
                case ChangeType.MeshingDone:
                case ChangeType.AdvancedAnalysisDone:
                case ChangeType.NormalStressDone:
                case ChangeType.ShearFlowDone:
                    return true;
                case ChangeType.Project:
                // A project change, or any change not listed, resets objects, and a false result
                // drops the inspector from the cache.
                default:
                    return ResetObjects();
            }
        }
    }
}
