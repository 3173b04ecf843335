/*
 * Records one change to the shape-builder data. Its ChangeType is fixed at construction, while the
 * flags, the warning and the error message can be set later.
 */
using IXRARIX.Core;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Management;
using IXRARIX.Data.Materials;
using IXRARIX.Data.View;
using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data
{
    public class Change : IChange
    {
        public Change(ChangeType type)
        {
            Type = type;
        }

        public Change(ChangeType type, string error)
        {
            Type = type;
            ErrorMsg = error;
        }

        public bool SelectionToo { get; set; }
        public bool DatabaseChange { get; set; }

        public ChangeType Type { get; }
        public string Warning { get; set; }
        public string ErrorMsg { get; set; }

        /// <summary>
        /// Only null means no error, so an empty ErrorMsg still counts as an error.
        /// </summary>
        public bool HasError
        {
            get
            {
                return ErrorMsg != null;
            }
        }
    }
}
