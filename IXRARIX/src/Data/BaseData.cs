using System.IO;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;

namespace IXRARIX.Data {
    /// <summary>
    /// An object of the project model. Objects held by a project have an ID above zero and are changed only by
    /// the project: a caller edits a copy (a template, ID -1) and the project assigns it with
    /// PrivateProjectAssignment, so every change goes through validation and undo. The graphic that shows the
    /// object is kept as an IVisual, so the data does not depend on the user interface.
    /// </summary>
    public abstract class BaseData : IBaseData, IID {
        public enum SelectAction {
            Select,
            Unselect,
            Toggle
        }

        private const int CURRENT_VERSION = 20261214;

        private int mID;
        private string mName;
        private bool mIsSelected;
        private bool mSuppressIDCheck;
        private IVisual mVisual;

        protected BaseData(string name) {
            mID = -1;
            mName = name;
        }

        /// <summary>
        /// A copy keeps the name only: it is not in the project, not selected and has no graphic.
        /// </summary>
        protected BaseData(BaseData toCopy) : this(toCopy.mName) {
        }

        public int ID => mID;

        public string Name {
            get { return mName; }
            set {
                CheckID();
                mName = value;
            }
        }

        public bool IsSelected => mIsSelected;

        /// <summary>
        /// Returns null when no user interface makes graphics.
        /// </summary>
        public IVisual Visual {
            get {
                if (mVisual == null)
                    CreateVisual();
                return mVisual;
            }
        }

        public void SetVisual(IVisual visual) {
            mVisual = visual;
        }

        /// <summary>
        /// Drops the graphic and makes a fresh one for the object's current state.
        /// </summary>
        public void ResetVisual() {
            mVisual = null;
            CreateVisual();
        }

        /// <summary>
        /// Makes the graphic and hands it to SetVisual; objects without a graphic leave this empty.
        /// </summary>
        protected virtual void CreateVisual() {
        }

        /// <summary>
        /// An object without a graphic counts as visible.
        /// </summary>
        public virtual bool IsGraphicsVisible => mVisual == null || mVisual.CurrentlyVisible;

        /// <summary>
        /// Null when the object can join the project, otherwise the message saying why not.
        /// </summary>
        public abstract string IsValid();

        /// <summary>
        /// Guards setters: an object held by the project may not be changed directly.
        /// </summary>
        protected void CheckID() {
            Debugging.AssertCondition(mID <= 0 || mSuppressIDCheck, "Project object " + mName + " changed directly: change a copy and assign it through the project.");
        }

        #region Project access

        public void PrivateProjectSetID(int id) {
            mID = id;
        }

        public void PrivateProjectRename(string name) {
            mName = name;
        }

        public virtual void PrivateProjectSelect(SelectAction action) {
            switch (action) {
                case SelectAction.Select:
                    mIsSelected = true;
                    break;
                case SelectAction.Unselect:
                    mIsSelected = false;
                    break;
                case SelectAction.Toggle:
                    mIsSelected = !mIsSelected;
                    break;
            }
        }

        /// <summary>
        /// Lets the project change its own object in place, between a true and a false call.
        /// </summary>
        public void PrivateProjectSuppressIDCheck(bool suppress) {
            mSuppressIDCheck = suppress;
        }

        /// <summary>
        /// Takes the values of an edited copy; the ID, selection and graphic stay this object's own.
        /// </summary>
        public virtual void PrivateProjectAssignment(IBaseData data) {
            Debugging.AssertObject(data, "data assigned to " + mName);
            mName = data.Name;
        }

        #endregion

        #region Read and Write

        public virtual void Write(BinaryWriter stream) {
            stream.Write(CURRENT_VERSION);
            stream.Write(mID);
            stream.Write(mName ?? string.Empty);
            stream.Write(CURRENT_VERSION);
        }

        public virtual void Read(BinaryReader stream, IReadReference project) {
            int version = ReadFile.CheckVersion(stream, nameof(BaseData), CURRENT_VERSION);
            mID = stream.ReadInt32();
            mName = stream.ReadString();
            ReadFile.DoubleCheckVersion(stream, version);
        }

        #endregion
    }
}
