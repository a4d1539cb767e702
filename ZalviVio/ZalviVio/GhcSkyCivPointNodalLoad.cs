/*
 * Lets the user place point loads on beam nodes through a dialog opened from the component's
 * context menu, and outputs them as one dictionary of load definitions. The dialog lists the nodes
 * of the input beams with coordinate duplicates removed, and takes force components and a load
 * group from text boxes. The apply button builds the loads into the pointLoads field, sets them as
 * the output's persistent data and expires the solution, after which SolveInstance emits the
 * field. That field is also saved to and read from the file as JSON and refills the dialog when it
 * reopens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using ZalviVio;
using ZalviVio.CalvaDor;
using ZalviVio.Util;
using GhcSkyCivPlugin;
using CalvaDor;

using Newtonsoft.Json;

using Rhino.Geometry;

using Constants;

using Line = Rhino.Geometry.Line;
using Grasshopper.Kernel.Parameters;




namespace ZalviVio
{
    public class GhcSkyCivPointNodalLoad : GH_Component
    {
        /// <summary>
        /// Sort state for the node list; a column click changes its column or direction and resorts
        /// the rows.
        /// </summary>
        private ListViewColumnSorter lvwColumnSorter;
        public GhcSkyCivPointNodalLoad() : base("SkyCivPointNodalLoad", "PointNodalLoad", "Point Load on Nodes", "SkyCiv", IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// These controls are created anew each time the dialog opens and kept in fields so the
        /// click, draw and check handlers can reach them.
        /// </summary>
        private GhcSkyCivCustomListView nodalListBox = null;
        private TextBox fxBox = null;
        private TextBox fyBox = null;
        private TextBox fzBox = null;
        private TextBox loadGroupBox = null;

        private CheckBox selectAll;
        private CheckBox divideAll;
        /// <summary>
        /// Holds the loads from the last apply or file read and is null until either happens. The
        /// dialog, SolveInstance and Write all read it.
        /// </summary>
        private Dictionary<string, CalvaDorPointLoadDefinition> pointLoads;
        //we need an increment
        private int loadCounter = 0;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Items must wrap CalvaDorBeam objects; only their node maps are read, and only when
            // the dialog opens, not during a solve.
            pManager.AddGenericParameter("Beams", "Beams", "Beams", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The whole load dictionary goes out as a single item.
            pManager.AddGenericParameter("PointLoads", "PointLoads", "PointLoads", GH_ParamAccess.item);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // The dialog is reached only through this context-menu entry.
            Menu_AppendItem(menu, "Apply Load", ApplyLoadsOnNodes);
        }

        private void ApplyLoadsOnNodes(object sender, EventArgs e)
        {
            // The form is modal: ShowDialog at the end blocks until the apply button sets its
            // DialogResult or the user closes it.
            Form form = new Form();
            form.Width = 700;
            form.Height = 400;
            form.StartPosition = FormStartPosition.Manual;
            form.Text = "Point Nodal Loads";
            GH_WindowsFormUtil.CenterFormOnCursor(form, true);

            var applyButton = new Button();
            applyButton.Click += new EventHandler(ApplyButtonClicked);

            Label nodeLabel = new Label();
            nodeLabel.Location = new System.Drawing.Point(50, 18);
            nodeLabel.Size = new System.Drawing.Size(99, 18);
            nodeLabel.Text = $"Node Coordinates ";


            // Only the force unit name shown in the labels comes from the document's settings;
            // typed values are stored as entered, with no conversion.
            var unitsUtil = new SettingsUtil();
            var unitsObject = unitsUtil.GetUnitSystemObject(this.OnPingDocument());

            Label fxLabel = new Label();
            fxLabel.Location = new System.Drawing.Point(370, 30);
            fxLabel.Size = new System.Drawing.Size(30, 30);
            fxLabel.Text = $"Fx({unitsObject.ForceDisplay})";

            Label fyLabel = new Label();
            fyLabel.Location = new System.Drawing.Point(430, 30);
            fyLabel.Size = new System.Drawing.Size(30, 30);
            fyLabel.Text = $"Fy({unitsObject.ForceDisplay})";

            Label fzLabel = new Label();
            fzLabel.Location = new System.Drawing.Point(490, 30);
            fzLabel.Size = new System.Drawing.Size(30, 30);
            fzLabel.Text = $"Fz({unitsObject.ForceDisplay})";

            Label loadGrouplabel = new Label();
            loadGrouplabel.Location = new System.Drawing.Point(550, 30);
            loadGrouplabel.Size = new System.Drawing.Size(70, 30);
            loadGrouplabel.Text = $"Load Group ";

            nodalListBox = new GhcSkyCivCustomListView();

            nodalListBox.View = View.Details;
            nodalListBox.GridLines = true;
            nodalListBox.FullRowSelect = true;

            lvwColumnSorter = new ListViewColumnSorter();
            nodalListBox.ListViewItemSorter = lvwColumnSorter;

            nodalListBox.ColumnClick += new ColumnClickEventHandler(this.lvw_ColumnClick);

            ColumnHeader header1 = new ColumnHeader();
            ColumnHeader header2 = new ColumnHeader();
            ColumnHeader header3 = new ColumnHeader();

            header1.Text = "X";
            header1.TextAlign = HorizontalAlignment.Left;
            header1.Width = 60;

            header2.Text = "Y";
            header2.TextAlign = HorizontalAlignment.Left;
            header2.Width = 70;

            header3.Text = "Z";
            header3.TextAlign = HorizontalAlignment.Left;
            header3.Width = 60;

            nodalListBox.Columns.Add(header1);
            nodalListBox.Columns.Add(header2);
            nodalListBox.Columns.Add(header3);

            // Keyed by node id as the beams store it, with the coordinates as value.
            Dictionary<string, NodeCoordinates> nodes = new Dictionary<string, NodeCoordinates>();

            // Each input item must wrap a CalvaDorBeam, or the cast throws. When the same node id
            // appears on several beams, the first one is kept.
            foreach (var beams in this.Params.Input[0].VolatileData.AllData(true))
            {
                var beamObj = (CalvaDorBeam)((GH_ObjectWrapper)beams).Value;
                var nodesObj = beamObj.calvaDorNodes.nodes;

                foreach (var node in nodesObj)
                {
                    if (!nodes.ContainsKey(node.Key))
                    {
                        nodes.Add(node.Key, node.Value);
                    }
                }

            }

            // Nodes are grouped by their coordinates, relying on NodeCoordinates equality and
            // hashing, to find ids that share one position.
            var duplicates =
                from obj in nodes.ToLookup(x => x.Value, x => x.Key)
                    // Only keep sets with more than one entry
                where obj.Count() > 1
                    // Grab each set, to allow us to keep one entry and discard the others
                select obj;

            foreach (var nodesSet in duplicates)
            {
                // The aggregate starts with an empty string followed by a comma, so element 0 of
                // the split is empty and ids[1] is the first id in the group. Every other id in
                // the group is removed.
                string joinedIds = nodesSet.Aggregate("", (s, v) => s + "," + v);
                string[] ids = joinedIds.Split(',');
                var valueToKeep = ids[1].Trim();
                // Splitting again also yields the leading empty string; removing it finds no key
                // and changes nothing. For example, ids 2 and 7 at one point give ',2,7', so 2
                // stays and 7 is removed.
                foreach (var item in joinedIds.Split(','))
                {
                    if (item.Equals(valueToKeep))
                        continue;

                    nodes.Remove(item);
                }
            }

            // Rows hold only the coordinate texts, in dictionary order; the node id is not shown,
            // so loads are later tied to nodes only by these texts parsed back to numbers.
            foreach (var node in nodes)
            {
                string[] arr = new string[3];

                arr[0] = node.Value.x.ToString();
                arr[1] = node.Value.y.ToString();
                arr[2] = node.Value.z.ToString();

                var item = new ListViewItem(arr);
                nodalListBox.Items.Add(item);
            }

            nodalListBox.Width = 220;
            nodalListBox.Height = 100;
            nodalListBox.Left = 50;
            nodalListBox.Top = 50;
            nodalListBox.HideSelection = false;

            // Owner drawing hands row painting to the handlers below, which paint selected rows
            // blue with white text and the rest white with black text.
            nodalListBox.OwnerDraw = true;
            nodalListBox.DrawItem += new DrawListViewItemEventHandler(nodalListBox_DrawItem);
            nodalListBox.DrawSubItem += new DrawListViewSubItemEventHandler(nodalListBox_DrawSubItem);
            nodalListBox.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(nodalListBox_DrawColumnHeader);

            applyButton.Text = $"Apply Loads ";
            applyButton.Width = 300;
            applyButton.Height = 32;
            applyButton.Left = 50;

            fxBox = new TextBox();
            fxBox.Location = new System.Drawing.Point(370, 60);
            // Each force box starts at 0, so applying without edits gives zero loads.
            fxBox.Text = "0";
            fxBox.Width = 50;
            fxBox.Height = 32;
            fxBox.Left = 370;
            fxBox.Top = 60;

            fyBox = new TextBox();
            fyBox.Location = new System.Drawing.Point(430, 60);
            fyBox.Text = "0";
            fyBox.Width = 50;
            fyBox.Height = 32;
            fyBox.Left = 430;
            fyBox.Top = 60;

            fzBox = new TextBox();
            fzBox.Location = new System.Drawing.Point(490, 60);
            fzBox.Text = "0";
            fzBox.Width = 50;
            fzBox.Height = 32;
            fzBox.Left = 490;
            fzBox.Top = 60;

            loadGroupBox = new TextBox();
            loadGroupBox.Location = new System.Drawing.Point(550, 60);
            loadGroupBox.Text = "LG";
            loadGroupBox.Width = 70;
            loadGroupBox.Height = 32;
            loadGroupBox.Left = 550;
            loadGroupBox.Top = 60;


            selectAll = new CheckBox();
            selectAll.Height = 50;
            selectAll.Width = 220;
            selectAll.Location = new System.Drawing.Point(nodalListBox.Location.X, 170);
            selectAll.Text = "Apply to all nodes";
            // The handler is attached before the restore below, so restoring a checked select-all
            // state fires it and selects every row.
            selectAll.CheckedChanged += new EventHandler(SelectAllCheckedChanged);


            divideAll = new CheckBox();
            divideAll.Height = 60;
            divideAll.Width = 220;
            divideAll.Location = new System.Drawing.Point(nodalListBox.Location.X, 200);
            divideAll.Text = "Divide load across all nodes";
            divideAll.CheckedChanged += new EventHandler(DivideAllCheckedChanged);

            // Restores the previous load into the dialog. Forces and the load group come from the
            // first stored load. A row is reselected when its X, Y and Z texts are a stored load's
            // position.
            if (pointLoads != null && pointLoads.Count > 0)
            {
                var valuesArr = pointLoads.Values.ToList().ToArray();
                var loadDefn = valuesArr[0];

                loadGroupBox.Text = loadDefn.LoadGroup;
                fxBox.Text = loadDefn.XMag.ToString();
                fyBox.Text = loadDefn.YMag.ToString();
                fzBox.Text = loadDefn.ZMag.ToString();
                selectAll.Checked = loadDefn.SelectAll;
                // This second assignment turns a null load group into an empty box.
                loadGroupBox.Text = loadDefn.LoadGroup != null ? loadDefn.LoadGroup.ToString() : "";

                foreach (ListViewItem item in nodalListBox.Items)
                {
                    if (checkForEquality(item.SubItems[0].Text + ";" + item.SubItems[1].Text + ";" + item.SubItems[2].Text, valuesArr))
                    {
                        item.Selected = true;
                        item.ListView.FullRowSelect = true;
                        item.ListView.GridLines = true;
                    }
                }
            }

            // The button sits 50 pixels above the bottom edge of the client area.
            applyButton.Top = form.ClientSize.Height - applyButton.Height - 50;

            form.Controls.Add(nodeLabel);
            form.Controls.Add(fxLabel);
            form.Controls.Add(fxBox);
            form.Controls.Add(fyLabel);
            form.Controls.Add(fyBox);
            form.Controls.Add(fzLabel);
            form.Controls.Add(fzBox);
            form.Controls.Add(loadGrouplabel);
            form.Controls.Add(loadGroupBox);

            form.Controls.Add(selectAll);
            form.Controls.Add(divideAll);
            form.Controls.Add(applyButton);
            form.Controls.Add(nodalListBox);
            form.ShowDialog();
        }

        private void lvw_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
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
                // Set the column number that is to be sorted; default to ascending.
                lvwColumnSorter.SortColumn = e.Column;
                lvwColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            nodalListBox.Sort();
        }

        /// <summary>
        /// Returns true as soon as any stored load's "X;Y;Z" position text equals the given text,
        /// and false when none does or the text is null.
        /// </summary>
        private bool checkForEquality(string text, CalvaDorPointLoadDefinition[] allItems)
        {
            bool retFlag = false;

            for (int i = 0; i < allItems.Length; i++)
            {
                // Positions are joined with ';' in X, Y, Z order, the same shape as the row texts
                // they are checked against.
                if (text != null && text.Equals(allItems[i].XPos + ";" + allItems[i].YPos + ";" + allItems[i].ZPos))
                {
                    retFlag = true;
                    return retFlag;
                }
            }

            return retFlag;
        }

        private void ApplyButtonClicked(object sender, EventArgs e)
        {
            // Empty or non-numeric force text leaves the dialog open and the loads as they are.
            if (!double.TryParse(fxBox.Text, out double fx) || !double.TryParse(fyBox.Text, out double fy) || !double.TryParse(fzBox.Text, out double fz))
                return;
            // A fresh dictionary replaces the previous loads, so each apply keeps only the rows
            // selected now.
            pointLoads = new Dictionary<string, CalvaDorPointLoadDefinition>();
            int divide = 1;

            if (divideAll.Checked)
            {
                // With divide checked, the forces are shared evenly among the selected rows: an Fz
                // of -30 on three rows gives -10 each. With no row selected the loop never runs,
                // so the zero divisor is never used and the loads come out empty.
                divide = nodalListBox.SelectedItems.Count;
            }

            // Keys restart on each apply and run 1, 2, 3 in selection order.
            loadCounter = 0;

            foreach (var item in nodalListBox.SelectedItems)
            {
                CalvaDorPointLoadDefinition calvaDorPoint =
                    new CalvaDorPointLoadDefinition();

                calvaDorPoint.XMag = fx / divide;
                calvaDorPoint.YMag = fy / divide;
                calvaDorPoint.ZMag = fz / divide;
                calvaDorPoint.Type = "N";
                calvaDorPoint.LoadGroup = loadGroupBox.Text;
                // Formatting the row text and parsing it here both use the current culture, so the
                // text parses back to the coordinate shown.
                calvaDorPoint.XPos = double.Parse(((ListViewItem)item).SubItems[0].Text);
                calvaDorPoint.YPos = double.Parse(((ListViewItem)item).SubItems[1].Text);
                calvaDorPoint.ZPos = double.Parse(((ListViewItem)item).SubItems[2].Text);
                // The select-all state is stored on each load so that reopening the dialog can
                // restore it.
                calvaDorPoint.SelectAll = selectAll.Checked;

                pointLoads.Add($"{++loadCounter}", calvaDorPoint);
            }

            (sender as Control).FindForm().DialogResult = DialogResult.OK;
            // The loads are also set as the output's persistent data and the solution is expired,
            // so downstream components recompute now; SolveInstance then outputs the same
            // dictionary from the field.
            this.Params.Output[0].ClearData();
            ((Param_GenericObject)this.Params.Output[0]).SetPersistentData(new object[] { pointLoads });
            this.ExpireSolution(true);
        }


        protected void nodalListBox_DrawColumnHeader(Object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // Headers keep the standard look; only rows and cells are custom painted.
            e.DrawDefault = true;
        }


        /// <summary>
        /// Each row is painted in its own colours, without changing the list's. Drawing a row that
        /// is not selected clears the select-all box, so deselecting any node unchecks it while the
        /// list repaints.
        /// </summary>
        private void nodalListBox_DrawItem(Object sender, DrawListViewItemEventArgs e)
        {
            if (e.Item.Selected)
            {
                e.Graphics.FillRectangle(System.Drawing.Brushes.Blue, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Item.Text, e.Item.Font, e.Bounds, System.Drawing.Color.White, TextFormatFlags.Left);
            }
            else
            {
                selectAll.Checked = false;
                e.Graphics.FillRectangle(System.Drawing.Brushes.White, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Item.Text, e.Item.Font, e.Bounds, System.Drawing.Color.Black, TextFormatFlags.Left);
            }
        }

        /// <summary>
        /// Paints each cell the same way as its row and, like the row handler, unchecks select-all
        /// when the row is not selected.
        /// </summary>
        private void nodalListBox_DrawSubItem(Object sender, DrawListViewSubItemEventArgs e)
        {
            if (e.Item.Selected)
            {
                e.Graphics.FillRectangle(System.Drawing.Brushes.Blue, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font, e.Bounds, System.Drawing.Color.White, TextFormatFlags.Left);
            }
            else
            {
                selectAll.Checked = false;
                e.Graphics.FillRectangle(System.Drawing.Brushes.White, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font, e.Bounds, System.Drawing.Color.Black, TextFormatFlags.Left);
            }
        }

        /// <summary>
        /// Colours the text of each selected row blue in the list that raised the event.
        /// </summary>
        private void NodalItemSelectionChanged(object sender, EventArgs e)
        {
            ListView listView = sender as ListView;

            for (int i = 0; i < listView.SelectedItems.Count; i++)
            {
                listView.SelectedItems[i].ForeColor = System.Drawing.Color.Blue;
            }
        }

        /// <summary>
        /// Checking the box selects every row. Unchecking it clears the selection only while every
        /// row is selected, so the uncheck made by drawing an unselected row keeps the selection.
        /// </summary>
        private void SelectAllCheckedChanged(object sender, EventArgs e)
        {
            CheckBox chkBox = sender as CheckBox;

            if (chkBox.Checked)
            {
                foreach (ListViewItem item in nodalListBox.Items)
                {
                    item.Selected = true;
                }
            }

            if (!chkBox.Checked && nodalListBox.SelectedItems.Count == nodalListBox.Items.Count)
            {
                foreach (ListViewItem item in nodalListBox.Items)
                {
                    item.Selected = false;
                }
            }
        }

        private void DivideAllCheckedChanged(object sender, EventArgs e)
        {
            CheckBox chkBox = sender as CheckBox;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Before any apply or file read the field is null, so the output is built from a null
            // value.
            IGH_Goo pointLoadObj = new GH_ObjectWrapper(pointLoads);

            DA.SetData("PointLoads", pointLoadObj);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The loads are saved as one JSON string in a chunk of their own before the base data;
            // a component that never applied loads saves the JSON text null.
            var chunk = writer.CreateChunk("CustomLoadData");
            string jsonizedSkyCivObject = JsonConvert.SerializeObject(pointLoads);
            chunk.SetString("PointLoad", jsonizedSkyCivObject);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            GH_IO.Serialization.GH_IReader chunk = reader.FindChunk("CustomLoadData");
            // A file without the chunk or entry leaves the field as it was; a saved null reads
            // back as null.
            if (chunk != null && chunk.ItemExists("PointLoad"))
            {
                string data = chunk.GetString("PointLoad");
                pointLoads =
                    JsonConvert.DeserializeObject<Dictionary<string, CalvaDorPointLoadDefinition>
                        >(data);
            }

            return base.Read(reader);
        }


        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return ZalviVio.Properties.Resources.nodal_load;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved files by this fixed GUID, so changing
            // it stops existing definitions from finding it.
            get { return new Guid("be6d3603-ba11-4559-9391-f402a18fcf48"); }
        }



    }
}
