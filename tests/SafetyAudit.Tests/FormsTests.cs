using System.Windows.Forms;
using Xunit;

namespace SafetyAudit.Tests
{
    public class FormsTests
    {
        // J32/J04: the settings dialog takes the passwords only when each confirmation repeats it.
        [Fact]
        public void SettingsForm_refuses_a_password_whose_confirmation_differs()
        {
            using (SettingsForm form = new SettingsForm(true, "stored admin", "stored user"))
            {
                form.Show();
                Button ok = (Button)form.Controls.Find("OKButton", true)[0];
                Assert.True(ok.Enabled);
                form.Controls.Find("PasswordText", true)[0].Text = "new";
                Assert.False(ok.Enabled);
                form.Controls.Find("PasswordConfirmText", true)[0].Text = "new";
                Assert.True(ok.Enabled);
                form.Controls.Find("AdminPasswordConfirmText", true)[0].Text = "other";
                Assert.False(ok.Enabled);
                form.Close();
            }
        }

        // J19: the grid takes CommentsText after the dialog whatever the result, so a cancelled
        // edit must give back the original comment.
        [Fact]
        public void UserInputForm_cancel_gives_back_the_original_comment()
        {
            UserInputForm form = new UserInputForm("old", "1.1 Field", 10, 10, false);
            form.Show();
            form.CommentsText.Text = "new";
            form.Close();
            Assert.Equal("old", form.CommentsText.Text);

            form = new UserInputForm("old", "1.1 Field", 10, 10, false);
            form.Show();
            form.CommentsText.Text = "new";
            form.DialogResult = DialogResult.OK;
            form.Close();
            Assert.Equal("new", form.CommentsText.Text);
        }
    }
}
