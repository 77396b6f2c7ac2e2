// TEMPORARY build skeleton: shells for the gaps, replaced one by one by the real code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public partial class C1LegislationForm
    {
        private void ImportButton_Click(object sender, EventArgs e) { throw new NotImplementedException(); }
    }
}

namespace Microsoft.Office.Interop.Excel { public class Application { } }
namespace Microsoft.Office.Interop.Word
{
    public class ParagraphFormat { public float SpaceBefore; }
    public class Range { public string Text; public int End; public ParagraphFormat ParagraphFormat; public void SetRange(int s, int e) { } }
}

namespace WindowsInput
{
    public enum VirtualKeyCode { }
    public static class InputSimulator { public static void SimulateKeyDown(VirtualKeyCode k) { } }
}
