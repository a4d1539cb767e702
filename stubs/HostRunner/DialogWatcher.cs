// Part of the host runner: keeps the plug-in's modal dialogs (its forms and message boxes) from
// blocking a run. A background thread looks at the open forms every 100 ms; on the dialog's own
// thread it logs the title and text, fills in and clicks the definition's answer if there is one,
// and closes the dialog (again a second later if it is still open). An answer with no button to
// click leaves the dialog open for ten seconds, for a form the plug-in closes itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace HostRunner
{
    internal static class DialogWatcher
    {
        internal static readonly JArray Seen = new JArray();
        private static readonly Dictionary<Form, DateTime> Handled = new Dictionary<Form, DateTime>();
        private static Queue<JObject> _answers;
        private static volatile bool _stop;

        internal static void Start(JArray answers)
        {
            _answers = new Queue<JObject>((answers ?? new JArray()).Cast<JObject>());
            new Thread(Watch) { IsBackground = true }.Start();
        }

        internal static void Stop() => _stop = true;

        private static void Watch()
        {
            while (!_stop)
            {
                Thread.Sleep(100);
                Form[] forms;
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (Exception) { continue; }
                foreach (var f in forms.Where(f => f.IsHandleCreated && f.Visible))
                {
                    bool first;
                    lock (Handled)
                    {
                        first = !Handled.TryGetValue(f, out var closeAt);
                        if (!first && DateTime.Now < closeAt) continue;
                        Handled[f] = DateTime.Now.AddSeconds(1);
                    }
                    try { f.BeginInvoke((Action)(() => Answer(f, first))); }
                    catch (Exception) { }
                }
            }
        }

        private static void Answer(Form f, bool first)
        {
            if (!first) { f.Close(); return; }
            var controls = All(f).ToList();
            // A message box draws its text itself; Mono keeps it in this field.
            var boxText = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f) as string;
            var entry = new JObject
            {
                ["title"] = f.Text,
                ["text"] = boxText ?? string.Join(" | ", controls.OfType<Label>().Select(l => l.Text)),
                ["controls"] = new JArray(controls.Select(c => c.GetType().Name + ": " + c.Text))
            };
            lock (Seen) Seen.Add(entry);
            Program.Log("dialog '" + f.Text + "': " + entry["text"]);
            var answer = _answers.Count > 0 ? _answers.Dequeue() : null;
            var button = answer == null ? null : controls.OfType<Button>().FirstOrDefault(b => b.Text == (string)answer["click"]);
            if (button == null)
            {
                if (answer == null) f.Close();
                else lock (Handled) Handled[f] = DateTime.Now.AddSeconds(10);
                return;
            }
            var fields = controls.Where(c => c is TextBox || c is ComboBox || c is CheckBox).ToList();
            var values = (answer["fields"] ?? new JArray()).Select(v => (string)v).ToList();
            for (int i = 0; i < Math.Min(fields.Count, values.Count); i++)
            {
                if (fields[i] is CheckBox cb) cb.Checked = bool.Parse(values[i]);
                else if (fields[i] is ComboBox combo && combo.Items.Contains(values[i])) combo.SelectedItem = values[i];
                else fields[i].Text = values[i];
            }
            entry["clicked"] = button.Text;
            button.PerformClick();
        }

        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }
}
