/*
 * Turns a set of structural section parts into a list of mesh areas, each holding a material
 * boundary plus its holes and embedded sub-areas, and checks that no two boundaries intersect. The
 * static Flatten builds a private instance that holds the cancel callback, the progress object and
 * the last error message, then runs the instance Flatten. That method builds solid areas and hole
 * polygons from the parts, then runs six stages in order: merge same-material areas, shrink holes
 * around parts inside them, cut lesser materials out of partial overlaps, embed contained areas,
 * merge holes, and apply the holes. Each stage except the last repeats until a pass reports no
 * change, with a pass cap. Any stage can set mLastErrorMsg, and success means that field is still
 * null at the end.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Engineering;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.ShapeBuilder.Data.Model;
using System;

namespace IXRARIX.ShapeBuilder.Data.Flattening
{
    /// <summary>
    /// Instances are only made by the static Flatten, one per call, so the error message and
    /// progress state never carry over between calls.
    /// </summary>
    public class AutoFlattener
    {
        #region Publics

        /// <summary>
        /// Returns either the flattened areas or an error string, relying on the language's
        /// implicit conversions into Return from the list and from a string.
        /// </summary>
        public static Return<IReadOnlyList<IMeshArea>> Flatten(
            IReadOnlyList<IStructuralSectionPart> shapes,
            TaskProgress reportProgress = null,
            Action checkforCancel = null
        )
        {
            AutoFlattener flattener = new AutoFlattener(reportProgress, checkforCancel);
            ImmutableList<IMeshArea> flatAreas;
            // On failure the out list may be empty or partly built; only the error text reaches
            // the caller.
            if (flattener.Flatten(shapes, out flatAreas))
            {
                return flatAreas;
            }
            else
            {
                return flattener.mLastErrorMsg ?? "Flattening Failed.";
            }
        }

        /// <summary>
        /// Public; the same text is stored as the error when the pipeline ends with no areas, so a
        /// caller can compare the returned message against it.
        /// </summary>
        public const string EMPTY_ERROR = "Flattener failed to produce any areas to be meshed";

        #endregion
        #region Privates

        AutoFlattener(TaskProgress reportProgress, Action checkforCancel)
        {
            // A null callback becomes a no-op, so every mCheckForCancel call below can run without
            // a null check.
            mCheckForCancel = checkforCancel ?? delegate { };
            // A fresh TaskProgress is used when none is given, so progress writes always have a
            // target.
            mReportProgress = reportProgress ?? new TaskProgress();
        }

        void ReportProgress(string msg)
        {
            // Since the callback returns nothing, it can only stop flattening by throwing; it is
            // called here and throughout the loops below.
            mCheckForCancel();
            msg = "Shape Flattener: " + msg;
            mReportProgress.Cycle = true;
            mReportProgress.ProgressMessage = msg;
        }

        bool Flatten(IReadOnlyList<IStructuralSectionPart> shapes, out ImmutableList<IMeshArea> flatAreas)
        {
            // Cleared first because the final result is decided solely by whether this is still
            // null.
            mLastErrorMsg = null;
            flatAreas = ImmutableList<IMeshArea>.Empty;
            if (shapes.Any())
            {
                // Convert the shapes into MeshAreas.
                ReportProgress("Creating flattened shape model");
                // Hole shapes and the holes inside solid parts go into a separate polygon list;
                // the later stages add to that list as their clipping produces clockwise pieces.
                var allShapeAreas = CreateMeshAreasFromShapeParts(shapes);
                var allHolePolygons = ExtractHolesFromShapeParts(shapes);


                // maxCnt caps each repeat loop: with the check after ++loopCnt, a stage fails as
                // soon as a 51st pass has run, even if that pass made no change.
                int loopCnt, maxCnt = 50;

                // After generating all the mesh areas, merge all "same material sections",
                // adding the outline holes to the allHolePolygons list
                bool changed;
                if (allShapeAreas.Count > 0)
                {
                    ReportProgress("Task 1 of 6, Merging Shapes of Same Materials");
                    loopCnt = 0;
                    do
                    {
                        // Besides returning the new area list, this call appends clockwise merge
                        // results to allHolePolygons, so holes grow while shapes merge.
                        allShapeAreas = MergeShapeAreas(allShapeAreas, allHolePolygons, out changed);
                        if (++loopCnt > maxCnt)
                        {
                            mLastErrorMsg = "Failed to merge shapes, perhaps very 'close' but not touching?";
                            return false;
                        }
                    } while (changed);
                }

                // Remove any holes that are contained in other holes?
                if (allHolePolygons.Count > 0)
                {
                    ReportProgress("Task 2 of 6, Reducing Holes with Contained Parts");
                    loopCnt = 0;
                    do
                    {
                        // Unlike the other stages, hitting the cap here is not an error: the loop
                        // stops after the 51st pass and keeps whatever holes that pass returned.
                        allHolePolygons = ReduceHolesForContainedParts(shapes, allHolePolygons, out changed);
                    } while (++loopCnt <= maxCnt && changed);
                }

                // Remove any overlaps
                if(allShapeAreas.Count > 0)
                {
                    ReportProgress("Task 3 of 6, Resolve Composite Overlaps");
                    loopCnt = 0;
                    do
                    {
                        // Different-material areas that partly overlap are trimmed so the stiffer
                        // material keeps the shared region; clockwise leftovers are added to the
                        // hole list.
                        allShapeAreas = RemoveCompositeOverlaps(allShapeAreas, allHolePolygons, out changed);
                        if (++loopCnt > maxCnt)
                        {
                            mLastErrorMsg = "Failed to remove composite overlaps, perhaps embeds inside embeds or holes?";
                            return false;
                        }
                    } while (changed);
                }

                // Add any embeds
                if (allShapeAreas.Count > 0)
                {
                    ReportProgress("Task 4 of 6, Embed Composite Parts");
                    loopCnt = 0;
                    do
                    {
                        // Runs after overlaps are resolved, so by now two different-material areas
                        // either do not touch or one wholly contains the other.
                        allShapeAreas = EmbedCompositeShapes(allShapeAreas, allHolePolygons, out changed);
                        if (++loopCnt > maxCnt)
                        {
                            mLastErrorMsg = "Failed to embed composite parts, perhaps embeds inside embeds or holes?";
                            return false;
                        }
                    } while (changed);
                }

                // Prepare or MeshArea holes
                var finalAreas = new List<MeshArea>();
                if (allShapeAreas.Count > 0)
                {
                    // Merge Any Holes, create a loop protection, could bomb...
                    var allMergedHolePolygon = new List<IPolygon3D>();
                    if (allHolePolygons.Count > 0)
                    {
                        ReportProgress("Task 5 of 6, Merging Holes");
                        loopCnt = 0;
                        do
                        {
                            allMergedHolePolygon = MergeHoles(allHolePolygons, out changed);
                            // The merged list replaces the input so the next pass merges the
                            // results of this one.
                            allHolePolygons = allMergedHolePolygon;
                            if (++loopCnt > maxCnt)
                            {
                                mLastErrorMsg = "Failed to merge holes, perhaps too complex, try separating parts?";
                                return false;
                            }
                        } while (changed);
                    }

                    // Add Holes To AutoMeshAreas from AllHolePolygons
                    // Any hole that touches a boundary is not added and that boundary, subtracted
                    ReportProgress("Task 6 of 6, Assigning and Subtracting Holes");
                    // ProcessHoles reshapes allShapeAreas in place and hands the same list back as
                    // finalAreas.
                    if (!ProcessHoles(allShapeAreas, allMergedHolePolygon, out finalAreas))
                    {
                        return false;
                    }
                }

                // Any areas with overlaps and couldn't be fixed automatically
                // are tossed and hopeful the user will make the proper change
                flatAreas = finalAreas.ToImmutableList<IMeshArea>();
                if (flatAreas.Count == 0)
                {
                    mLastErrorMsg = EMPTY_ERROR;
                }
                // A final pairwise check; when there are no areas it finds no pairs and leaves
                // EMPTY_ERROR in place.
                if (AreasOverlap(flatAreas))
                {
                    // error getting areas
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
            // Reached on every path except the early returns, which leave progress as the last
            // ReportProgress set it.
            mReportProgress.ProgressMessage = "Done flattening shapes";
            mReportProgress.ProgressFraction = 1.0;
            mReportProgress.Cycle = false;
            // When an overlap is found, flatAreas is still filled in, but the false result makes
            // the caller report the message instead.
            return mLastErrorMsg == null;
        }

        /// <summary>
        /// Tests each unordered pair once, so n areas cost n(n-1)/2 intersection tests, for example
        /// 10 tests for 5 areas.
        /// </summary>
        bool AreasOverlap(IReadOnlyList<IMeshArea> areas)
        {
            for (int ix = 0; ix < areas.Count; ++ix)
            {
                for (int iy = ix + 1; iy < areas.Count; ++iy)
                {
                    if (Polygon3DClipper.Default.HaveIntersection(areas[ix].Boundary, areas[iy].Boundary))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Applies each hole to the areas: a hole that lies wholly inside an area is set aside and
        /// attached later, areas wholly inside a hole are dropped, areas the hole partly covers are
        /// replaced by their counter-clockwise pieces, and a hole lying inside an embed is dropped.
        /// The while loop restarts the scan from the first hole after each removal made by the
        /// wasAdded branch, until no holes remain.
        /// </summary>
        bool ProcessHoles(List<MeshArea> processAreas, List<IPolygon3D> holes, out List<MeshArea> finalAreas)
        {
            // For now, let the orphan holes be those
            List<IPolygon3D> orphanedHolePolygons = new List<IPolygon3D>();
            while (holes.Count > 0)
            {
                for (int iHole = 0; iHole < holes.Count; ++iHole)
                {
                    mCheckForCancel();
                    var hole = holes[iHole];
                    // Stays true only while the hole has neither become an orphan nor cut an area;
                    // such a hole is removed below without being attached to anything.
                    bool wasAdded = true;
                    List<MeshArea> changedAreas = new List<MeshArea>();
                    for (int ixArea = 0; ixArea < processAreas.Count; ++ixArea)
                    {
                        mCheckForCancel();
                        var area = processAreas[ixArea];
                        // A true result means the hole lies wholly inside an embed and has no
                        // effect, so the area loop stops; a false result may still have split or
                        // removed this area's embeds.
                        if (area.EmbeddedAreas.Count() > 0 && ProcessHoleForEmbeds(area, hole))
                        {
                            Debugging.AssertCondition(wasAdded, "hole problem?");
                            break;
                        }
                        // A hole inside the boundary is set aside rather than attached now,
                        // because other holes may still reshape this area.
                        if (Polygon3DClipper.Default.IsPolygonContained(area.Boundary, hole))
                        {
                            // make sure that it doesn't overlap an embed or hole
                            if (area.OverlapsEmbedOrHole(hole))
                            {
                                mLastErrorMsg = "Embedded materials cannot contain holes.";
                                finalAreas = null;
                                return false;
                            }
                            orphanedHolePolygons.Add(hole);
                            holes.Remove(hole);
                            wasAdded = false;
                            break;
                        }
                        // The area lies wholly inside the hole, so it is dropped entirely.
                        if (Polygon3DClipper.Default.IsPolygonContained(hole, area.Boundary))
                        {
                            changedAreas.Add(area);
                        }
                        else
                        {
                            List<Polygon3D> clipResults;
                            // New pieces are appended to processAreas, so this same loop goes on
                            // to test them against the hole.
                            if (MeaningfulSubtract(area.Boundary, hole, out clipResults))
                            {
                                mCheckForCancel();
                                foreach (IPolygon3D poly in clipResults)
                                {
                                    mCheckForCancel();
                                    // Only counter-clockwise pieces become areas; clockwise pieces
                                    // are not kept.
                                    if (!poly.HasClockwiseOrdering)
                                    {
                                        MeshArea newArea = new MeshArea(area.OwnerID, area.Name, poly, 
                                            area.Material, area.Thickness);
                                        TransferEmbedsFromArea(area, newArea);
                                        processAreas.Add(newArea);
                                    }
                                }
                                wasAdded = false;
                                // A hole that cut an area stays in the list and is tested again on
                                // a later pass against the reshaped areas.
                                changedAreas.Add(area);
                            }
                        }
                    }
                    // replace changed areas
                    foreach (var area in changedAreas)
                    {
                        processAreas.Remove(area);
                    }
                    if (wasAdded)
                    {
                        holes.Remove(hole);
                        break;
                    }
                }
            }
            // holes that made it here are 'orphans' and need to be attributed to
            // area that contains or joins it
            for (int ixOrhpan = 0; ixOrhpan < orphanedHolePolygons.Count; ++ixOrhpan)
            {
                mCheckForCancel();
                IPolygon3D hole = orphanedHolePolygons[ixOrhpan];
                for (int ixArea = 0; ixArea < processAreas.Count; ++ixArea)
                {
                    mCheckForCancel();
                    MeshArea area = processAreas[ixArea];
                    if (Polygon3DClipper.Default.IsPolygonContained(area.Boundary, hole))
                    {
                        area.AddHole(hole);
                        break;
                    }
                }
            }
            finalAreas = processAreas;
            return true;
        }

        /// <summary>
        /// Copies only the embeds that lie wholly within the new boundary; embeds crossing it are
        /// not carried over.
        /// </summary>
        void TransferEmbedsFromArea(MeshArea area, MeshArea newArea)
        {
            foreach (var embed in area.EmbeddedAreas)
            {
                if (Polygon3DClipper.Default.IsPolygonContained(newArea.Boundary, embed.Boundary, true))
                {
                    newArea.AddEmbed(new SubMeshArea(embed.Boundary
                        , embed.OwnerID, embed.Name, embed.Material, embed.Thickness), true, false);
                }
            }
        }

        /// <summary>
        /// Returns true only when the hole lies inside one embed; in that case it returns before
        /// any queued removals or additions are applied, so no embed changes. Otherwise embeds
        /// inside the hole are removed, crossing embeds are replaced by their counter-clockwise
        /// pieces minus the hole, and it returns false.
        /// </summary>
        bool ProcessHoleForEmbeds(MeshArea area, IPolygon3D hole)
        {
            if (area.EmbeddedAreas.Count() > 0)
            {
                List<ISubMeshArea> removeEmbeds = new List<ISubMeshArea>();
                List<SubMeshArea> newEmbeds = new List<SubMeshArea>();
                foreach (var embed in area.EmbeddedAreas)
                {
                    if (Polygon3DClipper.Default.IsPolygonContained(embed.Boundary, hole, true))
                    {
                        // hole in embed => of no consequence
                        return true;
                    }
                    if (Polygon3DClipper.Default.IsPolygonContained(hole, embed.Boundary, true))
                    {
                        // embeds in hole intersect => remove
                        removeEmbeds.Add(embed);
                    }
                    else if (Polygon3DClipper.Default.HaveIntersection(embed.Boundary, hole))
                    {
                        // some cross over => split
                        List<Polygon3D> subClipResults;
                        if (Polygon3DClipper.Default.Subtract(embed.Boundary, hole, out subClipResults))
                        {
                            removeEmbeds.Add(embed);
                            mCheckForCancel();
                            foreach (var embedPoly in subClipResults)
                            {
                                mCheckForCancel();
                                if (!embedPoly.HasClockwiseOrdering)
                                {
                                    SubMeshArea newEmbed = new SubMeshArea(embedPoly
                                        , embed.OwnerID, embed.Name, embed.Material, embed.Thickness);
                                    newEmbeds.Add(newEmbed);
                                }
                            }
                        }
                    }
                }
                // process areas that changed
                foreach (var embed in removeEmbeds)
                {
                    area.RemoveEmbed(embed);
                }
                foreach (var embed in newEmbeds)
                {
                    area.AddEmbed(embed, true, false);
                }
            }
            return false;
        }

        /// <summary>
        /// For each pair of different-material areas that partly overlap, the lesser material loses
        /// the shared region, as ranked by IsGreaterMaterial. Areas that are consumed are nulled in
        /// the input list so later pairs skip them. Pieces added to areaResults during a pass are
        /// not compared again until the next pass, which changed=true triggers.
        /// </summary>
        List<MeshArea> RemoveCompositeOverlaps(List<MeshArea> areas, List<IPolygon3D> allHolePolygons, out bool changed)
        {
            changed = false;
            List<MeshArea> areaResults = new List<MeshArea>();
            for (int ix = 0; ix < areas.Count; ++ix)
            {
                mCheckForCancel();
                MeshArea area1 = areas[ix];
                if (area1 != null)
                {
                    for (int iy = ix + 1; iy < areas.Count; ++iy)
                    {
                        mCheckForCancel();
                        MeshArea area2 = areas[iy];
                        List<Polygon3D> results;
                        // The containment tests leave nested areas for EmbedCompositeShapes;
                        // MeaningfulSubtract makes sure the two really cut each other, though its
                        // pieces are recomputed in AreaSubtract.
                        if (area2 != null && !IsSameMaterial(area1, area2) 
                            && !Polygon3DClipper.Default.IsPolygonContained(area1.Boundary, area2.Boundary) 
                            && !Polygon3DClipper.Default.IsPolygonContained(area2.Boundary, area1.Boundary) 
                            && MeaningfulSubtract(area1.Boundary, area2.Boundary, out results))
                        {
                            changed = true;
                            // Example: area1 with E 200 and area2 with E 30 gives true, so area2
                            // minus area1 goes to the results and area2 is dropped; with equal E
                            // and FyMin the result is false, so area1 is the one cut.
                            if (IsGreaterMaterial(area1, area2))
                            {
                                // assign area1 to area2; remove area2
                                // area 2 may be assigned a hole only, if this is so, remove it from results
                                if (AreaSubtract(area2, area1, areaResults, allHolePolygons))
                                {
                                    areas[iy] = null;
                                }
                            }
                            else
                            {
                                // area1 is dropped only when the subtract succeeds; its pieces are
                                // already in areaResults, and the break stops it from being
                                // compared with later areas in this pass.
                                if (AreaSubtract(area1, area2, areaResults, allHolePolygons))
                                {
                                    // area 1 is a hole?  remove area 1
                                    area1 = null;
                                    break;
                                }
                            }
                        }
                    }
                    if (area1 != null)
                    {
                        areaResults.Add(area1);
                    }
                }
            }
            mCheckForCancel();
            return areaResults;
        }

        /// <summary>
        /// Where one area of a different material wholly contains another, the inner one becomes an
        /// embed of the outer one and leaves the list. When area1 is the inner one it is dropped
        /// and the loop breaks; the container is added when its own turn comes. Same-material
        /// nesting is not handled here, since the merge stage joins such areas first.
        /// </summary>
        List<MeshArea> EmbedCompositeShapes(List<MeshArea> areas, List<IPolygon3D> allHolePolygons, out bool changed)
        {
            changed = false;
            List<MeshArea> areaResults = new List<MeshArea>();
            for (int ix = 0; ix < areas.Count; ++ix)
            {
                mCheckForCancel();
                MeshArea area1 = areas[ix];
                if (area1 != null)
                {
                    for (int iy = ix + 1; iy < areas.Count; ++iy)
                    {
                        mCheckForCancel();
                        MeshArea area2 = areas[iy];
                        if (area2 != null && !IsSameMaterial(area1, area2))
                        {
                            if (Polygon3DClipper.Default.IsPolygonContained(area1.Boundary, area2.Boundary))
                            {
                                changed = true;
                                AddEmbed(area1, area2);
                                areas[iy] = null;
                            }
                            else if (Polygon3DClipper.Default.IsPolygonContained(area2.Boundary, area1.Boundary))
                            {
                                changed = true;
                                AddEmbed(area2, area1);
                                area1 = null;
                                break;
                            }
                        }
                    }
                    if (area1 != null)
                    {
                        areaResults.Add(area1);
                    }
                }
            }
            mCheckForCancel();
            return areaResults;
        }

        void AddEmbed(MeshArea parent, MeshArea sub)
        {
            parent.AddEmbed(new SubMeshArea(sub.Boundary, sub.OwnerID, sub.Name, sub.Material, sub.Thickness), true, false);
            // The sub-area's own embeds lie inside it and therefore inside the parent, so they
            // move across as well.
            TransferEmbedsFromArea(sub, parent);
        }

        /// <summary>
        /// Counter-clockwise pieces of area1 minus area2 become new areas with area1's owner, name,
        /// material and thickness; clockwise pieces are treated as holes. Returns the clipper's
        /// success, and adds nothing when it fails.
        /// </summary>
        bool AreaSubtract(MeshArea area1, MeshArea area2, List<MeshArea> areaList, List<IPolygon3D> holeList)
        {
            List<Polygon3D> results;
            if (Polygon3DClipper.Default.Subtract(area1.Boundary, area2.Boundary, out results))
            {
                foreach (var newBoundary in results)
                {
                    if (newBoundary.HasClockwiseOrdering)
                    {
                        holeList.Add(newBoundary);
                    }
                    else
                    {
                        var result = new MeshArea(area1.OwnerID, area1.Name, newBoundary, area1.Material, area1.Thickness);
                        areaList.Add(result);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ranks by E first; only when E values are equal within engineering tolerance does a
        /// higher minimum yield strength win. Example: E 200 against 200 with FyMin 350 against 250
        /// gives true; swapping the two gives false.
        /// </summary>
        bool IsGreaterMaterial(MeshArea area1, MeshArea area2)
        {
            if (area1.Material.E > area2.Material.E)
            {
                return true;
            }
            if (DoubleUtility.EngineeringEquals(area1.Material.E, area2.Material.E))
            {
                if (area1.Material.FyMin() > area2.Material.FyMin())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds results greedily: each input area is merged with the first same-material result
        /// it joins, the partner is removed, and the merged outer boundary is appended so later
        /// inputs can merge with it in the same pass. An area that joins nothing is kept as it is.
        /// Clockwise merge pieces become holes, and any merge sets changed so the caller runs
        /// another pass.
        /// </summary>
        List<MeshArea> MergeShapeAreas(List<MeshArea> allShapeAreas, List<IPolygon3D> allHolePolygons, out bool changed)
        {
            changed = false;
            List<MeshArea> results = new List<MeshArea>();
            int count = allShapeAreas.Count();
            for (int ix = 0; ix < count; ++ix)
            {
                MeshArea area = allShapeAreas[ix];
                for (int iy = 0; iy < results.Count; ++iy)
                {
                    mCheckForCancel();
                    MeshArea result = results[iy];
                    List<Polygon3D> mergeResults;
                    if (!ReferenceEquals(area, result) && IsSameMaterial(area, result)
                        && Polygon3DClipper.Default.Merge(area.Boundary, result.Boundary, out mergeResults))
                    {
                        foreach (var mergeResult in mergeResults)
                        {
                            mCheckForCancel();
                            changed = true;
                            if (mergeResult.HasClockwiseOrdering)
                            {
                                allHolePolygons.Add(mergeResult);
                            }
                            else
                            {
                                // if mergeResult missing info, re-construct!
                                Debugging.AssertObject(area, "assumption wrong: merger can result in only one outer boundary");
                                // The merged piece takes the owner, name and material of the
                                // incoming area, not of the partner it merged with.
                                var newResult = new MeshArea(area.OwnerID, area.Name, mergeResult, area.Material, area.Thickness);
                                results.Add(newResult);
                            }
                        }
                        area = null;
                        results.Remove(result);
                        break;
                    }
                }
                if (area != null) // not combined so save
                {
                    results.Add(area);
                }
            }
            mCheckForCancel();
            return results;
        }

        /// <summary>
        /// Makes one area per geometry part of each non-hole shape, always with thickness 1.0; part
        /// holes are ignored here and gathered by ExtractHolesFromShapeParts.
        /// </summary>
        List<MeshArea> CreateMeshAreasFromShapeParts(IEnumerable<IStructuralSectionPart> shapes)
        {
            List<MeshArea> areaList = new List<MeshArea>();
            foreach (IStructuralSectionPart shape in shapes)
            {
                foreach (var aPart in shape.Geometry)
                {
                    if (!shape.IsAHole)
                    {
                        double thk = 1.0;
                        var meshArea = new MeshArea(shape.ID, shape.Name, aPart.Boundary, shape.Material, thk);
                        areaList.Add(meshArea);
                    }
                }
            }
            return areaList;
        }

        /// <summary>
        /// Hole shapes add their part boundaries, and solid parts add their inner holes; each is
        /// copied into a new Polygon3D.
        /// </summary>
        List<IPolygon3D> ExtractHolesFromShapeParts(IEnumerable<IStructuralSectionPart> shapes)
        {
            List<IPolygon3D> holeList = new List<IPolygon3D>();
            foreach (var shape in shapes)
            {
                foreach (var aPart in shape.Geometry)
                {
                    if (shape.IsAHole)
                    {
                        Debugging.AssertCondition(!aPart.Holes.Any(), "holes cannot contain other holes!");
                        holeList.Add(new Polygon3D(aPart.Boundary));
                    }
                    else
                    {
                        foreach (var hole in aPart.Holes)
                        {
                            holeList.Add(new Polygon3D(hole));
                        }
                    }
                }
            }
            return holeList;
        }

        /// <summary>
        /// Cuts out of each hole any solid shape lying wholly inside it, so material inside an
        /// opening is not removed later. A shape counts as inside when the area the subtract
        /// removes matches the shape's area within 0.1%. Example: hole 100, shape 20, pieces
        /// totalling 80 give a removed area of 20 against 20 with 0.02 tolerance, a match; a shape
        /// half outside leaves pieces of 90, and 10 is not 20. Only the first geometry part of each
        /// shape is tested.
        /// </summary>
        List<IPolygon3D> ReduceHolesForContainedParts(IEnumerable<IStructuralSectionPart> shapes, 
            List<IPolygon3D> holes, out bool changed)
        {
            List<IPolygon3D> results = new List<IPolygon3D>();
            List<IPolygon3D> removeHolesList = new List<IPolygon3D>();
            changed = false;
            foreach (var hole in holes)
            {
                bool addHole = true;
                foreach (var shape in shapes.Where(p => !p.IsAHole))
                {
                    mCheckForCancel();
                    IPolygon3D shapeBoundary = shape.Geometry.First().Boundary;
                    List<Polygon3D> result = new List<Polygon3D>();
                    if (MeaningfulSubtract(hole, shapeBoundary, out result))
                    {
                        // any overlaps?
                        double sumParts = hole.Area - result.Sum(x => x.Area);
                        double delta = 0.001 * shapeBoundary.Area;
                        if (DoubleUtility.EqualsWithTolerance(sumParts, shapeBoundary.Area, delta))
                        {
                            // no overlaps, combined leftover area == hole portion of shape (+fuzz)
                            changed = true;
                            addHole = false;
                            removeHolesList.Add(hole);
                            // Each matching shape adds its own pieces, all cut from the original
                            // hole, so several matches add overlapping sets.
                            foreach (var newPartResult in result)
                            {
                                results.Add(newPartResult);
                            }
                        }
                    }
                }
                if (addHole)
                {
                    results.Add(hole);
                }
            }
            // remove the removable
            foreach (var hole in removeHolesList)
            {
                results.Remove(hole);
            }

            return results;
        }

        /// <summary>
        /// Uses the same greedy scheme as MergeShapeAreas but with no material test, keeping only
        /// counter-clockwise merge results; clockwise pieces from a merge are dropped.
        /// </summary>
        List<IPolygon3D> MergeHoles(List<IPolygon3D> allHoles, out bool changed)
        {
            changed = false;
            List<IPolygon3D> results = new List<IPolygon3D>();
            int count = allHoles.Count();
            for (int ix = 0; ix < count; ++ix)
            {
                var hole = allHoles[ix];
                for (int iy = 0; iy < results.Count; ++iy)
                {
                    mCheckForCancel();
                    var result = results[iy];
                    List<Polygon3D> mergeResults;
                    if (!ReferenceEquals(hole, result) 
                        && Polygon3DClipper.Default.Merge(hole, result, out mergeResults))
                    {
                        changed = true;
                        foreach (var mergeResult in mergeResults)
                        {
                            mCheckForCancel();
                            if (!mergeResult.HasClockwiseOrdering)
                            {
                                results.Add(mergeResult);
                            }
                        }
                        hole = null;
                        results.Remove(result);
                        break;
                    }
                }
                if (hole != null) // not combined so save
                {
                    results.Add(hole);
                }
            }
            mCheckForCancel();
            return results;
        }

        /// <summary>
        /// True only when the subtract succeeds and b actually changed a: a single result at a's
        /// own location means b missed a, for example when the two polygons are disjoint.
        /// </summary>
        static bool MeaningfulSubtract(IPolygon3D a, IPolygon3D b, out List<Polygon3D> results)
        {
            return Polygon3DClipper.Default.Subtract(a, b, out results) && (results.Count != 1 || !results[0].IsSameLocation(a));
        }

        /// <summary>
        /// Materials match when E, Nu and FyMin all compare equal through DoubleUtility.Equals;
        /// thickness and name are not compared.
        /// </summary>
        static bool IsSameMaterial(IMeshArea area1, IMeshArea area2)
        {
            Debugging.AssertObject(area1, "area1 sent to ShapeFlattener.IsSameMaterial");
            Debugging.AssertObject(area2, "area1 sent to ShapeFlattener.IsSameMaterial");
            var mat1 = area1.Material;
            var mat2 = area2.Material;
            return DoubleUtility.Equals(mat1.E, mat2.E)
                && DoubleUtility.Equals(mat1.Nu, mat2.Nu)
                && DoubleUtility.Equals(mat1.FyMin(), mat2.FyMin());
        }

        #region Data

        /// <summary>
        /// Never null after construction; called before and during each stage.
        /// </summary>
        readonly Action mCheckForCancel;
        readonly TaskProgress mReportProgress;
        /// <summary>
        /// Null means success; set by any stage that gives up, and returned to the caller as the
        /// error text.
        /// </summary>
        string mLastErrorMsg;

        #endregion

        #endregion
    }
}
