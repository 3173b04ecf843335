using System.Collections.Generic;
using IXRARIX.Core.Utility;
using IXRARIX.Data;

namespace IXRARIX.UI.Inspector
{
    /// <summary>
    /// An inspector of one object.
    /// </summary>
    public class SingleInspector : Inspector
    {
        public SingleInspector(UIObject single)
        {
            Debugging.AssertObject(single, "An inspector needs an object.");
            Single = single;
        }

        public UIObject Single { get; }

        protected override IEnumerable<UIObject> Objects => Single.SequenceOne();
    }

    public class SingleInspector<T> : SingleInspector where T : UIObject
    {
        public SingleInspector(T single) : base(single)
        {
        }

        public new T Single => (T)base.Single;
    }

    /// <summary>
    /// A single-object inspector that calls back after every edit.
    /// </summary>
    public class NotifyInspector : SingleInspector
    {
        private readonly System.Action mOnChange;

        public NotifyInspector(UIObject single, System.Action onChange) : base(single)
        {
            mOnChange = onChange;
        }

        public override void OnObjectsModified()
        {
            mOnChange?.Invoke();
        }
    }
}
