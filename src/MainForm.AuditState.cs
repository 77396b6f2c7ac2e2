/*
 * Holds the form's shared audit state: a configuration object, the current audit id, a
 * last-modified value, change and navigation flags, and a small type pairing a name with an id.
 * Every field here is static, so all MainForm instances share them.
 */
using System.Configuration;
using System.Data.SQLite;
using System.Drawing;
using System.IO.Compression;
using System.Management;
using System.Windows.Forms;
using Font = System.Drawing.Font;

namespace SafetyAudit
{
    public partial class MainForm : Form
    {
        public static Configuration configManager = null;

        /// <summary>
        /// Starts at -1 until an audit id is assigned.
        /// </summary>
        private static int currentAuditId = -1;
        private static int currentAuditLastModified = 0;
        private static bool auditChangesExist = false;
        private static bool registerAuditChanges = false;
        private static bool registerQuestionnaireNavigation = true;

        #region Auditors

        public class AuditFun
        {
            public string Name;
            public int Id;

            public AuditFun(string name, int id)
            {
                Name = name;
                Id = id;
            }

            /// <summary>
            /// Returns only Name, so anything that shows this object through ToString shows the
            /// name and not the Id.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        #endregion
    }
}
