// Test helper: runs code that opens modal dialogs (message boxes, forms) and answers each dialog
// as it opens, so that a job can be tried from its handler without a person at the keyboard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SafetyAudit.Tests
{
    internal static class Ui
    {
        public static readonly Type Globals = typeof(Utils).Assembly.GetType("SafetyAudit.Globals");
        static readonly string Out = Path.GetDirectoryName(typeof(Ui).Assembly.Location);

        public static void SetGlobal(string name, object value)
        {
            Globals.GetField(name).SetValue(null, value);
        }

        /// <summary>A new folder holding the English language file and the program's config.</summary>
        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(dir, "Lang"));
            File.Copy(Path.Combine(Out, "Resources", "Lang", "ENG.lng"), Path.Combine(dir, "Lang", "ENG.lng"));
            File.Copy(Path.Combine(Out, "SafetyAudit.exe.config"), Path.Combine(dir, "SafetyAudit.exe.config"));
            return dir;
        }

        // The main window, started as the program starts it, with its per-user and public folders in
        // dir; showing it runs its Load and so the activation check, whose dialog is cancelled.
        public static MainForm Start(string dir, List<string> dialogs = null)
        {
            SetGlobal("AppDocumentsDir", dir);
            SetGlobal("PublicAppDocumentsDir", dir);
            SetGlobal("ActivationFile", Path.Combine(dir, "Files", "MFGSAAct.tbo"));
            MainForm form = new MainForm("");
            List<string> shown = Run(() => { form.Show(); Application.DoEvents(); });
            dialogs?.AddRange(shown);
            return form;
        }

        // An audit file with the contract "Contract A", user password "secret", admin password "admin".
        public static string MakeAuditFile(string dir)
        {
            string file = Path.Combine(dir, "test.mfsa");
            File.Copy(Path.Combine(Out, "Resources", "SATemplateDB.mfsa"), file);
            Assert.True(DBHandler.CreateDB(file, "ENG", new SafetyAuditTypes.SettingsType("ENG", "ENG", "Owner", "Contract A",
                Utils.Enc("admin"), Utils.Enc("secret"), true, null, 0)));
            DBHandler.disconnectFromDB();
            return file;
        }

        // The messages shown while the file is opened with the password.
        public static List<string> Open(MainForm form, string file, string password)
        {
            return Run(() => Call(form, "OpenFile", file), f =>
            {
                if (f is PasswordForm)
                    f.Controls.Find("PasswordText", true)[0].Text = password;
                return DialogResult.OK;
            }).Where(d => !d.StartsWith("Password:")).ToList();
        }

        // Closes the file and the window (its question whether to exit is answered Yes).
        public static void Close(MainForm form)
        {
            Call(form, "CloseFile");
            Run(() => form.Close(), f => DialogResult.Yes);
        }

        /// <summary>
        /// Runs action; each modal dialog that opens meanwhile is handed to answer (which may fill it in
        /// and returns the result to close it with; by default Cancel for forms, OK for message boxes;
        /// None leaves it open, for a dialog whose own dialogs a nested Run answers).
        /// Returns the texts of the dialogs, in the order they opened.
        /// </summary>
        public static List<string> Run(Action action, Func<Form, DialogResult> answer = null)
        {
            var seen = new List<string>();
            var handled = new HashSet<Form>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Modal || !f.Visible || handled.Contains(f))
                        continue;
                    handled.Add(f);
                    bool messageBox = f.GetType().Name == "MessageBoxForm";
                    seen.Add(f.Text + ": " + (messageBox
                        ? f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f)
                        : string.Join(" ", AllControls(f).Select(c => c.Text))));
                    DialogResult result = answer != null ? answer(f) : (messageBox ? DialogResult.OK : DialogResult.Cancel);
                    if (result == DialogResult.None)
                        continue;
                    if (messageBox)
                        f.GetType().GetField("form_result", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(f, result);
                    f.DialogResult = result;
                    f.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return seen;
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in AllControls(c))
                    yield return d;
            }
        }

        /// <summary>Calls a private method of the program's objects, as its event wiring would.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            Type t = target as Type ?? target.GetType();
            MethodInfo m = t.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .First(x => x.Name == method && x.GetParameters().Length == args.Length);
            try
            {
                return m.Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static T Field<T>(object target, string name)
        {
            Type t = target as Type ?? target.GetType();
            return (T)t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .GetValue(target is Type ? null : target);
        }
    }
}
