using System.Drawing;
using System.Windows.Forms;

namespace SafetyAudit
{
    /// <summary>
    /// Lets the user resize a control with the mouse by dragging its right edge, its bottom edge
    /// or the corner between them. The control's own Resize event does the rest of the layout.
    /// </summary>
    public class ResizeableControl
    {
        // Width in pixels of the band along an edge where a drag starts
        private const int EdgeWidth = 5;

        private Control control;
        private bool resizeWidth;
        private bool resizeHeight;
        private Point startMouse;
        private Size startSize;

        public ResizeableControl(Control control)
        {
            this.control = control;
            control.MouseDown += Control_MouseDown;
            control.MouseMove += Control_MouseMove;
            control.MouseUp += Control_MouseUp;
        }

        private bool OnRightEdge(Point p)
        {
            return p.X >= control.Width - EdgeWidth;
        }

        private bool OnBottomEdge(Point p)
        {
            return p.Y >= control.Height - EdgeWidth;
        }

        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                resizeWidth = OnRightEdge(e.Location);
                resizeHeight = OnBottomEdge(e.Location);
                startMouse = Control.MousePosition;
                startSize = control.Size;
            }
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (resizeWidth || resizeHeight)
            {
                Point mouse = Control.MousePosition;
                control.Size = new Size(resizeWidth ? startSize.Width + mouse.X - startMouse.X : control.Width,
                                        resizeHeight ? startSize.Height + mouse.Y - startMouse.Y : control.Height);
                return;
            }
            // Show the cursor of the edge under the mouse
            bool right = OnRightEdge(e.Location);
            bool bottom = OnBottomEdge(e.Location);
            control.Cursor = right && bottom ? Cursors.SizeNWSE : right ? Cursors.SizeWE : bottom ? Cursors.SizeNS : Cursors.Default;
        }

        private void Control_MouseUp(object sender, MouseEventArgs e)
        {
            resizeWidth = false;
            resizeHeight = false;
        }
    }
}
