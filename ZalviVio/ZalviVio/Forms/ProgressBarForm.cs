/*
 * Shows a fixed-size dialog with a title, a marquee progress bar, a status line and a Cancel
 * button while an analysis runs. A 100 ms timer keeps writing a generic status message until
 * UpdateStatus stops it and shows the caller's text. Cancel stops the timer, raises
 * CancelRequested and then closes the form. Any other close also stops the timer.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ZalviVio.Forms
{
    public class ProgressBarForm : Form
    {
        private Label _titleLabel;
        private ProgressBar _progressBar;
        private Label _statusLabel;
        private Button _cancelButton;
        /// <summary>
        /// WinForms timer, so Tick runs on the UI thread and can set label text directly.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Raised only by the Cancel button, before Close, so handlers run while the form is still
        /// open.
        /// </summary>
        public event EventHandler CancelRequested;

        public ProgressBarForm()
        {
            // Set up the form
            this.Text = "SkyCiv Analysis - In Progress";
            this.Width = 500;
            this.Height = 200;
            // FixedDialog stops resizing, which keeps the absolute control positions below inside
            // the 500x200 window.
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.BackColor = Color.White;

            // Title Label
            _titleLabel = new Label()
            {
                Text = "Performing Analysis...",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                ForeColor = Color.DarkSlateGray,
                AutoSize = true,
                Location = new Point(20, 20)
            };
            this.Controls.Add(_titleLabel);

            // Progress Bar
            _progressBar = new ProgressBar()
            {
                Style = ProgressBarStyle.Marquee, // Indeterminate progress bar
                Size = new Size(450, 25),
                Location = new Point(20, 70)
            };
            this.Controls.Add(_progressBar);

            // Status Label
            _statusLabel = new Label()
            {
                Text = "Initializing analysis. Please wait...",
                Font = new Font("Segoe UI", 10, FontStyle.Regular),
                ForeColor = Color.Gray,
                AutoSize = true,
                Location = new Point(20, 100)
            };
            this.Controls.Add(_statusLabel);

            // Cancel Button
            _cancelButton = new Button()
            {
                Text = "Cancel",
                BackColor = Color.IndianRed,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Size = new Size(100, 30),
                Location = new Point(370, 130)
            };
            _cancelButton.Click += (s, e) => OnCancelRequested();
            this.Controls.Add(_cancelButton);

            // Timer for updating the status
            _timer = new Timer { Interval = 100 };
            // Every tick resets the status text until UpdateStatus stops the timer, so a reported
            // message stays.
            _timer.Tick += (s, e) =>
            {
                _statusLabel.Text = "Analysis in progress. Please wait...";
            };
            // Started in the constructor, so ticks begin as soon as the form's message loop runs.
            _timer.Start();
        }

        public void UpdateStatus(string status)
        {
            // True when called from a thread other than the one that created the form. Invoke
            // blocks the caller until the UI thread has run the nested call.
            if (InvokeRequired)
            {
                Invoke(new Action(() => UpdateStatus(status)));
            }
            else
            {
                // Stopping first means no later tick can overwrite the status being set.
                _timer.Stop();
                _statusLabel.Text = status;
            }
        }

        private void OnCancelRequested()
        {
            // The order is stop, notify, close, so handlers see no further status changes and the
            // form is still alive when they run.
            _timer.Stop();
            CancelRequested?.Invoke(this, EventArgs.Empty);
            this.Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Covers closing by the window button as well as by Cancel. In the Cancel path the
            // timer is stopped twice, and stopping a stopped timer has no effect.
            _timer.Stop();
            base.OnFormClosing(e);
        }
    }
}
