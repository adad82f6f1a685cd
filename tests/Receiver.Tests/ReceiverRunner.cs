using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Receiver.Tests
{
    /// <summary>
    /// Test helper: started by the tests as `mono '.\Receiver.Tests.exe'` in a folder laid out as
    /// the programs' folder, it creates the main window as Program.Main does after a passed
    /// licence check (its message as the first argument), and carries out one command a line
    /// from stdin on the window's thread: click NAME | check NAME true/false | set NAME TEXT
    /// (\r, \n escaped; a tab's index for a TabControl) | call METHOD [ARG] | get NAME | forms |
    /// close [NAME]. Each answer is one line starting with "ok" or "err".
    /// </summary>
    static class ReceiverRunner
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        [STAThread]
        static void Main(string[] args)
        {
            HL7Receiver.MainForm form = new HL7Receiver.MainForm(args.Length > 0 ? args[0] : "");
            form.Load += delegate { new Thread(() => Commands(form)) { IsBackground = true }.Start(); };
            Application.Run(form);
        }

        static void Commands(Form form)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] p = line.Split(new[] { ' ' }, 3);
                string answer;
                try
                {
                    // A click may open a modal dialog, so it is queued; the answer comes when
                    // the click is done or its dialog's loop runs.
                    if (p[0] == "click")
                    {
                        form.BeginInvoke(new Action(() => Click(Field(form, p[1]))));
                        answer = (string)form.Invoke(new Func<string>(() => ""));
                    }
                    else
                        answer = (string)form.Invoke(new Func<string>(() => Run(form, p)));
                    Console.WriteLine("ok " + answer);
                }
                catch (Exception e)
                {
                    Console.WriteLine("err " + (e.InnerException ?? e).Message.Replace("\n", " "));
                }
                if (line == "close")
                    return;
            }
        }

        /// <summary>A field or property of the window, or of its parts with a dotted name
        /// (messageEditor.lblStatus, _notifyicon.Visible).</summary>
        static object Field(object o, string name)
        {
            foreach (string n in name.Split('.'))
            {
                FieldInfo f = o.GetType().GetField(n, Any);
                o = f != null ? f.GetValue(o) : o.GetType().GetProperty(n, Any).GetValue(o, null);
            }
            return o;
        }

        static void Click(object o)
        {
            if (o is ToolStripItem) ((ToolStripItem)o).PerformClick();
            else ((Button)o).PerformClick();
        }

        static string Run(Form form, string[] p)
        {
            switch (p[0])
            {
                case "check":
                    ((CheckBox)Field(form, p[1])).Checked = p[2] == "true";
                    return "";
                case "set":
                    Control c = (Control)Field(form, p[1]);
                    string v = p.Length > 2 ? p[2].Replace("\\r", "\r").Replace("\\n", "\n") : "";
                    if (c is TabControl) ((TabControl)c).SelectedIndex = int.Parse(v);
                    else c.Text = v;
                    return "";
                case "call":
                    MethodInfo m = form.GetType().GetMethod(p[1], Any);
                    int n = m.GetParameters().Length;
                    m.Invoke(form, n == 0 ? null : n == 1 ? new object[] { p[2] } : new object[] { null, EventArgs.Empty });
                    return "";
                case "get":
                    object o = p[1] == "form" ? form : Field(form, p[1]);
                    string t = o is ToolStripItem ? ((ToolStripItem)o).Text : o is Control ? ((Control)o).Text : o.ToString();
                    return t.Replace("\r", "").Replace("\n", "|");
                case "forms":
                    string names = "";
                    foreach (Form f in Application.OpenForms)
                        names += f.Name + " ";
                    return names;
                case "close":
                    // "close NAME" closes an open dialog; "close" the main window (which saves
                    // the settings).
                    (p.Length > 1 ? Application.OpenForms[p[1]] : form).Close();
                    return "";
            }
            throw new ArgumentException("unknown command " + p[0]);
        }
    }
}
