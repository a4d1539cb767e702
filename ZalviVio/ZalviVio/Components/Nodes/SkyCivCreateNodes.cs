/*
 * Turns a tree of points, or of text lines written as {x,y,z}, into a list of Node objects on the
 * first output. Each solve first deletes the Rhino document points added on the previous solve. It
 * then walks every branch in order: point items are kept as they are, while each text line is
 * parsed, checked, and also drawn as a point in the active document, with its id kept in
 * addedPoints so the next solve can remove it. Invalid parsed points raise one error listing them,
 * and the nodes keep the order in which the points were collected.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using CalvaDor.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Constants;
namespace ZalviVio.Components.Nodes
{
    public class SkyCivCreateNodes : GH_Component
    {
        /// <summary>
        /// Grasshopper identifies this component type by this value in saved definitions, so it has
        /// to stay the same.
        /// </summary>
        public override Guid ComponentGuid => new Guid("5F4FC61C-56D4-4C39-9A81-EAB26B9914CD");

        // The points this component added to the Rhino document on its last solve.
        List<Guid> addedPoints = new List<Guid>();



        public SkyCivCreateNodes() 
          : base("SkyCivCreateNodes", "CreateNodes/CN",
              "Component for Creating Nodes from List of Points or List of strings in {x,y,z} format specified via Panel.",
              "SkyCiv",
              IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Points","P","3D Points",GH_ParamAccess.tree);
           
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Nodes", "N", "Nodes", GH_ParamAccess.list);
            pManager.AddGenericParameter("Ids", "Ids", "Ids", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
          
            Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo> PointsTree = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo>();
            List<Grasshopper.Kernel.Types.GH_Point> points = new List<Grasshopper.Kernel.Types.GH_Point>();

            DA.GetDataTree(0, out PointsTree);
            // Deleting the previous solve's points before parsing keeps re-solves from piling up
            // copies in the document; passing true makes each delete quiet.
            foreach (Guid id in addedPoints)
                Rhino.RhinoDoc.ActiveDoc.Objects.Delete(id, true);
            addedPoints.Clear();
            List<Node> coordNodesList = new List<Node>();
            bool isAllValid = true;
            string invalidPts = "";
            if (PointsTree != null)
            {
                for (var i = 0; i < PointsTree.Branches.Count; i++)
                {
                    var branch = PointsTree.Branches[i];
                    for (var j = 0; j < branch.Count; j++)
                    {
                        var obj = branch[j];
                        Type objType = obj.GetType();
                        // Types are compared exactly, so an item of any other type, including a
                        // derived one, is passed over without a message.
                        if (objType == typeof(GH_Point))
                        {
                            points.Add((GH_Point)obj);
                        }
                        else if (objType == typeof(GH_String))
                        {
                            GH_String text = (GH_String)obj;
                            // Splitting on both characters leaves an empty entry between the two
                            // characters of a Windows line break; the check below skips such
                            // entries.
                            string[] lines = text.Value.Split(new[] { '\r', '\n' });

                            foreach (string item in lines)
                            {
                                if (item == null || item == "")
                                    continue;
                                var newPt = item.Replace("{", "");
                                newPt = newPt.Replace("}", "");
                                if (newPt != null)
                                {
                                    string[] coordinates = newPt.Split(',');
                                    // Only the first three comma-separated parts are read, so
                                    // "{1.5,2,3}" becomes "1.5,2,3" and then the point (1.5, 2,
                                    // 3). Any further parts are ignored, and fewer than three
                                    // parts throws.
                                    Rhino.Geometry.Point3d pt = new Point3d(double.Parse(coordinates[0], CultureInfo.InvariantCulture), double.Parse(coordinates[1], CultureInfo.InvariantCulture), double.Parse(coordinates[2], CultureInfo.InvariantCulture));

                                    // A part such as NaN still parses but makes the point invalid,
                                    // so that line goes into the error text rather than the
                                    // output.
                                    if(pt.IsValid)
                                    {
                                        points.Add(new Grasshopper.Kernel.Types.GH_Point(pt));
                                        // Every valid parsed point is also added to the active
                                        // Rhino document, in place of those of the last solve.
                                        addedPoints.Add(Rhino.RhinoDoc.ActiveDoc.Objects.AddPoint(pt));
                                    }
                                    else
                                    {
                                        isAllValid = false;
                                        invalidPts += item;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if(!isAllValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Some of the points are not valid. Please correct or remove. Invalid points are ::" + invalidPts);
            }
            if (points.Count > 0)
            {
                foreach (GH_Point p in points)
                {
                    // Each point yields one node with the same coordinates, whether it came in as
                    // a point or as text; only the text points were also added to the document.
                    coordNodesList.Add(new Node(p.Value.X, p.Value.Y, p.Value.Z));
                }
               
            }

            // Nodes from the valid points are returned even when the error above was raised.
            DA.SetDataList(0, coordNodesList);
            
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return global::ZalviVio.Properties.Resources.nodes;
            }
        }
    }
}
