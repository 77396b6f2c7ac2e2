// Company tree: copy and paste of sites and audits, delete audit, the selection and the tooltips
// across a rebuild, through the nodes' context menus on an audit file made behind the licence check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit.Tests
{
    /// <summary>
    /// Drives the main window's company tree the way a user would, then checks the nodes, the
    /// dialog texts and the database rows. The test calls the tree's private mouse-click handler
    /// with a right click and clicks an item of the node's context menu. Each test gets its own
    /// temporary directory and audit file from OpenTree, which writes the rows through a direct
    /// DBHandler connection, closes it, and only then opens the file in the window. Find walks the
    /// rebuilt tree by text prefixes. Texts flattens the tree to one string, so a whole tree can be
    /// compared before and after an action or a reopen.
    /// </summary>
    public class CompanyTreeTests
    {
        /// <summary>
        /// The main window (started by Ui.Start) with its file open: "Project 1" holds
        /// "Site 1" with audit 1, whose one field has a finding; "Project 2" holds "Site 2".
        /// </summary>
        static MainForm OpenTree(out TreeView tree, out string file)
        {
            string dir = Ui.TempDir();
            MainForm form = Ui.Start(dir);
            file = Ui.MakeAuditFile(dir);
            // The rows go in through this connection, which is closed again before Ui.Open opens
            // the same file in the window.
            DBHandler.connectToDB(file);
            int lm;
            // Nodes 2 and 3 are projects under node 1. In the site rows, the eighth argument names
            // the parent, so Site 1 (4) sits under node 2 and Site 2 (5) under node 3.
            DBHandler.insertCompanyNode(new StructureNodeType(2, "ENG", "Project 1", "", "", "", "", 1, StructureLevelType.Project, 0), out lm);
            DBHandler.insertCompanyNode(new StructureNodeType(3, "ENG", "Project 2", "", "", "", "", 1, StructureLevelType.Project, 0), out lm);
            DBHandler.insertCompanyNode(new StructureNodeType(4, "ENG", "Site 1", "", "", "", "", 2, StructureLevelType.Site, 0), out lm);
            DBHandler.insertCompanyNode(new StructureNodeType(5, "ENG", "Site 2", "", "", "", "", 3, StructureLevelType.Site, 0), out lm);
            // The audit belongs to node 4. insertAudit takes it by ref, so the Id it gets on
            // insert can be used for the audit field below.
            AuditType audit = new AuditType(0, 4, "ENG", 1, new DateTime(2026, 3, 1), new DateTime(2026, 3, 5), LegislationUsedType.National, "", "", "", 0);
            DBHandler.insertAudit(ref audit, true);
            // Section 1, its subsection 1 and field 1 there give the audit field the keys 1, 1, 1
            // it refers to.
            DBHandler.insertSection(1, "ENG", "Section", out lm);
            DBHandler.insertSubsection(1, 1, "ENG", "Subsection", out lm);
            DBHandler.insertSSField(new SSFieldType(1, 1, 1, "ENG", 0, DateTime.Today, "Field", "", "", "", 0, 0, 0, true, ""), out lm);
            AuditFieldType field = new AuditFieldType(0, audit.Id, 1, 1, 1, 0, "", -1, "", 0, "ENG", "Finding", "", "Comment", "", 0, 0, "");
            Assert.Equal(RecordUpdateStateType.Successful, DBHandler.insertAuditField(ref field, true));
            DBHandler.disconnectFromDB();
            Ui.Open(form, file, "secret");
            tree = Ui.Field<TreeView>(form, "CompanyTree");
            return form;
        }

        /// <summary>
        /// Right-clicks the node and clicks the item of its context menu; answer fills in and closes
        /// the dialogs that open. Returns the texts of the dialogs.
        /// </summary>
        static List<string> Menu(MainForm form, TreeNode node, string item, Func<Form, DialogResult> answer = null)
        {
            // The right click must come first, because the item is looked up on
            // node.ContextMenuStrip. First throws if no item has exactly that text. Ui.Run clicks
            // it and hands each dialog to answer.
            Ui.Call(form, "CompanyTree_NodeMouseClick", node.TreeView, new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, 0, 0));
            return Ui.Run(() => node.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == item).PerformClick(), answer);
        }

        static TreeNode Find(TreeView tree, string path)
        {
            // The search starts below the single root, so a path never names the root. Each part
            // takes the first child whose text starts with it, so "1 [" picks audit 1.
            TreeNode node = tree.Nodes[0];
            foreach (string text in path.Split('/'))
                node = node.Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith(text));
            return node;
        }

        // The tree as text: each node's text and image index, with its children in brackets.
        static string Texts(TreeNodeCollection nodes)
        {
            // The image index is appended with no separator, so a node "Site 1" with image 2 and
            // no children gives "Site 12()".
            return string.Join(",", nodes.Cast<TreeNode>().Select(n => n.Text + n.ImageIndex + "(" + Texts(n.Nodes) + ")"));
        }

        [Fact]
        public void PasteSites_CopiesTheSitesWithTheirAuditsUnderTheOtherProject()
        {
            MainForm form = OpenTree(out TreeView tree, out string file);
            Menu(form, Find(tree, "Project 1"), "Copy Sites");
            // The paste dialog is answered OK; the copy from Project 1 above is what gets pasted.
            Menu(form, Find(tree, "Project 2"), "Paste Sites", f => DialogResult.OK);

            TreeNode site = Find(tree, "Project 2/Site 1");
            Assert.Equal(2, site.ImageIndex);
            // The pasted site has a child node, so its audit came along with it.
            Assert.Equal(4, site.Nodes[0].ImageIndex);
            Assert.Equal("Project 2", tree.SelectedNode.Text);
            // The tree is recorded, then the file is closed and reopened in the same TreeView.
            // Equal text shows that the paste reached the file, not just the nodes on screen.
            string shown = Texts(tree.Nodes);
            Ui.Call(form, "CloseFile");
            Ui.Open(form, file, "secret");
            Assert.Equal(shown, Texts(tree.Nodes));
            Ui.Close(form);
        }

        [Fact]
        public void PasteAudit_WithAndWithoutFindings()
        {
            MainForm form = OpenTree(out TreeView tree, out string file);
            Menu(form, Find(tree, "Project 1/Site 1/1 ["), "Copy Audit");
            // Pasting needs an audit copied first. Here the dialog's CopyFindingsButton is clicked
            // before OK.
            Menu(form, Find(tree, "Project 2/Site 2"), "Paste selected Audit", f =>
            {
                ((Button)f.Controls.Find("CopyFindingsButton", true)[0]).PerformClick();
                return DialogResult.OK;
            });
            // The options are kept in the user's config for the next paste and the next start.
            Assert.Contains("\"OptionCopyFindings\" value=\"T\"", File.ReadAllText(Path.Combine(Path.GetDirectoryName(file), "SafetyAudit.exe.config")));
            // The same button is clicked again. The test expects this second copy to come without
            // findings, so the click switches off the option kept from the first paste.
            Menu(form, Find(tree, "Project 2/Site 2"), "Paste selected Audit", f =>
            {
                ((Button)f.Controls.Find("CopyFindingsButton", true)[0]).PerformClick();
                return DialogResult.OK;
            });

            // Only the first three characters are compared, so the audit numbers 1 and 2 are
            // checked and the rest of the node text is not.
            Assert.Equal(new[] { "1 [", "2 [" }, Find(tree, "Project 2/Site 2").Nodes.Cast<TreeNode>().Select(n => n.Text.Substring(0, 3)));
            // " NodeId=5 " limits the read to Site 2. For each audit found, the findings of its
            // first field are taken.
            var findings = DBHandler.readAudits("ENG", " NodeId=5 ").Select(a => DBHandler.readAuditFields(a.Id, "ENG")[0].Findings);
            Assert.Equal(new[] { "Finding", "" }, findings);
            Ui.Close(form);
        }

        // Paste Audits with nothing copied, and Paste Sites with only an audit copied, show the
        // warning and change nothing.
        [Fact]
        public void Paste_WithNothingToPaste_Warns()
        {
            MainForm form = OpenTree(out TreeView tree, out _);
            string shown = Texts(tree.Nodes);
            // Nothing has been copied in this test. The warning is the last dialog, formatted with
            // an empty first argument and the site name.
            var dialogs = Menu(form, Find(tree, "Project 2/Site 2"), "Paste Audits", f => DialogResult.OK);
            Assert.Equal("Safety Audit: " + string.Format(Utils.AppMessage("76"), "", "Site 2"), dialogs.Last());
            TreeNode audit = Find(tree, "Project 1/Site 1").Nodes[0];
            Menu(form, audit, "Copy Audit");
            // With only an audit copied, Paste Sites names the copied kind "Audit" and the node
            // text in message 74.
            dialogs = Menu(form, Find(tree, "Project 2"), "Paste Sites", f => DialogResult.OK);
            Assert.Equal("Safety Audit: " + string.Format(Utils.AppMessage("74"), "Audit", audit.Text), dialogs.Last());
            Assert.Equal(shown, Texts(tree.Nodes));
            Ui.Close(form);
        }

        [Fact]
        public void DeleteAudit_AfterConfirmation()
        {
            MainForm form = OpenTree(out TreeView tree, out _);
            TreeNode site = Find(tree, "Project 1/Site 1");
            // Answering No gives the confirmation as the only dialog and keeps the audit node.
            var dialogs = Menu(form, site.Nodes[0], "Delete Audit", f => DialogResult.No);
            Assert.Single(dialogs);
            Assert.Single(site.Nodes);

            // Yes removes the node and every audit row of node 4.
            Menu(form, site.Nodes[0], "Delete Audit", f => DialogResult.Yes);
            Assert.Empty(site.Nodes);
            Assert.Empty(DBHandler.readAudits("ENG", " NodeId=4 "));
            Ui.Close(form);
        }

        [Fact]
        public void Rebuild_KeepsTheSelection()
        {
            MainForm form = OpenTree(out TreeView tree, out _);
            TreeNode site = Find(tree, "Project 2/Site 2");
            tree.SelectedNode = site;
            // The rebuild makes new node objects. The old one is no longer selected, but the new
            // node at the same path is.
            Ui.Call(form, "BuildCompanyTree", false);
            Assert.NotSame(site, tree.SelectedNode);
            Assert.Same(Find(tree, "Project 2/Site 2"), tree.SelectedNode);
            Ui.Close(form);
        }

        [Fact]
        public void Edit_TooltipShowsTheNewData()
        {
            MainForm form = OpenTree(out TreeView tree, out _);
            Menu(form, Find(tree, "Project 2/Site 2"), "Edit", f =>
            {
                f.Controls.Find("AddressText", true)[0].Text = "Harbour road";
                return DialogResult.OK;
            });
            // The node is looked up again after the edit. The tooltip is the name, a newline, then
            // "Address: " and the typed address.
            Assert.Equal("Site 2" + Environment.NewLine + "Address: Harbour road", Find(tree, "Project 2/Site 2").ToolTipText);
            Ui.Close(form);
        }
    }
}
