/*
 * Lets a user pick nodes of the incoming beams in a modal dialog and turn one force entry into
 * point loads, one per selected node. The "Apply Load" menu item builds the dialog from every
 * beam's node dictionary, folds duplicate nodes into one row, and prefills it from the loads
 * already held. Pressing Apply replaces the pointLoads dictionary and expires the solution, after
 * which SolveInstance sends that dictionary out as one wrapped item. Write and Read keep the same
 * dictionary in the saved document as JSON, so a reopened file outputs and prefills the same
 * loads.
 */
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using ZalviVio.CalvaDor;

namespace ZalviVio
{
    public class GhcSkyCivPointNodalLoad_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Shared by the list view and the column-click handler; its SortColumn and Order decide
        /// how Sort() arranges the rows.
        /// </summary>
        ListViewColumnSorter lvwColumnSorter;
        /// <summary>
        /// Loads keyed "1", "2", ... in the order they were made; null until Apply or Read sets it,
        /// and read by the dialog prefill, SolveInstance and Write.
        /// </summary>
        Dictionary<string, CalvaDorPointLoadDefinition> pointLoads;
        /// <summary>
        /// The dialog controls below are rebuilt each time the dialog opens; the event handlers
        /// reach them through these fields rather than through the form.
        /// </summary>
        private GhcSkyCivCustomListView nodalListBox = null;
        private TextBox fxBox = null;
        private TextBox fyBox = null;
        private TextBox fzBox = null;
        private TextBox loadGroupBox = null;
        private CheckBox selectAll;
        private CheckBox divideAll;
        /// <summary>
        /// Running key for pointLoads, reset to zero on every Apply so the keys restart at "1".
        /// </summary>
        private int loadCounter = 0;
        /// <summary>
        /// Registers the component as "SkyCivPointNodalLoad" under the SkyCiv tab, in the loads
        /// subcategory.
        /// </summary>
        public GhcSkyCivPointNodalLoad_OBSOLETE()
          : base("SkyCivPointNodalLoad", "PointNodalLoad","Point Load on Nodes", "SkyCiv", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME)
        {
		}

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Each item must be a GH_ObjectWrapper holding a CalvaDorBeam, since the dialog casts
            // every non-null item to those types.
            pManager.AddGenericParameter("Beams", "Beams", "Beams", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Item access: the whole load dictionary travels as one object rather than as a list
            // of loads.
            pManager.AddGenericParameter("PointLoads", "PointLoads", "PointLoads", GH_ParamAccess.item);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // The dialog opens only from this context menu entry, and its Apply button is the only
            // place apart from Read that assigns pointLoads.
            GH_DocumentObject.Menu_AppendItem(menu, "Apply Load", ApplyLoadsOnNodes);
        }

        /// <summary>
        /// Hidden keeps the component off the toolbar while documents that already contain it still
        /// load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        private void ApplyLoadsOnNodes(object sender, EventArgs e)
        { 
            // The form is built from scratch on every call, so earlier choices come back only
            // through the saved pointLoads.
            Form form = new Form();
            form.Width = 700;
            form.Height = 400;
            form.StartPosition = FormStartPosition.Manual;
            form.Text = "Point Nodal Loads";
            GH_WindowsFormUtil.CenterFormOnCursor(form, true);
            Button applyButton = new Button();
            applyButton.Click += new EventHandler(ApplyButtonClicked);
            Label nodeLabel = new Label();
            nodeLabel.Location = new Point(50, 18);
            nodeLabel.Size = new Size(99, 18);
            nodeLabel.Text = "Node Coordinates ";
            ZalviVio.Util.SettingsUtil settingsUtil = new Util.SettingsUtil();
            // Force unit text for the column labels; when ForceDisplay is null the labels read
            // "Fx()" and so on, because interpolating null adds nothing.
            string unit_label = settingsUtil.GetUnitSystemObject(OnPingDocument()).ForceDisplay?.ToString();

            Label fxLabel = new Label();
            fxLabel.Location = new Point(370, 30);
            fxLabel.Size = new Size(30, 30);
            fxLabel.Text = $"Fx({unit_label})";

            Label fyLabel = new Label();
            fyLabel.Location = new Point(430, 30);
            fyLabel.Size = new Size(30, 30);
            fyLabel.Text = $"Fy({unit_label})";

            Label fzLabel = new Label();
            fzLabel.Location = new Point(490, 30);
            fzLabel.Size = new Size(30, 30);
            fzLabel.Text = $"Fz({unit_label})";

            Label loadGroupLabel = new Label();
            loadGroupLabel.Location = new Point(550, 30);
            loadGroupLabel.Size = new Size(70, 30);
            loadGroupLabel.Text = "Load Group ";

            // Create ListView
            nodalListBox = new GhcSkyCivCustomListView();
            // Details view with full-row select lets a row be picked by clicking any of its X, Y
            // or Z cells.
            nodalListBox.View = View.Details;
            nodalListBox.GridLines = true;
            nodalListBox.FullRowSelect = true;
            // Rows are ordered by this sorter whenever lvw_ColumnClick calls Sort().
            lvwColumnSorter = new ListViewColumnSorter();
            nodalListBox.ListViewItemSorter = lvwColumnSorter;
            nodalListBox.ColumnClick += new ColumnClickEventHandler(lvw_ColumnClick);
            ColumnHeader xColumn = new ColumnHeader();
            ColumnHeader yColumn = new ColumnHeader();
            ColumnHeader zColumn = new ColumnHeader();
            xColumn.Text = "X";
            xColumn.TextAlign = HorizontalAlignment.Left;
            xColumn.Width = 60;
            yColumn.Text = "Y";
            yColumn.TextAlign = HorizontalAlignment.Left;
            yColumn.Width = 70;
            zColumn.Text = "Z";
            zColumn.TextAlign = HorizontalAlignment.Left;
            zColumn.Width = 60;
            nodalListBox.Columns.Add(xColumn);
            nodalListBox.Columns.Add(yColumn);
            nodalListBox.Columns.Add(zColumn);

            // populate beam nodal coordinates on the list view control
            Dictionary<string, global::CalvaDor.Models.Node> nodeList = new Dictionary<string, global::CalvaDor.Models.Node>();
            // AllData(true) skips null entries; the foreach cast throws if an entry is not a
            // GH_ObjectWrapper, and the inner cast throws if it holds no CalvaDorBeam.
            foreach (GH_ObjectWrapper wrapper in Params.Input[0].VolatileData.AllData(true))
            {
                global::CalvaDor.CalvaDorBeam beam = (global::CalvaDor.CalvaDorBeam)wrapper.Value;
                Dictionary<string, global::CalvaDor.Models.Node> nodes = beam.calvaDorNodes.nodes;
                foreach (KeyValuePair<string, global::CalvaDor.Models.Node> node in nodes)
                {
                    // A key listed by several beams keeps the node from the first beam that lists
                    // it.
                    if (!nodeList.ContainsKey(node.Key))
                    {
                        nodeList.Add(node.Key, node.Value);
                    }
                }
            }

            // Groups node keys by the Node value they hold, using Node's own equality, and keeps
            // only groups with two or more keys, that is, different keys standing for the same
            // node.
            var timesRepeatedList = nodeList.ToLookup(x => x.Value, x => x.Key)
                                    .Where(x => x.Count() > 1);
            
            foreach (var group in timesRepeatedList)
            {
                
                // Builds ",k1,k2,..." with a leading comma, so after the split element 1 is the
                // group's first key; for keys "3" and "7" the text is ",3,7", key "3" stays and
                // "7" is removed.
                var concatValue = group.Aggregate("", (s, v) => s + "," + v);

                var prefix = concatValue.Split(',');
                string valFilter = prefix[1].Trim();

                // Every other key of the group is dropped from nodeList, which feeds the rows
                // below; the lookup was built beforehand, so these removals do not alter the
                // groups being walked.
                foreach (string s in concatValue.Split(','))
                {
                    if (!s.Equals(valFilter)) nodeList.Remove(s);
                } 
            } 

            foreach (KeyValuePair<string, global::CalvaDor.Models.Node> node in nodeList)
            {
                // Coordinates are stored as default double text, so node (1.5, 0, 2) shows "1.5",
                // "0", "2"; ApplyButtonClicked parses these texts back and checkForEquality
                // compares them, so the row text is what links a row to a node.
                ListViewItem lvi = new ListViewItem(new string[] { node.Value.X.ToString(), node.Value.Y.ToString(), node.Value.Z.ToString() });
                nodalListBox.Items.Add(lvi);
            }
            nodalListBox.Width = 220;
            nodalListBox.Height = 100;
            nodalListBox.Left = 50;
            nodalListBox.Top = 50;
            nodalListBox.HideSelection = false;
            // With OwnerDraw on, the three handlers below paint headers, rows and cells; the
            // header handler just asks for default drawing.
            nodalListBox.OwnerDraw = true;
            nodalListBox.DrawItem += new DrawListViewItemEventHandler(nodalListBox_DrawItem);
            nodalListBox.DrawSubItem += new DrawListViewSubItemEventHandler(nodalListBox_DrawSubItem);
            nodalListBox.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(nodalListBox_DrawColumnHeader);

            applyButton.Text = "Apply Loads ";
            applyButton.Width = 300;
            applyButton.Height = 32;
            applyButton.Left = 50;
            fxBox = new TextBox();
            fxBox.Location = new Point(370, 60);
            fxBox.Text = "0";
            fxBox.Width = 50;
            fxBox.Height = 32;
            fxBox.Left = 370;
            fxBox.Top = 60;
            fyBox = new TextBox();
            fyBox.Location = new Point(430, 60);
            fyBox.Text = "0";
            fyBox.Width = 50;
            fyBox.Height = 32;
            fyBox.Left = 430;
            fyBox.Top = 60;
            fzBox = new TextBox();
            fzBox.Location = new Point(490, 60);
            fzBox.Text = "0";
            fzBox.Width = 50;
            fzBox.Height = 32;
            fzBox.Left = 490;
            fzBox.Top = 60;
            loadGroupBox = new TextBox();
            loadGroupBox.Location = new Point(550, 60);
            loadGroupBox.Text = "LG";
            loadGroupBox.Width = 70;
            loadGroupBox.Height = 32;
            loadGroupBox.Left = 550;
            loadGroupBox.Top = 60;
            // selectAll
            selectAll = new CheckBox();
            selectAll.Height = 50;
            selectAll.Width = 220;
            // The check boxes sit below the list, aligned with its left edge.
            selectAll.Location = new System.Drawing.Point(nodalListBox.Location.X, 170);
            selectAll.Text = "Apply to all nodes";
            selectAll.CheckedChanged += new EventHandler(SelectAllCheckedChanged);
            // divideAll
            divideAll = new CheckBox();
            divideAll.Height = 60;
            divideAll.Width = 220;
            divideAll.Location = new System.Drawing.Point(nodalListBox.Location.X, 200);
            divideAll.Text = "Divide load across all nodes";
            divideAll.CheckedChanged += new EventHandler(DivideAllCheckedChanged);
            // Prefills magnitudes, load group and the select-all flag from the first load the
            // dictionary yields; after a divided Apply these are per-node shares, so Fx 9 spread
            // over 3 nodes shows 3, and the divide box starts unchecked.
            if (pointLoads != null && pointLoads.Count > 0)
            {
                CalvaDorPointLoadDefinition[] items = pointLoads.Values.ToList().ToArray();
                CalvaDorPointLoadDefinition item = items[0];
                loadGroupBox.Text = item.LoadGroup;
                fxBox.Text = item.XMag.ToString();
                fyBox.Text = item.YMag.ToString();
                fzBox.Text = item.ZMag.ToString();
                // Setting Checked here raises SelectAllCheckedChanged, so a true flag selects
                // every row before the loop below reselects the saved points.
                selectAll.Checked = item.SelectAll;
                // Overrides the value set above so a null load group shows as an empty box.
                loadGroupBox.Text = item.LoadGroup != null ? item.LoadGroup.ToString() : "";
                foreach (ListViewItem lvl in nodalListBox.Items)
                {
                    // The row's X, Y and Z texts are compared with each load's position, so a row
                    // is reselected when it is the point of a saved load.
                    if (checkForEquality(lvl.SubItems[0].Text + ";" + lvl.SubItems[1].Text + ";" + lvl.SubItems[2].Text, items))
                    {
                        lvl.Selected = true;
                        lvl.ListView.FullRowSelect = true;
                        lvl.ListView.GridLines = true;
                    }
                }
            }
            // Uses the client height, which excludes the title bar and borders of the 400-pixel
            // form, so the button keeps a 50-pixel gap above the inner bottom edge.
            applyButton.Top = form.ClientSize.Height - applyButton.Height - 50; // Sets the apply button to the bottom of the form 


            form.Controls.Add(nodeLabel);
            form.Controls.Add(fxLabel);
            form.Controls.Add(fxBox);
            form.Controls.Add(fyLabel);
            form.Controls.Add(fyBox);
            form.Controls.Add(fzLabel);
            form.Controls.Add(fzBox);
            form.Controls.Add(loadGroupLabel);
            form.Controls.Add(loadGroupBox);
            form.Controls.Add(selectAll);
            form.Controls.Add(divideAll);
            form.Controls.Add(applyButton);
            form.Controls.Add(nodalListBox);
            // Blocks until the form closes; setting DialogResult in ApplyButtonClicked is what
            // closes it after a successful Apply.
            form.ShowDialog(); // launches the main form
        }
        /// <summary>
        /// Sorts the list by the clicked column
        /// </summary>
        void lvw_ColumnClick(object sender, ColumnClickEventArgs e)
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
        /// Returns true as soon as any load's "X;Y;Z" position text equals the given text; a null
        /// text never matches.
        /// </summary>
        private bool checkForEquality(string text, CalvaDorPointLoadDefinition[] allItems)
        {
            bool isEqual = false;
            for(int i = 0; i < allItems.Length; i++)
            {
                if(text != null)
                {
                    // Positions are turned into text with the same default double formatting as
                    // the row cells, so 2.0 becomes "2" on both sides; a position that prints
                    // differently from its row never matches.
                    if (text.Equals(allItems[i].XPos + ";" + allItems[i].YPos + ";" + allItems[i].ZPos)) 
                    {
                        isEqual = true;
                        return isEqual;
                    }
                }
            }
            return isEqual;
        }

        private void ApplyButtonClicked(object sender, EventArgs e)
        {
            // Empty or non-numeric force text leaves the dialog open and the loads as they are.
            if (!double.TryParse(fxBox.Text, out double fx) || !double.TryParse(fyBox.Text, out double fy) || !double.TryParse(fzBox.Text, out double fz))
                return;
            // Each Apply replaces every earlier load, including those restored by Read.
            pointLoads = new Dictionary<string, CalvaDorPointLoadDefinition>();
            var applyLoadsCount = 1;
            // Divide is read from the check box at click time: with 4 selected rows and Fx 8, each
            // load gets Fx 2; with no rows selected the loop never runs, so the zero divisor is
            // never used and the output is an empty dictionary.
            if (divideAll.Checked)
            {
                applyLoadsCount = nodalListBox.SelectedItems.Count;
            }
           
            loadCounter = 0;
            foreach (ListViewItem item in nodalListBox.SelectedItems)
            {
                CalvaDorPointLoadDefinition pointLoad = new CalvaDorPointLoadDefinition();
                pointLoad.XMag = (fx / applyLoadsCount);
                pointLoad.YMag = (fy / applyLoadsCount);
                pointLoad.ZMag = (fz / applyLoadsCount);
                pointLoad.Type = "n";
                pointLoad.LoadGroup = loadGroupBox.Text;
                // Positions come back from the row texts written when the dialog was built, in the
                // order SelectedItems yields the rows.
                pointLoad.XPos = double.Parse(item.SubItems[0].Text);
                pointLoad.YPos = double.Parse(item.SubItems[1].Text);
                pointLoad.ZPos = double.Parse(item.SubItems[2].Text);
                // The flag is stored on every load so the next dialog can restore it from
                // whichever load comes first.
                pointLoad.SelectAll = selectAll.Checked;
                pointLoads.Add((++loadCounter).ToString(), pointLoad);
            }
            (sender as Control).FindForm().DialogResult = DialogResult.OK;
            // Replaces the output's persistent data with the new dictionary, then recomputes the
            // component so SolveInstance publishes pointLoads.
            Params.Output[0].ClearData();
            ((Param_GenericObject)Params.Output[0]).SetPersistentData(new object[] { pointLoads });
            ExpireSolution(true);
        }

        /// <summary>
        /// Under OwnerDraw the headers stay blank unless this handler asks for default drawing.
        /// </summary>
        protected void nodalListBox_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // draw the column header
            e.DrawDefault = true;
        }

        /// <summary>
        /// Owner drawing paints each item in its own colours, without changing the list's; any
        /// unselected item being drawn also unchecks the select-all box.
        /// </summary>
        private void nodalListBox_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            if (e.Item.Selected == true)
            {
                e.Graphics.FillRectangle(Brushes.Blue, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Item.Text, e.Item.Font, e.Bounds, Color.White, TextFormatFlags.Left);

            }
            else
            {
                selectAll.Checked = false;
                e.Graphics.FillRectangle(Brushes.White, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Item.Text, e.Item.Font, e.Bounds, Color.Black, TextFormatFlags.Left);
            }
        }
        /// <summary>
        /// Paints every cell of a row like DrawItem does, blue with white text when selected, and
        /// likewise unchecks select-all for unselected rows.
        /// </summary>
        private void nodalListBox_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            if (e.Item.Selected == true)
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

        private void NodalItemSelectionChanged(object sender, EventArgs e)
        {
            ListView lview = sender as ListView;

            for (var listItem = 0; listItem < lview.SelectedItems.Count; listItem++)
            {
                lview.SelectedItems[listItem].ForeColor = System.Drawing.Color.Blue;
            }
        }

        /// <summary>
        /// Checking selects every row; unchecking deselects them only while every row is selected,
        /// so the uncheck made by drawing an unselected row keeps the user's selection.
        /// </summary>
        private void SelectAllCheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox.Checked)
            {
                // Once every row is selected, drawing finds no unselected row, so the box stays
                // checked.
                foreach (ListViewItem item in nodalListBox.Items)
                {
                    item.Selected = true;
                }
            }
            if (!checkBox.Checked && nodalListBox.SelectedItems.Count == nodalListBox.Items.Count)
            {
                foreach (ListViewItem item in nodalListBox.Items)
                {
                    item.Selected = false;
                }
            }
        }

        private void DivideAllCheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
        }

        /// <summary>
        /// pointLoads may still be null before any Apply or Read; it is wrapped as it is and sent
        /// out by parameter name.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo pointLoad = new GH_ObjectWrapper(this.pointLoads);
            DA.SetData("PointLoads", pointLoad);
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Kept in its own chunk beside the base component data, which base.Write adds
            // afterwards.
            var chunk = writer.CreateChunk("CustomLoadData");
            // A null dictionary serializes as the JSON text null, which Read turns back into null.
            string resultString = JsonConvert.SerializeObject(pointLoads);
            chunk.SetString("PointLoad", resultString);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // If the chunk or its item is missing, pointLoads keeps whatever value it already had.
            var chunkItem = reader.FindChunk("CustomLoadData");
            if (chunkItem != null)
            {
                if (chunkItem.ItemExists("PointLoad"))
                {
                    string retrievedString = chunkItem.GetString("PointLoad");
                    pointLoads = JsonConvert.DeserializeObject<Dictionary<string, CalvaDorPointLoadDefinition>>(retrievedString);
                }
            }
            return base.Read(reader);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.nodal_load;

        /// <summary>
        /// Grasshopper matches saved instances to this class by this id, so changing it would stop
        /// existing documents from loading the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("be6d3603-ba11-4559-9391-f402a18fcf48");
    }
}
