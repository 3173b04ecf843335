/*
 * Turns a list of structural section parts into flat, non-overlapping mesh areas, or returns an
 * error message when that fails. The static Flatten entry builds an instance, which turns solid
 * parts into areas and gathers hole polygons, then runs six stages in order: merging same-material
 * areas, shrinking holes around parts that sit inside them, resolving overlaps between different
 * materials, embedding fully contained areas of another material, merging holes, and finally
 * cutting holes out of areas or attaching them as apertures. Most stages repeat until a pass
 * reports no change, capped at fifty passes. All stages share the instance's cancellation
 * callback, progress object and last error message, which stays null on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using IXRARIX.Core.Engineering;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Utility;

using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data.Flattening;

/// <summary>
/// automatically flattens a shape into areas, returns an error message if failed.
/// </summary>
public class AutoFlattener
{
    /// <summary>
    /// Invoked at nearly every loop step and at each progress report so the caller can interrupt a
    /// long run; a no-op when no callback is given.
    /// </summary>
    readonly Action mCheckForCancel;
    readonly TaskProgress mReportProgress;

    /// <summary>
    /// Null means success; each stage that fails sets it, and the instance Flatten returns true
    /// only while it is still null at the end.
    /// </summary>
    string mLastErrorMsg;


    #region ==================== Flatten ====================

    /// <summary>
    /// Set when every stage ran but no area survived, for example when every solid part lies inside
    /// a hole.
    /// </summary>
    public const string EMPTY_ERROR = "Flattener failed to produce any areas to be meshed";
    /// <summary>
    /// The result is built from either the area list or the error text, so callers get one or the
    /// other; the generic fallback text is used only if a failure left no message.
    /// </summary>
    public static Return<IReadOnlyList<IMeshArea>> Flatten(IReadOnlyList<IStructuralSectionPart> shapes, TaskProgress reportProgress = null, Action checkforCancel = null)
    {
        AutoFlattener aFlattener = new(reportProgress, checkforCancel);

        if (aFlattener.Flatten(shapes, out var flatAreas))
            return flatAreas;

        return aFlattener.mLastErrorMsg ?? "Flattening Failed.";
    }

    private AutoFlattener(TaskProgress reportProgress, Action checkforCancel)
    {
        // Defaults let the rest of the class call the callback and write progress without null
        // checks.
        mCheckForCancel = checkforCancel ?? (() => { });
        mReportProgress = reportProgress ?? new();
    }

    void ReportProgress(string msg)
    {
        // Each progress report doubles as a cancellation point between stages.
        mCheckForCancel();
        msg = "Shape Flattener: " + msg;
        mReportProgress.Cycle = true;   // cycle doesn't matter much, just show the message
        mReportProgress.ProgressMessage = msg;
    }


    /// <summary>
    /// Works on fresh lists built from the parts, so the input parts are only read; flatAreas is
    /// empty unless the hole stage completes.
    /// </summary>
    bool Flatten(IReadOnlyList<IStructuralSectionPart> shapes, out ImmutableList<IMeshArea> flatAreas)
    {
        mLastErrorMsg = null;
        flatAreas = ImmutableList<IMeshArea>.Empty;

        // Shared cap on passes for every repeated stage: with the check after the pass, fifty
        // passes that each report a change are allowed, and a fifty-first pass fails the run
        // whatever it reports.
        const int maxLoops = 50;
        bool changed;

        if(shapes.Any())
        {
            //
            // Collect flattened mesh areas from shape data
            //
            ReportProgress("Creating flattened shape model");
            List<MeshArea> allShapeAreas = CreateMeshAreasFromShapeParts(shapes);
            List<IPolygon3D> allHolePolygons = ExtractHolesFromShapeParts(shapes);

            //
            // Now consolidate areas
            //
            if(allShapeAreas.Count > 0)
            {
                ReportProgress("Task 1 of 6, Merging Shapes of Same Materials");
                int nLoops = 0;
                do
                {
                    // One pass only merges each area against areas already accumulated in that
                    // pass, so chains of touching shapes need several passes; holes left between
                    // merged outlines are appended to allHolePolygons.
                    allShapeAreas = MergeShapeAreas(allShapeAreas, allHolePolygons, out changed);
                    if(++nLoops > maxLoops)
                    {
                        mLastErrorMsg = $"Failed to merge shapes, perhaps very 'close' but not touching?";
                        return false;
                    }
                }
                while(changed);
            }

            //
            // Remove holes that contain a part
            //
            if(allHolePolygons.Count > 0)
            {
                ReportProgress("Task 2 of 6, Reducing Holes with Contained Parts");
                int nLoops = 0;
                do
                {
                    // Unlike the other stages, hitting the cap here ends the loop silently and
                    // flattening carries on with the holes as they stand.
                    allHolePolygons = ReduceHolesForContainedParts(shapes, allHolePolygons, out changed);
                } while(++nLoops <= maxLoops && changed != false);
            }

            //
            // Now that the shape areas are merged as much as possible, 
            // look at removing any composite regions
            //
            if(allShapeAreas.Count > 0)
            {
                ReportProgress("Task 3 of 6, Resolve Composite Overlaps");
                int nLoops = 0;
                do
                {
                    // Runs after merging so that only areas of different materials can still
                    // overlap; holes cut out by the subtraction join allHolePolygons before the
                    // holes are merged.
                    allShapeAreas = RemoveCompositeOverlaps(allShapeAreas, allHolePolygons, out changed);
                    if(++nLoops > maxLoops)
                    {
                        mLastErrorMsg = $"Failed to remove composite overlaps, perhaps embeds inside embeds or holes?";
                        return false;
                    }
                }
                while(changed);
            }

            //
            // Now embed any composite parts
            //
            if(allShapeAreas.Count > 0)
            {
                ReportProgress("Task 4 of 6, Embed Composite Parts");
                int nLoops = 0;
                do
                {

                    // Relies on the previous stage: once partial overlaps are gone, two
                    // different-material areas either do not touch or one fully contains the
                    // other.
                    allShapeAreas = EmbedCompositeShapes(allShapeAreas, allHolePolygons, out changed);
                    if(++nLoops > maxLoops)
                    {
                        mLastErrorMsg = $"Failed to embed composite parts, perhaps embeds inside embeds or holes?";
                        return false;
                    }
                }
                while(changed);
            }

            //
            // Time to deal with the holes!
            //
            var allMeshAreas = new List<MeshArea>();
            // With no areas left, the hole stages are skipped and the result stays empty, which
            // leads to EMPTY_ERROR below.
            if(allShapeAreas.Count > 0)
            {
                // Stays empty when there are no holes, so ProcessHoles then returns the areas
                // unchanged.
                var allHoleApertures = new List<IPolygon3D>();
                if(allHolePolygons.Count > 0)
                {
                    ReportProgress("Task 5 of 6, Merging Holes");
                    int nLoops = 0;
                    do
                    {
                        allHoleApertures = MergeHoles(allHolePolygons, out changed);
                        // Feeds the merged result back so the next pass can merge holes joined
                        // only through a hole made in this pass.
                        allHolePolygons = allHoleApertures;
                        if(++nLoops > maxLoops)
                        {
                            mLastErrorMsg = $"Failed to merge holes, perhaps too complex, try separating parts?";
                            return false;
                        }
                    }
                    while(changed);
                }

                ReportProgress("Task 6 of 6, Assigning and Subtracting Holes");
                // ProcessHoles sets mLastErrorMsg itself when it fails.
                if(!ProcessHoles(allShapeAreas, allHoleApertures, out allMeshAreas))
                    return false;
            }

            flatAreas = allMeshAreas.ToImmutableList<IMeshArea>();

            // An empty list counts as failure even though every stage succeeded.
            if(flatAreas.Count == 0)
                mLastErrorMsg = EMPTY_ERROR;


            // Final check on the whole result: any pair of boundaries that still intersect makes
            // the run fail, and this message replaces any earlier one.
            if(AreasOverlap(flatAreas))
            {
                mLastErrorMsg = "Shape could not be merged (flattened).";
                mLastErrorMsg += " Check your shape for small mis-alignments.";
                mLastErrorMsg += " Also, make sure your shape can be composed of simple polygons";
                mLastErrorMsg += " after merging, see Help file for more information.";
            }
        }
        else
        {
            mLastErrorMsg = "There were no shapes to flatten?";
        }

        // Reached only when no stage returned early, so a failed stage leaves the progress object
        // in its cycling state.
        mReportProgress.ProgressMessage = $"Done flattening shapes";
        mReportProgress.ProgressFraction = 1.0;
        mReportProgress.Cycle = false;

        return mLastErrorMsg == null;
    }



    /// <summary>
    /// Compares every unordered pair once, so the cost grows with the square of the area count; the
    /// first intersecting pair ends the search.
    /// </summary>
    private bool AreasOverlap(IReadOnlyList<IMeshArea> areas)
    {
        for(int ii = 0; ii < areas.Count; ++ii)
        {
            for(int jj = ii + 1; jj < areas.Count; ++jj)
                if(Polygon3DClipper.Default.HaveIntersection(areas[ii].Boundary, areas[jj].Boundary))
                    return true;
        }

        return false;
    }

    /// <summary>
    /// Each hole leaves the holes list in one of three ways: as an aperture, when it lies inside an
    /// area; as a cut, once it has removed area and a later pass finds it touches nothing; or on
    /// the spot, when it sits inside an embed. The outer while restarts the scan until the list is
    /// empty. Apertures are attached only after all cutting is done, so they land on the final
    /// areas.
    /// </summary>
    bool ProcessHoles(List<MeshArea> processAreas, List<IPolygon3D> holes, out List<MeshArea> finalAreas)
    {
        List<IPolygon3D> mergedAreaHoles = new();

        while(holes.Count > 0)
        {
            for(int ii = 0; ii < holes.Count; ++ii)
            {
                mCheckForCancel();

                IPolygon3D holePoly = holes[ii];
                bool wasSubtracted = true;

                // These are the mesh areas that were modified by subtracting the holes and need removed from processAreas
                List<MeshArea> mergedAreaClear = new();

                // Determine which mesh areas need a hole applied
                for(int jj = 0; jj < processAreas.Count; ++jj)
                {
                    mCheckForCancel();

                    MeshArea checkArea = processAreas[jj];

                    // When the hole lies entirely inside an embedded area, the embed consumes it:
                    // wasSubtracted stays true, so the hole is dropped below without touching the
                    // outer area.
                    if(checkArea.EmbeddedAreas.Count() > 0 && ProcessHoleForEmbeds(checkArea, holePoly))
                    {
                        Debugging.AssertCondition(wasSubtracted, "hole problem?");
                        break;
                    }

                    // Hole inside the area's outline: it cannot be cut away, so it is kept as an
                    // aperture of that area.
                    if(Polygon3DClipper.Default.IsPolygonContained(checkArea.Boundary, holePoly, false))
                    {
                        // The hole was not subtracted from a compound area, add it to a list of aperture holes
                        if(checkArea.OverlapsEmbedOrHole(holePoly))
                        {
                            // if true, the hole area overlaps an embedded material or a hole which implies the embedded is a new hole
                            mLastErrorMsg = "Embedded materials cannot contain holes.";
                            finalAreas = null;
                            return false;
                        }

                        mergedAreaHoles.Add(holePoly);
                        // Removing while the index loop runs shifts later holes down; the
                        // enclosing while loop rescans, so a skipped hole is still handled.
                        holes.Remove(holePoly);
                        wasSubtracted = false;

                        // go to the next hole
                        break;
                    }
                    else if(Polygon3DClipper.Default.IsPolygonContained(holePoly, checkArea.Boundary, false))
                    {// The check area is contained in the hole area
                        // Remove the area from the processAreas list

                        mergedAreaClear.Add(checkArea);
                    }
                    else if(MeaningfulSubtract(checkArea.Boundary, holePoly, out var results))
                    {
                        // add new areas to the process list
                        mCheckForCancel();
                        // Pieces are appended to processAreas, so the same jj loop visits them
                        // against this hole too. Only counter-clockwise pieces become areas;
                        // clockwise ones, which this class treats elsewhere as holes, are dropped
                        // here.
                        foreach(IPolygon3D poly in results)
                        {
                            mCheckForCancel();

                            if(poly.HasClockwiseOrdering == false)
                            {
                                MeshArea newArea = new(checkArea.OwnerID, checkArea.Name, poly, checkArea.Material, checkArea.Thickness);
                                TransferEmbedsFromArea(checkArea, newArea);
                                processAreas.Add(newArea);
                            }
                        }

                        // The hole stays in the list after cutting; on a later scan it no longer
                        // meets any area and is then removed as unused.
                        wasSubtracted = false;

                        // this was modified to remove the original area when outside this loop
                        mergedAreaClear.Add(checkArea);
                    }
                }

                // clear unmerged areas
                foreach(MeshArea m in mergedAreaClear)
                {
                    // Deferred until the scan over processAreas ends so the indices used above
                    // stay valid.
                    processAreas.Remove(m);
                }

                // done
                if(wasSubtracted)
                {
                    // the hole area was not utilized, and had no parent area splits, it should be removed from holes
                    // we don't add it to the merged area list, that way if there are no parent areas left, the hole is removed!!!
                    holes.Remove(holePoly);
                    // Leaves the for loop because the list just shrank; the while loop starts the
                    // scan again from the first hole.
                    break;
                }
            }
        }


        // Each aperture goes to the first remaining area whose boundary contains it; one that no
        // area contains is dropped.
        for(int ii = 0; ii < mergedAreaHoles.Count; ++ii)
        {
            mCheckForCancel();

            IPolygon3D poly = mergedAreaHoles[ii];
            for(int jj = 0; jj < processAreas.Count; ++jj)
            {
                mCheckForCancel();

                MeshArea checkArea = processAreas[jj];
                if(Polygon3DClipper.Default.IsPolygonContained(checkArea.Boundary, poly, false))
                {
                    checkArea.AddHole(poly);
                    break;
                }
            }
        }

        finalAreas = processAreas;

        return true;
    }


    /// <summary>
    /// Only embeds that lie within the new area's boundary are copied, as new objects; an embed
    /// that falls in another piece, or crosses the cut, is not carried over.
    /// </summary>
    void TransferEmbedsFromArea(MeshArea area, MeshArea newArea)
    {
        foreach(var embedded in area.EmbeddedAreas)
        {
            if(Polygon3DClipper.Default.IsPolygonContained(newArea.Boundary, embedded.Boundary, true))
                newArea.AddEmbed(new SubMeshArea(embedded.Boundary, embedded.OwnerID, embedded.Name, embedded.Material, embedded.Thickness, true), true, false);
        }
    }

    /// <summary>
    /// Applies the hole to the area's embeds: an embed inside the hole is removed, and an embed the
    /// hole crosses is replaced by its counter-clockwise pieces. Returns true only when the hole
    /// lies within an embed, meaning the hole is used up; false lets the caller go on to test the
    /// area's outer boundary.
    /// </summary>
    bool ProcessHoleForEmbeds(MeshArea area, IPolygon3D hole)
    {
        if(area.EmbeddedAreas.Count() > 0)
        {
            List<ISubMeshArea> removeEmbed = new();
            List<SubMeshArea> addEmbed = new();

            foreach(var sma in area.EmbeddedAreas)
            {
                if(Polygon3DClipper.Default.IsPolygonContained(sma.Boundary, hole, true))
                {
                    // Returning here discards any embed changes gathered earlier in this loop.
                    return true; // true means hole is not to be processed further
                }
                else if(Polygon3DClipper.Default.IsPolygonContained(hole, sma.Boundary, true))
                {
                    removeEmbed.Add(sma);
                }
                else if(Polygon3DClipper.Default.HaveIntersection(sma.Boundary, hole) && Polygon3DClipper.Default.Subtract(sma.Boundary, hole, out var results))
                {
                    removeEmbed.Add(sma);
                    mCheckForCancel();
                    foreach(IPolygon3D poly in results)
                    {
                        mCheckForCancel();

                        if(poly.HasClockwiseOrdering == false)
                        {
                            SubMeshArea newEmbed = new(poly, sma.OwnerID, sma.Name, sma.Material, sma.Thickness, true);
                            addEmbed.Add(newEmbed);
                        }
                    }
                }
            }

            // Removals and additions wait until enumeration ends so the embed collection is not
            // changed while it is being walked.
            foreach(var sma in removeEmbed)
            {
                area.RemoveEmbed(sma);
            }

            foreach(var sma in addEmbed)
            {
                area.AddEmbed(sma, true, false);
            }
        }

        return false;
    }


    /// <summary>
    /// Removes Areas from each other if their meshed material properties differ.  
    /// The area with the weaker material will be removed from the area with stronger material and added to the 'areas' list.
    /// Areas that fully contain one another are left alone.
    /// </summary>
    /// <param name="areas">areas to resolve</param>
    /// <param name="allHolePolygons">receives any holes produced by the subtraction</param>
    /// <param name="changed">true if any overlap was resolved</param>
    /// <returns>the resolved areas</returns>
    List<MeshArea> RemoveCompositeOverlaps(List<MeshArea> areas, List<IPolygon3D> allHolePolygons, out bool changed)
    {
        // Nulls written into the input list mark areas already replaced in this pass; both loops
        // skip them.
        changed = false;
        List<MeshArea> newShapeAreas = new();

        for(int ii = 0; ii < areas.Count; ++ii)
        {
            mCheckForCancel();

            MeshArea area1 = areas[ii];
            if(area1 == null)
                continue;

            for(int jj = ii + 1; jj < areas.Count; ++jj)
            {
                mCheckForCancel();

                MeshArea area2 = areas[jj];
                if(area2 == null || IsSameMaterial(area1, area2))
                    continue;

                if(Polygon3DClipper.Default.IsPolygonContained(area1.Boundary, area2.Boundary, false))
                    continue;

                if(Polygon3DClipper.Default.IsPolygonContained(area2.Boundary, area1.Boundary, false))
                    continue;

                // Reached only when neither boundary contains the other, so a meaningful
                // subtraction means the two outlines partly overlap.
                if(MeaningfulSubtract(area1.Boundary, area2.Boundary, out _))
                {
                    // these materials overlap each other!
                    // we have to remove the sub region from the overlapping
                    // material and add it to the areas list
                    changed = true;

                    // The stronger material keeps the shared region. For example, with E of 29000
                    // against 10000, area1 wins and area2 is replaced by its pieces outside area1.
                    // If the subtraction fails, the area is kept whole, yet changed is still set,
                    // so the next pass tries again.
                    if(IsGreaterMaterial(area1, area2))
                    {
                        // area1 passed down most the material
                        if(AreaSubtract(area2, area1, newShapeAreas, allHolePolygons))
                            areas[jj] = null;
                    }
                    else
                    {
                        // area2 passed down most the material
                        if(AreaSubtract(area1, area2, newShapeAreas, allHolePolygons))
                        {
                            // area1 has been replaced by its pieces, which were already added to
                            // newShapeAreas, so it is neither compared further nor added again.
                            area1 = null;
                            break;
                        }
                    }
                }
            }

            if(area1 != null)
                newShapeAreas.Add(area1);
        }

        mCheckForCancel();
        return newShapeAreas;
    }



    /// <summary>
    /// Moves each area of a different material that lies wholly inside another into the container's
    /// embeds, together with the embeds it already holds. Same-material pairs are skipped because
    /// merging has already joined them.
    /// </summary>
    List<MeshArea> EmbedCompositeShapes(List<MeshArea> areas, List<IPolygon3D> allHolePolygons, out bool changed)
    {
        changed = false;
        List<MeshArea> newShapeAreas = new();

        for(int ii = 0; ii < areas.Count; ++ii)
        {
            mCheckForCancel();

            MeshArea area1 = areas[ii];
            if(area1 == null)
                continue;

            for(int jj = ii + 1; jj < areas.Count; ++jj)
            {
                mCheckForCancel();

                MeshArea area2 = areas[jj];
                if(area2 == null || IsSameMaterial(area1, area2))
                    continue;

                if(Polygon3DClipper.Default.IsPolygonContained(area1.Boundary, area2.Boundary, false))
                {
                    // Area 2 is contained within area 1, it needs to be embedded in the area! 

                    changed = true;
                    // Writing null into the input list keeps area2 out of later comparisons and
                    // out of the output of this pass.
                    AddEmbed(area1, area2);

                    // remove the area from the list!
                    areas[jj] = null;
                }
                else if(Polygon3DClipper.Default.IsPolygonContained(area2.Boundary, area1.Boundary, false))
                {
                    // Area 1 is contained within area 2, it needs to be embedded in the area!

                    changed = true;
                    AddEmbed(area2, area1);

                    // do not add the area
                    area1 = null;
                    break;
                }
            }

            if(area1 != null)
                newShapeAreas.Add(area1);
        }

        mCheckForCancel();
        return newShapeAreas;
    }

    /// <summary>
    /// The embeds the sub already holds go to the parent with it, nested inside its own.
    /// </summary>
    private void AddEmbed(MeshArea parent, MeshArea sub)
    {
        parent.AddEmbed(new(sub.Boundary, sub.OwnerID, sub.Name, sub.Material, sub.Thickness, true), true, false);
        TransferEmbedsFromArea(sub, parent);
    }



    /// <summary>
    /// Subtract the second polygon from the first
    /// </summary>
    /// <param name="area1">area to subtract from</param>
    /// <param name="area2">area to subtract</param>
    /// <param name="areaList">receives the resulting areas</param>
    /// <param name="holeList">receives the resulting holes</param>
    /// <returns>
    /// true if the subtraction succeeded and its results were added to the provided lists
    /// </returns>
    bool AreaSubtract(MeshArea area1, MeshArea area2, List<MeshArea> areaList, List<IPolygon3D> holeList)
    {
        // Pieces inherit area1's owner, name, material and thickness. When the clipper fails,
        // neither list is touched and false is returned, so the caller keeps area1 whole.
        if(Polygon3DClipper.Default.Subtract(area1.Boundary, area2.Boundary, out var results))
        {
            foreach(var result in results)
            {
                if(result.HasClockwiseOrdering)
                {
                    holeList.Add(result);
                }
                else
                {
                    MeshArea newArea = new(area1.OwnerID, area1.Name, result, area1.Material, area1.Thickness);
                    areaList.Add(newArea);
                }
            }

            return true;
        }

        return false;
    }



    /// <summary>
    /// Ranks by elastic modulus first, using a strict comparison, and falls back to minimum yield
    /// only when the moduli count as equal. For example, both at E = 29000 with FyMin 50 against 36
    /// returns true. A full tie returns false, so area1 is then the one cut.
    /// </summary>
    bool IsGreaterMaterial(MeshArea area1, MeshArea area2)
    {
        if(area1.Material.E > area2.Material.E)
            return true;

        if(DoubleUtility.EngineeringEquals(area1.Material.E, area2.Material.E) && area1.Material.FyMin() > area2.Material.FyMin())
            return true;

        return false;
    }



    /// <summary>
    /// Each input area is tried against the areas gathered so far in this pass, and a merged result
    /// is appended but not tried again until the next pass. For example, with A and C apart and B
    /// bridging them, the pass keeps A, keeps C, then merges B with A into AB. AB and C are only
    /// joined on the following pass.
    /// </summary>
    List<MeshArea> MergeShapeAreas(List<MeshArea> allShapeAreas, List<IPolygon3D> allHolePolygons, out bool changed)
    {
        changed = false;
        List<MeshArea> newShapeAreas = new();
        // One buffer is passed by reference to every Merge call and is filled by each success.
        List<Polygon3D> results = null;

        for(int ii = 0, nAreas = allShapeAreas.Count(); ii < nAreas; ++ii)
        {
            MeshArea area = allShapeAreas[ii];

            for(int jj = 0; jj < newShapeAreas.Count; ++jj)
            {
                mCheckForCancel();

                MeshArea existingArea = newShapeAreas[jj];
                // Skips a pairing of an area with itself, which can only happen if the same
                // instance occurs twice in the input.
                if(Object.ReferenceEquals(area, existingArea))
                    continue;

                if(IsSameMaterial(area, existingArea) == false)
                    continue;

                if(Polygon3DClipper.Default.Merge(area.Boundary, existingArea.Boundary, ref results, true))
                {
                    foreach(var polygon in results)
                    {
                        mCheckForCancel();
                        changed = true;

                        if(polygon.HasClockwiseOrdering)
                        {
                            allHolePolygons.Add(polygon);
                        }
                        else
                        {
                            Debugging.AssertObject(area, "assumption wrong: merger can result in only one outer boundary");
                            MeshArea newArea = new(area.OwnerID, area.Name, polygon, area.Material, area.Thickness);
                            newShapeAreas.Add(newArea);
                        }
                    }

                    area = null;
                    // The merged outline replaces both inputs, so the old area is dropped and the
                    // current one is not added after the loop.
                    newShapeAreas.Remove(existingArea);
                    break;
                }
            }

            if(area != null)
                newShapeAreas.Add(area);
        }

        mCheckForCancel();
        return newShapeAreas;
    }




    /// <summary>
    /// A part contributes one area per geometry, all sharing its ID, name and material. The
    /// thickness is always 1.0 here. Holes inside a geometry are ignored here and gathered by
    /// ExtractHolesFromShapeParts.
    /// </summary>
    List<MeshArea> CreateMeshAreasFromShapeParts(IEnumerable<IStructuralSectionPart> shapes)
    {
        List<MeshArea> allShapeAreas = new();

        foreach(IStructuralSectionPart part in shapes)
        {
            foreach(IGeometryPart geometry in part.Geometry)
            {
                if(part.IsAHole == false)
                {
                    double thickness = 1.0;

                    MeshArea meshArea = new(part.ID, part.Name, geometry.Boundary, part.Material, thickness);
                    allShapeAreas.Add(meshArea);
                }
            }
        }

        return allShapeAreas;
    }

    /// <summary>
    /// Hole parts contribute their outer boundaries; solid parts contribute their inner holes.
    /// Every polygon is wrapped in a new Polygon3D.
    /// </summary>
    List<IPolygon3D> ExtractHolesFromShapeParts(IEnumerable<IStructuralSectionPart> shapes)
    {
        List<IPolygon3D> allHolePolygons = new();

        foreach(IStructuralSectionPart part in shapes)
        {
            foreach(IGeometryPart geometry in part.Geometry)
            {
                if(part.IsAHole)
                {
                    Debugging.AssertCondition(geometry.Holes.Any() == false, "holes cannot contain other holes!");
                    allHolePolygons.Add(new Polygon3D(geometry.Boundary));
                }
                else
                {
                    foreach(var hole in geometry.Holes)
                        allHolePolygons.Add(new Polygon3D(hole));
                }
            }
        }

        return allHolePolygons;
    }



    /// <summary>
    /// Replaces a hole with what is left after subtracting a solid part, but only when that part
    /// lies inside the hole. Only the first geometry of each solid part is tested.
    /// </summary>
    List<IPolygon3D> ReduceHolesForContainedParts(IEnumerable<IStructuralSectionPart> shapes, List<IPolygon3D> holes, out bool changed)
    {
        List<IPolygon3D> unchangedHoles = new();
        List<IPolygon3D> changedHoles = new();
        changed = false;

        foreach(IPolygon3D hole in holes)
        {
            bool holeChanged = true;

            foreach(IStructuralSectionPart part in shapes.Where(p => !p.IsAHole))
            {
                mCheckForCancel();

                IPolygon3D boundary = part.Geometry.First().Boundary;
                List<Polygon3D> results = new();
                if(MeaningfulSubtract(hole, boundary, out results))
                {
                    // Compares the area removed from the hole with the part's own area, within 0.1
                    // percent of the part's area. For example, a hole of 100 with a part of 20
                    // wholly inside leaves 80, a difference of 20, so it matches. A part
                    // straddling the edge with 8 inside leaves 92, a difference of 8, so the hole
                    // is kept.
                    var areaDiff = hole.Area - results.Sum(x => x.Area);
                    var tol = 0.001 * boundary.Area;
                    if(Core.Utility.DoubleUtility.EqualsWithTolerance(areaDiff, boundary.Area, tol))
                    {
                        changed = true;
                        holeChanged = false;
                        // Each matching part subtracts from the original hole, so a hole holding
                        // several parts adds one result set per part in the same pass.
                        changedHoles.Add(hole);

                        foreach(var p in results)
                        {
                            unchangedHoles.Add(p);
                        }
                    }
                }
            }

            if(holeChanged)
            {
                unchangedHoles.Add(hole);
            }
        }

        // Strips replaced holes from the output in case an identical instance was added to it.
        foreach(IPolygon3D hole in changedHoles)
        {
            unchangedHoles.Remove(hole);
        }

        return unchangedHoles;
    }



    /// <summary>
    /// Single pass in the style of MergeShapeAreas: each hole is merged into the first gathered
    /// hole it joins, and further joins wait for the next pass. Clockwise polygons from a merge are
    /// dropped, so only outer outlines of merged holes are kept.
    /// </summary>
    List<IPolygon3D> MergeHoles(List<IPolygon3D> allHoles, out bool changed)
    {
        changed = false;
        List<IPolygon3D> mergedHoles = new();
        List<Polygon3D> results = null;

        for(int ii = 0, nHoles = allHoles.Count(); ii < nHoles; ++ii)
        {
            IPolygon3D hole = allHoles[ii];

            for(int jj = 0; jj < mergedHoles.Count; ++jj)
            {
                mCheckForCancel();

                IPolygon3D existingPoly = mergedHoles[jj];
                if(object.ReferenceEquals(hole, existingPoly))
                    continue;

                if(Polygon3DClipper.Default.Merge(hole, existingPoly, ref results, true))
                {
                    changed = true;

                    foreach(IPolygon3D poly in results)
                    {
                        mCheckForCancel();

                        if(poly.HasClockwiseOrdering == false)
                            mergedHoles.Add(poly);
                    }

                    hole = null;
                    mergedHoles.Remove(existingPoly);
                    break;
                }
            }

            if(hole != null)
                mergedHoles.Add(hole);
        }

        mCheckForCancel();
        return mergedHoles;
    }


    /// <summary>
    /// True only when the subtraction succeeds and changes a. For example, when b lies apart from
    /// a, the clipper returns a single polygon in a's place, and this returns false.
    /// </summary>
    static bool MeaningfulSubtract(IPolygon3D a, IPolygon3D b, out List<Polygon3D> results)
    {
        return Polygon3DClipper.Default.Subtract(a, b, out results) && !(results.Count == 1 && results[0].IsSameLocation(a));
    }

    /// <summary>
    /// Two areas are treated as one material when E, Nu and minimum yield all compare equal. This
    /// test decides whether areas are merged or handled as a composite.
    /// </summary>
    internal static bool IsSameMaterial(IMeshArea area1, IMeshArea area2)
    {
        Debugging.AssertObject(area1, $"area1 sent to ShapeFlattener.{nameof(IsSameMaterial)}");
        Debugging.AssertObject(area2, $"area1 sent to ShapeFlattener.{nameof(IsSameMaterial)}");

        var m1 = area1.Material;
        var m2 = area2.Material;

        // somewhat weak, but should be good enogh
        return
            DoubleUtility.Equals(m1.E, m2.E) &&
            DoubleUtility.Equals(m1.Nu, m2.Nu) &&
            DoubleUtility.Equals(m1.FyMin(), m2.FyMin());
    }
    #endregion
}
