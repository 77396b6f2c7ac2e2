// Activation check (MainForm.HandleActivationStatus with ActivationForm and the licence stand-ins
// of Utils), on the paths reachable without a licence.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;

namespace SafetyAudit.Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// Globals is looked up by name because its file path fields are set by reflection. They
        /// are static, so each test overwrites them before the check runs.
        /// </summary>
        static readonly Type Globals = typeof(Utils).Assembly.GetType("SafetyAudit.Globals");

        // A main form with only the status strip labels the activation check uses; the files go to
        // a fresh folder.
        static MainForm StartBehindCheck(string dir)
        {
            // All three activation paths point into the test's own folder, so the check never
            // reads or writes files beside the program.
            Globals.GetField("ActivationFile").SetValue(null, Path.Combine(dir, "Files", "MFGSAAct.tbo"));
            Globals.GetField("OldActivationFile").SetValue(null, Path.Combine(dir, "MFGSAAct.tbo"));
            Globals.GetField("DeactivationFile").SetValue(null, Path.Combine(dir, "Files", "MFGSAD.tbo"));
            // No constructor of the form runs, so only the fields set here exist. Any other
            // control the activation check touched would be null.
            MainForm form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
            // Finalization is suppressed so the runtime never finalizes an object whose base
            // constructors never ran.
            GC.SuppressFinalize(form);
            foreach (string label in new[] { "ActivationStatusLabel", "ApplicationDeactivationLabel" })
                typeof(MainForm).GetField(label, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(form, new ToolStripStatusLabel());
            return form;
        }

        static string TempDir()
        {
            // A new GUID folder per test keeps each test's activation files apart from other runs.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void NoActivationFile_CancelLeavesNotActivated()
        {
            string dir = TempDir();
            MainForm form = StartBehindCheck(dir);
            // Ui.Run returns one string per dialog opened during the call. No answer function is
            // given, and the test expects the single dialog to end without a file being written.
            var dialogs = Ui.Run(() => Ui.Call(form, "HandleActivationStatus"));

            Assert.Single(dialogs);
            // The dialog shows the encoded serial number, the same value that heads the activation
            // file in the next test.
            Assert.Contains(Utils.Enc2(Utils.GetSerialNumber()), dialogs[0]);
            Assert.False(File.Exists(Path.Combine(dir, "Files", "MFGSAAct.tbo")));
            Assert.False(Ui.Field<bool>(form, "applicationActivated"));
            Assert.StartsWith("Status: Not activated yet", Ui.Field<ToolStripStatusLabel>(form, "ActivationStatusLabel").Text);
        }

        [Fact]
        public void MadeUpCode_IsWrittenAndRefused()
        {
            string dir = TempDir();
            MainForm form = StartBehindCheck(dir);
            // Only the ActivationForm is filled in; every other dialog is answered OK.
            var dialogs = Ui.Run(() => Ui.Call(form, "HandleActivationStatus"), f =>
            {
                if (!(f is ActivationForm))
                    return DialogResult.OK;
                f.Controls["NameText"].Text = "A User";
                f.Controls["ActivationCodeText"].Text = "ABCDE-FGHIJ-KLMNO";
                return DialogResult.OK;
            });

            // The entered data reach the file even though they are refused: the encoded serial,
            // then the code, then the name.
            string[] lines = File.ReadAllLines(Path.Combine(dir, "Files", "MFGSAAct.tbo"));
            Assert.Equal(new[] { Utils.Enc2(Utils.GetSerialNumber()), "ABCDE-FGHIJ-KLMNO", "A User" }, lines);
            // One dialog is the activation form and one more follows it.
            Assert.Equal(2, dialogs.Count);
            Assert.False(Ui.Field<bool>(form, "applicationActivated"));
            Assert.StartsWith("Status: Deactivated", Ui.Field<ToolStripStatusLabel>(form, "ActivationStatusLabel").Text);
        }

        [Fact]
        public void HandWrittenTrialFile_IsRefused()
        {
            string dir = TempDir();
            Directory.CreateDirectory(Path.Combine(dir, "Files"));
            // The file holds the encoded serial and a second line of seven letters followed by the
            // eight digits of today's date.
            File.WriteAllLines(Path.Combine(dir, "Files", "MFGSAAct.tbo"),
                new[] { Utils.Enc2(Utils.GetSerialNumber()), "ABCDEFG" + DateTime.Now.ToString("yyyyMMdd") });
            MainForm form = StartBehindCheck(dir);
            var dialogs = Ui.Run(() => Ui.Call(form, "HandleActivationStatus"));

            // The file exists, so no activation form opens. The only dialog is message 21 prefixed
            // with the application title.
            Assert.Equal(Utils.AppMessage("SafetyAudit") + ": " + Utils.AppMessage("21"), dialogs.Single());
            Assert.False(Ui.Field<bool>(form, "applicationActivated"));
            Assert.StartsWith("Status: Deactivated", Ui.Field<ToolStripStatusLabel>(form, "ActivationStatusLabel").Text);
        }
    }
}
