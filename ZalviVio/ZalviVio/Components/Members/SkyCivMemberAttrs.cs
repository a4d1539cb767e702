/*
 * Gathers the per-member settings used when members are built (rotation angle, end fixities, end
 * offsets, mirroring and the non-linear effects switch) and outputs them as one MemberAttrs
 * object. SolveInstance reads the required inputs in order and stops with no output when any of
 * them gives no data. It then turns each optional offset, given as comma-separated text or as a
 * list, into a three-value array that defaults to zeros. The mirror choice goes through MirrorMap
 * from display text to stored code, and the other values pass through as read. Member components
 * take this object on their attributes input and copy its values onto each member they make.
 */
using Grasshopper.Kernel;
using ZalviVio.Models;
using ZalviVio.Util;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using System;
using Rhino.Geometry;
using CalvaDor.Models;
using System.Collections.Generic;
using System.Globalization;
using Grasshopper.Kernel.Special;
using Grasshopper.Documentation;

namespace ZalviVio.Components.Members
{
    public class SkyCivMemberAttrs : BaseComponent
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SkyCivMemberAttrs()
        : base("SkyCivMemberAttrs", "Member Attributes/MA",
            "Component for Creating Member Attributes", "SkyCiv",
            global::Constants.IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Each SkyCiv component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("F9FF541B-D335-4535-8E7A-6879D8C680B3"); }
        }

        /// <summary>
        /// Keys are the display texts offered on the Mirror input and values are the codes stored
        /// on MemberAttrs.Mirror, so the mirrorOptions array in SolveInstance must list exactly
        /// these keys.
        /// </summary>
        public static readonly Dictionary<string, string> MirrorMap = new Dictionary<string, string>
    {
      { "No", "no" },
      { "y-axis", "y" },
      { "z-axis", "z" },
      { "y-axis and z-axis", "y_and_z" }
    };

        /// <summary>
        /// Display-to-code map for the non-linear effects choice; GetDNLEValue reads it, while
        /// SolveInstance stores the display text as read.
        /// </summary>
        public static readonly Dictionary<string, string> NLEMap = new Dictionary<string, string>
    {
      { "No", "no" },
      { "Yes", "yes" }
    };

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Rotation defaults to 0, so an unconnected input still yields a value and
            // SolveInstance can go on.
            pManager.AddNumberParameter("RotationAngle", "RA", "Angle of Rotation", GH_ParamAccess.item, 0);
            // Both fixities default to the six-character "FFFFFF" and are copied to MemberAttrs
            // unchanged, with no check of their length or letters.
            pManager.AddTextParameter("Fixity A", "FA", "Node A Fixity", GH_ParamAccess.item, "FFFFFF");
            pManager.AddTextParameter("Fixity B", "FB", "Node B Fixity", GH_ParamAccess.item, "FFFFFF");
            // Offsets are generic so they accept comma-separated text or a list; marking indices 3
            // and 4 optional lets the component solve without them.
            pManager.AddGenericParameter("Node A Offsets", "A Offset", "", GH_ParamAccess.item);
            pManager[3].Optional = true;
            pManager.AddGenericParameter("Node B Offsets", "B Offset", "", GH_ParamAccess.item);
            pManager[4].Optional = true;
            pManager.AddTextParameter("Mirror", "M", "Mirror the member about the local y and/or local z axis", GH_ParamAccess.item, "No");
            pManager.AddTextParameter("Disable Non-Linear Effects", "DNLE", "Disable non-linear effects for this member", GH_ParamAccess.item, "No");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Member Attrs", "MA", "Member Attributes object", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double rot = 0.0;
            string fixityA = "FFFFFF";
            string fixityB = "FFFFFF";
            GH_ObjectWrapper offsetA = new GH_ObjectWrapper();
            GH_ObjectWrapper offsetB = new GH_ObjectWrapper();
            MemberAttrs mAttrs = new MemberAttrs();
            string mirror = "No";
            string disableNLEffects = "No";

            // Each required read that yields no data returns at once, leaving the output empty for
            // this solution rather than emitting a half-filled MemberAttrs.
            if (!DA.GetData(0, ref rot)) return;
            if (!DA.GetData(1, ref fixityA)) return;
            if (!DA.GetData(2, ref fixityB)) return;
            // Offsets are optional; an unread offset stays zero.
            DA.GetData(3, ref offsetA);
            DA.GetData(4, ref offsetB);
            if (!DA.GetData(5, ref mirror)) return;
            string[] mirrorOptions = { "No", "y-axis", "z-axis", "y-axis and z-axis" };
            // The four options match MirrorMap's keys, so whatever is picked there is found by
            // GetMirrorValue.
            CustomValueLists("Mirror", "M", 5, mirrorOptions, false, false);

            if (!DA.GetData(6, ref disableNLEffects)) return;
            string[] nlEffectsOptions = { "No", "Yes" };
            CustomValueLists("Disable Non-Linear Effects", "DNLE", 6, nlEffectsOptions, false, false);

            double[] offsetAList = new double[3] { 0, 0, 0 };
            if (offsetA != null)
            {
                // This tests the type of the value the wrapper holds.
                Type tp = offsetA.Value?.GetType();
                // A wrapper with no value gives a null type, matches neither branch, and leaves
                // the offsets at 0,0,0.
                if (tp == typeof(GH_String))
                {
                    string strList = ((GH_String)offsetA.Value).ToString();
                    if (strList != null)
                    {
                        // Text is only parsed when it holds a comma, and in invariant culture so
                        // "." is the decimal mark: "0.5,0,1.2" gives [0.5, 0, 1.2], "0.5,1" gives
                        // [0.5, 1, 0], and a lone "0.5" leaves all three at 0.
                        if (strList.IndexOf(",") != -1)
                        {
                            string[] offsetAStr = strList.Split(',');
                            int index = 0;
                            foreach (var o in offsetAStr)
                            {
                                offsetAList[index] = Double.Parse(o, CultureInfo.InvariantCulture);
                                index++;
                            }
                        }
                    }
                }
                else if (tp == typeof(GH_List))
                {
                    // List items are parsed from their ToString text in the current culture,
                    // filling positions in order from 0.
                    GH_List inList = (GH_List)offsetA.Value;
                    int index = 0;
                    foreach (IGH_Content itemAsIgh in inList.Items)
                    {
                        offsetAList[index] = Double.Parse(itemAsIgh.ToString());
                        index++;
                    }
                }
            }

            // Node B's offsets go through the same steps as node A's above, into their own array.
            double[] offsetBList = new double[3] { 0, 0, 0 };
            if (offsetB != null)
            {
                Type tp = offsetB.Value?.GetType();
                if (tp == typeof(GH_String))
                {
                    string strList = ((GH_String)offsetB.Value).ToString();
                    if (strList != null)
                    {
                        if (strList.IndexOf(",") != -1)
                        {
                            string[] offsetBStr = strList.Split(',');
                            int index = 0;
                            foreach (var o in offsetBStr)
                            {
                                offsetBList[index] = Double.Parse(o, CultureInfo.InvariantCulture);
                                index++;
                            }
                        }
                    }
                }
                else if (tp == typeof(GH_List))
                {
                    GH_List inList = (GH_List)offsetB.Value;
                    int index = 0;
                    foreach (IGH_Content itemAsIgh in inList.Items)
                    {
                        offsetBList[index] = Double.Parse(itemAsIgh.ToString());
                        index++;
                    }
                }
            }

            mAttrs.RotationAngle = rot;
            mAttrs.FixityA = fixityA;
            mAttrs.FixityB = fixityB;
            mAttrs.OffsetA = offsetAList;
            mAttrs.OffsetB = offsetBList;
            // Mirror text that is not a MirrorMap key makes GetMirrorValue return null, and that
            // null is stored.
            mAttrs.Mirror = GetMirrorValue(mirror);
            // Stored as the display text, such as "No" or "Yes", not passed through NLEMap.
            mAttrs.DisableNLEffects = disableNLEffects;
            DA.SetData(0, mAttrs);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.member_attrs;
            }
        }
        /// <summary>
        /// TryGetValue leaves value null when the key is missing and keys are case-sensitive, so
        /// "y-axis and z-axis" yields "y_and_z" but "Y-axis" yields null.
        /// </summary>
        private string GetMirrorValue(string displayMirror)
        {
            String value;
            MirrorMap.TryGetValue(displayMirror, out value);
            return value;
        }
        /// <summary>
        /// Same lookup against NLEMap: "Yes" gives "yes", "No" gives "no", and any other text gives
        /// null.
        /// </summary>
        private string GetDNLEValue(string displayNLE)
        {
            string value;
            NLEMap.TryGetValue(displayNLE, out value);
            return value;
        }
    }
}
