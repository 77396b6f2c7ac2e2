using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;

namespace SafetyAudit.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// The main window's designer part creates every control field the code reads, and a right
        /// click on a tree node selects it, so that its context menu acts on selectedNode. The form
        /// is built by InitializeComponent alone and not shown: the constructor's later steps need the
        /// files next to the program's own executable, which under the test runner is the runner.
        /// </summary>
        [Fact]
        public void DesignerCreatesTheControlsAndRightClickSelectsTheNode()
        {
            var form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
            typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(form, null);
            Ui.Call(form, "InitializeComponent");

            // The floating combo boxes are field initializers of MainForm.cs, not designer controls.
            string[] codeCreated = { "aSectionComboBox", "aSubsectionComboBox", "aFieldsComboBox", "aRatingsComboBox", "aC1ProgressComboBox", "aC1DeadlinesComboBox" };
            var missing = typeof(MainForm).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(f => typeof(Component).IsAssignableFrom(f.FieldType) && !codeCreated.Contains(f.Name) && f.GetValue(form) == null)
                .Select(f => f.Name).ToList();
            Assert.Empty(missing);
            Assert.True(Ui.Field<ToolStripStatusLabel>(form, "ActivationStatusLabel").IsLink);
            Assert.True(form.KeyPreview);

            var tree = Ui.Field<TreeView>(form, "CompanyTree");
            TreeNode project = tree.Nodes.Add("Contract").Nodes.Add("Project");
            Assert.NotEqual(IntPtr.Zero, tree.Handle);
            Ui.Call(tree, "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(project, MouseButtons.Right, 1, 0, 0));
            Assert.Same(project, tree.SelectedNode);
            Assert.Same(project, Ui.Field<TreeNode>(form, "selectedNode"));
        }
    }
}
