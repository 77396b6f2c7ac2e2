// TEMPORARY build skeleton: shells for the gaps, replaced one by one by the real code.
using System;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    // Until NodeForm lands (company tree dialog, another helper).
    public class NodeForm : Form
    {
        public NodeForm(StructureNodeType node) { }
        public StructureNodeType GetNode() { throw new NotImplementedException(); }
    }
}
