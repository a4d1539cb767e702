/*
 * Builds or reuses dropdown value lists wired into a component's inputs. Both overloads look at
 * the first source of the input at InputIndex. If that source is a GH_ValueList whose nickname
 * differs, its items are replaced and it is renamed. If its nickname already matches, it is
 * returned untouched. The array overload can also create, place and wire a new list when the input
 * has no source, and when no value list is found it returns a new GH_ValueList that is in no
 * document.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ZalviVio.Util
{
    public class BaseUtil
    {
        /// <summary>
        /// Custom Value Lists
        /// </summary>
        public static GH_ValueList CustomValueLists(IGH_Component gH_Component, string NickName, string Name, int InputIndex, string[] ItemArr, bool attachValList = false, bool NickNameIgnore = false)
        {
            var ValueList = new GH_ValueList();
            bool UpdateNickname = false;

            //Check if the source value list nickname differs from the requested nickname, if it does, update the value list
            if (!NickNameIgnore)
            {
                // Only the first source is compared, and with no source UpdateNickname stays
                // false.
                if (gH_Component.Params.Input[InputIndex].Sources.Count > 0)
                {
                    UpdateNickname = gH_Component.Params.Input[InputIndex].Sources[0].NickName != NickName;
                }
            }
            else
            {
                // NickNameIgnore forces the items to be rewritten on every call, even when the
                // nickname already matches.
                UpdateNickname = true;
            }

            if (attachValList == true && gH_Component.Params.Input[InputIndex].Sources.Count == 0)
            {
                float yOffset = 11;

                GH_ValueList tempValList = new GH_ValueList();
                tempValList.CreateAttributes();
                float x = gH_Component.Attributes.Pivot.X - 200;
                // The list sits 200 units left of the component and 40 units lower per input
                // index; for example, pivot (500, 300) with InputIndex 2 gives (300, 369).
                float y = gH_Component.Attributes.Pivot.Y + InputIndex * 40 - yOffset;
                var pivot = new PointF(x, y);
                tempValList.Attributes.Pivot = pivot;

                tempValList.ListItems.Clear();

                foreach (var item in ItemArr)
                {
                    // The expression is the item wrapped in double quotes so that it evaluates to
                    // that text; for example, Steel becomes "Steel".
                    tempValList.ListItems.Add(new Grasshopper.Kernel.Special.GH_ValueListItem(item, string.Format("\"{0}\"", item)));
                }
                // The list is added to the document and then linked as the input's source, and
                // CollectData pulls its current value into the input.
                gH_Component.OnPingDocument().AddObject(tempValList, false);

                gH_Component.Params.Input[InputIndex].AddSource(tempValList);
                gH_Component.Params.Input[InputIndex].CollectData();
            }

            // UpdateNickname was set before any list was attached, so a list created above is
            // renamed and refilled here only when NickNameIgnore is true.
            if (gH_Component.Params.Input[InputIndex].Sources.Count > 0 & UpdateNickname == true)
            {
                // Because this is an exact-type check, a source of any other type falls through to
                // the fresh list returned at the end.
                if (ValueList.GetType() == gH_Component.Params.Input[InputIndex].Sources[0].GetType())
                {
                    ValueList = gH_Component.Params.Input[InputIndex].Sources[0] as GH_ValueList;
                    ValueList.ListItems.Clear();
                    ValueList.ListMode = GH_ValueListMode.DropDown;
                    ValueList.Name = Name;
                    ValueList.NickName = NickName;
                    foreach (var item in ItemArr)
                    {
                        ValueList.ListItems.Add(new Grasshopper.Kernel.Special.GH_ValueListItem(item, string.Format("\"{0}\"", item)));
                    }
                    return ValueList;
                }

            }
            else if (gH_Component.Params.Input[InputIndex].Sources.Count > 0 && gH_Component.Params.Input[InputIndex].Sources[0].NickName == NickName)
            {
                if (ValueList.GetType() == gH_Component.Params.Input[InputIndex].Sources[0].GetType())
                {
                    ValueList = gH_Component.Params.Input[InputIndex].Sources[0] as GH_ValueList;
                    return ValueList;
                }
            }

            return ValueList;
        }

        /// <summary>
        /// Each dictionary key becomes an item's expression and each value its display name; for
        /// example, {1: "Pinned"} shows Pinned and yields 1. This overload never creates or
        /// attaches a list.
        /// </summary>
        public static GH_ValueList CustomValueLists(IGH_Component gH_Component, string NickName, string Name, int InputIndex, Dictionary<int, string> ItemDict)
        {
            var ValueList = new GH_ValueList();

            if (gH_Component.Params.Input[InputIndex].Sources.Count > 0 && gH_Component.Params.Input[InputIndex].Sources[0].NickName != NickName)
            {
                if (ValueList.GetType() == gH_Component.Params.Input[InputIndex].Sources[0].GetType())
                {
                    ValueList = gH_Component.Params.Input[InputIndex].Sources[0] as GH_ValueList;
                    ValueList.ListItems.Clear();
                    ValueList.ListMode = GH_ValueListMode.DropDown;
                    ValueList.Name = Name;
                    ValueList.NickName = NickName;

                    foreach (var item in ItemDict)
                    {
                        ValueList.ListItems.Add(new Grasshopper.Kernel.Special.GH_ValueListItem(item.Value, item.Key.ToString()));
                    }

                    return ValueList;
                }

            }
            else if (gH_Component.Params.Input[InputIndex].Sources.Count > 0 && gH_Component.Params.Input[InputIndex].Sources[0].NickName == NickName)
            {
                if (ValueList.GetType() == gH_Component.Params.Input[InputIndex].Sources[0].GetType())
                {
                    ValueList = gH_Component.Params.Input[InputIndex].Sources[0] as GH_ValueList;
                    return ValueList;
                }
            }

            return ValueList;
        }
    }


}
