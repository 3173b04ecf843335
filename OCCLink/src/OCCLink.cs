/*
 * Wraps a native shape-simplification step for managed callers and declares fixed-size opaque
 * structs that stand in for native objects. SimplifyImportedShape first checks the shape with
 * CouldSimplifyComplexShape. SimplifyComplexShape then turns two percentage-style factors into a
 * border tolerance and an angle tolerance, records a border level in CadImportSimplification, and
 * hands both tolerances to RemoveTinySegments. The shared state is the static settings in
 * CadImportSimplification plus an instance field that keeps the last converted native string. The
 * opaque structs carry only a size, so a shape reaches these methods as a CShapeClass pointer
 * rather than as readable fields.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public partial class OCCLink:IDisposable
{
    /// <summary>
    /// Static, so one value is shared across all OCCLink instances; it starts at 0 when the type is
    /// initialized, and constructing an object does not reset it.
    /// </summary>
    private static Int32 m_currentBuffer = 0;
    /// <summary>
    /// Holds the string most recently built by makeManagedString; each call replaces it, so a
    /// caller that needs an earlier result must keep its own reference.
    /// </summary>
    private string m_String;
    private string m_lastErrorMessage;

    /// <summary>
    /// Sets no state, so m_String and m_lastErrorMessage stay null until some method assigns them.
    /// </summary>
    public OCCLink()
    {
    }

    /// <summary>
    /// Simplification runs only when CouldSimplifyComplexShape accepts the shape. The factors come
    /// from CadImportSimplification (BorderFactor and AngleFactor), and the count returned by
    /// SimplifyComplexShape is discarded.
    /// </summary>
    unsafe void SimplifyImportedShape(CShapeClass* pS, bool bResetAsk)
    {
        // If the check rejects the shape, neither Ask nor the shape is touched, and the method
        // returns without any indication to its caller.
        if (CouldSimplifyComplexShape(pS))
        {
            // CadImportSimplification.Ask is set to true only when asked, and before simplifying.
            // When bResetAsk is false, Ask keeps whatever value it had.
            if (bResetAsk) CadImportSimplification.Ask = true;
           // Both factors are read at the moment of this call, so changes made to
           // CadImportSimplification before this line take effect on this shape.
           SimplifyComplexShape(pS, CadImportSimplification.BorderFactor, CadImportSimplification.AngleFactor);
        }
    }

    /// <summary>
    /// Closeness test with strict bounds: the difference must lie strictly between -tolerance and
    /// +tolerance. Example: equal(2.0, 1.5, 0.5) gives dif 0.5, which is not below 0.5, so the
    /// result is false. A zero or negative tolerance makes every call false, and a NaN argument
    /// also gives false because both comparisons fail.
    /// </summary>
    private bool equal(double a, double b, double tolerance)
    {
        double dif = a - b;
        return (dif < tolerance && dif > (-tolerance));
    }

    /// <summary>
    /// Turns user factors, nominally 0 to 100, into the tolerances passed to RemoveTinySegments. As
    /// a side effect it also updates CadImportSimplification.BorderLevel.
    /// </summary>
    unsafe Int32 SimplifyComplexShape(CShapeClass* pS, Int32 borderFactor, Int32 angleFactor)
    {
        // Worked values: borderFactor 100 gives 0 * 7e-05 + 1e-05 = 1e-05, 50 gives 4.5e-05, and 0
        // gives 8e-05, so a higher factor means a smaller border tolerance. Because 100.0 is a
        // double, the division is floating point and odd factors are not truncated. Inputs outside
        // 0 to 100 are not clamped: 150 yields -2.5e-05 and -100 yields 1.5e-04.
        double borderTolerance = ((100.0 - borderFactor) / 100) * 7.000000000000001e-05 + 1e-05;

        // The factor is mapped into four buckets: 75 and up gives 4, 50 to 74 gives 3, 25 to 49
        // gives 2, and anything lower, including negatives, gives 1. BorderLevel is set before
        // RemoveTinySegments is called, so it already holds the new bucket when that call starts.
        if (borderFactor > 74)
            CadImportSimplification.BorderLevel = 4;
        else if (borderFactor > 49)
            CadImportSimplification.BorderLevel = 3;
        else if (borderFactor > 24)
            CadImportSimplification.BorderLevel = 2;
        else
            CadImportSimplification.BorderLevel = 1;

        // Unlike the border tolerance, this one grows with its factor: angleFactor 0 gives
        // 0.20943951023931953, 50 gives about 0.3011, and 100 gives about 0.3927. Dividing by
        // 100.0 keeps the math in floating point, so a factor of 33 yields 0.33 of the range
        // rather than 0. Negative factors are not clamped either; -100 gives about 0.0262.
        double angleTolerance = (angleFactor / 100.0) * 0.1832595714594046 + 0.20943951023931953;

        // Whatever RemoveTinySegments returns is passed straight back. Only direct callers of this
        // method see it, since SimplifyImportedShape drops it.
        return RemoveTinySegments(pS, borderTolerance, angleTolerance, 1);
    }

    /// <summary>
    /// Copies a zero-terminated native byte string into a managed string, reading up to the first
    /// zero byte, and caches the result in m_String as well as returning it. The pointer must
    /// reference a terminated buffer. The managed copy does not rely on the native memory
    /// afterwards, so that buffer may be released once this returns.
    /// </summary>
    unsafe string makeManagedString(sbyte* s)
    {
        string s1 = new string(s);
        this.m_String = s1;
        return s1;
    }

    /// <summary>
    /// Empty hook for the dispose pattern: disposing is true when reached through Dispose(), and a
    /// derived class overrides this to release what it owns.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
    }

    #region IDisposable Members

    /// <summary>
    /// Calls Dispose(true) before SuppressFinalize, so if the cleanup throws, the object stays
    /// registered for finalization. Calling Dispose again only repeats the empty Dispose(bool).
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}

/// <summary>
/// Fixed-size placeholder: Size sets the struct's total byte size, while the lone private Int64
/// field fills only the first eight bytes and the rest is padding. Managed code can therefore
/// reserve or point at a native object of that size without describing its members. NativeCppClass
/// marks each one as a native C++ type, and UnsafeValueType flags it for buffer-overrun checks. The
/// number in each name matches its declared Size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 31)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueLong31
{
    private Int64 data;
}

[StructLayout(LayoutKind.Sequential, Size = 34)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueLong34
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 35)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueLong35
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 36)]
[UnsafeValueType]
[NativeCppClass]
internal struct OpaqueLong36
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 37)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueLong37
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 38)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueLong38
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 39)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueLong39
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueLong40
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 41)]
[UnsafeValueType]
[NativeCppClass]
internal struct OpaqueLong41
{
    private Int64 data;
}


[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 45)]
internal struct OpaqueLong45
{
    private Int64 data;
}


[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 47)]
internal struct OpaqueLong47
{
    private Int64 data;
}


[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 62)]
internal struct OpaqueLong62
{
    private Int64 data;
}


[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 66)]
internal struct OpaqueLong66
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 67)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueLong67
{
    private Int64 data;
}


[UnsafeValueType]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 68)]
internal struct OpaqueLong68
{
    private Int64 data;
}


/// <summary>
/// The Int32-backed variants follow the same pattern with a 4-byte leading field and no
/// UnsafeValueType attribute.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct OpaqueInt20
{
    private Int32 data;
}


/// <summary>
/// Same 20-byte layout as OpaqueInt20 but a distinct type, so a pointer to one is not implicitly
/// convertible to a pointer to the other.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct OpaqueInt20B
{
    private Int32 data;
}


[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct OpaqueInt28
{
    private Int32 data;
}


[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct OpaqueInt36
{
    private Int32 data;
}


[StructLayout(LayoutKind.Sequential, Size = 76)]
[NativeCppClass]
internal struct OpaqueInt76
{
    private Int32 data;
}


[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct OpaqueInt12
{
    private Int32 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 84)]
internal struct OpaqueInt84
{
    private Int32 data;
}


/// <summary>
/// From here the structs are named after native library types; each reproduces only the byte size
/// given in its attribute, never that type's real fields.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Adaptor3d_Curve
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct BRepBuilderAPI_Command
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 200)]
internal struct BRepBuilderAPI_MakeEdge
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
internal struct BRepBuilderAPI_MakeShape
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 304)]
internal struct BRepBuilderAPI_MakeWire
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct BRepLib_Command
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 144)]
[NativeCppClass]
internal struct BRepLib_MakeEdge
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 88)]
internal struct BRepLib_MakeShape
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 248)]
internal struct BRepLib_MakeWire
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct CPolygonClass
{
    private Int64 data;
}


/// <summary>
/// The type behind the CShapeClass pointers taken by SimplifyImportedShape and
/// SimplifyComplexShape; its 64 bytes are opaque to managed code, which only passes the address
/// along.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct CShapeClass
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 312)]
[NativeCppClass]
internal struct FSD_File
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct GCPnts_UniformAbscissa
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct GeomAdaptor_Curve
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 112)]
internal struct Geom_Plane
{
    private Int64 data;
}


/// <summary>
/// The Handle_ structs are all 8 bytes, exactly the size of their Int64 field. Unlike the larger
/// structs they carry no padding and copy as a single 64-bit value.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Handle_Geom_Curve
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_Geom_Surface
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Handle_IGESData_IGESModel
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_IGESData_NodeOfSpecificLib
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Handle_IGESData_Protocol
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Handle_Interface_NodeOfGeneralLib
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Handle_MMgt_TShared
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_Message_ProgressIndicator
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_PTopoDS_HShape
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_ShapeExtend_WireData
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_ShapeFix_Root
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_ShapeFix_Wire
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_ShapeSchema
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_Standard_Persistent
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_Standard_Transient
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_StlMesh_Mesh
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_Storage_CallBack
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_Storage_Data
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_Storage_HArrayOfSchema
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_Storage_HSeqOfRoot
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_Storage_Root
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Handle_Storage_Schema
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Handle_TColStd_HArray1OfReal
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Handle_TColStd_HSequenceOfTransient
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Handle_TopLoc_SListNodeOfItemLocation
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_TopoDS_TCompound
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_TopoDS_TShape
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_Transfer_FinderProcess
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_VrmlConverter_Drawer
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_VrmlConverter_Projector
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_Vrml_Material
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct Handle_XSControl_WorkSession
{
    private Int64 data;
}


/// <summary>
/// Reader and writer structs vary widely in declared size, for example 96 bytes here against 8 for
/// STEPControl_Writer, so each must be allocated by its own type and not swapped for a similarly
/// named one.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 96)]
[NativeCppClass]
internal struct IGESControl_Reader
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 80)]
[NativeCppClass]
internal struct IGESControl_Writer
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
internal struct IGESData_BasicEditor
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct IGESData_SpecificLib
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IUnknown
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct Interface_GeneralLib
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct MMgt_TShared
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct PTColStd_PersistentTransientMap
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 88)]
[NativeCppClass]
internal struct STEPControl_Reader
{
    private Int64 data;
}


/// <summary>
/// Declared at 8 bytes, the same as the handle structs, although its name is that of a writer
/// rather than a handle.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct STEPControl_Writer
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct ShapeExtend_WireData
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 80)]
[NativeCppClass]
internal struct ShapeFix_Root
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 288)]
[NativeCppClass]
internal struct ShapeFix_Wire
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 112)]
[NativeCppClass]
internal struct ShapeSchema
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct Standard_Transient
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct StlAPI_Writer
{
    private Int64 data;
}


[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct Storage_BaseDriver
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 72)]
[NativeCppClass]
internal struct Storage_Data
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
internal struct Storage_HSeqOfRoot
{
    private Int64 data;
}


[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct Storage_MapOfCallBack
{
    private Int64 data;
}


/// <summary>
/// Last of the opaque blocks: 64 bytes, the same size as CShapeClass, yet a separate type, so the
/// compiler keeps pointers to the two apart.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct Storage_Root
{
    private Int64 data;
}
