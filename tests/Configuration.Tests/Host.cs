using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using HL7ServiceConfiguration;

namespace Configuration.Tests
{
    /// <summary>
    /// The child program of ConfigurationTests, started in a copy of the programs' folder so that
    /// Application.StartupPath (cut from the command line) is that copy. A job creates the main
    /// window as Program.Main does after a passed licence check. Message boxes are answered Yes and
    /// their texts kept in Boxes; other dialogs (About, Register, the log viewer) are closed and
    /// their titles kept too; the queue table dialog is run; a file dialog opens PickFile.
    /// </summary>
    static class Host
    {
        public static List<string> Boxes = new List<string>();
        public static string PickFile;
        static List<Form> answered = new List<Form>();
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        [STAThread]
        static int Main(string[] args)
        {
            Timer t = new Timer { Interval = 100 };
            t.Tick += delegate { AnswerDialogs(); };
            t.Start();
            try
            {
                typeof(ConfigurationTests).GetMethod(args[0], BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
                Console.WriteLine("Dialogs: " + string.Join(" / ", Boxes));
                return 1;
            }
        }

        static void AnswerDialogs()
        {
            List<Form> open = new List<Form>();
            foreach (Form f in Application.OpenForms)
                open.Add(f);
            foreach (Form f in open)
            {
                if (f is MainForm || !f.Visible || answered.Contains(f))
                    continue;
                answered.Add(f);
                if (f.GetType().Name == "MessageBoxForm")
                {
                    foreach (FieldInfo fi in f.GetType().GetFields(Any))
                        if (fi.FieldType == typeof(string))
                        {
                            Boxes.Add((string)fi.GetValue(f));
                            break;
                        }
                    f.DialogResult = DialogResult.Yes;
                    continue;
                }
                Boxes.Add(f.Text);
                if (PickFile != null && f.GetType().Name == "DialogForm" && Get<object>(f, "owner") is FileDialog dialog)
                {
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog)).Text = PickFile;
                    typeof(FileDialog).GetMethod("OnClickOpenSaveButton", Any).Invoke(dialog, new object[] { null, EventArgs.Empty });
                }
                else if (f is QueueTableRepair)
                    f.BeginInvoke(new Action(Get<Button>(f, "btnRun").PerformClick));
                else
                    f.Close();
            }
        }

        public static MainForm Open(bool firstRun)
        {
            MainForm f = new MainForm(firstRun, "");
            f.Show();
            Pump();
            return f;
        }

        public static void Pump()
        {
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        public static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, Any).GetValue(o);
        }

        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, Any).Invoke(o, args);
        }

        public static string Folder(string file)
        {
            return Path.Combine(Application.StartupPath, file);
        }

        /// <summary>The config file as the programs read it at their next start.</summary>
        public static System.Configuration.Configuration Config(string file)
        {
            ExeConfigurationFileMap map = new ExeConfigurationFileMap { ExeConfigFilename = Folder(file) };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }
    }
}
