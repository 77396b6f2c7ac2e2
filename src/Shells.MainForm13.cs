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
        private void ChangeLanguage(bool setDefault) { throw new NotImplementedException(); }
        private void SetFont() { throw new NotImplementedException(); }
        private void OpenFile(string fileName) { throw new NotImplementedException(); }
        private void MenuInsertNodeHandler(object sender, EventArgs e) { throw new NotImplementedException(); }
        private void MenuEditNodeHandler(object sender, EventArgs e) { throw new NotImplementedException(); }
        private void MenuDeleteNodeHandler(object sender, EventArgs e) { throw new NotImplementedException(); }
        private TreeNode FindPreviouslySelectedNode(TreeNodeCollection nodes) { throw new NotImplementedException(); }
        private void OpenFileButton_Click(object sender, EventArgs e) { }
        private void SettingsButton_Click(object sender, EventArgs e) { }
        private void HSEProtocolsButton_Click(object sender, EventArgs e) { }
        private void RatingsButton_Click(object sender, EventArgs e) { }
        private void AuditFunctionsButton_Click(object sender, EventArgs e) { }
        private void DeadlinesButton_Click(object sender, EventArgs e) { }
        private void SelectLanguageButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) { }
    }
}
