using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Globalization;
using System.Linq;
using ZalviVio.Properties;
using Grasshopper.Kernel;
using Newtonsoft.Json;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Newtonsoft.Json.Linq;
using Rhino.DocObjects;
using Rhino.Runtime;

namespace ZalviVio.Components.Analysis
{
    public partial class SkyCivAnalysisVisualization : GH_Component
    {
        public static readonly System.Drawing.Color RED_COLOR = System.Drawing.Color.Red;

        /// <summary>
        /// Values whose magnitude is below 1e-6 are replaced by 0.5% of the member length. For
        /// example, a 4.0 member gives an offset of 0.02. An exact zero has a Math.Sign of 0, so it
        /// stays 0.
        /// </summary>
        private double ApplyMinimumOffset(double value, double memberLength)
        {
            // Calculate 0.5% offset based on member length
            double minimumOffset = 0.005 * memberLength;

            // If the absolute value is less than a tiny threshold (to account for floating-point issues)
            return Math.Abs(value) < 1e-6
                ? Math.Sign(value) * minimumOffset  // Return either positive or negative offset based on the sign
                : value;
        }
        /// <summary>
        /// Scans every array element and scalar inside the property's object and keeps the value
        /// with the largest magnitude, with its sign preserved. If the first largest value ties
        /// with a later one, the first wins.
        /// </summary>
        private (double extremeValue, bool isPositive) GetMaxAbsoluteValueWithSign(JProperty property)
        {
            double maxAbs = 0.0;
            double signedMax = 0.0;

            if (property.Value is JObject obj)
            {
                foreach (var innerProperty in obj)
                {
                    JToken value = innerProperty.Value;

                    // Handle array values (e.g., member forces)
                    if (value.Type == JTokenType.Array)
                    {
                        var arrayValues = value.ToObject<double[]>();

                        foreach (var val in arrayValues)
                        {
                            if (Math.Abs(val) > maxAbs)
                            {
                                maxAbs = Math.Abs(val);
                                signedMax = val;
                            }
                        }
                    }
                    // Handle scalar values (e.g., reactions, nodal loads)
                    else if (value.Type == JTokenType.Float || value.Type == JTokenType.Integer)
                    {
                        double scalarValue = value.Value<double>();
                        if (Math.Abs(scalarValue) > maxAbs)
                        {
                            maxAbs = Math.Abs(scalarValue);
                            signedMax = scalarValue;
                        }
                    }
                }
            }
            // If there are no numeric values, or the property is not an object, the result is (0,
            // true), because zero counts as positive.
            return (signedMax, signedMax >= 0); // Returns the signed value and a flag indicating positive/negative
        }

        /// <summary>
        /// Only objects on the "SkyCiv_" layer for this result type are deleted. The layer itself
        /// is kept, so the next LayerAttributes call reuses it together with its original colour.
        /// </summary>
        private void ClearPreviousResults(string resultType)
        {
            var layerName = $"SkyCiv_{resultType}";
            var doc = RhinoDoc.ActiveDoc;

            // Find the layer by name
            var layer = doc.Layers.FindName(layerName);
            if (layer != null)
            {
                // Get all objects in the layer
                var objectsInLayer = doc.Objects.FindByLayer(layerName);

                // Delete all objects on this layer
                foreach (var obj in objectsInLayer)
                {
                    doc.Objects.Delete(obj);
                }
            }
        }
        /// <summary>
        /// The component must be exactly "x", "y" or "z" in lowercase. Any other value leaves both
        /// points unchanged.
        /// </summary>
        private void ApplyDisplacement(ref Point3d p0, ref Point3d p100, double disp0, double disp100, string component, double scaleFactor)
        {
            if (component == "x")
            {
                p0.X += disp0 * scaleFactor;
                p100.X += disp100 * scaleFactor;
            }
            else if (component == "y")
            {
                p0.Y += disp0 * scaleFactor;
                p100.Y += disp100 * scaleFactor;
            }
            else if (component == "z")
            {
                p0.Z += disp0 * scaleFactor;
                p100.Z += disp100 * scaleFactor;
            }
        }
        private void LabelExtremeMomentValues(string resultType, dynamic force, Point3d nodePosition0,Point3d nodePosition100, double scalarFactor)
        {
            double maxValue = double.MinValue, minValue = double.MaxValue;
            double maxPos = 0, minPos = 0;

            foreach (var val in force.Value)
            {
                double stationPercent = double.Parse(val.Name, CultureInfo.InvariantCulture);

                // Each value is either an array, where only the first element is used, or a plain
                // scalar. Keys must parse as invariant doubles, otherwise double.Parse throws.
                double stationValue = val.Value.Type == JTokenType.Array ? val.Value[0].Value : val.Value.Value;
                if (stationValue > maxValue)
                {
                    maxValue = stationValue;
                    maxPos = stationPercent;
                }
                if (stationValue < minValue)
                {
                    minValue = stationValue;
                    minPos = stationPercent;
                }
            }

            // Values within 1e-6 of zero get no label. On an all-zero or all-negative member,
            // maxValue stays at or below this threshold, so no "+" label is drawn.
            if (maxValue > 1e-6)
            {
                var maxPoint = nodePosition0 + (nodePosition100 - nodePosition0) * (maxPos / 100);
                // The label is offset only for the two bending moment result types, Y for moment_y
                // and Z for moment_z. Any other result type is labelled on the undisplaced member
                // line.
                if (resultType == "member_bending_moment_y")
                {
                    maxPoint.Y += maxValue * scalarFactor;
                }
                else if (resultType == "member_bending_moment_z")
                {
                    maxPoint.Z += maxValue * scalarFactor;
                }
                AddTextAtPoint(maxPoint, $"+{maxValue:F2} ", System.Drawing.Color.Blue, scalarFactor, resultType);
            }
            if (minValue < -1e-6)
            {
                var minPoint = nodePosition0 + (nodePosition100 - nodePosition0) * (minPos / 100);
                if (resultType == "member_bending_moment_y")
                {
                    minPoint.Y += minValue * scalarFactor; // Apply scaling on the Y-axis
                }
                else if (resultType == "member_bending_moment_z")
                {
                    minPoint.Z += minValue * scalarFactor; // Apply scaling on the Z-axis
                }

                AddTextAtPoint(minPoint, $"{minValue:F2} ", System.Drawing.Color.Blue, scalarFactor, resultType);
            }
        }
        private ObjectAttributes LayerAttributes(string resultType)
        {
            // Default color for general drawing, if no resultColor is provided
            return LayerAttributes(resultType, RED_COLOR);
        }
        /// <summary>
        /// The colour only takes effect when the layer is first created. If the layer already
        /// exists, it keeps its colour whatever resultColor is passed.
        /// </summary>
        private ObjectAttributes LayerAttributes(string resultType, System.Drawing.Color resultColor)
        {
            var layerName = $"SkyCiv_{resultType}";
            var doc = RhinoDoc.ActiveDoc;

            // Check if the layer already exists
            var layer = doc.Layers.FindName(layerName);
            if (layer == null)
            {
                // Create a new layer and assign the result color
                layer = new Layer { Name = layerName, Color = resultColor };
                layer = doc.Layers[doc.Layers.Add(layer)];
            }

            // Create object attributes and assign the layer
            return new ObjectAttributes { LayerIndex = layer.Index };
        }

        /// Draws an arrow for visualization purposes.
        private void DrawArrow(Point3d start, Vector3d direction, System.Drawing.Color color, string label, double scaleFactor, string layerName)
        {
            // A zero-length direction is skipped, because it has no tip to orient the head or
            // place a label.
            if (direction.Length == 0) return;

            // Draw the main line of the arrow, scaled by the Scale Factor input
            var line = new Line(start, start + direction * scaleFactor);

            RhinoDoc.ActiveDoc.Objects.AddLine(line, LayerAttributes(layerName, color));

            // Draw the arrowhead
            AddArrowHead(line.To, direction * scaleFactor, color, scaleFactor, layerName);

            // Add label for clarity
            AddTextAtPoint(line.To, label, color, scaleFactor, layerName);
        }

        /// Draws an arrowhead at the specified tip of the arrow, oriented along the direction vector.
        private void AddArrowHead(Point3d tip, Vector3d direction, System.Drawing.Color color, double scaleFactor, string layerName)
        {
            if (direction.Length == 0) return;

            // The arrowhead size is 10% of the arrow length, with a floor of 0.3. A 2.0 arrow
            // gives a 0.3 head, and a 10.0 arrow gives a 1.0 head.
            double arrowHeadSize = Math.Max(0.3, direction.Length * 0.1); // Dynamically adjust size based on arrow length
            Vector3d directionUnit = direction;
            directionUnit.Unitize();

            // Create arrowhead vectors
            Point3d arrowHeadBase = tip - directionUnit * arrowHeadSize;
            Vector3d left = new Vector3d(directionUnit);
            // The barbs are rotated about world Z. For an arrow parallel to Z, the rotation leaves
            // them on the shaft, so the head collapses onto the line.
            left.Rotate(Rhino.RhinoMath.ToRadians(30), Vector3d.ZAxis); // Rotate left
            Vector3d right = new Vector3d(directionUnit);
            right.Rotate(Rhino.RhinoMath.ToRadians(-30), Vector3d.ZAxis); // Rotate right

            // Define points for arrowhead lines
            Point3d leftPoint = arrowHeadBase + left * arrowHeadSize;
            Point3d rightPoint = arrowHeadBase + right * arrowHeadSize;

            // Create arrowhead polyline
            var arrowHead = new Polyline(new List<Point3d> { leftPoint, tip, rightPoint, leftPoint });
            RhinoDoc.ActiveDoc.Objects.AddPolyline(arrowHead, LayerAttributes(layerName, color));
        }

        /// Adds text at the specified location to label graphics.
        private void AddTextAtPoint(Point3d location, string text, System.Drawing.Color color, double scaleFactor, string layerName)
        {
            // Create the text entity
            double textHeight = Math.Max(0.5, scaleFactor * 0.5);
            var plane = new Plane(location, Vector3d.ZAxis);

            // Add text to the Rhino document
            RhinoDoc.ActiveDoc.Objects.AddText(text, plane, textHeight, "Arial", false, false, LayerAttributes(layerName, color));
        }


        
        /// <summary>
        /// The cached JSON is looked up beside the Grasshopper file, named as the file name plus
        /// "_analysis.json". An exception there is reported, and base.Read still runs.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            try
            {
                // Get the directory and filename of the current Grasshopper file
                string grasshopperFileDirectory = System.IO.Path.GetDirectoryName(OnPingDocument().FilePath);
                string grasshopperFileName = System.IO.Path.GetFileNameWithoutExtension(OnPingDocument().DisplayName);

                // Handle the asterisk added by Grasshopper to indicate unsaved files
                if (grasshopperFileName.Contains("*"))
                {
                    grasshopperFileName = grasshopperFileName.Replace("*", "");
                }

                // Construct the expected path for the JSON file
                string jsonFilePath = Path.Combine(grasshopperFileDirectory, grasshopperFileName + "_analysis.json");

                // Check if the JSON file exists and read its contents
                if (File.Exists(jsonFilePath))
                {
                    cachedAnalysisJson = File.ReadAllText(jsonFilePath);
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"Loaded analysis results from {jsonFilePath}");
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to load previous analysis results: " + ex.Message);
            }

            return base.Read(reader);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Call the base class write method to handle the default serialization
            return base.Write(writer);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.analysis_visual; }
        }

        /// <summary>
        /// This GUID identifies the component in saved definitions. Changing it breaks loading of
        /// existing files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A3C1E2F4-78D9-4567-8D1A-91D2E5C12345");
    }
}
