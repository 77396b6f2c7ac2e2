// TEMPORARY build skeleton: shells for the gaps, replaced one by one by the real code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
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
}
