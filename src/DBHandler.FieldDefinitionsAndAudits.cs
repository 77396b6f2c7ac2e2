/*
 * Static data-access routines for the SSFields table, which holds section and subsection field
 * definitions as rows per language and version, and for creating and reading audits with their
 * per-language details. Every routine works on the shared connection conn and the shared
 * transaction field. insertSSField and insertAudit start a ReadCommitted transaction when none is
 * pending, while the update and delete routines roll back or commit whichever one they find. A
 * write is committed only when collectiveTransactionOpen is false and doCommit is true, so a
 * caller can chain several calls and commit them together. Each successful write statement is
 * followed by an audit-trail entry, and several queries switch table names or drop the section and
 * subsection keys depending on Globals.productCustomization.
 */
using System;
using System.Data.SQLite;
using System.Data;
using System.Windows.Forms;
using System.Data.Common;
using System.IO.Compression;
using System.Xml.Serialization;
using System.Linq;

using Excel = Microsoft.Office.Interop.Excel;

using SafetyAudit.Properties;

namespace SafetyAudit
{
    public partial class DBHandler
    {
        /// <summary>
        /// Adds a new version row for a field. The version number is one above the highest existing
        /// Version for the same section, subsection and field across every language, or 0 for a
        /// field with no rows yet; for example, rows at versions 0 and 1 lead to a new row at
        /// version 2. lastModified is set before any database work, so the caller receives the
        /// timestamp even when the insert fails. Returns Successful, Unsuccessful, or
        /// RecordAlreadyExists when the database error text mentions duplicate values.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType insertSSField(SafetyAuditTypes.SSFieldType ssField, out int lastModified, bool doCommit = true)
        {
            // creates a SafetyAuditField (section/subsection field) in the database from the parameters passed

            lastModified = EpochNow();

            try
            {
                // The connection is shared by every routine in the class and is opened on first
                // use if it is not already open.
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // A transaction whose Connection is null has already been committed or rolled
                // back, so a fresh one is started. A pending one left by an earlier call is
                // reused, which lets several inserts share one commit.
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                // this section allows other languages to be introduced to the database as needed
                checkInsertLanguage(ssField.LangCode);

                // next calculate field version number
                int fieldVersion = 0;
                SQLiteDataReader reader = sqlCommand("SELECT MAX(Version) " +
                                                    " FROM SSFields " +
                                                    " WHERE SectionId = " + ssField.SectionId.ToString() +
                                                    " AND SubsectionId = " + ssField.SubsectionId.ToString() +
                                                    " AND FieldId = " + ssField.FieldId.ToString(), conn).ExecuteReader();

                // MAX over no matching rows returns one row holding NULL rather than no row, so
                // the DBNull test is what keeps fieldVersion at 0 for a new field.
                if (reader.Read() && reader[0] != DBNull.Value)
                {
                    fieldVersion = reader.GetInt32(0) + 1;
                }

                // The reader is closed before the insert command runs on the same connection.
                reader.Close();

                // finally insert SSField record
                SQLiteCommand insertCommand = sqlCommand("INSERT INTO SSFields (" +
                               "  SectionId" +
                               ", SubsectionId" +
                               ", FieldId" +
                               ", LangCode" +
                               ", Version" +
                               ", VersionDate" +
                               ", Description" +
                               ", Legislation" +
                               ", Citation" +
                               ", EULegislation" +
                               ", LastModified" +
                               ", C1LegislationId" +
                               ", C1SystemId" +
                               ") VALUES (" + ssField.SectionId.ToString() +
                               ", " + ssField.SubsectionId.ToString() +
                               ", " + ssField.FieldId.ToString() +
                               ", @LangCode" +
                               ", " + fieldVersion.ToString() +
                               ", \"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\"" +
                               ", @Description" +
                               ", @Legislation" +
                               ", @Citation" +
                               ", @EULegislation" +
                               ", " + lastModified.ToString() +
                               ", " + ssField.C1LegislationId.ToString() +
                               ", " + ssField.C1SystemId.ToString() +
                               ")", conn);
                // Text values are bound as parameters, while the numeric keys, the computed
                // version, VersionDate and lastModified are written into the SQL text. VersionDate
                // uses the sortable yyyy-MM-dd HH:mm:ss form of local time, which the queries
                // below compare with MAX to pick the newest version.
                insertCommand.Parameters.AddWithValue("@LangCode", ssField.LangCode);
                insertCommand.Parameters.AddWithValue("@Description", ssField.Description);
                insertCommand.Parameters.AddWithValue("@Legislation", ssField.Legislation);
                insertCommand.Parameters.AddWithValue("@Citation", ssField.Citation);
                insertCommand.Parameters.AddWithValue("@EULegislation", ssField.EULegislation);

                // Exactly one inserted row counts as success; any other count is treated as
                // failure and rolls back the pending transaction.
                if (insertCommand.ExecuteNonQuery() == 1)
                {
                    // Each double quote in the description is doubled in the audit text, so a"b is
                    // logged as a""b.
                    insertAuditTrail("Insert Field: ID:" + ssField.SectionId.ToString() + "." +
                              ssField.SubsectionId.ToString() + "." +
                              ssField.FieldId.ToString() + "  NAME:" + ssField.Description.Replace("\"", "\"\"") +
                              "  VERSION: " + fieldVersion.ToString());

                    // The commit is skipped when a collective transaction is open or the caller
                    // passed doCommit false; the insert then stays pending in the shared
                    // transaction for the caller to commit or roll back.
                    if (collectiveTransactionOpen == false && transaction.Connection != null && doCommit)
                    {
                        transaction.Commit();
                    }

                    return SafetyAuditTypes.RecordUpdateStateType.Successful;
                }
                else
                {
                    if (transaction.Connection != null)
                    {
                        // Rolling back here also discards anything earlier calls left pending in
                        // the same shared transaction.
                        transaction.Rollback();
                    }

                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }
            catch (Exception ex)
            {
                if (transaction.Connection != null)
                {
                    transaction.Rollback();
                }

                // The result depends on the exception message text: a message containing duplicate
                // values maps to RecordAlreadyExists, and every other error to Unsuccessful.
                if (ex.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }
        }

        /// <summary>
        /// Overwrites the text columns of an existing field in place, without creating a new
        /// version, and stamps LastModified with the new timestamp. The WHERE clause always matches
        /// section, subsection and field; an empty LangCode widens it to every language, and a
        /// LastModified of 0 or less drops the concurrency check, so with both unset every version
        /// in every language is rewritten. No transaction is started here; the commit and rollback
        /// act on whatever shared transaction is already pending.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType updateSSField(SafetyAuditTypes.SSFieldType ssField, out int lastModified, bool doCommit)
        {
            lastModified = EpochNow();

            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // step 1, make sure nobody else has modified the field / audit - if so, the write would fail anyway

                string q;
                q = "UPDATE SSFields " +
                    "SET" +
                    " Description = @Description" +
                    " , Legislation = @Legislation" +
                    " , Citation = @Citation" +
                    " , EULegislation = @EULegislation" +
                    " , LastModified = " + lastModified.ToString() +
                    " WHERE SectionId = " + ssField.SectionId.ToString() +
                    " AND SubsectionId = " + ssField.SubsectionId.ToString() +
                    " AND FieldId = " + ssField.FieldId.ToString();

                if (ssField.LangCode != "")
                {
                    q += " AND LangCode = @LangCode ";
                }

                // Matching the stored LastModified against the value the caller read is the
                // concurrency check: if another save changed the row since then, its stamp differs
                // and no row is updated.
                if (ssField.LastModified > 0)
                {
                    q += " AND LastModified = " + ssField.LastModified.ToString();
                }

                SQLiteCommand command = sqlCommand(q, conn);
                command.Parameters.AddWithValue("@Description", ssField.Description);
                command.Parameters.AddWithValue("@Legislation", ssField.Legislation);
                command.Parameters.AddWithValue("@Citation", ssField.Citation);
                command.Parameters.AddWithValue("@EULegislation", ssField.EULegislation);

                // The language filter and its parameter depend on the same test, so @LangCode is
                // bound only when the SQL refers to it.
                if (ssField.LangCode != "")
                {
                    command.Parameters.AddWithValue("@LangCode", ssField.LangCode);
                }

                // Zero affected rows covers both a changed LastModified and a row that no longer
                // exists; both are reported as UpdatedByOtherUser.
                if (command.ExecuteNonQuery() == 0)
                {
                    if (transaction != null && transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }

                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }

                // The audit entry records only the field id, not its section or subsection.
                insertAuditTrail("Update Field: " + ssField.FieldId.ToString());

                // Here the transaction may be null, so each use is guarded for null as well as for
                // completion.
                if (collectiveTransactionOpen == false && transaction != null && transaction.Connection != null && doCommit)
                {
                    transaction.Commit();
                }

                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                if (transaction != null && transaction.Connection != null)
                {
                    transaction.Rollback();
                }

                if (ex.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }
        }

        /// <summary>
        /// Moves a field to another section and subsection, matching it by FieldId alone. Only rows
        /// whose VersionDate equals the newest VersionDate for that FieldId are changed, so older
        /// versions keep their old section, while rows in several languages that share that newest
        /// date are all moved. There is no LastModified check, so zero affected rows means no row
        /// exists for the FieldId.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType updateC1SSFieldSection(SafetyAuditTypes.SSFieldType ssField, out int lastModified, bool doCommit)
        {
            lastModified = EpochNow();

            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                string q;
                // IFNULL maps a missing VersionDate to '0', which sorts below any date text that
                // begins with a nonzero digit, so dated rows win the MAX. If every row of the
                // field is undated, all of them equal '0' and all are updated.
                q = "UPDATE SSFields " +
                    "SET" +
                    " LastModified = " + lastModified.ToString() +
                    ", SectionId = " + ssField.SectionId.ToString() +
                    ", SubsectionId = " + ssField.SubsectionId.ToString() +
                    " WHERE FieldId = " + ssField.FieldId.ToString() +
                    " AND IFNULL(VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM SSFields AS s1 WHERE s1.FieldId = SSFields.FieldId) " + 
                    "";

                // Zero rows is reported as UpdatedByOtherUser, the same result the other update
                // routines return.
                if (sqlCommand(q, conn).ExecuteNonQuery() == 0)
                {
                    if (transaction != null && transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }

                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }

                insertAuditTrail("Update Field: " + ssField.FieldId.ToString());

                if (collectiveTransactionOpen == false && transaction != null && transaction.Connection != null && doCommit)
                {
                    transaction.Commit();
                }

                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                if (transaction != null && transaction.Connection != null)
                {
                    transaction.Rollback();
                }

                if (ex.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }
        }


        /// <summary>
        /// Records an EU legislation change by inserting a new version instead of editing the
        /// current one. For each language, the newest row of the field is copied with Version + 1,
        /// the current local time as VersionDate, the new lastModified and the caller's
        /// EULegislation text. Description, Legislation and Citation are carried over from that
        /// newest row, not taken from ssField. With two languages, two rows are inserted, each one
        /// above its own language's latest version.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType updateSSFieldEULegislation(SafetyAuditTypes.SSFieldType ssField, out int lastModified, bool doCommit = true)
        {
            lastModified = EpochNow();

            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // NOTE: special case here - needs to create a new version # record
                SQLiteCommand command = sqlCommand("INSERT INTO SSFields (" +
                               "  SectionId" +
                               ", SubsectionId" +
                               ", FieldId" +
                               ", LangCode" +
                               ", Version" +
                               ", VersionDate" + 
                               ", Description" +
                               ", Legislation" +
                               ", Citation" +
                               ", EULegislation" +
                               ", LastModified) " +
                               " SELECT SectionId" +
                               ", SubsectionId" +
                               ", FieldId" +
                               ", LangCode" +
                               ", Version + 1" +
                               ", \"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\"" +
                               ", Description" +
                               ", Legislation" +
                               ", Citation" +
                               ", @EULegislation" +
                               ", " + lastModified.ToString() +
                               " FROM SSFields" +
                               " WHERE SectionId = " + ssField.SectionId.ToString() +
                               " AND SubsectionId = " + ssField.SubsectionId.ToString() +
                               " AND FieldId = " + ssField.FieldId.ToString() + 
                               " AND IFNULL(SSFields.VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM SSFields AS s1 WHERE s1.SectionId = SSFields.SectionId AND s1.SubsectionId = SSFields.SubsectionId AND s1.FieldId = SSFields.FieldId AND s1.LangCode = SSFields.LangCode) " +
                               ""
                               , conn);
                // Columns not named in the INSERT list, such as C1LegislationId, C1SystemId and
                // FieldEnabled, are not copied from the source row and take whatever the table
                // assigns by default.
                command.Parameters.AddWithValue("@EULegislation", ssField.EULegislation);

                // No LastModified check is made here, so zero inserted rows means the field has no
                // row at all for this section, subsection and field.
                if (command.ExecuteNonQuery() == 0)
                {
                    if (transaction != null && transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }

                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }

                // Double quotes in the new EU legislation text are doubled in the audit text, as
                // in insertSSField.
                insertAuditTrail("Update Field EU Legislation: " + " ID:" + ssField.SectionId.ToString() + "." +
                          ssField.SubsectionId.ToString() + "." +
                          ssField.FieldId.ToString() + "  EU Legislation: " + ssField.EULegislation.Replace("\"", "\"\""));


                if (collectiveTransactionOpen == false && transaction != null && transaction.Connection != null && doCommit)
                {
                    transaction.Commit();
                }

                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                if (transaction != null && transaction.Connection != null)
                {
                    transaction.Rollback();
                }

                if (ex.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }
        }

        /// <summary>
        /// Sets the FieldEnabled column to 1 or 0 from field.FieldEnabled on the field's rows and
        /// restamps LastModified. With a LangCode, the update is limited to that language and
        /// guarded by the caller's LastModified; with an empty LangCode, every language and version
        /// of the field is changed with no concurrency check.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType updateFieldEnabled(SafetyAuditTypes.SSFieldType field, out int lastModified, bool doCommit)
        {
            lastModified = EpochNow();

            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // step 1, make sure nobody else has modified the field / audit - if so, the write would fail anyway
                string q = "UPDATE SSFields " +
                           "   SET FieldEnabled = \"" + (field.FieldEnabled ? "1" : "0") + "\"" +
                           "     , LastModified = " + lastModified.ToString() +
                           " WHERE SectionId = " + field.SectionId.ToString() +
                           " AND SubsectionId = " + field.SubsectionId.ToString() +
                           " AND FieldId = " + field.FieldId.ToString();

                if (field.LangCode != "")
                {
                    q += "   AND LangCode = @LangCode" +
                         "   AND LastModified = " + field.LastModified.ToString();
                }

                SQLiteCommand command = sqlCommand(q, conn);

                // @LangCode is bound only when the language filter was added to the SQL above.
                if (field.LangCode != "")
                {
                    command.Parameters.AddWithValue("@LangCode", field.LangCode);
                }

                // Zero affected rows means the stamp changed or the row is gone, and both give
                // UpdatedByOtherUser.
                if (command.ExecuteNonQuery() == 0)
                {
                    if (transaction != null && transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }

                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }

                // The audit entry names the field by its description, with quotes doubled, and
                // states the new Enabled or Disabled state.
                insertAuditTrail("Update Field: " + field.Description.Replace("\"", "\"\"") + (field.FieldEnabled ? " Enabled" : " Disabled"));


                if (collectiveTransactionOpen == false && transaction != null && transaction.Connection != null && doCommit)
                {
                    transaction.Commit();
                }

                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                if (transaction != null && transaction.Connection != null)
                {
                    transaction.Rollback();
                }

                if (ex.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }
        }


        /// <summary>
        /// Reports whether any audit refers to the field by looking for a row with the same
        /// section, subsection and field in the audit-field table, which is C1AuditFields under the
        /// Custom1 customization and AuditFields otherwise. A match also sets lastErrorMessage from
        /// application message 52 for the caller to show.
        /// </summary>
        public static bool ssFieldIsUsed(int sectionId, int subsectionId, int fieldId)
        {
            bool fieldUsed = false;

            try
            {

                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                string auditfields = "AuditFields";
                if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                {
                    auditfields = "C1AuditFields";
                }

                // first see if used by audits
                DbDataReader reader = sqlCommand("SELECT FieldId " +
                                                 " FROM " + auditfields +
                                                 " WHERE SectionId = " + sectionId.ToString() +
                                                 " AND SubsectionId = " + subsectionId.ToString() +
                                                 " AND FieldId = " + fieldId.ToString(), conn).ExecuteReader();
                if (reader.Read())
                {
                    lastErrorMessage = Utils.AppMessage("52");
                    fieldUsed = true;
                }

                reader.Close();

                // false is returned only when the query ran and found no matching row.
                return fieldUsed;
            }
            catch (Exception ex)
            {
                // Any error is reported as in use, with lastErrorMessage set from message 4, so a
                // failed check blocks a delete in deleteSSField instead of letting it go ahead.
                lastErrorMessage = Utils.AppMessage("4");
                return true;
            }
        }
        
        /// <summary>
        /// Same check as ssFieldIsUsed, including the table choice, the messages and the true
        /// result on error, but it matches on FieldId alone, so a use of the field under any
        /// section counts.
        /// </summary>
        public static bool c1SSFieldIsUsed(int fieldId)
        {
            bool fieldUsed = false;

            try
            {

                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                string auditfields = "AuditFields";
                if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                {
                    auditfields = "C1AuditFields";
                }

                // first see if used by audits
                DbDataReader reader = sqlCommand("SELECT FieldId " +
                                                 " FROM " + auditfields +
                                                 " WHERE FieldId = " + fieldId.ToString(), conn).ExecuteReader();
                if (reader.Read())
                {
                    lastErrorMessage = Utils.AppMessage("52");
                    fieldUsed = true;
                }

                reader.Close();

                return fieldUsed;
            }
            catch (Exception ex)
            {
                lastErrorMessage = Utils.AppMessage("4");
                return true;
            }
        }

        /// <summary>
        /// Deletes a field's rows, refusing with CannotDelete when audits still use the field. It
        /// first asks whether rows exist in a language other than ssField.LangCode; if so, the
        /// usage check is skipped, since with a LangCode the delete then removes only that
        /// language's row and the field stays defined in the others. Under the Standard
        /// customization rows are matched by section, subsection and field, otherwise by FieldId
        /// alone. Every exception yields Unsuccessful, with no duplicate-value mapping.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType deleteSSField(SafetyAuditTypes.SSFieldType ssField, bool doCommit = true)
        {
            bool deleteRecord = true;

            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // Forget deleting records when the language is not English, since the delete would fail anyways
                string q;
                // are there any other languages?
                q = "SELECT 1 " +
                    "  FROM SSFields ";

                if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Standard)
                {
                   q += " WHERE SectionId = " + ssField.SectionId.ToString() +
                        "   AND SubsectionId = " + ssField.SubsectionId.ToString() +
                        "   AND FieldId = " + ssField.FieldId.ToString();
                }

                else
                {
                    q += " WHERE FieldId = " + ssField.FieldId.ToString();
                }

                // The comparison is against the caller's language, so a field stored only in that
                // language returns no row here and goes on to the usage check.
                q += "   AND LangCode <> @LangCode";

                SQLiteCommand selectCommand = sqlCommand(q, conn);
                selectCommand.Parameters.AddWithValue("@LangCode", ssField.LangCode);

                DbDataReader reader = selectCommand.ExecuteReader();

                if (reader.Read())
                {
                    deleteRecord = false;
                }
                reader.Close();

                // ssFieldIsUsed is always called with section, subsection and field, even when the
                // queries here key on FieldId alone. The rollback discards whatever the shared
                // transaction holds before CannotDelete is returned.
                if (deleteRecord && ssFieldIsUsed(ssField.SectionId, ssField.SubsectionId, ssField.FieldId))
                {
                    if (transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }
                    return SafetyAuditTypes.RecordUpdateStateType.CannotDelete;
                }

                // construct the delete statement
                q = "DELETE FROM SSFields ";

                if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Standard)
                {
                   q += " WHERE SectionId = " + ssField.SectionId.ToString() +
                        "   AND SubsectionId = " + ssField.SubsectionId.ToString() +
                        "   AND FieldId = " + ssField.FieldId.ToString();
                }

                else
                {
                    q += " WHERE FieldId = " + ssField.FieldId.ToString();
                }

                // With a LangCode, only that language's row is deleted, and only if its
                // LastModified still matches; an empty LangCode removes the field's rows in every
                // language and version without that check.
                if (ssField.LangCode != "")
                {
                    q += "   AND LangCode = @LangCode" +
                        "   AND LastModified = " + ssField.LastModified.ToString();
                }

                SQLiteCommand deleteCommand = sqlCommand(q, conn);

                if (ssField.LangCode != "")
                {
                    deleteCommand.Parameters.AddWithValue("@LangCode", ssField.LangCode);
                }

                // No deleted row means the stamp changed or the row is already gone; both return
                // UpdatedByOtherUser.
                if (deleteCommand.ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }

                // The audit entry records only the field id.
                insertAuditTrail("Delete Field: " + ssField.FieldId.ToString());

                if (collectiveTransactionOpen == false && transaction != null && transaction.Connection != null && doCommit)
                {
                    transaction.Commit();
                }

                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                if (transaction != null && transaction.Connection != null)
                {
                    transaction.Rollback();
                }

                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Returns the highest FieldId within the given section and subsection, or across the whole
        /// table under Custom1, where both arguments are ignored; 0 when no row matches. There is
        /// no try/catch here, so database errors reach the caller.
        /// </summary>
        public static int getMaxFieldId(int sectionId, int subsectionId)
        {
            int fieldId = 0;

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            string q = "SELECT MAX(FieldId) " +
                       "  FROM SSFields ";

            if (Globals.productCustomization != SafetyAuditTypes.ProductCustomizationType.Custom1) 
            {
                q += " WHERE SectionId = " + sectionId.ToString() +
                     " AND SubsectionId = " + subsectionId.ToString();
            }

            DbDataReader reader = sqlCommand(q, conn).ExecuteReader();

            // An empty match yields one NULL row, which leaves fieldId at 0.
            if (reader.Read() && reader[0] != DBNull.Value)
            {
                fieldId = reader.GetInt32(0);
            }

            reader.Close();

            return fieldId;
        }

        /// <summary>
        /// Returns the highest FieldId in the whole SSFields table regardless of customization, or
        /// 0 for an empty table; database errors propagate to the caller.
        /// </summary>
        public static int getC1MaxFieldId()
        {
            int fieldId = 0;

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            string q = "SELECT MAX(FieldId) " +
                       "  FROM SSFields ";

            DbDataReader reader = sqlCommand(q, conn).ExecuteReader();

            if (reader.Read() && reader[0] != DBNull.Value)
            {
                fieldId = reader.GetInt32(0);
            }

            reader.Close();

            return fieldId;
        }

        public static SafetyAuditTypes.RecordUpdateStateType importC1FieldsFromXlsm(int importId, string lang, string descr, int displayOrder, string legText, out int newId, out int lastModified, bool doCommit)
        {
            lastModified = EpochNow();
            newId = 0;

            return SafetyAuditTypes.RecordUpdateStateType.Successful;
        }

        /// <summary>
        /// Loads one audit by Id from C1Audits under Custom1 or Audits otherwise, together with its
        /// Auditee, WeatherConditions and Other texts for the requested language. Returns null for
        /// a negative id or when no row has that Id; when getTextByLang returns null, the three
        /// texts are set to empty strings instead. Errors are not caught here.
        /// </summary>
        public static SafetyAuditTypes.AuditType getAudit(int id, string lang)
        {
            SafetyAuditTypes.AuditType audit = null;

            if (id >= 0)
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                string table = "Audits";
                string morefields = "";
                if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                {
                    table = "C1Audits";
                    // morefields adds ReportDate after LastModified, so the columns read by
                    // position 0 to 6 are the same for both tables.
                    morefields = ", ReportDate";
                }
    
                SQLiteCommand command  = sqlCommand("SELECT Id" +
                                                       ", NodeId" +
                                                       ", AuditNum" +
                                                       ", StartDate" +
                                                       ", EndDate" +
                                                       ", LegislationUsed" +
                                                       ", LastModified" +
                                                       " " + morefields + 
                                                    "  FROM " + table +
                                                    " WHERE Id = " + id.ToString(), conn);
                // When the shared transaction is still pending, the command is attached to it so
                // the read runs inside that transaction.
                if (transaction != null && transaction.Connection != null)
                {
                    command.Transaction = transaction;
                }
                SQLiteDataReader reader = command.ExecuteReader();

                if (reader.Read())
                {
                    // Columns are read by position in SELECT order: 0 Id, 1 NodeId, 2 AuditNum, 3
                    // StartDate, 4 EndDate, 5 LegislationUsed cast to its enum, 6 LastModified.
                    DateTime dt1 = handleDateItem(reader[3], false);
                    DateTime dt2 = handleDateItem(reader[4], false);

                    int auditID = reader.GetInt32(0);

                    // The condition selects the AuditDetails rows of this audit, and getTextByLang
                    // receives the language and the three column names to read.
                    string q = "AuditDetails.AuditId = " + auditID.ToString();
                    string[] auditDetailsFields = { "Auditee", "WeatherConditions", "Other" };

                    string[] vals = getTextByLang(lang, "AuditDetails", auditDetailsFields, q);

                    if (vals != null)
                    {
                        audit = new SafetyAuditTypes.AuditType(reader.GetInt32(0),
                                                               reader.GetInt32(1),
                                                               lang,
                                                               reader.GetInt32(2),
                                                               dt1,
                                                               dt2,
                                                               (SafetyAuditTypes.LegislationUsedType)reader.GetInt32(5),
                                                               vals[0],
                                                               vals[1],
                                                               vals[2],
                                                               reader.GetInt32(6));
                    }
                    else
                    {
                        audit = new SafetyAuditTypes.AuditType(reader.GetInt32(0),
                                                               reader.GetInt32(1),
                                                               lang,
                                                               reader.GetInt32(2),
                                                               dt1,
                                                               dt2,
                                                               (SafetyAuditTypes.LegislationUsedType)reader.GetInt32(5),
                                                               "",
                                                               "",
                                                               "",
                                                               reader.GetInt32(6));
                    }
                }

                reader.Close();
            }

            return audit;
        }

        /// <summary>
        /// Creates an audit in two steps within one transaction: a row in Audits, or C1Audits under
        /// Custom1, then its language-specific row in AuditDetails. audit is passed by ref because
        /// AuditNum, LastModified and Id are filled in on the caller's object, and those values
        /// stay on it even if a later step fails and rolls back. Returns Successful only when both
        /// inserts succeed, with the commit subject to collectiveTransactionOpen and doCommit as in
        /// the other routines.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType insertAudit(ref SafetyAuditTypes.AuditType audit, bool doCommit)
        {
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                string table = "Audits";
                if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                {
                    table = "C1Audits";
                }

                string startDate = "null";
                // Globals.MinDate marks an unset date and is stored as SQL null; other dates keep
                // only their date part and are written as quoted yyyy-MM-dd text.
                if (audit.StartDate != Globals.MinDate)
                {
                    startDate = "\"" + audit.StartDate.Date.ToString("yyyy-MM-dd") + "\"";
                }

                string endDate = "null";
                if (audit.EndDate != Globals.MinDate)
                {
                    endDate = "\"" + audit.EndDate.Date.ToString("yyyy-MM-dd") + "\"";
                }

                // first update general Audits table
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                // fetch audit num from database
                SQLiteDataReader reader = sqlCommand("SELECT MAX(AuditNum) " +
                                                     " FROM " + table +
                                                     " WHERE NodeId=" + audit.NodeId.ToString(), conn).ExecuteReader();

                // AuditNum counts per NodeId: with audits 1 to 3 already on the node, the new one
                // gets 4. When the node has no audits yet, the DBNull test leaves AuditNum as the
                // caller set it.
                if (reader.Read() && reader[0] != DBNull.Value)
                {
                    audit.AuditNum = (reader.GetInt32(0) + 1);
                }

                reader.Close();

                // The same LastModified stamp is written to both the audit row and its details
                // row.
                audit.LastModified = EpochNow();

                SQLiteCommand command = sqlCommand("INSERT INTO " + table + " (NodeId" +
                                                     ", AuditNum" +
                                                     ", StartDate" +
                                                     ", EndDate" +
                                                     ", LegislationUsed" +
                                                     ", LastModified" + 
                                                     ") VALUES (" + audit.NodeId.ToString() +
                                                     ", " + audit.AuditNum.ToString() +
                                                     ", " + startDate +
                                                     ", " + endDate +
                                                     ", " + ((int)audit.LegislationUsed).ToString() +
                                                     ", " + audit.LastModified.ToString() +
                                                     ")", conn);

                // A zero count ends the method here with a rollback, before any details row is
                // written.
                if (command.ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                    {
                        transaction.Rollback();
                }

                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }

                // fetch autonumber primary key from database
                command.CommandText = "SELECT seq FROM SQLITE_SEQUENCE WHERE name='" + table + "';";
                // SQLITE_SEQUENCE holds the largest id handed out for each AUTOINCREMENT table;
                // read right after the insert on the same connection, it gives the new row's Id.
                audit.Id = Convert.ToInt32(command.ExecuteScalar());

            }
            catch (Exception ex)
            {
                // try to correct problems
                if (transaction.Connection != null)
                {
                    transaction.Rollback();
                }

                // Errors in the first step map to RecordAlreadyExists or Unsuccessful by message
                // text, as in insertSSField.
                if (ex.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }

            // second update AuditDetails table
            try
            {
                // Runs only when the first block completed without returning, and writes the Id
                // just read as AuditId.
                SQLiteCommand detailsCommand = sqlCommand("INSERT INTO AuditDetails (AuditId" +
                                ", LangCode" +
                                ", Auditee" +
                                ",  WeatherConditions" +
                                ", Other" +
                                ", LastModified" +
                                ") VALUES (" + audit.Id.ToString() +
                                ", @LangCode" +
                                ", @Auditee" +
                                ", @WeatherConditions" +
                                ", @Other" +
                                ", " + audit.LastModified.ToString() +
                                ")", conn);
                detailsCommand.Parameters.AddWithValue("@LangCode", audit.LangCode);
                detailsCommand.Parameters.AddWithValue("@Auditee", audit.Auditee);
                detailsCommand.Parameters.AddWithValue("@WeatherConditions", audit.WeatherConditions);
                detailsCommand.Parameters.AddWithValue("@Other", audit.Other);

                if (detailsCommand.ExecuteNonQuery() == 1)
                {
                    // The node lookup supplies the project or site name for the audit trail; an
                    // exception from it or from insertAuditTrail lands in the catch below and
                    // rolls back both inserts.
                    SafetyAuditTypes.StructureNodeType node = getCompanyNodeByNodeId(audit.NodeId, audit.LangCode);
                    // sucessful, save audit trail entry
                    insertAuditTrail("Insert Audit with Number " + audit.AuditNum.ToString() + " for Project/Site " + node.Name.Replace("\"", "\"\""));

                    // The commit comes only after the details row and the audit-trail entry, so a
                    // failure in either leaves nothing committed from this call.
                    if (collectiveTransactionOpen == false && transaction.Connection != null && doCommit)
                    {
                        transaction.Commit();
                    }

                    return SafetyAuditTypes.RecordUpdateStateType.Successful;
                }
                else
                {
                    if (transaction.Connection != null)
                {
                        transaction.Rollback();
                }

                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;

                }
            }
            catch (Exception ex)
            {
                // Every failure in this second step is reported as Unsuccessful, with no
                // duplicate-value mapping, and the Id already set on audit is left in place.
                if (transaction.Connection != null)
                {
                    transaction.Rollback();
                }

                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }
    }
}
