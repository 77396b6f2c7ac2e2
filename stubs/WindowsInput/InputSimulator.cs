// Stands in for the keyboard device (the InputSimulator library, which sends key strokes through
// Windows' user32 SendInput, not present here). A simulated key down types its character straight into
// the focused combo box or text box of this program; every other key is ignored.
using System.Windows.Forms;

namespace WindowsInput
{
    /// <summary>
    /// Windows virtual-key codes; the code only casts numbers to it, and they match
    /// System.Windows.Forms.Keys.
    /// </summary>
    public enum VirtualKeyCode
    {
    }

    public static class InputSimulator
    {
        public static void SimulateKeyDown(VirtualKeyCode keyCode)
        {
            var key = (Keys)(int)keyCode;
            string text = null;
            if (key >= Keys.A && key <= Keys.Z)
                text = (Control.ModifierKeys & Keys.Shift) != 0 ? key.ToString() : key.ToString().ToLower();
            else if (key >= Keys.D0 && key <= Keys.D9)
                text = ((int)(key - Keys.D0)).ToString();
            else if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                text = ((int)(key - Keys.NumPad0)).ToString();
            else if (key == Keys.Space)
                text = " ";
            if (text == null)
                return;
            // Form.ActiveForm is null without a window manager, so the focus is looked up in every form.
            foreach (Form form in Application.OpenForms)
            {
                var control = Focused(form);
                if (control is ComboBox && ((ComboBox)control).DropDownStyle != ComboBoxStyle.DropDownList)
                {
                    ((ComboBox)control).SelectedText = text;
                    return;
                }
                if (control is TextBoxBase)
                {
                    ((TextBoxBase)control).SelectedText = text;
                    return;
                }
            }
        }

        static Control Focused(Control parent)
        {
            if (parent.Focused)
                return parent;
            foreach (Control child in parent.Controls)
            {
                var control = Focused(child);
                if (control != null)
                    return control;
            }
            return null;
        }
    }
}
