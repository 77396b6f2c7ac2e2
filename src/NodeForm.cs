using System;
using System.Drawing;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public partial class NodeForm : Form
    {
        /// <summary>
        /// Edits the texts of one contract, project or site node (the fields the tree's tooltips
        /// show). A node not yet in the file (LastModified 0) is being inserted.
        /// </summary>
        public NodeForm(StructureNodeType node1)
        {
            InitializeComponent();
            node = node1;
        }

        private StructureNodeType node;

        /// <summary>
        /// A new record with the edited texts; id, language, parent, level and LastModified are
        /// those of the node passed in.
        /// </summary>
        public StructureNodeType GetNode()
        {
            return new StructureNodeType(node.Id, node.LangCode, NameText.Text, CountryText.Text, AddressText.Text,
                ContractorText.Text, SubcontractorsText.Text, node.ParentId, node.Level, node.LastModified);
        }

        private void SetFont()
        {
            Utils.SetFont(this);

            Utils.PlaceRows(new Label[] { NameLabel, CountryLabel, AddressLabel, ContractorLabel, SubcontractorsLabel },
                new Control[] { NameText, CountryText, AddressText, ContractorText, SubcontractorsText }, 8);

            Utils.PlaceUnder(OKButton, SubcontractorsText, 20, true);
            // Cancel's right edge lines up with the boxes' right edge.
            CancelButton.Top = OKButton.Top;
            CancelButton.Left = NameText.Left + NameText.Width - CancelButton.Width;

            this.Width = NameText.Left + NameText.Width + 25 + (this.Width - this.ClientSize.Width);
            this.Height = OKButton.Top + OKButton.Height + 15 + (this.Height - this.ClientSize.Height);
        }

        private void SetLabels()
        {
            if (node.LastModified != 0)
                this.Text = Utils.AppLabel("Edit", "135");
            else if (node.Level == StructureLevelType.Project)
                this.Text = Utils.AppLabel("Insert Project", "130");
            else
                this.Text = Utils.AppLabel("Insert Site", "131");
            NameLabel.Text = Utils.AppLabel("Name", "81");
            CountryLabel.Text = Utils.AppLabel("Country", "98");
            AddressLabel.Text = Utils.AppLabel("Address", "99");
            ContractorLabel.Text = Utils.AppLabel("Contractor", "59");
            SubcontractorsLabel.Text = Utils.AppLabel("Subcontractors", "60");
            OKButton.Text = Utils.AppLabel("OK", "50a");
            CancelButton.Text = Utils.AppLabel("Cancel", "54");
        }

        private void NodeForm_Load(object sender, EventArgs e)
        {
            NameText.Text = node.Name;
            CountryText.Text = node.Country;
            AddressText.Text = node.Address;
            ContractorText.Text = node.Contractor;
            SubcontractorsText.Text = node.Subcontractors;

            // Labels first, because SetFont measures them.
            SetLabels();
            SetFont();
        }
    }
}
