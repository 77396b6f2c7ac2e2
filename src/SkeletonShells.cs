// TEMPORARY build skeleton: shells for the gaps, replaced one by one by the real code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public static class Utils
    {
        public static string AppMessage(string messageId) { return messageId; }
        public static string AppLabel(string defaultText, string labelId) { return defaultText; }
        public static string AppLabel(string defaultText, string labelId, Dictionary<string, string> labels) { return defaultText; }
        public static void ReadLangFile(string langCode, out Collection<LanguageType> langs, out Dictionary<string, string> labels, out Collection<string> messages) { throw new NotImplementedException(); }
        public static void SetText(Control control, string labelId) { }
        public static void SetText(ToolStripItem item, string labelId) { }
        public static void SetText(ToolStripItem item, string labelId, string toolTipLabelId) { }
        public static void SetText(ToolTip toolTip, Control control, string labelId, string toolTipLabelId) { }
        public static void SetFont(Form form) { }
        public static void PlaceUnder(Control control, Control reference, int gap, bool flag1 = false, bool flag2 = false) { }
        public static void PlaceRight(Control control, Control reference, int gap = 6, bool flag1 = true, bool flag2 = false) { }
        public static string TempFileName(string fileName) { throw new NotImplementedException(); }
        public static void WriteInstallationFolderFile() { }
        public static void WriteDeactivationFile(string path, string[] lines) { throw new NotImplementedException(); }
        public static int GetTreeNodeId(TreeNode node) { throw new NotImplementedException(); }
        public static TreeNode FindTreeNode(TreeNode root, int id, int level) { throw new NotImplementedException(); }
        public static string Enc(string text) { throw new NotImplementedException(); }
        public static string Enc2(string text) { throw new NotImplementedException(); }
        public static string Dec(string text) { return text; }
        public static string GetSerialNumber() { throw new NotImplementedException(); }
        public static string ProduceActivationCode(string endDate, string usageCode, string deactivationCode) { throw new NotImplementedException(); }
        public static string ProduceDeactivationCode(string name, string activationFileCode, string complementaryCode) { throw new NotImplementedException(); }
        public static string ExtractTypeExpDateCustomFromCode(string activationCode, ref int remainingDays, ref DateTime expiryDate, ref int customCode) { throw new NotImplementedException(); }
    }

    public class ResizeableControl
    {
        public ResizeableControl(Control control) { }
    }

    public class ActivationForm : Form
    {
        public bool isTrialStatus;
        public ActivationForm(string deactivationCode, bool forceActivation) { }
    }

    public class PasswordForm : Form
    {
        public PasswordForm(bool flag1, bool flag2) { }
        public string getPassword() { throw new NotImplementedException(); }
    }

    public class SettingsForm : Form
    {
        public SettingsForm(bool newFile, string adminPassword, string password) { }
        public SettingsType GetSettings() { throw new NotImplementedException(); }
    }

    public class AuditTrailForm : Form { }
    public class AboutForm : Form { }

    public class UserInputForm : Form
    {
        public TextBox CommentsText = new TextBox();
        public UserInputForm(string commentsText, string fieldName, int left, int top, bool readOnly) { }
    }

    public class C1ProgressHistoryForm : Form
    {
        public C1ProgressHistoryForm(int auditFieldId) { }
    }

    public class LanguageInsertForm : Form
    {
        public TextBox LanguageInsertNameText = new TextBox(), LanguageInsertAbbreviationText = new TextBox(),
            LanguageInsertFlagFileText = new TextBox(), LanguageInsertLabelsText = new TextBox();
    }

    public partial class MainForm
    {
        private void InitializeComponent() { throw new NotImplementedException(); }
        private bool UpdateAudit() { throw new NotImplementedException(); }
        private void ChangeLanguage(bool setDefault) { throw new NotImplementedException(); }
        private void SetFont() { throw new NotImplementedException(); }
        private void OpenFile(string fileName) { throw new NotImplementedException(); }
        private void InitializeAuditFields(bool flag) { throw new NotImplementedException(); }
        private void FillAuditFields(AuditType audit, bool controlsEnabled) { throw new NotImplementedException(); }
        private void CARReport(int x, int y) { throw new NotImplementedException(); }
        private void C1AuditReport(int x, int y) { throw new NotImplementedException(); }
        private void MenuInsertNodeHandler(object sender, EventArgs e) { throw new NotImplementedException(); }
        private void MenuEditNodeHandler(object sender, EventArgs e) { throw new NotImplementedException(); }
        private void MenuDeleteNodeHandler(object sender, EventArgs e) { throw new NotImplementedException(); }
        private TreeNode FindPreviouslySelectedNode(TreeNodeCollection nodes) { throw new NotImplementedException(); }
        private bool DeleteAFieldRow(int sectionIndex, int subsectionIndex) { throw new NotImplementedException(); }
        private void FillSectionsComboBox(int sectionIndex, int auditId, int sectionId) { throw new NotImplementedException(); }
        private void FillSubsectionsComboBox(int sectionIndex, int subsectionIndex, int auditId, int sectionId, int subsectionId) { throw new NotImplementedException(); }
        private void deleteAuditSection(int sectionIndex) { throw new NotImplementedException(); }
        private void deleteAuditSubsection(int sectionIndex, int subsectionIndex) { throw new NotImplementedException(); }
        private bool ExcelIsOpen(bool secondCheck) { throw new NotImplementedException(); }
        private void aSectionComboBox_SelectedIndexChanged(object sender, EventArgs e) { throw new NotImplementedException(); }
        private void aSubsectionComboBox_SelectedIndexChanged(object sender, EventArgs e) { throw new NotImplementedException(); }
        private void AuditReport(int x, int y) { throw new NotImplementedException(); }
    }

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
