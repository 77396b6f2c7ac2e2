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
        private bool UpdateAudit() { throw new NotImplementedException(); }
        private void InitializeAuditFields(bool flag) { throw new NotImplementedException(); }
        private void FillAuditFields(AuditType audit, bool controlsEnabled) { throw new NotImplementedException(); }
        private bool DeleteAFieldRow(int sectionIndex, int subsectionIndex) { throw new NotImplementedException(); }
        private void FillSectionsComboBox(int sectionIndex, int auditId, int sectionId) { throw new NotImplementedException(); }
        private void FillSubsectionsComboBox(int sectionIndex, int subsectionIndex, int auditId, int sectionId, int subsectionId) { throw new NotImplementedException(); }
        private void deleteAuditSection(int sectionIndex) { throw new NotImplementedException(); }
        private void deleteAuditSubsection(int sectionIndex, int subsectionIndex) { throw new NotImplementedException(); }
        private void aSectionComboBox_SelectedIndexChanged(object sender, EventArgs e) { throw new NotImplementedException(); }
        private void aSubsectionComboBox_SelectedIndexChanged(object sender, EventArgs e) { throw new NotImplementedException(); }
        private void AuditInsertButton_Click(object sender, EventArgs e) { }
        private void NewAuditCancelButton_Click(object sender, EventArgs e) { }
    }
}
