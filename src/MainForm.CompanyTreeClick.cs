using System.Windows.Forms;

namespace SafetyAudit
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// A right click selects the node first, because the node context menus act on
        /// selectedNode, which only CompanyTree_AfterSelect sets.
        /// </summary>
        private void CompanyTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                CompanyTree.SelectedNode = e.Node;
            }
        }
    }
}
