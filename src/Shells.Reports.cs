// TEMPORARY build skeleton: shells for the gaps, replaced one by one by the real code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public partial class MainForm
    {
        private void CARReport(int x, int y) { throw new NotImplementedException(); }
        private void C1AuditReport(int x, int y) { throw new NotImplementedException(); }
        private bool ExcelIsOpen(bool secondCheck) { throw new NotImplementedException(); }
    }
}
