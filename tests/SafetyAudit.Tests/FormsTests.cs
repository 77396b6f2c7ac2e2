/*
 * Drives two dialogs without showing them. Their handlers are run by name through Ui.Call and
 * their controls are set directly. The checks read what a user would see: whether OK is enabled,
 * or the comment text the dialog leaves behind.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace SafetyAudit.Tests
{
    public class FormsTests
    {
        // The settings dialog takes the passwords only when each confirmation repeats it.
        [Fact]
        public void SettingsForm_refuses_a_password_whose_confirmation_differs()
        {
            using (SettingsForm form = new SettingsForm(true, "stored admin", "stored user"))
            {
                // Load is called by hand because the form is never shown. OK starts enabled after
                // it, so the stored values must already pass the confirmation check.
                Ui.Call(form, "SettingsForm_Load", form, EventArgs.Empty);
                Button ok = (Button)form.Controls.Find("OKButton", true)[0];
                Assert.True(ok.Enabled);
                // A new password with an empty confirmation no longer matches, so OK is disabled
                // until the confirmation repeats it.
                form.Controls.Find("PasswordText", true)[0].Text = "new";
                Assert.False(ok.Enabled);
                form.Controls.Find("PasswordConfirmText", true)[0].Text = "new";
                Assert.True(ok.Enabled);
                // The admin pair is checked on its own. A mismatch there disables OK even though
                // the user pair agrees.
                form.Controls.Find("AdminPasswordConfirmText", true)[0].Text = "other";
                Assert.False(ok.Enabled);
            }
        }

        // The grid takes CommentsText after the dialog whatever the result, so a cancelled
        // edit must give back the original comment.
        [Fact]
        public void UserInputForm_cancel_gives_back_the_original_comment()
        {
            // Both results run the same steps, so the OK case shows that keeping or restoring the
            // comment depends on the result and not on closing itself.
            foreach (DialogResult result in new[] { DialogResult.Cancel, DialogResult.OK })
            {
                using (UserInputForm form = new UserInputForm("old", "1.1 Field", 10, 10, false))
                {
                    Ui.Call(form, "UserInputForm_Load", form, EventArgs.Empty);
                    form.CommentsText.Text = "new";
                    form.DialogResult = result;
                    // FormClosing is raised by hand after DialogResult is set, the order in which
                    // closing a shown dialog would see them.
                    Ui.Call(form, "UserInputForm_FormClosing", form, new FormClosingEventArgs(CloseReason.UserClosing, false));
                    Assert.Equal(result == DialogResult.OK ? "new" : "old", form.CommentsText.Text);
                }
            }
        }
    }
}
