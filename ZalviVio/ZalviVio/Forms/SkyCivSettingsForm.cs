/*
 * Lays out the dialog in code at fixed pixel positions. The constructor fills the inputs from the
 * SettingsFormData last stored under the key. When nothing is stored, it uses a default with
 * Metric, Z and an empty user name and key. Apply replaces that stored object with a new one built
 * from the inputs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZalviVio.Models;

namespace ZalviVio.Forms
{
    /// <summary>
    /// Settings dialog: user name, API key, unit system and vertical axis. Apply stores them in
    /// DataStorage under "settingsFormData", where the analysis reads them, and closes with OK.
    /// </summary>
    public class SkyCivSettingsForm : Form
    {
        private TextBox _userNameBox = new TextBox { Location = new Point(130, 20), Width = 250 };
        /// <summary>
        /// UseSystemPasswordChar only masks the key on screen; Text still returns it as typed, and
        /// that is what StoreSettings stores.
        /// </summary>
        private TextBox _apiKeyBox = new TextBox { Location = new Point(130, 55), Width = 250, UseSystemPasswordChar = true };
        /// <summary>
        /// UnitSystemBox, HelpLink and ApplyButton are public, so code outside the form can read
        /// the chosen unit system or attach its own handlers.
        /// </summary>
        public ComboBox UnitSystemBox = new ComboBox { Location = new Point(130, 90), Width = 250, DropDownStyle = ComboBoxStyle.DropDownList };
        private ComboBox _verticalAxisBox = new ComboBox { Location = new Point(130, 125), Width = 250, DropDownStyle = ComboBoxStyle.DropDownList };
        public LinkLabel HelpLink = new LinkLabel { Text = "Help", Location = new Point(20, 170), AutoSize = true };
        public Button ApplyButton = new Button { Text = "Apply", Location = new Point(280, 165), Size = new Size(100, 30) };

        public SkyCivSettingsForm()
        {
            this.Text = "Settings";
            this.Width = 420;
            this.Height = 250;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;

            // The items must be in the lists before SelectedItem is set below. A value that is not
            // in a list, or null, leaves that box with no item selected.
            UnitSystemBox.Items.AddRange(new object[] { "Metric", "Imperial" });
            _verticalAxisBox.Items.AddRange(new object[] { "Z", "Y" });
            // The cast expects a SettingsFormData under this key and throws on any other type;
            // only a null result falls back to the default.
            SettingsFormData stored = (SettingsFormData)DataStorage.Retrieve("settingsFormData") ?? new SettingsFormData { UnitSystem = "Metric", VerticalAxis = "Z" };
            _userNameBox.Text = stored.UserName;
            _apiKeyBox.Text = stored.ApiKey;
            UnitSystemBox.SelectedItem = stored.UnitSystem;
            _verticalAxisBox.SelectedItem = stored.VerticalAxis;

            this.Controls.Add(new Label { Text = "User name", Location = new Point(20, 23), AutoSize = true });
            this.Controls.Add(new Label { Text = "API key", Location = new Point(20, 58), AutoSize = true });
            this.Controls.Add(new Label { Text = "Unit system", Location = new Point(20, 93), AutoSize = true });
            this.Controls.Add(new Label { Text = "Vertical axis", Location = new Point(20, 128), AutoSize = true });
            this.Controls.AddRange(new Control[] { _userNameBox, _apiKeyBox, UnitSystemBox, _verticalAxisBox, HelpLink, ApplyButton });
            ApplyButton.Click += StoreSettings;
        }

        private void StoreSettings(object sender, EventArgs e)
        {
            // A box with no item selected gives null through the cast, and that null is stored and
            // later shown as no selection.
            DataStorage.Store("settingsFormData", new SettingsFormData
            {
                UserName = _userNameBox.Text,
                ApiKey = _apiKeyBox.Text,
                UnitSystem = (string)UnitSystemBox.SelectedItem,
                VerticalAxis = (string)_verticalAxisBox.SelectedItem
            });
            // Setting DialogResult closes the form only when it was opened with ShowDialog; a form
            // opened with Show stays open.
            this.DialogResult = DialogResult.OK;
        }
    }
}
