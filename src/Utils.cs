using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    /// <summary>
    /// Helpers shared by all forms: texts of the current language, font and placement of
    /// controls, company tree nodes, temporary and licence files.
    /// </summary>
    public static class Utils
    {
        #region Language texts

        /// <summary>
        /// The message text for messageId in the current language (Globals.ApplicationMessages).
        /// An id missing from the table is returned as it is.
        /// </summary>
        public static string AppMessage(string messageId)
        {
            string text;
            return Globals.ApplicationMessages.TryGetValue(messageId, out text) ? text : messageId;
        }

        /// <summary>
        /// The label text for labelId in the current language (Globals.ApplicationLabels), or
        /// defaultText when the id is missing or its text is empty.
        /// </summary>
        public static string AppLabel(string defaultText, string labelId)
        {
            return AppLabel(defaultText, labelId, Globals.ApplicationLabels);
        }

        /// <summary>
        /// Same as AppLabel, looked up in the given label table (of another language).
        /// </summary>
        public static string AppLabel(string defaultText, string labelId, Dictionary<string, string> labels)
        {
            string text;
            if (labels.TryGetValue(labelId, out text) && text != "")
            {
                return text;
            }
            return defaultText;
        }

        /// <summary>
        /// Reads &lt;langCode&gt;.lng from the public Lang folder, or ENG.lng when that file is
        /// absent, the same way MainForm.ReadLangFile does. Labels are keyed by id; each message
        /// is kept as its "id=text" line.
        /// </summary>
        public static void ReadLangFile(string langCode, out Collection<LanguageType> langs, out Dictionary<string, string> labels, out Collection<string> messages)
        {
            langs = new Collection<LanguageType>();
            labels = new Dictionary<string, string>();
            messages = new Collection<string>();

            string pathLangFile = Path.Combine(Globals.PublicAppDocumentsDir, "Lang", langCode + ".lng");
            if (!File.Exists(pathLangFile))
            {
                pathLangFile = Path.Combine(Globals.PublicAppDocumentsDir, "Lang", "ENG.lng");
            }
            // 0 = messages (also before any section marker), 1 = languages, 2 = labels
            int section = 0;
            foreach (string line in File.ReadAllText(pathLangFile).Split('\n'))
            {
                string langString = line.Trim();
                if (langString.StartsWith("*") || langString == "")
                {
                    continue;
                }
                if (langString == "[LANGUAGES]")
                {
                    section = 1;
                    continue;
                }
                if (langString == "[LABELS]")
                {
                    section = 2;
                    continue;
                }
                if (langString == "[MESSAGES]")
                {
                    section = 0;
                    continue;
                }
                // Text after a second '=' is discarded, as in MainForm.ReadLangFile.
                string[] str = langString.Split('=');
                if (str.Length < 2)
                {
                    continue;
                }
                if (section == 1)
                {
                    // "CODE=Name[,flag file]", numbered from 1 in file order
                    string[] value = str[1].Trim().Split(',');
                    langs.Add(new LanguageType(str[0].Trim(), Globals.CurrentLanguage, value[0].Trim(), langs.Count + 1, value.Length > 1 ? value[1].Trim() : "", 0));
                }
                else if (section == 2)
                {
                    labels.Add(str[0].Trim(), str[1].Trim());
                }
                else
                {
                    messages.Add(str[0].Trim() + "=" + str[1].Trim());
                }
            }
        }

        /// <summary>
        /// Sets the control's text from a label id; the current text stays when the id has none.
        /// </summary>
        public static void SetText(Control control, string labelId)
        {
            control.Text = AppLabel(control.Text, labelId);
        }

        public static void SetText(ToolStripItem item, string labelId)
        {
            item.Text = AppLabel(item.Text, labelId);
        }

        /// <summary>
        /// Toolbar item: text and tool tip from two label ids.
        /// </summary>
        public static void SetText(ToolStripItem item, string labelId, string toolTipLabelId)
        {
            SetText(item, labelId);
            item.ToolTipText = AppLabel(item.ToolTipText, toolTipLabelId);
        }

        /// <summary>
        /// Control text and its tool tip (in toolTip) from two label ids.
        /// </summary>
        public static void SetText(ToolTip toolTip, Control control, string labelId, string toolTipLabelId)
        {
            SetText(control, labelId);
            toolTip.SetToolTip(control, AppLabel(toolTip.GetToolTip(control), toolTipLabelId));
        }

        #endregion

        #region Font and placement

        /// <summary>
        /// Gives the form and every control on it the size Globals.CurrentFontSize, keeping each
        /// control's font family and style (bold labels stay bold).
        /// </summary>
        public static void SetFont(Form form)
        {
            SetControlFont(form);
        }

        private static void SetControlFont(Control control)
        {
            control.Font = new Font(control.Font.FontFamily, Globals.CurrentFontSize, control.Font.Style);
            foreach (Control child in control.Controls)
            {
                SetControlFont(child);
            }
        }

        /// <summary>
        /// Puts control gap pixels under reference. alignLeft: also take reference's Left
        /// (otherwise the control keeps its Left); sameWidth: also take its Width.
        /// </summary>
        public static void PlaceUnder(Control control, Control reference, int gap, bool alignLeft = false, bool sameWidth = false)
        {
            control.Top = reference.Top + reference.Height + gap;
            if (alignLeft)
            {
                control.Left = reference.Left;
            }
            if (sameWidth)
            {
                control.Width = reference.Width;
            }
        }

        /// <summary>
        /// Puts control gap pixels right of reference. alignTop: also take reference's Top;
        /// sameHeight: also take its Height (an image button next to a text box).
        /// </summary>
        public static void PlaceRight(Control control, Control reference, int gap = 6, bool alignTop = true, bool sameHeight = false)
        {
            control.Left = reference.Left + reference.Width + gap;
            if (alignTop)
            {
                control.Top = reference.Top;
            }
            if (sameHeight)
            {
                control.Height = reference.Height;
            }
        }

        /// <summary>
        /// A dialog's rows of a label and its box: each box gap pixels under the one above, all
        /// starting 15 pixels past the widest label from the first label's left edge, each label
        /// at that edge and 3 pixels under its box's top. A null label is left out; a row whose
        /// box is null is not laid out (its label is still measured).
        /// </summary>
        public static void PlaceRows(Label[] labels, Control[] boxes, int gap)
        {
            int delta = 0;
            foreach (Label label in labels)
                if (label != null) delta = Math.Max(delta, TextRenderer.MeasureText(label.Text, label.Font).Width);

            Control above = null;
            for (int i = 0; i < boxes.Length; i++)
            {
                if (boxes[i] == null) continue;
                if (above != null) PlaceUnder(boxes[i], above, gap);
                boxes[i].Left = labels[0].Left + delta + 15;
                if (labels[i] != null)
                {
                    labels[i].Left = labels[0].Left;
                    labels[i].Top = boxes[i].Top + 3;
                }
                above = boxes[i];
            }
        }

        #endregion

        #region Files and tree nodes

        /// <summary>
        /// A path in the temporary folder with the attachment's file name (so the file opens in
        /// the program of its extension), or "" when no such path can be made.
        /// </summary>
        public static string TempFileName(string fileName)
        {
            try
            {
                string name = Path.GetFileName(fileName);
                return name == "" ? "" : Path.Combine(Path.GetTempPath(), name);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Writes the installation folder (the folder of the exe) into the user's application
        /// documents folder, so the installation can be found from there.
        /// </summary>
        public static void WriteInstallationFolderFile()
        {
            File.WriteAllText(Path.Combine(Globals.AppDocumentsDir, "InstallationFolder.txt"), Application.StartupPath);
        }

        /// <summary>
        /// Writes the deactivation file: this install's deactivation code, then the revoked
        /// activation codes, one a line.
        /// </summary>
        public static void WriteDeactivationFile(string path, string[] lines)
        {
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// The record id of a company tree node (index 0 of its string[] Tag, see
        /// MainForm.BuildCompanyTree), or -1 when the node carries none.
        /// </summary>
        public static int GetTreeNodeId(TreeNode node)
        {
            int id;
            string[] tag = node == null ? null : node.Tag as string[];
            if (tag == null || tag.Length == 0 || !int.TryParse(tag[0], out id))
            {
                return -1;
            }
            return id;
        }

        /// <summary>
        /// The node with the given record id among root and its descendants down to depth level
        /// (root is depth 1), or null.
        /// </summary>
        public static TreeNode FindTreeNode(TreeNode root, int id, int level)
        {
            if (GetTreeNodeId(root) == id)
            {
                return root;
            }
            if (level > 1)
            {
                foreach (TreeNode child in root.Nodes)
                {
                    TreeNode found = FindTreeNode(child, id, level - 1);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        #endregion

        #region Licence

        /// <summary>
        /// One-way encoding (SHA-256, hex) of a text such as a password.
        /// </summary>
        public static string Enc(string text)
        {
            StringBuilder hex = new StringBuilder();
            using (SHA256 sha = SHA256.Create())
            {
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    hex.Append(b.ToString("x2"));
                }
            }
            return hex.ToString();
        }

        /// <summary>
        /// Short one-way code of a text; Enc2(GetSerialNumber()) is the usage code of this
        /// machine that the user sends to get an activation code.
        /// </summary>
        public static string Enc2(string text)
        {
            return Enc(text).Substring(0, 16).ToUpperInvariant();
        }

        /// <summary>
        /// Stands in for the maker's decoder, which is not part of this program, and decodes
        /// nothing: the program's own connect string comes back as it is; any other text comes
        /// back masked, of the same length, so that no typed code passes the activation check.
        /// </summary>
        public static string Dec(string text)
        {
            return text == Properties.Resources.ConnectString ? text : new string('*', text.Length);
        }

        /// <summary>
        /// An identifier of this machine: /etc/machine-id where there is one, else the machine
        /// name.
        /// </summary>
        public static string GetSerialNumber()
        {
            string machineIdFile = "/etc/machine-id";
            return File.Exists(machineIdFile) ? File.ReadAllText(machineIdFile).Trim() : Environment.MachineName;
        }

        /// <summary>
        /// Stands in for the maker's licence service, whose code algorithm is not part of this
        /// program: it makes no code and returns "", which no activation code read from the
        /// activation file (never empty there) can match. Every code is refused.
        /// </summary>
        public static string ProduceActivationCode(string endDate, string usageCode, string deactivationCode)
        {
            return "";
        }

        /// <summary>
        /// Stands in for the maker's licence service, whose code algorithm is not part of this
        /// program: it reads nothing from the code, leaves the ref values as they are and
        /// returns null, which never equals ProduceActivationCode's "". Every code is refused.
        /// </summary>
        public static string ExtractTypeExpDateCustomFromCode(string activationCode, ref int remainingDays, ref DateTime expiryDate, ref int customCode)
        {
            return null;
        }

        /// <summary>
        /// One-way deactivation code of the licence name, the first line of the activation file
        /// and the first line of the deactivation file.
        /// </summary>
        public static string ProduceDeactivationCode(string name, string activationFileCode, string complementaryCode)
        {
            return Enc2(name + "|" + activationFileCode + "|" + complementaryCode);
        }

        #endregion
    }
}
