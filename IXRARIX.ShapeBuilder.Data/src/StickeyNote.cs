/*
 * Stores a note's text, point, linked section part, placement kind and view filter as project
 * data. There are constructors for defaults, full values and copying, and PrivateProjectAssignment
 * copies another note's state into this one while keeping its own point object. Write and Read
 * must stay in step: version stamp, base data, text, kind, point, linked part ID, view type, then
 * a closing stamp. Setters call CheckID before changing a value, except IsHighlighted.
 */
using System;
using System.IO;

using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Geometry;

using IXRARIX.Data;

using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data
{
    public class StickeyNote : BaseData
    {
		public enum NoteType { Absolute3D, Absolute2D, Relative3D, Relative2D };

		public enum NoteView { AllViewsNote, ModelViewNote, ResultViewNote, DesignViewNote };

        private string mText;
        private Point3D mLocation;
        private StructuralSectionPart mConnectedObject;
        private NoteType mType;
        private NoteView mViewType;
        private bool mIsHighlighted, mLocationInitialized;
        /// <summary>
        /// Written at both ends of the stream. Read takes the view type only when the stored stamp
        /// is at least this value, and older stamps fall back to AllViewsNote.
        /// </summary>
        private const int CURRENT_VERSION = 20160808;

        /// <summary>
        /// Leaves mLocationInitialized false, so LocationHasBeenInitialized stays false until
        /// Location is set to a non-null point or Read runs.
        /// </summary>
        public StickeyNote() : base("new note")
        {
            mText = "A Note";
            mLocation = new Point3D();
            mConnectedObject = null;
            mType = NoteType.Absolute2D;
            mIsHighlighted = false;
            mViewType = NoteView.AllViewsNote;
        }

        public StickeyNote(string name, string text, Point3D location, StructuralSectionPart dataObject, NoteType type, NoteView view)
            : base(name)
        {
            mText = text;
            mLocation = location;
            mConnectedObject = dataObject;
            mType = type;
            mIsHighlighted = false;
            mViewType = view;
            mLocationInitialized = true;
        }

        public StickeyNote(StickeyNote note)
            : base(note)
        {
            mType = note.mType;
            mText = note.mText;
            // A new Point3D lets the copy move independently. The connected part, however, is
            // shared by reference.
            mLocation = new Point3D(note.mLocation);
            mConnectedObject = note.mConnectedObject;
            mIsHighlighted = note.mIsHighlighted;
            mLocationInitialized = note.mLocationInitialized;
            mViewType = note.mViewType;
        }

        public override string IsValid()
        {
            // Returns null when the note is valid and a message otherwise. Null or empty text
            // fails.
            if (mText == null || mText.Length < 1)
                return "Invalid text";
            return null;
        }

        /// <summary>
        /// Special assignment to a project.
        /// </summary>
        /// <param name="idata"></param>
        public override void PrivateProjectAssignment(IBaseData idata)
        {
            // idata must be a StickeyNote, because every field below is read straight from the
            // cast result.
            StickeyNote note = idata as StickeyNote;
            base.PrivateProjectAssignment(note);
            mType = note.mType;
            mText = note.mText;
            // MoveTo keeps this note's own Point3D instance, so a reference obtained earlier from
            // Location sees the new position.
            mLocation.MoveTo(note.mLocation);
            mConnectedObject = note.mConnectedObject;
            mIsHighlighted = note.mIsHighlighted;
            mLocationInitialized = note.mLocationInitialized;
            mViewType = note.mViewType;
        }

		public override void Write(BinaryWriter stream)
		{
			stream.Write(CURRENT_VERSION);
			

			base.Write(stream);

			stream.Write(mText);
			stream.Write((ushort)mType);
			mLocation.Write(stream);

			// -1 marks a note with no linked part.
			int id = -1;
			if (mConnectedObject != null)
				id = mConnectedObject.ID;
			stream.Write(id);

			stream.Write((ushort)mViewType);
			stream.Write(CURRENT_VERSION);
		}

        public override void Read(BinaryReader stream, IXRARIX.Core.Interfaces.IReadReference project)
        {
            int vers = ReadFile.CheckVersion(stream, "StickeyNote", CURRENT_VERSION);

            base.Read(stream, project);

            mText = stream.ReadString();
            mType = (NoteType)stream.ReadUInt16();
            mLocation.Read(stream);

            // Any ID that is not above zero, including 0, reads back as no linked part.
            int id = stream.ReadInt32();
            if (id > 0)
                mConnectedObject = project.FindObjectByID<StructuralSectionPart>(id);
            else
                mConnectedObject = null;

            if (vers >= CURRENT_VERSION)
                mViewType = (NoteView)stream.ReadUInt16();
            else
                mViewType = NoteView.AllViewsNote;

            // Pairs with the trailing CURRENT_VERSION that Write appends after the view type.
            ReadFile.DoubleCheckVersion(stream, vers);

            // Every note read from a stream counts as placed.
            mLocationInitialized = true;
        }

        public string Text
        {
            get
            {
                // Each get removes only one trailing newline and stores the result. For example,
                // "abc\n\n" reads as "abc\n" the first time and "abc" the second.
                if (!string.IsNullOrEmpty(mText) && mText[mText.Length - 1] == '\n')
                    mText = mText.Remove(mText.Length - 1);
                return mText;
            }
            set
            {
                CheckID();
                mText = value;
            }
        }

        public NoteType Type
        {
            get { return mType; }
            set
            {
                CheckID();
                mType = value;
            }
        }

        public NoteView ViewType
        {
            get { return mViewType; }
            set
            {
                CheckID();
                mViewType = value;
            }
        }

        public IPoint3D Location
        {
            get
            {
                return mLocation;
            }
            set
            {
                CheckID();
                // A null value is ignored and leaves the initialized flag unchanged, although
                // CheckID has already run.
                if (value != null)
                {
                    mLocation.MoveTo(value);
                    mLocationInitialized = true;
                }
            }
        }

        public bool LocationHasBeenInitialized { get { return mLocationInitialized; } }

        public StructuralSectionPart ConnectedTo
        {
            get { return mConnectedObject; }
            set
            {
                CheckID();
                mConnectedObject = value;
            }
        }

        public bool IsHighlighted
        {
            get { return mIsHighlighted; }
            set { mIsHighlighted = value; }
        }

        public override bool IsGraphicsVisible { get { return true; } }
    }
}
