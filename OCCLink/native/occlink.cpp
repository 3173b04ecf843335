// occlink: the native half of the OCCLink class (OCCLink/src). It reads an IGES, STEP or BREP file with
// OpenCASCADE, turns every planar face that is not edge-on to the XY plane into its outline (the outer wire) and
// holes (the inner wires) as closed point loops projected on the XY plane, curved edges sampled, and keeps them in a numbered buffer that the managed side reads through
// DllImport. Closed curves that bound no face (2D drawings) become outlines without holes.

#include <BRepAdaptor_Curve.hxx>
#include <BRepAdaptor_Surface.hxx>
#include <BRepBndLib.hxx>
#include <BRepLib.hxx>
#include <BRepTools.hxx>
#include <BRepTools_WireExplorer.hxx>
#include <BRep_Builder.hxx>
#include <BRep_Tool.hxx>
#include <Bnd_Box.hxx>
#include <GCPnts_TangentialDeflection.hxx>
#include <IGESControl_Reader.hxx>
#include <Interface_Static.hxx>
#include <STEPControl_Reader.hxx>
#include <ShapeAnalysis_FreeBounds.hxx>
#include <Standard_Failure.hxx>
#include <TopExp_Explorer.hxx>
#include <TopTools_HSequenceOfShape.hxx>
#include <TopoDS.hxx>

#include <algorithm>
#include <cmath>
#include <map>
#include <memory>
#include <string>
#include <vector>

#ifdef _WIN32
#define OCC_API extern "C" __declspec(dllexport)
#else
#define OCC_API extern "C" __attribute__((visibility("default")))
#endif

// One closed loop of corners; the last corner joins the first and is not repeated.
struct Loop
{
	std::vector<double> x;
	std::vector<double> y;
};

// One imported shape: loops[0] is the outline, the others are its holes.
struct CShapeClass
{
	std::vector<Loop> loops;
};

namespace
{
	// File formats, in the order of SBCreateShapes.CADFileType.
	enum Format { FormatIGES = 0, FormatSTEP = 1, FormatBREP = 2, FormatCSFDB = 3 };

	// The unit code the caller passes for millimetres, the unit the outlines are handed out in.
	const int UnitCodeMillimetre = 10;

	// Curved edges are sampled so that neighbouring chords turn by at most this angle (radians) and stray from
	// the curve by at most this fraction of the model's size.
	const double AngularDeflection = 0.1;
	const double RelativeDeflection = 1.0e-4;

	// Corners closer than this fraction of the model's size are one corner; curve ends closer than
	// RelativeJoin are joined into one wire.
	const double RelativeCoincident = 1.0e-9;
	const double RelativeJoin = 1.0e-5;

	// A planar face whose normal has a Z component below this stands edge-on to the XY plane: it has no outline
	// there.
	const double MinNormalZ = 1.0e-3;

	std::map<int, std::vector<std::unique_ptr<CShapeClass>>> sBuffers;
	std::string sLastError;

	int Fail(const std::string& message)
	{
		sLastError = message;
		return -1;
	}

	// Returns an error message, or an empty string when shape holds the file's model in millimetres.
	std::string ReadShape(const std::string& path, int format, TopoDS_Shape& shape)
	{
		switch (format)
		{
		case FormatIGES:
		{
			IGESControl_Reader reader;
			Interface_Static::SetCVal("xstep.cascade.unit", "MM");
			if (reader.ReadFile(path.c_str()) != IFSelect_RetDone)
				return "Unable to read the IGES file " + path;
			reader.TransferRoots();
			shape = reader.OneShape();
			return "";
		}
		case FormatSTEP:
		{
			STEPControl_Reader reader;
			Interface_Static::SetCVal("xstep.cascade.unit", "MM");
			if (reader.ReadFile(path.c_str()) != IFSelect_RetDone)
				return "Unable to read the STEP file " + path;
			reader.TransferRoots();
			shape = reader.OneShape();
			return "";
		}
		case FormatBREP:
		{
			// BREP holds no unit: its values are model units, taken as millimetres.
			BRep_Builder builder;
			if (!BRepTools::Read(shape, path.c_str(), builder))
				return "Unable to read the BREP file " + path;
			return "";
		}
		case FormatCSFDB:
			return "CSFDB files can no longer be read: save the model as STEP, IGES or BREP.";
		default:
			return "Unknown CAD file format " + std::to_string(format);
		}
	}

	// Appends the edge's points in the direction the wire runs, leaving out its last point, which is the first
	// point of the next edge; end receives that last point.
	void AddEdgePoints(const TopoDS_Edge& edge, double deflection, Loop& loop, gp_Pnt& end)
	{
		if (BRep_Tool::Degenerated(edge))
			return;
		BRepAdaptor_Curve curve(edge);
		GCPnts_TangentialDeflection sampler(curve, AngularDeflection, deflection);
		const int count = sampler.NbPoints();
		const bool reversed = edge.Orientation() == TopAbs_REVERSED;
		for (int k = 1; k < count; ++k)
		{
			const gp_Pnt p = sampler.Value(reversed ? count - k + 1 : k);
			loop.x.push_back(p.X());
			loop.y.push_back(p.Y());
		}
		end = sampler.Value(reversed ? 1 : count);
	}

	// The wire's corners in the XY plane, without repeated corners; none when the wire is open (ends further
	// apart than join).
	Loop WireLoop(const TopoDS_Wire& wire, const TopoDS_Face& face, double deflection, double coincident, double join)
	{
		Loop loop;
		gp_Pnt end;
		BRepTools_WireExplorer explorer;
		if (face.IsNull())
			explorer.Init(wire);
		else
			explorer.Init(wire, face);
		for (; explorer.More(); explorer.Next())
			AddEdgePoints(explorer.Current(), deflection, loop, end);
		if (loop.x.empty() || std::hypot(end.X() - loop.x[0], end.Y() - loop.y[0]) > join)
			return Loop();

		Loop tidy;
		for (size_t i = 0; i < loop.x.size(); ++i)
		{
			const size_t last = tidy.x.size();
			if (last == 0 || std::hypot(loop.x[i] - tidy.x[last - 1], loop.y[i] - tidy.y[last - 1]) > coincident)
			{
				tidy.x.push_back(loop.x[i]);
				tidy.y.push_back(loop.y[i]);
			}
		}
		while (tidy.x.size() > 1 && std::hypot(tidy.x.back() - tidy.x[0], tidy.y.back() - tidy.y[0]) <= coincident)
		{
			tidy.x.pop_back();
			tidy.y.pop_back();
		}
		return tidy;
	}

	void CollectShapes(const TopoDS_Shape& shape, std::vector<std::unique_ptr<CShapeClass>>& shapes)
	{
		Bnd_Box box;
		BRepBndLib::Add(shape, box);
		const double size = box.IsVoid() ? 1.0 : std::max(std::sqrt(box.SquareExtent()), 1.0e-6);
		const double deflection = RelativeDeflection * size;
		const double coincident = RelativeCoincident * size;
		const double join = RelativeJoin * size;
		BRepLib::BuildCurves3d(shape);

		for (TopExp_Explorer faces(shape, TopAbs_FACE); faces.More(); faces.Next())
		{
			const TopoDS_Face& face = TopoDS::Face(faces.Current());
			BRepAdaptor_Surface surface(face, Standard_False);
			if (surface.GetType() != GeomAbs_Plane || std::fabs(surface.Plane().Axis().Direction().Z()) < MinNormalZ)
				continue;
			const TopoDS_Wire outer = BRepTools::OuterWire(face);
			if (outer.IsNull())
				continue;
			auto item = std::make_unique<CShapeClass>();
			item->loops.push_back(WireLoop(outer, face, deflection, coincident, join));
			if (item->loops[0].x.size() < 3)
				continue;
			for (TopExp_Explorer wires(face, TopAbs_WIRE); wires.More(); wires.Next())
			{
				if (wires.Current().IsSame(outer))
					continue;
				Loop hole = WireLoop(TopoDS::Wire(wires.Current()), face, deflection, coincident, join);
				if (hole.x.size() >= 3)
					item->loops.push_back(hole);
			}
			shapes.push_back(std::move(item));
		}

		// Curves that bound no face: joined end to end, each closed wire is an outline.
		Handle(TopTools_HSequenceOfShape) edges = new TopTools_HSequenceOfShape();
		for (TopExp_Explorer free(shape, TopAbs_EDGE, TopAbs_FACE); free.More(); free.Next())
			edges->Append(free.Current());
		if (edges->IsEmpty())
			return;
		Handle(TopTools_HSequenceOfShape) wires;
		ShapeAnalysis_FreeBounds::ConnectEdgesToWires(edges, join, Standard_False, wires);
		for (int i = 1; i <= wires->Length(); ++i)
		{
			auto item = std::make_unique<CShapeClass>();
			item->loops.push_back(WireLoop(TopoDS::Wire(wires->Value(i)), TopoDS_Face(), deflection, coincident, join));
			if (item->loops[0].x.size() >= 3)
				shapes.push_back(std::move(item));
		}
	}

	const Loop* LoopAt(const CShapeClass* shape, int loop)
	{
		if (shape == nullptr || loop < 0 || loop >= static_cast<int>(shape->loops.size()))
			return nullptr;
		return &shape->loops[loop];
	}

	// The turn, in radians, between the segments a-b and b-c; a half turn when a segment has no length.
	double Turn(double ax, double ay, double bx, double by, double cx, double cy)
	{
		const double ux = bx - ax, uy = by - ay, vx = cx - bx, vy = cy - by;
		if ((ux == 0 && uy == 0) || (vx == 0 && vy == 0))
			return std::acos(-1.0);
		return std::fabs(std::atan2(ux * vy - uy * vx, ux * vx + uy * vy));
	}

	// Drops corners that end a segment shorter than minLength where the outline turns by less than maxTurn,
	// until none is left, keeping at least 3 corners. Returns how many were dropped.
	int RemoveTinySegments(Loop& loop, double minLength, double maxTurn)
	{
		int removed = 0;
		bool changed = true;
		while (changed && loop.x.size() > 3)
		{
			changed = false;
			for (size_t i = 0; i < loop.x.size() && loop.x.size() > 3; ++i)
			{
				const size_t n = loop.x.size();
				const size_t p = (i + n - 1) % n, q = (i + 1) % n;
				const double before = std::hypot(loop.x[i] - loop.x[p], loop.y[i] - loop.y[p]);
				const double after = std::hypot(loop.x[q] - loop.x[i], loop.y[q] - loop.y[i]);
				if (before >= minLength && after >= minLength)
					continue;
				const bool repeated = before == 0 || after == 0;
				if (!repeated && Turn(loop.x[p], loop.y[p], loop.x[i], loop.y[i], loop.x[q], loop.y[q]) >= maxTurn)
					continue;
				loop.x.erase(loop.x.begin() + i);
				loop.y.erase(loop.y.begin() + i);
				--i;
				++removed;
				changed = true;
			}
		}
		return removed;
	}
}

// Reads the file into the buffer, replacing what it held. Returns the number of shapes, or -1 with the reason in
// occ_last_error.
OCC_API int occ_read(int buffer, const char* path, int format, int unitCode)
{
	auto& shapes = sBuffers[buffer];
	shapes.clear();
	sLastError.clear();
	try
	{
		if (unitCode != UnitCodeMillimetre)
			return Fail("Unit code " + std::to_string(unitCode) + " is not supported (10 = millimetres).");
		TopoDS_Shape shape;
		const std::string error = ReadShape(path, format, shape);
		if (!error.empty())
			return Fail(error);
		if (shape.IsNull())
			return Fail(std::string("No shape could be made from ") + path);
		CollectShapes(shape, shapes);
		return static_cast<int>(shapes.size());
	}
	catch (const Standard_Failure& e)
	{
		shapes.clear();
		return Fail(std::string("OpenCASCADE failed to read ") + path + ": " + e.GetMessageString());
	}
	catch (const std::exception& e)
	{
		shapes.clear();
		return Fail(std::string("Failed to read ") + path + ": " + e.what());
	}
}

OCC_API const char* occ_last_error()
{
	return sLastError.c_str();
}

OCC_API int occ_shape_count(int buffer)
{
	const auto found = sBuffers.find(buffer);
	return found == sBuffers.end() ? 0 : static_cast<int>(found->second.size());
}

// The shape, owned by the buffer until its next read; null when index is out of range.
OCC_API CShapeClass* occ_shape(int buffer, int index)
{
	const auto found = sBuffers.find(buffer);
	if (found == sBuffers.end() || index < 0 || index >= static_cast<int>(found->second.size()))
		return nullptr;
	return found->second[index].get();
}

// The outline and the holes: 1 + the number of holes, 0 for no shape.
OCC_API int occ_loop_count(const CShapeClass* shape)
{
	return shape == nullptr ? 0 : static_cast<int>(shape->loops.size());
}

OCC_API int occ_loop_size(const CShapeClass* shape, int loop)
{
	const Loop* item = LoopAt(shape, loop);
	return item == nullptr ? 0 : static_cast<int>(item->x.size());
}

// Copies at most capacity corners of the loop into x and y; returns how many were copied.
OCC_API int occ_loop_points(const CShapeClass* shape, int loop, double* x, double* y, int capacity)
{
	const Loop* item = LoopAt(shape, loop);
	if (item == nullptr)
		return 0;
	const int count = std::min(capacity, static_cast<int>(item->x.size()));
	for (int i = 0; i < count; ++i)
	{
		x[i] = item->x[i];
		y[i] = item->y[i];
	}
	return count;
}

// A shape can be simplified when one of its loops has a corner to spare (more than 3).
OCC_API int occ_could_simplify(const CShapeClass* shape)
{
	if (shape == nullptr)
		return 0;
	for (const Loop& loop : shape->loops)
		if (loop.x.size() > 3)
			return 1;
	return 0;
}

// borderTolerance is the shortest segment kept, as a fraction of the size (bounding-box diagonal) of the outline;
// angleTolerance the smallest turn (radians) at which a short segment is kept. includeHoles 0 leaves the holes as
// they are. Returns the number of corners dropped.
OCC_API int occ_remove_tiny_segments(CShapeClass* shape, double borderTolerance, double angleTolerance, int includeHoles)
{
	if (shape == nullptr || shape->loops.empty())
		return 0;
	const Loop& outline = shape->loops[0];
	if (outline.x.empty())
		return 0;
	const auto [minX, maxX] = std::minmax_element(outline.x.begin(), outline.x.end());
	const auto [minY, maxY] = std::minmax_element(outline.y.begin(), outline.y.end());
	const double minLength = borderTolerance * std::hypot(*maxX - *minX, *maxY - *minY);
	int removed = 0;
	const size_t loops = includeHoles != 0 ? shape->loops.size() : 1;
	for (size_t i = 0; i < loops; ++i)
		removed += RemoveTinySegments(shape->loops[i], minLength, angleTolerance);
	return removed;
}
