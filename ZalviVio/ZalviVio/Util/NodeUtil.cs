/*
 * Collects structural node coordinates from a Grasshopper document by scanning its objects,
 * reading the volatile data on their inputs (lines, curves, point pairs, meshes, surfaces and
 * points) and turning ends and vertices into Node objects. GetAllNodes runs four per-source
 * collectors, joins their lists in a fixed order, drops repeats by Node equality and numbers the
 * remaining nodes from 1. The other helpers look up a node's number by exact coordinates or by an
 * "X,Y,Z" string, or find a node in a caller-owned list within a rounded 0.01 per-axis tolerance
 * and add it if absent. Calls share no state except the Index values written onto Node objects and
 * the lists callers pass in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using ZalviVio.Components.Members;
using ZalviVio.Components.Plates;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Line = Rhino.Geometry.Line;
using Node = CalvaDor.Models.Node;

namespace ZalviVio.Util
{
    public class NodeUtil
    {
        /// <summary>
        /// instanceGuid excludes the object with that GUID only from the beam and plate collectors;
        /// the point-to-beam and free-point collectors still see every object. When it is null
        /// nothing is excluded, because a Guid's string form is never null.
        /// </summary>
        public static List<Node> GetAllNodes(GH_Document document, string instanceGuid = null)
        {
            // Used for debugging
            var sw = new Stopwatch();
            // Only the four collector calls are timed; the merge loop runs after sw.Stop.
            sw.Start();

            int index = 0;

            // Each collector returns its own list. Any Index values the collectors set are
            // overwritten by the numbering loop below.
            var allNodesForLine = GetAllNodesForLine2Beam(document, instanceGuid);
            var allNodesForPoint = GetAllNodesForPoint2Beam(document);
            var allNodesForPlates = GetAllNodesForPlates(document, instanceGuid);
            var allNodesFromPoint = GetAllNodesFromPoint(document);


            sw.Stop();
            Debug.Print(string.Format("Execution Time:{0}ms", sw.ElapsedMilliseconds));

            var allNodes = new List<Node>();

            // The order of these AddRange calls sets numbering priority: the obsolete
            // point-to-beam points come first (it numbers its nodes by their place in its own
            // list), then beam ends, then plate vertices, then free points. Reordering them
            // renumbers every node.
            allNodes.AddRange(allNodesForPoint);
            allNodes.AddRange(allNodesForLine);
            allNodes.AddRange(allNodesForPlates);
            allNodes.AddRange(allNodesFromPoint);

            var allFinalNodes = new List<Node>();

            // Contains uses Node.Equals, so the first occurrence is kept and later equal nodes are
            // dropped. Example: point-to-beam gives [A,B], beams give [B',C] with B' equal to B,
            // plates give [], points give [D]; the result is A=1, B=2, C=3, D=4, and B' is never
            // numbered. The point-to-beam list is already unique and comes first, so its own 1..n
            // numbers are rewritten with the same values.
            foreach (var n in allNodes)
            {
                if (!allFinalNodes.Contains(n))
                {
                    // Pre-increment makes numbering 1-based. Index is written onto the node object
                    // itself, so any other list that holds the same object sees the new number.
                    n.Index = ++index;
                    allFinalNodes.Add(n);
                }
            }

            return allFinalNodes;
        }

        /// <summary>
        /// Returns the end points of member geometry with no numbering, deduplicated by Node
        /// equality.
        /// </summary>
        public static List<Node> GetAllNodesForLine2Beam(GH_Document document, string instanceGuid = null)
        {
            var allNodes = new List<Node>();

            foreach (var obj in document.Objects)
            {
                // A null instanceGuid never matches, because Guid.ToString never returns null.
                if (obj.InstanceGuid.ToString() == instanceGuid) continue;

                if (obj is SkyCivMemberFromBLC || obj is SkyCivMemberFromPoints || obj is GhcSkyCivPlugin.GhcSkyCivLine2Beam_OBSOLETE)
                {
                    // dynamic is used to reach Params on the three unrelated component types. The
                    // obsolete Line2Beam reads inputs 1 through Count-1 (GetRange(1, Count-1)).
                    // The other two types read only input 0.
                    dynamic member = obj;

                    if (member != null)
                    {
                        // The hidden Line2Beam holds its lines in every input after the cross section.
                        foreach (IGH_Param lineInput in obj is GhcSkyCivPlugin.GhcSkyCivLine2Beam_OBSOLETE ? member.Params.Input.GetRange(1, member.Params.Input.Count - 1) : member.Params.Input.GetRange(0, 1))
                        {
                            // Inputs that are not Param_GenericObject are skipped with no message.
                            Param_GenericObject input = lineInput as Param_GenericObject;

                            // This is generic object.
                            // Can be an array of points, curve or a line
                            if (input != null && !input.VolatileData.IsEmpty)
                            {
                                // The counter i is not used inside this loop, so every pass walks
                                // all branches again and adds the same nodes VolatileDataCount
                                // times. The Distinct call at the end collapses these repeats.
                                for (int i = 0; i < input.VolatileDataCount; i++)
                                {
                                    int pathCount = input.VolatileData.PathCount;

                                    for (int p = 0; p < pathCount; p++)
                                    {
                                        var dataList = (List<IGH_Goo>)input.VolatileData.get_Branch(p);

                                        for (int j = 0; j <= dataList.Count - 1; j++)
                                        {
                                            // The item kind is chosen by its TypeName string, and
                                            // the cast that follows relies on that string matching
                                            // the item's actual goo type.
                                            if (dataList[j] != null && dataList[j].TypeName == "Curve")
                                            {
                                                GH_Curve crv = (GH_Curve)dataList[j];

                                                // Curves that are neither LineCurve nor NurbsCurve,
                                                // such as polyline or arc curves, add no node and
                                                // print no debug message.
                                                if (crv.Value is LineCurve)
                                                {

                                                    var gLine = ((LineCurve)crv.Value).Line;

                                                    var node1 = new Node(gLine.FromX, gLine.FromY, gLine.FromZ);
                                                    var node2 = new Node(gLine.ToX, gLine.ToY, gLine.ToZ);

                                                    allNodes.Add(node1);
                                                    allNodes.Add(node2);

                                                }
                                                else if (crv.Value is NurbsCurve curve)
                                                {

                                                    // NOTE: The start and end points are the control points when we merge lines, hence this is that's being used.
                                                    // Else its represented as control points

                                                    if (curve != null)
                                                    {
                                                        // Only the two ends are taken. Interior control
                                                        // points of a merged curve give no nodes, so a
                                                        // support partway along such a curve is not captured
                                                        // here.
                                                        var startPoint = curve.PointAtStart;
                                                        var endPoint = curve.PointAtEnd;

                                                        allNodes.Add(new Node(
                                                            startPoint.X,
                                                            startPoint.Y,
                                                            startPoint.Z));

                                                        allNodes.Add(new Node(
                                                            endPoint.X,
                                                            endPoint.Y,
                                                            endPoint.Z));
                                                    }
                                                }
                                            }
                                            else if (dataList[j] != null && dataList[j].TypeName == "Line")
                                            {

                                                GH_Line line = (GH_Line)dataList[j];
                                                var node1 = new Node(line.Value.FromX, line.Value.FromY, line.Value.FromZ);
                                                var node2 = new Node(line.Value.ToX, line.Value.ToY, line.Value.ToZ);

                                                allNodes.Add(node1);
                                                allNodes.Add(node2);
                                            }

                                            // For point, make sure that the next one is available and a point as well
                                            else if (dataList[j] != null && dataList[j].TypeName == "Point" && j + 1 <= dataList.Count - 1 && dataList[j + 1] != null && dataList[j + 1].TypeName == "Point")
                                            {

                                                // j advances by one, so pairs overlap. For points
                                                // P0, P1, P2 the pairs are (P0,P1) and (P1,P2),
                                                // which adds all three. At j=2, P2 has no following
                                                // point, so it falls to the else branch and prints a
                                                // message.
                                                GH_Point point = (GH_Point)dataList[j];
                                                GH_Point nextPoint = (GH_Point)dataList[j + 1];

                                                var node1 = new Node(point.Value.X, point.Value.Y, point.Value.Z);
                                                var node2 = new Node(nextPoint.Value.X, nextPoint.Value.Y, nextPoint.Value.Z);

                                                allNodes.Add(node1);
                                                allNodes.Add(node2);
                                            }

                                            else
                                            {
                                                // Null items also reach this branch, but they print
                                                // only this first message.
                                                Debug.Print("If we are here, then means we don't support this type of data");

                                                if (dataList[j] != null)
                                                {
                                                    Debug.Print("TypeName is " + dataList[j].TypeName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Distinct relies on Node's Equals and GetHashCode and keeps first occurrences in
            // their original order. It removes both shared member ends and the repeats from the
            // passes above.
            allNodes = allNodes.Distinct().ToList();

            return allNodes;
        }

        /// <summary>
        /// Reads input 0 of each plate component. Mesh items contribute face corners and surface
        /// items contribute the ends of their faces' edges. The nodes are unnumbered.
        /// </summary>
        public static List<Node> GetAllNodesForPlates(GH_Document document, string instanceGuid = null)
        {
            var allNodes = new List<Node>();

            // Both lists live outside the object loop, so they accumulate across plate components.
            // Each later component's pass re-walks the geometry gathered from earlier ones, and
            // the repeats are removed by Distinct at the end.
            var meshesList = new List<Mesh>();
            var brepList = new List<Brep>();

            // NOTE: This is just for plates and surface
            foreach (var obj in document.Objects)
            {
                if (obj.InstanceGuid.ToString() == instanceGuid) continue;
                if (obj is SkyCivSurfacePlates plates)
                {
                    var element = obj as SkyCivSurfacePlates;
                    if (element != null)
                    {
                        // Only the first input is read. Items that are neither GH_Mesh nor
                        // GH_Surface are ignored with no message.
                        if (element.Params.Input[0] is Param_GenericObject input && !input.VolatileData.IsEmpty)
                        {
                            // This is generic object.
                            // Can be an array of meshes or breps
                            for (int i = 0; i < input.VolatileDataCount; i++)
                            {
                                // As in the beam collector, the counter i is unused, so every
                                // branch is re-read on each pass.
                                int pathCount = input.VolatileData.PathCount;

                                for (int p = 0; p < pathCount; p++)
                                {
                                    var dataList = (List<IGH_Goo>)input.VolatileData.get_Branch(p);

                                    for (int j = 0; j <= dataList.Count - 1; j++)
                                    {
                                        if (dataList[j] != null)
                                        {
                                            if (dataList[j] is GH_Mesh mesh)
                                            {
                                                meshesList.Add(mesh.Value);
                                            }

                                            else if (dataList[j] is GH_Surface surface)
                                            {
                                                // GH_Surface holds a Brep, so surfaces join the Brep
                                                // list and are walked face by face below.
                                                brepList.Add(surface.Value);
                                            }
                                        }
                                    }
                                }
                            }

                            // Only vertices referenced by a face become nodes, so a mesh vertex
                            // used by no face is skipped. Mesh vertices are single-precision
                            // Point3f values.
                            foreach (var mesh in meshesList)
                            {
                                foreach (var face in mesh.Faces)
                                {
                                    var n1 = new Node(mesh.Vertices[face.A].X, mesh.Vertices[face.A].Y, mesh.Vertices[face.A].Z);
                                    allNodes.Add(n1);

                                    var n2 = new Node(mesh.Vertices[face.B].X, mesh.Vertices[face.B].Y, mesh.Vertices[face.B].Z);
                                    allNodes.Add(n2);

                                    var n3 = new Node(mesh.Vertices[face.C].X, mesh.Vertices[face.C].Y, mesh.Vertices[face.C].Z);
                                    allNodes.Add(n3);

                                    // In a Rhino triangle face D repeats C, so the quad check
                                    // stops the third corner from being added twice.
                                    if (face.IsQuad)
                                    {
                                        var n4 = new Node(mesh.Vertices[face.D].X, mesh.Vertices[face.D].Y, mesh.Vertices[face.D].Z);
                                        allNodes.Add(n4);
                                    }
                                }
                            }

                            foreach (var brep in brepList)
                            {
                                // An edge shared by two faces gives the same two points once per
                                // face. Distinct below collapses them.
                                foreach (var f in brep.Faces)
                                {
                                    // The face's own vertices are the ends of its adjacent edges.
                                    var edgeIndex = f.AdjacentEdges();

                                    for (var i = 0; i < edgeIndex.Length; i++)
                                    {
                                        // With a null existingNodes list, GetNodeFromPoint builds a
                                        // fresh unnumbered node and does no tolerance matching.
                                        // Near-equal vertices are therefore merged only by exact
                                        // equality in Distinct.
                                        allNodes.Add(GetNodeFromPoint(null, brep.Edges[edgeIndex[i]].PointAtStart));
                                        allNodes.Add(GetNodeFromPoint(null, brep.Edges[edgeIndex[i]].PointAtEnd));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Removes corners shared between mesh faces, between Brep faces, and across the
            // repeated passes.
            allNodes = allNodes.Distinct().ToList();

            return allNodes;
        }

        /// <summary>
        /// Numbers its own nodes 1..n in first-seen order. It does not take instanceGuid, so no
        /// object is excluded. Unlike the beam collector, it ignores "Line" items and NURBS curves,
        /// and it reads only LineCurve curves and consecutive point pairs.
        /// </summary>
        public static List<Node> GetAllNodesForPoint2Beam(GH_Document document)
        {
            var allNodes = new List<Node>();

            foreach (var obj in document.Objects)
            {
                if (obj is GhcSkyCivPoint2Beam_OBSOLETE p2b)
                {
                    // Starting k at 1 skips input 0.
                    for (var k = 1; k <= p2b.Params.Input.Count - 1; k++)
                    {
                        if (p2b.Params.Input[k] is Param_GenericObject input)
                        {
                            if (!input.VolatileData.IsEmpty)
                            {
                                // This is generic object.
                                // Can be an array of points, curve or a line
                                for (int i = 0; i < input.VolatileData.PathCount; i++)
                                {
                                    // Every branch of each input is read.
                                    var dataList = (List<IGH_Goo>)input.VolatileData.get_Branch(i);

                                    for (int j = 0; j <= dataList.Count - 1; j++)
                                    {
                                        if (dataList[j] != null && dataList[j].TypeName == "Curve")
                                        {
                                            GH_Curve crv = (GH_Curve)dataList[j];

                                            if (crv.Value is LineCurve)
                                            {

                                                var gLine = ((LineCurve)crv.Value).Line;

                                                var node1 = new Node(gLine.FromX, gLine.FromY, gLine.FromZ);
                                                var node2 = new Node(gLine.ToX, gLine.ToY, gLine.ToZ);

                                                // Contains is checked before each add instead of
                                                // deduplicating at the end, so numbers have no gaps.
                                                // Example: lines (0,0,0)-(1,0,0) then
                                                // (1,0,0)-(1,1,0) give nodes 1, 2 and 3, and the
                                                // second (1,0,0) is not added.
                                                if (!allNodes.Contains(node1))
                                                {
                                                    node1.Index = allNodes.Count + 1;
                                                    allNodes.Add(node1);
                                                }

                                                if (!allNodes.Contains(node2))
                                                {
                                                    node2.Index = allNodes.Count + 1;
                                                    allNodes.Add(node2);
                                                }
                                            }
                                        }
                                        else if (dataList[j] != null && dataList[j].TypeName == "Point")
                                        {
                                            // For point, make sure that the next one is available and a point as well
                                            if (j + 1 > dataList.Count - 1 || dataList[j + 1] == null || dataList[j + 1].TypeName != "Point")
                                                continue;

                                            // Pairs overlap as in the beam collector, but a
                                            // trailing point with no following point is skipped by
                                            // the continue above instead of printing a message.
                                            GH_Point point1 = (GH_Point)dataList[j];
                                            GH_Point point2 = (GH_Point)dataList[j + 1];

                                            Point3d p1 = new Point3d(point1.Value.X, point1.Value.Y, point1.Value.Z);
                                            Point3d p2 = new Point3d(point2.Value.X, point2.Value.Y, point2.Value.Z);

                                            var node1 = new Node(p1.X, p1.Y, p1.Z);
                                            var node2 = new Node(p2.X, p2.Y, p2.Z);

                                            if (!allNodes.Contains(node1))
                                            {
                                                node1.Index = allNodes.Count + 1;
                                                allNodes.Add(node1);
                                            }

                                            if (!allNodes.Contains(node2))
                                            {
                                                node2.Index = allNodes.Count + 1;
                                                allNodes.Add(node2);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return allNodes;
        }

        /// <summary>
        /// Scans every entry and returns the key of the first value that Node.Equals matches, in
        /// dictionary enumeration order, or -1 if none matches. Keys are parsed only when they
        /// match, and a matching key that is not integer text makes Int32.Parse throw
        /// FormatException. Null values are skipped.
        /// </summary>
        public static int GetNodeId(Dictionary<string, Node> allNodes, Node coordinates)
        {
            foreach (var node in allNodes)
            {
                if (node.Value != null && node.Value.Equals(coordinates))
                {
                    return Int32.Parse(node.Key);
                }
            }
            return -1;
        }

        public static int GetNodeId(List<Node> allNodes, Node coordinates)
        {
            // Compares with exact == on each axis, not Node.Equals and with no tolerance, so 1.0
            // and 1.0000001 differ. Returns the Index of the first match, with -1 as the not-found
            // value.
            var data = allNodes.Find(n => n.X == coordinates.X && n.Y == coordinates.Y && n.Z == coordinates.Z);
            if (data != null)
            {
                return data.Index;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Gathers points placed directly in the document, from point objects, Node objects and
        /// point parameters, and numbers them locally from 1 in first-seen order. No object is
        /// excluded by GUID.
        /// </summary>
        public static List<Node> GetAllNodesFromPoint(GH_Document document)
        {
            var allNodes = new List<Node>();

            foreach (var obj in document.Objects)
            {
                // Point 
                if (obj is GH_Point)
                {
                    var element = (GH_Point)obj;
                    var point = new Node(element.Value.X, element.Value.Y, element.Value.Z);
                    if (!allNodes.Contains(point))
                    {
                        point.Index = allNodes.Count + 1;
                        allNodes.Add(point);
                    }
                }
                // Node
                else if (obj is Node)
                {
                    // The document's own Node object is added, not a new one, so this Index and
                    // the later renumbering in GetAllNodes are written onto that object.
                    var node = (Node)obj;
                    if (!allNodes.Contains(node))
                    {
                        node.Index = allNodes.Count + 1;
                        allNodes.Add(node);
                    }
                }
                // Point Parameter
                else if (obj is Param_Point)
                {
                    var element = obj as Param_Point;

                    if (element != null && !element.VolatileData.IsEmpty)
                    {
                        for (int k = 0; k < element.VolatileData.PathCount; k++)
                        {
                            // Every branch is read, and the cast assumes the branch holds GH_Point
                            // items.
                            var dataList = (List<GH_Point>)element.VolatileData.get_Branch(k);

                            for (int i = 0; i <= dataList.Count - 1; i++)
                            {
                                if (dataList[i] != null)
                                {
                                    GH_Point point = dataList[i];
                                    var node1 = new Node(point.Value.X, point.Value.Y, point.Value.Z);

                                    if (!allNodes.Contains(node1))
                                    {
                                        node1.Index = allNodes.Count + 1;
                                        allNodes.Add(node1);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return allNodes;
        }

        /// <summary>
        /// faceInt is used as an index into mesh.Vertices. Returns the vertex's position in
        /// existingNodesStr if its text is found there; otherwise the Index of the first equal node
        /// in nodeList; otherwise -1. The two hits are different kinds of number: a list position
        /// versus a node's Index.
        /// </summary>
        public static int ContainsNodeOnFace(List<string> existingNodesStr, List<Node> nodeList, Mesh mesh, int faceInt)
        {
            // The format must match GetCoordinatesString exactly for the string lookup to hit.
            // Both use invariant-culture ToString.
            var findNodeStr = mesh.Vertices[faceInt].X.ToString(CultureInfo.InvariantCulture) + "," +
                                      mesh.Vertices[faceInt].Y.ToString(CultureInfo.InvariantCulture) + "," +
                                      mesh.Vertices[faceInt].Z.ToString(CultureInfo.InvariantCulture);

            // The match is exact text equality, so coordinates that differ only in their last
            // printed digit do not match.
            var data = existingNodesStr.FindIndex(x => x == findNodeStr);

            if (data == -1)
            {
                // The text is parsed back into doubles so that a Node can be compared through
                // Node.Equals against nodeList.
                var nodeStr = findNodeStr.Split(',');

                var node = new Node(
                    Double.Parse(nodeStr[0], CultureInfo.InvariantCulture),
                    Double.Parse(nodeStr[1], CultureInfo.InvariantCulture),
                    Double.Parse(nodeStr[2], CultureInfo.InvariantCulture));

                // The first equal node in list order wins. If none is found, data stays -1.
                var existingNode = nodeList
                    .Where(nl => nl.Equals(node))
                    .FirstOrDefault();

                if (existingNode != null)
                {
                    data = existingNode.Index;
                }
            }
            return data;
        }

        /// <summary>
        /// face is used as an index into brep.Vertices. Finds or adds a node in the caller's list
        /// using the rounded per-axis tolerance, and the caller's list is changed when a node is
        /// added.
        /// </summary>
        public static Node GetNodeFromFace(List<Node> existingNodes, Brep brep, int face)
        {
            BrepVertex n1 = brep.Vertices[face];

            Point3d newPoint = n1.Location;
            Node p = null;

            if (existingNodes != null)
            {
                // Each axis difference is rounded to two decimals and must come out at most 0.01.
                // A difference of 0.012 rounds to 0.01 and matches, while 0.017 rounds to 0.02 and
                // does not. The test is a box around the point, not a distance.
                var nodeExists = existingNodes.Where(n => Math.Round(Math.Abs(n.X - newPoint.X), 2) <= 0.01 &&
                                                          Math.Round(Math.Abs(n.Y - newPoint.Y), 2) <= 0.01 &&
                                                          Math.Round(Math.Abs(n.Z - newPoint.Z), 2) <= 0.01).ToList();

                if (nodeExists == null || nodeExists.Count == 0)
                {
                    // existingNodes.Count is read before the add, so for an empty list the first
                    // argument is 0, then 1, and so on.
                    p = new Node(existingNodes.Count, newPoint.X, newPoint.Y, newPoint.Z);
                    existingNodes.Add(p);
                }
                else
                {
                    // The first node within tolerance in list order is returned, even if a later
                    // one is closer.
                    p = nodeExists[0];
                }
            }
            else
            {
                // With no list there is nothing to match against or record into, so a new node is
                // returned on every call.
                p = new Node(newPoint.X, newPoint.Y, newPoint.Z);
            }

            return p;
        }

        /// <summary>
        /// Uses the same find-or-add rule as GetNodeFromFace but takes the vertex itself instead of
        /// an index into brep.Vertices.
        /// </summary>
        public static Node GetNodeFromVertex(List<Node> existingNodes, BrepVertex brepVertex)
        {

            Point3d newPoint = brepVertex.Location;
            Node p = null;

            if (existingNodes != null)
            {
                var nodeExists = existingNodes.Where(n => Math.Round(Math.Abs(n.X - newPoint.X), 2) <= 0.01 &&
                                                          Math.Round(Math.Abs(n.Y - newPoint.Y), 2) <= 0.01 &&
                                                          Math.Round(Math.Abs(n.Z - newPoint.Z), 2) <= 0.01).ToList();

                if (nodeExists == null || nodeExists.Count == 0)
                {
                    p = new Node(existingNodes.Count, newPoint.X, newPoint.Y, newPoint.Z);
                    existingNodes.Add(p);
                }
                else
                {
                    p = nodeExists[0];
                }

            }
            else
            {
                p = new Node(newPoint.X, newPoint.Y, newPoint.Z);
            }

            return p;
        }

        /// <summary>
        /// Uses the same find-or-add rule for a raw point. The plate collector calls it with a null
        /// list, which takes the branch that builds a fresh node.
        /// </summary>
        public static Node GetNodeFromPoint(List<Node> existingNodes, Point3d location)
        {

            Node p = null;

            if (existingNodes != null)
            {
                var nodeExists = existingNodes.Where(n => Math.Round(Math.Abs(n.X - location.X), 2) <= 0.01 &&
                                                          Math.Round(Math.Abs(n.Y - location.Y), 2) <= 0.01 &&
                                                          Math.Round(Math.Abs(n.Z - location.Z), 2) <= 0.01).ToList();

                if (nodeExists == null || nodeExists.Count == 0)
                {
                    p = new Node(existingNodes.Count, location.X, location.Y, location.Z);
                    existingNodes.Add(p);
                }
                else
                {
                    p = nodeExists[0];
                }

            }
            else
            {
                p = new Node(location.X, location.Y, location.Z);
            }

            return p;
        }

        /// <summary>
        /// Exact string comparison, so it is sensitive to full double precision, with no
        /// tolerance.
        /// </summary>
        public static bool ContainsNode(Node findValue, List<string> nodeStrList)
        {
            // nodeStrList.Contains is a linear scan, so each call costs time proportional to the
            // list's length.
            var nodeData = GetCoordinatesString(findValue);

            if (nodeStrList.Contains(nodeData))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The "X,Y,Z" format is shared with ContainsNodeOnFace. The numbers are written in the
        /// invariant culture, so the commas only separate them, whatever the user's culture.
        /// </summary>
        public static string GetCoordinatesString(Node findValue)
        {
            // Example: a node at (1.5, -2, 0) gives "1.5,-2,0".
            return findValue.X.ToString(CultureInfo.InvariantCulture) + "," +
                   findValue.Y.ToString(CultureInfo.InvariantCulture) + "," +
                   findValue.Z.ToString(CultureInfo.InvariantCulture);
        }
    }
}
