// Language texts from .lng files and the placement of controls (Utils).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;

namespace SafetyAudit.Tests
{
    public class UtilsTests
    {
        static readonly Type Globals = typeof(Utils).Assembly.GetType("SafetyAudit.Globals");

        // A public Lang folder holding only ENG.lng
        static void WriteEngLng()
        {
            // Each call makes a fresh folder, but it is published through a static global, which
            // is why the assembly turns off parallel tests.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(dir, "Lang"));
            // Label 78 is present with an empty value and 79 is absent, so the test can check both
            // fallback cases.
            File.WriteAllText(Path.Combine(dir, "Lang", "ENG.lng"),
                "* comment\r\n\r\n[LANGUAGES]\r\nENG=English,ENG.png\r\n\r\n[LABELS]\r\n77=Legislation\r\n78=\r\n\r\n[MESSAGES]\r\n21=The activation code is not valid.\r\n");
            Globals.GetField("PublicAppDocumentsDir").SetValue(null, dir);
        }

        [Fact]
        public void AppLabel_FromLngFileOrDefault()
        {
            WriteEngLng();
            Collection<SafetyAuditTypes.LanguageType> langs;
            Dictionary<string, string> labels;
            Collection<string> messages;
            // No GRE.lng: ENG.lng is read instead
            Utils.ReadLangFile("GRE", out langs, out labels, out messages);

            // The test expects the language list read from ENG.lng, whose only entry is ENG.
            Assert.Equal("ENG", langs[0].Code);
            Assert.Equal("Legislation", Utils.AppLabel("Law", "77", labels));
            // An empty value in the file counts as missing, so the default text is returned.
            Assert.Equal("Law", Utils.AppLabel("Law", "78", labels));
            Assert.Equal("Law", Utils.AppLabel("Law", "79", labels));
        }

        [Fact]
        public void AppMessage_FromLngFile()
        {
            WriteEngLng();
            // The main form's reader gives the table shape AppMessage reads (Globals.ApplicationMessages)
            MainForm form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
            // The constructor never ran, so finalization is suppressed to keep a finalizer from
            // running later on the half-built form.
            GC.SuppressFinalize(form);
            // Reflection writes out-parameters back into this array, so after the call the message
            // table is in args[3].
            object[] args = { "ENG", null, null, null };
            Ui.Call(form, "ReadLangFile", args);
            // The current table is kept and restored in the finally block so other tests still see
            // it.
            var saved = Ui.Field<Dictionary<string, string>>(Globals, "ApplicationMessages");
            Globals.GetField("ApplicationMessages").SetValue(null, args[3]);
            try
            {
                Assert.Equal("The activation code is not valid.", Utils.AppMessage("21"));
            }
            finally
            {
                Globals.GetField("ApplicationMessages").SetValue(null, saved);
            }
        }

        [Fact]
        public void PlaceUnderAndRight_Geometry()
        {
            var box = new TextBox { Left = 181, Top = 184, Width = 368, Height = 20 };
            var ok = new Button { Left = 10, Top = 0, Width = 130, Height = 32 };
            var pdf = new Button { Left = 300, Top = 0, Width = 130, Height = 32 };
            var find = new Button { Left = 0, Top = 0, Width = 32, Height = 21 };

            // Expected Top is box bottom (184+20) plus 25, giving 229; the true flag is expected
            // to line Left up with the box (181).
            Utils.PlaceUnder(ok, box, 25, true);
            Utils.PlaceUnder(pdf, box, 5);
            // Expected Left is box right (181+368) plus 10, giving 559, and Top and Height are
            // expected to match the box.
            Utils.PlaceRight(find, box, 10, true, true);

            Assert.Equal(new System.Drawing.Rectangle(181, 229, 130, 32), ok.Bounds);
            Assert.Equal(new System.Drawing.Rectangle(300, 209, 130, 32), pdf.Bounds);
            Assert.Equal(new System.Drawing.Rectangle(559, 184, 32, 20), find.Bounds);
        }
    }
}
