/*
 * A hidden Grasshopper component whose output is a dictionary of distributed-load definitions,
 * keyed by string and wrapped so it can pass through a generic parameter. The dictionary is saved
 * to the document as a single JSON string by Write and replaced wholesale by Read. SolveInstance
 * does not read the Beams input; it only sends the dictionary out. The view handlers sort the load
 * list by column, paint rows as selected or unselected, and keep a select-all checkbox in step
 * with the selection. They expect nodalListBox, selectAll and lvwColumnSorter to be set before any
 * event reaches them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using System.Drawing;
using Rhino;
using ZalviVio.Properties;
using ZalviVio.CalvaDor;
using Grasshopper.GUI;
using CalvaDor.Models;
using System.Linq;
using Constants;
using Newtonsoft.Json;
using System.Windows.Forms.VisualStyles;
using System.Net.Http;

namespace ZalviVio
{
    public class GhcSkyCivDistributedLoad_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Holds the column the list is sorted by and the sort direction; lvw_ColumnClick changes
        /// it and then calls Sort on the list.
        /// </summary>
        ListViewColumnSorter lvwColumnSorter;

        GhcSkyCivCustomListView nodalListBox = null;

        TextBox fxStartBox = null;
        TextBox fyStartBox = null;
        TextBox fzStartBox = null;
        TextBox fxEndBox = null;
        TextBox fyEndBox = null;
        TextBox fzEndBox = null;
        TextBox startAtBox = null;
        TextBox endAtBox = null;
        TextBox loadGroupBox = null;
        int loadCounter = 0;
        CheckBox selectAll = null;
        ComboBox axisBox = null;

        /// <summary>
        /// Read is the only method here that assigns this, and SolveInstance and Write use it as it
        /// stands.
        /// </summary>
        Dictionary<string, CalvaDorDistLoadDefinition> distLoads;

        Dictionary<string, global::CalvaDor.Models.Node> startNodeDict = new Dictionary<string, global::CalvaDor.Models.Node>();
        Dictionary<string, global::CalvaDor.Models.Node> endNodeDict = new Dictionary<string, global::CalvaDor.Models.Node>();


        /// <summary>
        /// Initializes a new instance of the GhcSkyCivDistributedLoad_OBSOLETE class.
        /// </summary>
        public GhcSkyCivDistributedLoad_OBSOLETE()
          : base("SkyCivDistributedLoad", "DistributedLoad",
              "Distributed Load",
              "SkyCiv", IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Beams", "Beams", "Beams", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("DistLoads", "DistLoads", "DistLoads", GH_ParamAccess.item);
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        #region VIEW

        /// <summary>
        /// Clicking the column already sorted on flips the direction, and clicking any other column
        /// makes it the sort column in ascending order. For example, clicking column 2 twice sorts
        /// ascending and then descending.
        /// </summary>
        private void lvw_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                if (lvwColumnSorter.Order == SortOrder.Ascending)
                {
                    lvwColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    lvwColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                lvwColumnSorter.SortColumn = e.Column;
                lvwColumnSorter.Order = SortOrder.Ascending;
            }
            nodalListBox.Sort();
        }

        /// <summary>
        /// Returns true as soon as one item's Member, as text, equals text; a null text never
        /// matches and an empty array gives false.
        /// </summary>
        private Boolean checkForEquality(string text, CalvaDorDistLoadDefinition[] allItems)
        {
            bool equal = false;
            for (int i = 0; i < allItems.Length; i++)
            {
                if (text != null && text.Equals(allItems[i].Member.ToString()))
                {
                    equal = true;
                    return equal;
                }
            }
            return equal;
        }

        /// Drawing


        protected void nodalListBox_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // Headers keep the system look; only rows and cells are painted by hand.
            e.DrawDefault = true;
        }

        /// <summary>
        /// Paints a selected row as white text on blue and any other row as black text on white.
        /// </summary>
        private void nodalListBox_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            if (e.Item.Selected)
            {
                // Each row is painted in its own colours; the list's colours are left as they are.
                e.Graphics.FillRectangle(Brushes.Blue, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Item.Text, e.Item.Font, e.Bounds, Color.White, TextFormatFlags.Left);

            }
            else
            {
                // Drawing an unselected row means not every row is selected, so the select-all box
                // is cleared; CheckBoxCheckedChanged then leaves the selection alone because the
                // selected count is below the item count.
                selectAll.Checked = false;
                e.Graphics.FillRectangle(Brushes.White, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Item.Text, e.Item.Font, e.Bounds, Color.Black, TextFormatFlags.Left);

            }
        }

        /// <summary>
        /// Uses the same colours as the row handler, cell by cell, so subitems follow their row's
        /// selection state.
        /// </summary>
        private void nodalListBox_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            if (e.Item.Selected)
            {
                e.Graphics.FillRectangle(Brushes.Blue, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font, e.Bounds, Color.White, TextFormatFlags.Left);

            }
            else
            {
                selectAll.Checked = false;
                e.Graphics.FillRectangle(Brushes.White, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font, e.Bounds, Color.Black, TextFormatFlags.Left);

            }
        }

        /// <summary>
        /// Marks the text of each selected row blue; nothing here restores the colour when a row is
        /// deselected.
        /// </summary>
        private void NodalItemSelectionChanged(object sender, EventArgs e)
        {

            ListView lvw = sender as ListView;

            for (int a = 0; a < lvw.SelectedItems.Count; a++)
            {
                lvw.SelectedItems[a].ForeColor = Color.Blue;
            }
        }

        /// <summary>
        /// Checking selects every row; unchecking clears them only while every row is selected, so
        /// the uncheck made by drawing an unselected row keeps the selection.
        /// </summary>
        private void CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            CheckBox check = sender as CheckBox;
            if (check.Checked)
            {
                foreach (ListViewItem lvi in nodalListBox.Items)
                {
                    lvi.Selected = true;
                }
            }

            if (!check.Checked && nodalListBox.SelectedItems.Count == nodalListBox.Items.Count)
            {
                foreach (ListViewItem lvi in nodalListBox.Items)
                {
                    lvi.Selected = false;
                }
            }




        }

        #endregion

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Until Read has assigned distLoads, the wrapped value is null.
            IGH_Goo goo = new GH_ObjectWrapper(distLoads);
            DA.SetData("DistLoads", goo);

        }

        #region DATA SAVING 


        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The loads go into their own chunk under a fixed item name, which Read looks up by
            // the same names, before the base writes the component's standard data.
            GH_IO.Serialization.GH_IWriter chunk = writer.CreateChunk("CustomDistLoadData");
            var data = JsonConvert.SerializeObject(distLoads);
            chunk.SetString("DistributedLoad", data);

            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {

            // If a file lacks the chunk or the item, distLoads is left as it was and the base read
            // still runs.
            GH_IO.Serialization.GH_IReader chunk = reader.FindChunk("CustomDistLoadData");

            if (chunk != null)
            {
                if (chunk.ItemExists("DistributedLoad"))
                {
                    string data = chunk.GetString("DistributedLoad");
                    // Replaces the whole dictionary rather than merging into it.
                    distLoads = JsonConvert.DeserializeObject<Dictionary<string, CalvaDorDistLoadDefinition>>(data);

                }

            }

            return base.Read(reader);
        }

        #endregion

        protected override System.Drawing.Bitmap Icon => ZalviVio.Properties.Resources.distributed_load;
        public override Guid ComponentGuid => new Guid("17c2fbb3-b01f-49ca-8c9b-39ed5a5be47b");
    }
}
