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
}
