using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Drawing;

namespace ZalviVio.Components.Analysis
{
    public partial class SkyCivAnalysisVisualization
    {
        /// <summary>
        /// Writes the force value with its compression/tension tag and draws the member line.
        /// </summary>
        private void AddForceLabel(string resultType, Point3d nodePosition0, Point3d nodePosition100, Point3d midPoint, double maxForceVal, bool isPositive, Color color0)
        {
            // A positive force is tagged as compression (C), anything else as tension (T).
            var suffix = isPositive ? "(C)" : "(T)";
            // Shown to two decimals, e.g. 12.3456 with isPositive true becomes "12.35(C)".
            AddTextAtPoint(midPoint, string.Format("{0:F2}{1}", maxForceVal, suffix), color0, 1, resultType);
            RhinoDoc.ActiveDoc.Objects.AddLine(nodePosition0, nodePosition100, LayerAttributes(resultType, color0));
        }

        /// <summary>
        /// Draws the result outline and fills the region between it and the member.
        /// </summary>
        private void AddResultDiagram(string resultType, Point3d nodePosition0, Point3d nodePosition100, List<Point3d> displacedPoints)
        {
            var polyline = new Polyline(displacedPoints);
            RhinoDoc.ActiveDoc.Objects.AddPolyline(polyline, LayerAttributes(resultType, Color.Blue));

            // Appending the end node then the start node closes the outline back along the member,
            // so the filled region lies between the diagram and the beam; the caller's list is
            // modified in place.
            displacedPoints.Add(nodePosition100);
            displacedPoints.Add(nodePosition0);
            // Repeating the first point makes the polyline closed, which CreatePlanarBreps needs
            // to build a face.
            displacedPoints.Add(displacedPoints[0]);

            var breps = Brep.CreatePlanarBreps(new PolylineCurve(displacedPoints));
            // CreatePlanarBreps returns null when the outline is not closed and planar, so no fill
            // is drawn then.
            if (breps != null)
            {
                RhinoDoc.ActiveDoc.Objects.AddBrep(breps[0], LayerAttributes(resultType, Color.LightBlue));
            }
        }

        /// <summary>
        /// Draws the moment outline, fills the region between it and the member and labels the extreme values.
        /// </summary>
        private void AddMomentDiagram(string resultType, Point3d nodePosition0, Point3d nodePosition100, dynamic force, double scalarFactor, List<Point3d> displacedPoints)
        {
            var polyline = new Polyline(displacedPoints);
            RhinoDoc.ActiveDoc.Objects.AddPolyline(polyline, LayerAttributes(resultType, Color.Blue));

            displacedPoints.Add(nodePosition100);
            displacedPoints.Add(nodePosition0);
            displacedPoints.Add(displacedPoints[0]);

            var breps = Brep.CreatePlanarBreps(new PolylineCurve(displacedPoints));
            if (breps != null)
            {
                RhinoDoc.ActiveDoc.Objects.AddBrep(breps[0], LayerAttributes(resultType, Color.Blue));
            }

            // Labels are added after the fill, once the outline has been drawn.
            LabelExtremeMomentValues(resultType, force, nodePosition0, nodePosition100, scalarFactor);
        }
    }
}
