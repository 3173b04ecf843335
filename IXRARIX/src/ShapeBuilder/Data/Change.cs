using IXRARIX.Data.Management;

namespace IXRARIX.ShapeBuilder.Data
  {
  ///////////////////////////////////////////////////////////////////
  ///
  /// Abstract the ways that the program is changed before, during, and after it occurs.
  /// 

  public class Change : IChange
  {
    private readonly ChangeType mType;
    private string mWarning;
    private string mError;
    private bool mSelectionToo;
    private bool mDatabaseChange;

    public ChangeType Type
    {
      get { return mType; }
    }


    // Warning message for the change.
    public string Warning
    {
      get { return mWarning; }
      set { mWarning = value; }
    }


    // Error message for the change.
    public string ErrorMsg
    {
      get { return mError; }
      set { mError = value; }
    }


    // True when an error message is set.
    public bool HasError
    {
      // An empty string still counts as an error; only null means no error.
      get { return ErrorMsg != null; }
    }


    // Constructors
    public Change( ChangeType type )
    {
      mType = type;
    }


    /// <summary>
    /// Passing null as error leaves HasError false.
    /// </summary>
    public Change( ChangeType type, string error )
    {
      mType = type;
      ErrorMsg = error;
    }

    public bool SelectionToo
    {
      get { return mSelectionToo; }
      set { mSelectionToo = value; }
    }

    public bool DatabaseChange
    {
      get { return mDatabaseChange; }
      set { mDatabaseChange = value; }
    }

  }
}
