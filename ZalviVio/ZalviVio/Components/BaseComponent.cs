/*
 * A Grasshopper component base class that puts dropdown value lists on chosen inputs and pads
 * per-item input lists up to a shared count. A value list is either attached new, rebuilt in place
 * or reused, depending on the nickname of the source already wired to the input. IdCount is state
 * shared by all padding helpers, so subclasses must set it before padding inputs. A static helper
 * also matches members to node pairs regardless of direction.
 */
using ZalviVio.Constants;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using CalvaDor.Models;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.Kernel.Special;

namespace ZalviVio.Components;

public abstract class BaseComponent : GH_Component
{
    /// <summary>
    /// Target length for the padding helpers; while it stays 0 no list is padded, since the
    /// difference is never positive.
    /// </summary>
    public int IdCount { get; set; } = 0;

    public BaseComponent()
    {
    }

    public BaseComponent(string name, string nickname, string description, string category, string subCategory)
        : base(name, nickname, description, category, subCategory)
    {
    }

    #region Common Methods

    // Handle creation or updation of Value Lists
    protected GH_ValueList CustomValueLists(string NickName, string Name, int InputIndex, string[] ItemArr, Boolean attachValList = false, Boolean NickNameIgnore = false)
    {
        // Serves as the type template for the GetType checks below; when returned unchanged it is
        // attached to nothing.
        GH_ValueList valueList = new GH_ValueList();
        bool FoundNickNameDifference = false;
        // A true flag means the connected list gets rebuilt; NickNameIgnore forces that even when
        // nicknames already match.
        if (NickNameIgnore == false)
        {
            if (Params.Input[InputIndex].Sources.Count > 0)
            {
                FoundNickNameDifference = Params.Input[InputIndex].Sources[0].NickName != NickName;
            }
        }
        else
        {
            FoundNickNameDifference = true;
        }

        if (attachValList == true)
        {
            // A list is only created when the input has no source, so an existing wire is never
            // replaced.
            if (Params.Input[InputIndex].Sources.Count == 0)
            {
                float Multiplier = 11.0f;
                GH_ValueList newValueList = new GH_ValueList();
                newValueList.CreateAttributes();
                float x = Attributes.Pivot.X - 200;
                // Places the list 200 units left of the component, 40 units lower per input index
                // and raised by 11; for example InputIndex 2 gives y = pivot Y + 69.
                float y = Attributes.Pivot.Y + (InputIndex * 40) - Multiplier;
                System.Drawing.PointF pt = new System.Drawing.PointF(x, y);

                newValueList.Attributes.Pivot = pt;

                newValueList.ListItems.Clear();
                foreach (var item in ItemArr)
                {
                    // Each expression wraps the item in double quotes so the list emits it as
                    // text.
                    newValueList.ListItems.Add(new GH_ValueListItem(item, string.Format(@"""{0}""", item)));
                }


                OnPingDocument().AddObject(newValueList, false);

                Params.Input[InputIndex].AddSource(newValueList);
                // Pulls the new list's current value into the input straight away.
                Params.Input[InputIndex].CollectData();
            }
        }

        // The flag was computed while the input was still empty, so a list attached in this same
        // call is renamed here only when NickNameIgnore is set. The GetType check requires the
        // source to be exactly a GH_ValueList.
        if ((Params.Input[InputIndex].Sources.Count > 0) && (FoundNickNameDifference == true)
             && valueList.GetType() == Params.Input[InputIndex].Sources[0].GetType())
        {
            valueList = Params.Input[InputIndex].Sources[0] as GH_ValueList;
            valueList.ListItems.Clear();
            valueList.ListMode = GH_ValueListMode.DropDown;
            valueList.Name = Name;
            valueList.NickName = NickName;
            foreach (var item in ItemArr)
            {
                valueList.ListItems.Add(new GH_ValueListItem(item, string.Format(@"""{0}""", item)));
            }
            return valueList;
        }
        else if (Params.Input[InputIndex].Sources.Count > 0
                        && Params.Input[InputIndex].Sources[0].NickName == NickName
                        && valueList.GetType() == Params.Input[InputIndex].Sources[0].GetType())
        {
            // A matching nickname means the list is already set up, so it is returned untouched
            // and keeps its items and selection.
            valueList = Params.Input[InputIndex].Sources[0] as GH_ValueList;
            return valueList;
        }
        else
        {
            return valueList;
        }
    }

    /// <summary>
    /// Never attaches a list; on a nickname mismatch it rebuilds the items so each shows the
    /// dictionary value and outputs its integer key, so an entry {3: "A"} displays A and yields 3.
    /// </summary>
    protected GH_ValueList CustomValueLists(string NickName, string Name, int InputIndex, Dictionary<int, string> ItemDict)
    {
        
        GH_ValueList valueList = new GH_ValueList();

        if ((Params.Input[InputIndex].Sources.Count > 0)
            && (Params.Input[InputIndex].Sources[0].NickName != NickName)
            && valueList.GetType() == Params.Input[InputIndex].Sources[0].GetType())
        {
            valueList = Params.Input[InputIndex].Sources[0] as GH_ValueList;
            valueList.ListItems.Clear();
            valueList.ListMode = GH_ValueListMode.DropDown;
            valueList.Name = Name;
            valueList.NickName = NickName;

            foreach (var kvp in ItemDict)
            {
                valueList.ListItems.Add(new GH_ValueListItem(kvp.Value, kvp.Key.ToString()));
            }
            return valueList;
        }
        else if (Params.Input[InputIndex].Sources.Count > 0
                && Params.Input[InputIndex].Sources[0].NickName == NickName
                && valueList.GetType() == Params.Input[InputIndex].Sources[0].GetType())
        {
            valueList = Params.Input[InputIndex].Sources[0] as GH_ValueList;
            return valueList;
        }
        else
        {
            return valueList;
        }
    }

    /// <summary>
    /// Changes and returns the same list: one vector is copied into every missing slot, otherwise
    /// zero vectors are added; with IdCount 3 and one vector there are three copies, and with two
    /// vectors one (0,0,0) is added.
    /// </summary>
    protected List<Vector3d> ProcessVecListForDefaults(List<Vector3d> inputList)
    {
        int inputLength = inputList.Count;

        int difference = IdCount > inputLength ? IdCount - inputLength : 0;

        if (inputList.Count == 1)
        {
            var defaultVector = inputList[0];
            for (var i = 0; i < difference; i++)
            {
                inputList.Add(new Vector3d(defaultVector.X, defaultVector.Y, defaultVector.Z));
            }
        }
        else
        {
            for (var i = 0; i < difference; i++)
            {
                inputList.Add(new Vector3d(0, 0, 0));
            }
        }

        return inputList;
    }

    /// <summary>
    /// Every missing slot gets defaultValue, even when the list holds one entry.
    /// </summary>
    protected List<string> ProcessListForDefaults(List<string> inputList, string defaultValue = "")
    {
        var inputLength = inputList.Count;

        var difference = IdCount > inputLength ? IdCount - inputLength : 0;

        for (var i = 0; i < difference; i++)
        {
            inputList.Add(defaultValue);
        }

        return inputList;
    }

    /// <summary>
    /// A single value is repeated up to IdCount; with zero or several entries the gaps are filled
    /// with 0.0.
    /// </summary>
    protected List<double> ProcessListForDefaults(List<double> inputList, double defaultValue = 0.0)
    {
        int inputLength = inputList.Count;

        int difference = IdCount > inputLength ? IdCount - inputLength : 0;

        if (inputList.Count == 1)
        {
            var defaultValueDouble = inputList[0];
            for (var i = 0; i < difference; i++)
            {
                inputList.Add(defaultValueDouble);
            }
        }
        else
        {
            for (var i = 0; i < difference; i++)
            {
                inputList.Add(0.0);
            }
        }

        return inputList;
    }

    /// <summary>
    /// Copies into a new list and leaves the input as it is, padding with 0.0 even when there is
    /// one entry.
    /// </summary>
    protected List<double> ProcessListForDefaults(List<GH_Number> inputList)
    {
        int inputLength = inputList.Count;

        List<double> temp = new List<double>();

        foreach (var value in inputList)
        {
            temp.Add(value.Value);
        }

        int difference = IdCount > inputLength ? IdCount - inputLength : 0;

        for (var i = 0; i < difference; i++)
        {
            temp.Add(0.0);
        }

        return temp;
    }

    public static bool CompareMemberNodes(Member ml, Node startNodeCoordinates, Node endNodeCoordinates)
    {
        // True when the endpoints match in either order, so a member from A to B also matches
        // nodes B and A.
        return ml.CoordA.Equals(startNodeCoordinates) && ml.CoordB.Equals(endNodeCoordinates)
        || ml.CoordB.Equals(startNodeCoordinates) && ml.CoordA.Equals(endNodeCoordinates);
    }
    #endregion
}
