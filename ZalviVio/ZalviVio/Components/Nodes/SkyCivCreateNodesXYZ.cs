/*
 * Builds Node objects from three separate coordinate inputs, X, Y and Z, each a tree of numbers or
 * of text lines. ExtractPoints flattens each tree into one list of doubles, and the longest of the
 * three lists sets IdCount. The base class's ProcessListForDefaults is then applied to each list,
 * and nodes are made index by index, so the i-th X, Y and Z values form the i-th node. When all
 * three inputs are empty, the component reports an error and sets no output.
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
    public class SkyCivCreateNodesXYZ : BaseComponent
    {
        /// <summary>
        /// Grasshopper identifies this component type by this value in saved definitions, so it has
        /// to stay the same.
        /// </summary>
        public override Guid ComponentGuid => new Guid("9FB2CD55-8A72-41EF-8232-240BEA3881D4");



        public SkyCivCreateNodesXYZ()
          : base("SkyCivCreateNodes_XYZ", "CN_XYZ",
              "Component for Creating Nodes from X,Y,Z Coordinates",
              "SkyCiv",
              IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {

        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(@"X","X","X Points",GH_ParamAccess.tree);
            pManager.AddGenericParameter(@"Y","Y","Y Points",GH_ParamAccess.tree);
            pManager.AddGenericParameter(@"Z","Z","Z Points",GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Nodes", "N", "Nodes", GH_ParamAccess.list);
            pManager.AddGenericParameter("Ids", "Ids", "Ids", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo> XPoints = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo>();
            Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo> YPoints = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo>();
            Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo> ZPoints = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo>();
          

            DA.GetDataTree(0, out XPoints);
            DA.GetDataTree(1, out YPoints);
            DA.GetDataTree(2, out ZPoints);

            List<Node> coordNodesList = new List<Node>();

            // The count covers items across all branches of each tree, so a single value on any
            // one input is enough to go on.
            if (XPoints.LongCount() == 0 && YPoints.LongCount() == 0 && ZPoints.LongCount() == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please specify at least one set of coordinates.");

            }
            else
            {
                List<double> xPointsTree = ExtractPoints(XPoints);
                List<double> yPointsTree = ExtractPoints(YPoints);
                List<double> zPointsTree = ExtractPoints(ZPoints);


                // For example, 5 X values, 1 Y value and no Z values give an IdCount of 5.
                IdCount = Math.Max(xPointsTree.Count, Math.Max(yPointsTree.Count, zPointsTree.Count));

                // Below method will ensure that IdCount no of elements are created.
                xPointsTree = ProcessListForDefaults(xPointsTree, 0);
                yPointsTree = ProcessListForDefaults(yPointsTree, 0);
                zPointsTree = ProcessListForDefaults(zPointsTree, 0);
                
                if (xPointsTree.Count > 0)
                {
                    // The loop runs over the X list and reads Y and Z at the same index, so it
                    // relies on the default step above leaving the Y and Z lists at least as long
                    // as the X list.
                    for(int i=0;i<xPointsTree.Count;i++)
                    {
                        coordNodesList.Add(new Node(xPointsTree[i], yPointsTree[i], zPointsTree[i]));
                    }
                }

                

                DA.SetDataList(0, coordNodesList);

            }

        }

        /// <summary>
        /// Collects every value of the tree, branch by branch and item by item, into one flat list,
        /// so the branch structure is lost: branches {0} [1, 2] and {1} [3] give [1, 2, 3]. Items
        /// are matched by exact type, GH_Number or GH_String, and anything else is skipped. A null
        /// tree gives an empty list.
        /// </summary>
        private static List<double> ExtractPoints(GH_Structure<IGH_Goo> PointsTree)
        {
            List<double> output = new List<double>();

            if (PointsTree != null)
            {
                for (var i = 0; i < PointsTree.Branches.Count; i++)
                {
                    var branch = PointsTree.Branches[i];

                    for (var j = 0; j < branch.Count; j++)
                    {

                    var obj = branch[j];
                    Type objType = obj.GetType();
                    

                    if (objType == typeof(GH_Number))
                    {
                        output.Add(((GH_Number)obj).Value);
                    }
                     else if (objType == typeof(GH_String))
                     {
                        GH_String text = (GH_String)obj;
                       
                        // Each line of a text item is one value, so a panel holding "1", "{2.5}"
                        // and "3" on separate lines adds 1, 2.5 and 3. The empty entries left by a
                        // Windows line break are skipped below.
                        string[] lines = text.Value.Split(new[] { '\r', '\n' });

                        foreach (string item in lines)
                        {
                            if (item == null || item == "")
                                continue;

                            // Braces are stripped so "{2.5}" parses as 2.5. The parse throws on
                            // any other non-numeric text and takes a dot as the decimal separator
                            // whatever the culture.
                            var newPt = item.Replace("{", "");
                            newPt = newPt.Replace("}", "");

                            if (newPt != null)
                            {
                                output.Add(double.Parse(newPt, CultureInfo.InvariantCulture));
                            }
                        }
                     }
                    }
                }

            }

            return output;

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
