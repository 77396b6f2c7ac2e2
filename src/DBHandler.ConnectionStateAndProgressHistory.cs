/*
 * Inserts a timestamped progress row for an audit field into a SQLite table through static
 * connection and transaction fields shared by the partial DBHandler class. The insert opens the
 * connection when needed, reuses or starts a ReadCommitted transaction, then commits; any failure
 * rolls back and stores the message in lastErrorMessage.
 */
using System;
using System.Windows;
using System.Drawing;
using Bitmap = System.Drawing.Bitmap;
using System.Data.SQLite;
using System.Management;

namespace SafetyAudit
{
    public partial class DBHandler
    {
        private static SQLiteConnection conn = null;
        /// <summary>
        /// Computed once at type initialization: the resource text is passed through Utils.Dec and
        /// its first ten characters are dropped.
        /// </summary>
        private static string connectString = Utils.Dec(Properties.Resources.ConnectString).Substring(10);
        private static SQLiteTransaction transaction = null;
        private static string lastErrorMessage = "";
        private static bool collectiveTransactionOpen = false;

        public static void InsertC1AuditFieldsProgressHistory(int auditFieldId, int ProgressId)
        {
            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();
                // A transaction whose Connection is null has already finished, so a fresh one is
                // begun.
                if (transaction == null || transaction.Connection == null)
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                // ProgressDate is stored as local-time text in yyyy-MM-dd HH:mm:ss form, while the
                // two integer ids are concatenated directly into the SQL.
                sqlCommand(" INSERT INTO C1AuditFieldsProgressHistory (AuditFieldId, ProgressDate, ProgressId) " + " VALUES (" + auditFieldId.ToString() + ", \"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\", " + ProgressId.ToString() + ")", conn).ExecuteNonQuery();
                if (transaction != null && (transaction.Connection != null))
                    transaction.Commit();
            }
            catch (Exception ex)
            {
                // Any failure is recorded in lastErrorMessage after the transaction is rolled back.
                lastErrorMessage = ex.Message;
                if (transaction != null && (transaction.Connection != null))
                    transaction.Rollback();
            }
        }


    }
}
