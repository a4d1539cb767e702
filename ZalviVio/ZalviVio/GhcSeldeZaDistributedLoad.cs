/*
 * A Grasshopper component that gathers distributed member loads through a modal WinForms dialog
 * opened from its context menu, and outputs them together as one wrapped dictionary. The dialog
 * lists each member of the incoming beams with its start and end node IDs, and is prefilled from
 * the first stored load when loads already exist. Pressing apply parses the eight numeric boxes,
 * builds one load per selected row, stores the dictionary in distLoads, sets it as persistent
 * output data and expires the solution. SolveInstance wraps that same field, and Write and Read
 * carry it through the document as a JSON string. The two node dictionaries are filled when the
 * dialog opens and read when apply is pressed, so they only hold data after the dialog has been
 * opened.
 */
using ZalviVio.CalvaDor;
using ZalviVio.Util;
using GhcSeldeZaPlugin;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using Rhino.Geometry;
using CalvaDor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ZalviVio
{
    public class GhcSeldeZaDistributedLoad : GH_Component
    {
        /// <summary>
        /// Shared with the list view as its item sorter; lvw_ColumnClick changes its column and
        /// order and then resorts the rows.
        /// </summary>
        private ListViewColumnSorter lvwColumnSorter;
        /// <summary>
        /// Loads from the last apply or the last document read, keyed "1", "2", ... in selection
        /// order; null until either happens, and SolveInstance wraps it even then.
        /// </summary>
        private Dictionary<string, CalvaDorDistLoadDefinition> distLoads;
        /// <summary>
        /// Rebuilt each time the dialog opens; column 0 holds the member ID that apply parses back
        /// into an int.
        /// </summary>
        private GhcSeldeZaCustomListView nodalListBox = null;
        private TextBox fxStartBox = null;
        private TextBox fyStartBox = null;
        private TextBox fzStartBox = null;
        private TextBox fxEndBox = null;
        private TextBox fyEndBox = null;
        private TextBox fzEndBox = null;
        private TextBox startAtBox = null;
        private TextBox endAtBox = null;
        private TextBox loadGroupBox = null;
        /// <summary>
        /// Reset to 0 on every apply and pre-incremented, so keys start at "1".
        /// </summary>
        private int loadCounter = 0;
        private CheckBox selectAll = null;
        private ComboBox axisBox = null;
        /// <summary>
        /// Keyed by the member ID string so apply can look up coordinates by
        /// load.Member.ToString(); Add throws if two rows share a member ID, so each ID may appear
        /// once across all beams.
        /// </summary>
        private Dictionary<string, NodeCoordinates> startNodeDict = new Dictionary<string, NodeCoordinates>();
        private Dictionary<string, NodeCoordinates> endNodeDict = new Dictionary<string, NodeCoordinates>();

        /// <summary>
        /// Registers name, nickname, description, the "SeldeZa" category and the loads subcategory.
        /// </summary>
        public GhcSeldeZaDistributedLoad() : base("SeldeZaDistributedLoad", "DistributedLoad",
            "Distributed Load", "SeldeZa", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME)
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

            // The beams are not read in SolveInstance; the dialog reads this parameter's volatile
            // data directly when it opens.
            pManager.AddGenericParameter("Beams", "Beams", "Beams", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // One item carrying the whole dictionary, not one item per load.
            pManager.AddGenericParameter("DistLoads", "DistLoads", "DistLoads", GH_ParamAccess.item);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // The right-click menu entry is the only place loads are entered.
            Menu_AppendItem(menu, "Apply Load", ApplyDistributedLoads);
        }

        /// <summary>
        /// Builds the dialog afresh on each call, fills the member list from the current input,
        /// prefills the boxes from stored loads and shows it modally; results come back only
        /// through ApplyButtonClicked.
        /// </summary>
        private void ApplyDistributedLoads(Object sender, EventArgs e)
        {

            Form distForm = new Form();
            distForm.Width = 700;
            distForm.Height = 400;
            // Manual start position keeps the placement made by CenterFormOnCursor instead of
            // letting the form choose its own.
            distForm.StartPosition = FormStartPosition.Manual;
            distForm.Text = "Distributed Loads";
            Grasshopper.GUI.GH_WindowsFormUtil.CenterFormOnCursor(distForm, true);

            Button applyButton = new Button();
            applyButton.Click += new EventHandler(this.ApplyButtonClicked);

            //Label
            Label pointLoadLabel_Member = new Label();
            pointLoadLabel_Member.Location = new Point(50, 30);
            pointLoadLabel_Member.Size = new Size(99, 18);
            pointLoadLabel_Member.Text = "Members ";

            // X of the first force column; each following column sits 60 px to the right of the
            // one before, giving 290, 350, 410, 470 and 530.
            int positionX = 290;

            Label pointLoadLabel_xstart = new Label();
            // Units from the document settings are used only in the label text; apply stores the
            // typed values as entered, with no conversion.
            CalvaDorUnits units = new SettingsUtil().GetUnitSystemObject(OnPingDocument());
            pointLoadLabel_xstart.Location = new Point(positionX, 30);
            pointLoadLabel_xstart.Size = new Size(50, 30);
            pointLoadLabel_xstart.Text = "Fx-Start(" + units.ForceDisplay + "/" + units.Length + ")";

            Label pointLoadLabel_ystart = new Label();
            pointLoadLabel_ystart.Location = new Point(pointLoadLabel_xstart.Location.X + 60, 30);
            pointLoadLabel_ystart.Size = new Size(50, 30);
            pointLoadLabel_ystart.Text = "Fy-Start(" + units.ForceDisplay + "/" + units.Length + ")";

            Label nodalLabel_Fzstart = new Label();
            nodalLabel_Fzstart.Location = new Point(pointLoadLabel_ystart.Location.X + 60, 30);
            nodalLabel_Fzstart.Size = new Size(50, 30);
            nodalLabel_Fzstart.Text = "Fz-Start(" + units.ForceDisplay + "/" + units.Length + ")";

            Label nodalLabel_startAt = new Label();
            nodalLabel_startAt.Location = new Point(nodalLabel_Fzstart.Location.X + 60, 30);
            nodalLabel_startAt.Size = new Size(50, 30);
            nodalLabel_startAt.Text = "Start At(%)";

            Label memberLoadGroupLabel = new Label();
            memberLoadGroupLabel.Location = new Point(nodalLabel_startAt.Location.X + 60, 30);
            memberLoadGroupLabel.Size = new Size(70, 30);
            memberLoadGroupLabel.Text = "Load Group";

            //ItemDataGrid
            nodalListBox = new GhcSeldeZaCustomListView();
            nodalListBox.View = View.Details;
            nodalListBox.GridLines = true;
            nodalListBox.FullRowSelect = true;

            //int for column sorting
            lvwColumnSorter = new ListViewColumnSorter();
            this.nodalListBox.ListViewItemSorter = lvwColumnSorter;

            this.nodalListBox.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvw_ColumnClick);

            ColumnHeader nodeIdColumn = new ColumnHeader();
            ColumnHeader xCol = new ColumnHeader();
            ColumnHeader yCol = new ColumnHeader();

            nodeIdColumn.Text = "Member ID";
            nodeIdColumn.TextAlign = HorizontalAlignment.Left;
            nodeIdColumn.Width = 70;

            xCol.Text = "Start Node";
            xCol.TextAlign = HorizontalAlignment.Left;
            xCol.Width = 70;

            yCol.Text = "End Node";
            yCol.TextAlign = HorizontalAlignment.Left;
            yCol.Width = 70;

            nodalListBox.Columns.Add(nodeIdColumn);
            nodalListBox.Columns.Add(xCol);
            nodalListBox.Columns.Add(yCol);

            // Cleared before refilling, since reopening the dialog would otherwise Add the same
            // member keys again and throw.
            startNodeDict.Clear();
            endNodeDict.Clear();

            // AllData(true) flattens every branch into one sequence and skips null items.
            foreach (var item in Params.Input[0].VolatileData.AllData(true))
            {
                // Every input item is expected to wrap a CalvaDorBeam. Any other value gives
                // null here, and the Members access below then throws.
                var beam = ((GH_Goo<Object>)item).Value as CalvaDorBeam;
                foreach(KeyValuePair<string, global::CalvaDor.MemberDefinition> entry in beam.Members)
                {
                    // Row columns are member ID, start node and end node; only the member ID is
                    // read back on apply.
                    string[] nodeData =
                    {
                        beam.MemberId.ToString() ?? "",
                        entry.Value.startNodeId.ToString(),
                        entry.Value.endNodeId.ToString()
                    };
                    // Example: member ID 7 is stored under "7", and apply finds it again through
                    // int.Parse("7") = 7 and 7.ToString() = "7".
                    startNodeDict.Add(nodeData[0], entry.Value.startNodeCoordinates);
                    endNodeDict.Add(nodeData[0], entry.Value.endNodeCoordinates);

                    ListViewItem listData = new ListViewItem(nodeData);
                    nodalListBox.Items.Add(listData);

                }
 
            }

            nodalListBox.Width = 220;
            nodalListBox.Height = 100;
            nodalListBox.Left = 50;
            nodalListBox.Top = 50;

            //Changing Back Colour for Selected Items
            nodalListBox.HideSelection = false;
            // With HideSelection off, owner drawing keeps selected rows painted blue even after
            // focus moves to a text box.
            nodalListBox.OwnerDraw = true;
            nodalListBox.DrawItem += this.nodalListBox_DrawItem;
            nodalListBox.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.nodalListBox_DrawSubItem);
            nodalListBox.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.nodalListBox_DrawColumnHeader);

            //Checkbox for SelectAll
            selectAll = new CheckBox();
            selectAll.Height = 50;
            selectAll.Width = 220;
            selectAll.Location = new Point(nodalListBox.Location.X, 170);
            selectAll.Text = "Apply load to all members";
            // Checking or unchecking this box selects or clears the rows through
            // CheckBoxCheckedChanged.
            selectAll.CheckedChanged += new System.EventHandler(CheckBoxCheckedChanged);

            //Fx Start
            fxStartBox = new TextBox();
            fxStartBox.Location = new Point(pointLoadLabel_xstart.Location.X, 60);
            // Every numeric box starts at "0", which parses, so apply works without edits.
            fxStartBox.Text = "0";
            fxStartBox.Width = 50;
            fxStartBox.Height = 32;
            fxStartBox.Left = pointLoadLabel_xstart.Location.X;
            fxStartBox.Top = 60;

            //Fy Start
            fyStartBox = new TextBox();
            fyStartBox.Location = new Point(pointLoadLabel_ystart.Location.X, 50);
            fyStartBox.Text = "0";
            fyStartBox.Width = 50;
            fyStartBox.Height = 32;
            fyStartBox.Left = pointLoadLabel_ystart.Location.X;
            fyStartBox.Top = 60;

            //Fz Start
            fzStartBox = new TextBox();
            fzStartBox.Location = new Point(nodalLabel_Fzstart.Location.X, 50);
            fzStartBox.Text = "0";
            fzStartBox.Width = 50;
            fzStartBox.Height = 32;
            fzStartBox.Left = nodalLabel_Fzstart.Location.X;
            fzStartBox.Top = 60;

            //Start At
            startAtBox = new TextBox();
            startAtBox.Location = new Point(nodalLabel_startAt.Location.X, 50);
            startAtBox.Text = "0";
            startAtBox.Width = 50;
            startAtBox.Height = 32;
            startAtBox.Left = nodalLabel_startAt.Location.X;
            startAtBox.Top = 60;

            //Load Group
            loadGroupBox = new TextBox();
            loadGroupBox.Location = new Point(memberLoadGroupLabel.Location.X, 50);
            loadGroupBox.Text = "LG";
            loadGroupBox.Width = 100;
            loadGroupBox.Height = 32;
            loadGroupBox.Left = memberLoadGroupLabel.Location.X;
            loadGroupBox.Top = 60;

            //Labels for end values
            Label pointLoadLabel_xend = new Label();
            pointLoadLabel_xend.Location = new Point(pointLoadLabel_xstart.Location.X, 90);
            pointLoadLabel_xend.Size = new Size(50, 30);
            pointLoadLabel_xend.Text = "Fx-End(" + units.ForceDisplay + "/" + units.Length + ")";

            Label pointLoadLabel_yend = new Label();
            pointLoadLabel_yend.Location = new Point(pointLoadLabel_ystart.Location.X, 90);
            pointLoadLabel_yend.Size = new Size(50, 30);
            pointLoadLabel_yend.Text = "Fy-End(" + units.ForceDisplay + "/" + units.Length + ")";

            Label nodalLabel_Fzend = new Label();
            nodalLabel_Fzend.Location = new Point(nodalLabel_Fzstart.Location.X, 90);
            nodalLabel_Fzend.Size = new Size(50, 30);
            nodalLabel_Fzend.Text = "Fz-End(" + units.ForceDisplay + "/" + units.Length + ")";

            Label nodalLabel_endAt = new Label();
            nodalLabel_endAt.Location = new Point(nodalLabel_startAt.Location.X, 90);
            nodalLabel_endAt.Size = new Size(50, 30);
            nodalLabel_endAt.Text = "End At(%)";

            Label memberLoadAxisLabel = new Label();
            memberLoadAxisLabel.Location = new Point(memberLoadGroupLabel.Location.X, 90);
            memberLoadAxisLabel.Size = new Size(70, 30);
            memberLoadAxisLabel.Text = "Axis";

            //Fx End
            fxEndBox = new TextBox();
            fxEndBox.Location = new Point(pointLoadLabel_xend.Location.X, 120);
            fxEndBox.Text = "0";
            fxEndBox.Width = 50;
            fxEndBox.Height = 32;
            fxEndBox.Left = pointLoadLabel_xend.Location.X;
            fxEndBox.Top = 120;

            //Fy End
            fyEndBox = new TextBox();
            fyEndBox.Location = new Point(pointLoadLabel_yend.Location.X, 120);
            fyEndBox.Text = "0";
            fyEndBox.Width = 50;
            fyEndBox.Height = 32;
            fyEndBox.Left = pointLoadLabel_yend.Location.X;
            fyEndBox.Top = 120;

            //Fz End
            fzEndBox = new TextBox();
            fzEndBox.Location = new Point(nodalLabel_Fzend.Location.X, 120);
            fzEndBox.Text = "0";
            fzEndBox.Width = 50;
            fzEndBox.Height = 32;
            fzEndBox.Left = nodalLabel_Fzend.Location.X;
            fzEndBox.Top = 120;

            //End At
            endAtBox = new TextBox();
            endAtBox.Location = new Point(nodalLabel_endAt.Location.X, 120);
            endAtBox.Text = "0";
            endAtBox.Width = 50;
            endAtBox.Height = 32;
            endAtBox.Left = nodalLabel_endAt.Location.X;
            endAtBox.Top = 120;

            //Axes Combo Box
            axisBox = new ComboBox();
            // DropDown style allows free text, which leaves SelectedItem null and makes apply
            // return without changes.
            axisBox.DropDownStyle = ComboBoxStyle.DropDown;
            axisBox.Location = new Point(memberLoadGroupLabel.Location.X, 120);
            axisBox.Left = memberLoadGroupLabel.Location.X;
            axisBox.Top = 120;
            axisBox.Items.Add("Local");
            axisBox.Items.Add("Global");
            axisBox.SelectedText = "Global";
            // Index 1 is "Global", the default axis when no load is stored.
            axisBox.SelectedIndex = 1;
            axisBox.SelectedItem = "Global";

            // All boxes take the first load's values, since apply writes the same values into
            // every load it builds.
            if (distLoads != null && distLoads.Count > 0)
            {
                CalvaDorDistLoadDefinition[] allItems = distLoads.Values.ToList().ToArray();

                CalvaDorDistLoadDefinition loadItem = allItems[0];
                loadGroupBox.Text = loadItem.LoadGroup;
                fxStartBox.Text = loadItem.XStart.ToString();
                fyStartBox.Text = loadItem.YStart.ToString();
                fzStartBox.Text = loadItem.ZStart.ToString();
                startAtBox.Text = loadItem.StartAt.ToString();
                fxEndBox.Text = loadItem.XEnd.ToString();
                fyEndBox.Text = loadItem.YEnd.ToString();
                fzEndBox.Text = loadItem.ZEnd.ToString();
                endAtBox.Text = loadItem.EndAt.ToString();
                // Setting Checked to true raises CheckBoxCheckedChanged, which selects every row
                // before the matching loop below runs.
                selectAll.Checked = loadItem.SelectAll;
                loadGroupBox.Text = loadItem.LoadGroup != null ? loadItem.LoadGroup.ToString() : "";
                // Axes are stored lower case, e.g. "global", and ToTitleCase turns that back into
                // "Global" to match a combo item.
                axisBox.SelectedItem = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(loadItem.Axes);

                // Reselects rows whose member ID matches a stored load, so applying again without
                // edits keeps the same members.
                foreach (ListViewItem item in nodalListBox.Items)
                {
                    if (checkForEquality(item.SubItems[0].Text, allItems))
                    {
                        item.Selected = true;
                        item.ListView.FullRowSelect = true;
                        item.ListView.GridLines = true;

                    }
                }

            }

            applyButton.Text = "Apply Loads ";

            applyButton.Width = 300;
            applyButton.Height = 32;
            applyButton.Left = 50;
            // Places the button 50 px above the bottom of the client area: ClientSize.Height - 32
            // - 50.
            applyButton.Top = distForm.ClientSize.Height - applyButton.Height - 50;

            distForm.Controls.Add(pointLoadLabel_Member);
            distForm.Controls.Add(pointLoadLabel_xstart);
            distForm.Controls.Add(fxStartBox);
            distForm.Controls.Add(pointLoadLabel_ystart);
            distForm.Controls.Add(fyStartBox);
            distForm.Controls.Add(nodalLabel_Fzstart);
            distForm.Controls.Add(fzStartBox);
            distForm.Controls.Add(nodalLabel_startAt);
            distForm.Controls.Add(nodalLabel_endAt);
            distForm.Controls.Add(memberLoadGroupLabel);
            distForm.Controls.Add(loadGroupBox);
            distForm.Controls.Add(startAtBox);
            distForm.Controls.Add(endAtBox);
            distForm.Controls.Add(pointLoadLabel_xend);
            distForm.Controls.Add(fxEndBox);
            distForm.Controls.Add(pointLoadLabel_yend);
            distForm.Controls.Add(fyEndBox);
            distForm.Controls.Add(nodalLabel_Fzend);
            distForm.Controls.Add(fzEndBox);
            distForm.Controls.Add(selectAll);
            distForm.Controls.Add(memberLoadAxisLabel);
            distForm.Controls.Add(axisBox);
            distForm.Controls.Add(applyButton);
            distForm.Controls.Add(nodalListBox);

            // Blocks until the form closes; apply closes it by setting DialogResult, while closing
            // the window by hand leaves distLoads unchanged.
            distForm.ShowDialog();

        }
        
        /// <summary>
        /// Clicking the current sort column flips its order; clicking another column sorts it
        /// ascending, and Sort then reorders rows through lvwColumnSorter.
        /// </summary>
        private void lvw_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                if (lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending)
                {
                    lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
                }
                else
                {
                    lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                }
            }
            else
            {
                lvwColumnSorter.SortColumn = e.Column;
                lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
            }
            this.nodalListBox.Sort();
        }

        /// <summary>
        /// Linear scan returning true at the first load whose Member prints the same as text, e.g.
        /// "12" matches Member 12; null text gives false.
        /// </summary>
        private bool checkForEquality(String text, CalvaDorDistLoadDefinition[] allItems)
        {
            bool found = false;
            for (int i = 0; i < allItems.Length; i++)
            {
                if (text != null && text.Equals(allItems[i].Member.ToString()))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Replaces distLoads with one load per selected row, all sharing the typed values;
        /// double.TryParse reads the text in the current culture.
        /// </summary>
        private void ApplyButtonClicked(object sender, EventArgs e)
        {
            // Empty or non-numeric text, or an axis typed instead of picked, leaves the dialog open
            // and the earlier loads as they are.
            if (!double.TryParse(this.fxStartBox.Text, out double xStart) || !double.TryParse(this.fyStartBox.Text, out double yStart) ||
                !double.TryParse(this.fzStartBox.Text, out double zStart) || !double.TryParse(this.startAtBox.Text, out double startAt) ||
                !double.TryParse(this.fxEndBox.Text, out double xEnd) || !double.TryParse(this.fyEndBox.Text, out double yEnd) ||
                !double.TryParse(this.fzEndBox.Text, out double zEnd) || !double.TryParse(this.endAtBox.Text, out double endAt) || this.axisBox.SelectedItem == null)
                return;
            // A new dictionary on every apply, so loads for members not selected now are dropped;
            // with no rows selected the output becomes an empty dictionary.
            distLoads = new Dictionary<string, CalvaDorDistLoadDefinition>();
            loadCounter = 0;

            foreach (ListViewItem item in nodalListBox.SelectedItems)
            {
                CalvaDorDistLoadDefinition load = new CalvaDorDistLoadDefinition();
                load.XStart = xStart;
                load.YStart = yStart;
                load.ZStart = zStart;
                load.StartAt = startAt;
                load.XEnd = xEnd;
                load.YEnd = yEnd;
                load.ZEnd = zEnd;
                load.EndAt = endAt;
                load.LoadGroup = this.loadGroupBox.Text;
                // int.Parse throws if the member ID text is not a plain integer.
                load.Member = int.Parse(item.SubItems[0].Text);
                load.SelectAll = this.selectAll.Checked;
                // When the member key is missing, TryGetValue sets temp to the type's default, so
                // the coordinates stored become that default rather than the load's earlier value.
                NodeCoordinates temp = load.startNodeCoords;
                startNodeDict.TryGetValue(load.Member.ToString(), out temp);
                load.startNodeCoords = temp;
                NodeCoordinates tempEnd = load.endNodeCoords;
                endNodeDict.TryGetValue(load.Member.ToString(), out tempEnd);
                load.endNodeCoords = tempEnd;
                // SelectedItem was checked above; free text typed into the DropDown box leaves it
                // null.
                load.Axes = CultureInfo.CurrentCulture.TextInfo.ToLower(this.axisBox.SelectedItem.ToString());
                // Keys follow the SelectedItems order: the first load is "1", the second "2", and
                // so on.
                distLoads.Add((++loadCounter).ToString(), load);
            }

            ((sender as Control).FindForm()).DialogResult = DialogResult.OK;
            // The output then holds a single persistent item, the dictionary itself.
            Params.Output[0].ClearData();
            ((Param_GenericObject)this.Params.Output[0]).SetPersistentData(new Object[] { distLoads });
            // Expiring with recompute runs SolveInstance, which writes the wrapped distLoads to
            // the output.
            ExpireSolution(true);
        }

        /// <summary>
        /// Headers are drawn by the default renderer; only rows and cells use custom colours.
        /// </summary>
        protected void nodalListBox_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Each row is painted in its own colours, without changing the control's. Unchecking
        /// "select all" on any unselected row keeps the checkbox in step with a partial selection.
        /// </summary>
        private void nodalListBox_DrawItem(object sender, DrawListViewItemEventArgs e)
        {

            // Selected rows get a blue background with white text; others get white with black
            // text.
            if (e.Item.Selected)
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
        /// Cells are painted with the same colours as DrawItem so that a row shows one colour
        /// across all columns in Details view.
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
        /// Gives each selected row a blue foreground colour; sender must be a ListView.
        /// </summary>
        private void NodalItemSelectionChanged(object sender, EventArgs e)
        {
            ListView lv = sender as ListView;
            for (int i = 0; i < lv.SelectedItems.Count; i++)
            {
                lv.SelectedItems[i].ForeColor = Color.Blue;
            }
        }

        private void CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            var checkBox = sender as CheckBox;

            // Checking selects every row. The draw handlers uncheck the box whenever a row is
            // unselected, so unchecking clears the rows only while every row is still selected.
            if (checkBox.Checked == true)
            {
                foreach (ListViewItem item in nodalListBox.Items)
                {
                    item.Selected = true;
                }
            }

            if (checkBox.Checked == false && nodalListBox.SelectedItems.Count == nodalListBox.Items.Count)
            {
                foreach (ListViewItem item in nodalListBox.Items)
                {
                    item.Selected = false;
                }
            }
        }

        /// <summary>
        /// Outputs the stored dictionary whatever the input holds; a null distLoads yields a
        /// wrapper around null.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo dloadGoo = new GH_ObjectWrapper(distLoads);
            DA.SetData("DistLoads", dloadGoo);
        }

        /// <summary>
        /// Stores distLoads as JSON in its own chunk before the base data; a null dictionary
        /// serialises as "null".
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {

            GH_IO.Serialization.GH_IWriter distLoadData = writer.CreateChunk("CustomDistLoadData");
            string temp = JsonConvert.SerializeObject(distLoads);
            distLoadData.SetString("DistributedLoad", temp);

            return base.Write(writer);
        }

        /// <summary>
        /// Restores distLoads from its chunk; without the chunk or its item, the field keeps its
        /// current value.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            GH_IO.Serialization.GH_IReader distLoadData = reader.FindChunk("CustomDistLoadData");
            if (distLoadData != null && distLoadData.ItemExists("DistributedLoad"))
            {
                string loadItem = distLoadData.GetString("DistributedLoad");
                // Deserialising "null" sets distLoads back to null, which SolveInstance then
                // wraps.
                distLoads = JsonConvert.DeserializeObject<Dictionary<string, CalvaDorDistLoadDefinition>>(loadItem);
            }

            return base.Read(reader);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.distributed_load;
            }
        }

        public override Guid ComponentGuid
        {
            // Fixed GUID that Grasshopper uses to find this component in saved documents; changing
            // it stops existing files from loading it.
            get { return new Guid("17c2fbb3-b01f-49ca-8c9b-39ed5a5be47b"); }
        }
    }
}
