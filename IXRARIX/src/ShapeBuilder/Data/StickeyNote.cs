/*
 * Holds a text note at a 3D point, optionally tied to a structural section part, with a placement
 * type and the views it appears in. Notes are copied through the clone constructor or
 * PrivateProjectAssignment, and saved through Write and Read, which must keep the same field
 * order. The location counts as initialized once it is set through Location, the full constructor
 * or Read.
 */
using System;
using IXRARIX.ShapeBuilder.Data.Model;
using System.IO;
using IXRARIX.Data;
using IXRARIX.Core.Interfaces;
using System.Collections.Generic;
using IXRARIX.Core.Geometry;

namespace IXRARIX.ShapeBuilder.Data
{
    public class StickeyNote : BaseData
    {
        public enum NoteType { Absolute3D, Absolute2D, Relative3D, Relative2D };

        public enum NoteView { AllViewsNote, ModelViewNote, ResultViewNote, DesignViewNote };

        //the text in this note.
        private string mText;
        //the location
        private Point3D mLocation;

        //the part to which this is connected
        private StructuralSectionPart mConnectedObject;
        private NoteType mType;
        private NoteView mViewType;

        //flag for whether or not the note is highlighted
        private bool mIsHighlighted;
        /// <summary>
        /// This is false only after the default constructor, until a non-null Location is assigned
        /// or the note is read from a stream.
        /// </summary>
        private bool mLocationInitialized;

        public StickeyNote() : base( "new note" )
        {
            //default text            
            mText = "A Note";
            mLocation = new Point3D();
            mConnectedObject = null;
            mType = NoteType.Absolute2D;
            mIsHighlighted = false;            
            mViewType = NoteView.AllViewsNote;
        }

        public StickeyNote( string name, string text, Point3D location, StructuralSectionPart dataObject, NoteType type, NoteView view ) : base( name )
        {
            mText = text;
            mLocation = location;
            mConnectedObject = dataObject;
            mType = type;
            mIsHighlighted = false;
            mViewType = view;
            mLocationInitialized = true;
        }

        //clone constructor
        public StickeyNote( StickeyNote note ) : base( note )
        {
            mType = note.mType;
            mText = note.mText;
            mLocation = new Point3D();
            // The coordinates are copied into a new Point3D so the clone and the source do not
            // share a location, while the connected part is shared by reference.
            mLocation.MoveTo( note.mLocation );
            mConnectedObject = note.mConnectedObject;
            mIsHighlighted = note.mIsHighlighted;
            mLocationInitialized = note.mLocationInitialized;
            mViewType = note.mViewType;
        }


        /// <summary>
        /// Returns null when the note is valid, or an error message when the text is null or empty.
        /// </summary>
        public override string IsValid()
        {
            if( (mText == null) || (mText.Length < 1) ) { return "Invalid text"; }

            return null;
        }

        //copies the project properties of the given data into this one.
        public override void PrivateProjectAssignment( IBaseData idata )
        {
            // idata is expected to be a StickeyNote. Its fields are copied in, and the location's
            // coordinates are moved into this note's existing point rather than replacing it.
            StickeyNote data = idata as StickeyNote;
            base.PrivateProjectAssignment( data );

            mType = data.mType;

            mText = data.mText;
            mLocation.MoveTo( data.mLocation );
            mConnectedObject = data.mConnectedObject;
            mIsHighlighted = data.mIsHighlighted;
            mLocationInitialized = data.mLocationInitialized;
            mViewType = data.mViewType;
        }

        public override void Write( BinaryWriter stream )
        {
            //version fingerprint
            stream.Write( 20160808 );

            // The same version constant is written before and after the fields, and Read checks
            // both. Any field added here must be read at the same place and in the same order.
            base.Write( stream );
            stream.Write( mText );
            stream.Write( (UInt16)mType );
            mLocation.Write( stream );

            // A note with no connected part is stored as -1, and Read looks up only ids greater
            // than zero.
            int id = -1;
            if( mConnectedObject != null ) { id = mConnectedObject.ID; }
            stream.Write( id );
            stream.Write( (UInt16)mViewType );
            
            //duplicate version stamp.
            stream.Write( 20160808 );
        }

        /// <summary>
        /// Reads a Stickey Note object from BinaryReader
        /// </summary>
        /// <param name="stream">BinaryReader</param>
        /// <param name="project">IReadReference</param>
        public override void Read( BinaryReader stream, Core.Interfaces.IReadReference project )
        {
            var version = IXRARIX.Core.Interfaces.ReadFile.CheckVersion( stream, "StickeyNote", 20160808 );

            base.Read( stream, project );
            mText = stream.ReadString();
            mType = (NoteType)stream.ReadUInt16();
            mLocation.Read( stream );

            int id = stream.ReadInt32();
            // An id of zero or less restores no connection; any other id is looked up through the
            // project reference.
            if( id > 0 ) { mConnectedObject = project.FindObjectByID<StructuralSectionPart>( id ); }
            else { mConnectedObject = null; }
            // The view type is read only when the stream's version is at least the current
            // constant; older streams default to all views.
            mViewType = (version >= 20160808) ? (NoteView)stream.ReadUInt16() : NoteView.AllViewsNote;

            IXRARIX.Core.Interfaces.ReadFile.DoubleCheckVersion( stream, version );
            mLocationInitialized = true;
        }

        public string Text
        {
            get
            {
                // Reading strips one trailing newline from the stored text itself: "abc\n" becomes
                // "abc", while "a\n\n" becomes "a\n" until the next read.
                if( !string.IsNullOrEmpty( mText ) && mText[mText.Length - 1] == '\n' ) { mText = mText.Remove( mText.Length - 1 ); }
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
            // Returns the note's own point object, not a copy.
            get { return this.mLocation; }
            set
            {
                CheckID();
                // A null value is ignored and leaves the initialized flag unchanged.
                if( value != null )
                {
                    mLocation.MoveTo( value );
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
            // Unlike the other setters, this one does not call CheckID.
            set { mIsHighlighted = value; }
        }


        public override bool IsGraphicsVisible { get { return true; } }
    }
}
