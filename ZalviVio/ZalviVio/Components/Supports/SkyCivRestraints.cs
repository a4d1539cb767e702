/*
 * Builds a six-character restraint code, one character per degree of freedom in the order Tx, Ty,
 * Tz, Rx, Ry, Rz, from six optional generic inputs. It can replace one position with 'S' to mark a
 * spring. The code is output as a plain string and also inside a CalvaDorRestraintObject that
 * carries the stiffness value. SkyCivSupport reads that object and places the value on each 'S'
 * position.
 */
using Constants;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino.Geometry;
using System;
using System.Drawing;
using ZalviVio.CalvaDor;

namespace ZalviVio.Components.Supports
{
    public partial class SkyCivRestraints : BaseComponent
    {
        public SkyCivRestraints()
          : base("SkyCivRestraints", "Restraints", "Component for creating 6 character restraint code i.e. FFFRRR.", "SkyCiv", IconConstants.SUPPORTS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Every input is optional. The spring flag defaults to false and the stiffness value to 0,
        /// while the stiffness type has no default and stays null when unwired.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Translational X", "Tx", "Translational DOF in Global X Axis", GH_ParamAccess.item);
            pManager[0].Optional = true;
            pManager.AddGenericParameter("Translational Y", "Ty", "Translational DOF in Global Y Axis", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddGenericParameter("Translational Z", "Tz", "Translational DOF in Global Z Axis", GH_ParamAccess.item);
            pManager[2].Optional = true;
            pManager.AddGenericParameter("Rotational X", "Rx", "Rotational DOF in Global X Axis", GH_ParamAccess.item);
            pManager[3].Optional = true;
            pManager.AddGenericParameter("Rotational Y", "Ry", "Rotational DOF in Global Y Axis", GH_ParamAccess.item);
            pManager[4].Optional = true;
            pManager.AddGenericParameter("Rotational Z", "Rz", "Rotational DOF in Global Z Axis", GH_ParamAccess.item);
            pManager[5].Optional = true;
            pManager.AddBooleanParameter("Spring Support", "S", "Spring Support?", GH_ParamAccess.item, false);
            pManager[6].Optional = true;
            // Only the four exact, case-sensitive strings matched in SolveInstance change the
            // code, and any other text gives the plain six-value code.
            pManager.AddTextParameter("Stiffness Type", "ST", "Stiffness Type i.e. Y_TRANS/Y_ROT/Z_TRANS/Z_ROT", GH_ParamAccess.item);
            pManager[7].Optional = true;
            pManager.AddNumberParameter("Stiffness Value", "TS", "Stiffness Value for Translational or Rotational Stiffness.", GH_ParamAccess.item, 0);
            pManager[8].Optional = true;
            
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Restraint Code", "RC", "Restraint Code", GH_ParamAccess.item);
            pManager.AddGenericParameter("RestraintObject", "RO", "Restraint Object", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool spring = false;
            string stiffType = null;
            double stiffVal = 0;

            var restraintCode = "";
            GH_ObjectWrapper iTx = new GH_ObjectWrapper();
            GH_ObjectWrapper iTy = new GH_ObjectWrapper();
            GH_ObjectWrapper iTz = new GH_ObjectWrapper();
            GH_ObjectWrapper iRx = new GH_ObjectWrapper();
            GH_ObjectWrapper iRy = new GH_ObjectWrapper();
            GH_ObjectWrapper iRz = new GH_ObjectWrapper();

            DA.GetData(0, ref iTx);
            DA.GetData(1, ref iTy);
            DA.GetData(2, ref iTz);
            DA.GetData(3, ref iRx);
            DA.GetData(4, ref iRy);
            DA.GetData(5, ref iRz);

            // ExtractValue converts each wrapper into the text for its position in the code, and
            // the six results are joined in DOF order.
            var TxVal = ExtractValue(iTx);
            var TyVal = ExtractValue(iTy);
            var TzVal = ExtractValue(iTz);
            var RxVal = ExtractValue(iRx);
            var RyVal = ExtractValue(iRy);
            var RzVal = ExtractValue(iRz);

            DA.GetData(6, ref spring);
            DA.GetData(7, ref stiffType);
            DA.GetData(8, ref stiffVal);

            // The code starts as Tx so the Y_TRANS branch can append the rest, while every other
            // branch reassigns the whole string.
            restraintCode = TxVal;

            if(spring == true)
            {
                String[] stiffTypeList = { "Y_TRANS", "Y_ROT", "Z_TRANS", "Z_ROT" };
                // Passes the four type names and input index 7 to CustomValueLists, and does so
                // only while the spring flag is on.
                CustomValueLists("Stiffness Type", "ST", 7, stiffTypeList);
                // The spring type decides where the 'S' goes: Y_TRANS replaces Ty, Y_ROT replaces
                // Ry, Z_TRANS replaces Tz and Z_ROT replaces Rz. For example, with extracted
                // values F, F, F, R, R, R and Z_TRANS, the code becomes FFSRRR.
                if (stiffType == "Y_TRANS")
                {
                    // This is appended to the Tx seed, giving Tx + "S" + Tz + Rx + Ry + Rz, with
                    // Ty left out.
                    restraintCode +=  "S" + TzVal + RxVal + RyVal + RzVal;
                }
                else if(stiffType == "Y_ROT")
                {
                    restraintCode =  TxVal + TyVal + TzVal + RxVal + "S" + RzVal;
                }
                else if (stiffType == "Z_TRANS")
                {
                    restraintCode =  TxVal + TyVal + "S" + RxVal + RyVal + RzVal;
                }
                else if (stiffType == "Z_ROT")
                {
                    // Built in two steps: the first five values followed by "S" in the Rz
                    // position.
                    restraintCode =  TxVal + TyVal + TzVal + RxVal + RyVal;
                    restraintCode +=  "S";
                }
                else
                {
                    // A spring flag with a null or unrecognised type still yields a code with no
                    // 'S'.
                    restraintCode =  TxVal + TyVal + TzVal + RxVal + RyVal + RzVal;
                }
            }
            else
            {
                restraintCode =  TxVal + TyVal + TzVal + RxVal + RyVal + RzVal;
            }

            //set output
            DA.SetData(0, restraintCode);

            CalvaDorRestraintObject restraint = new CalvaDorRestraintObject();
            restraint.RestraintCode = restraintCode;
            // The stiffness value is stored whether or not the spring flag is on, but
            // SkyCivSupport applies it only to positions marked 'S'.
            restraint.StiffnessVal = stiffVal;
            DA.SetData(1, restraint);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.DOF_6;

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return base.Read(reader);
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("03470F59-D00E-49FF-8815-0D1E75362A34"); }
        }
        public override void ExpireSolution(bool recompute)
        {
            base.ExpireSolution(recompute);
        }

    }
}
