/*
 * Provides static SQLite data access for audits and their participants, choosing C1-prefixed audit
 * and field tables when the product customization is Custom1. Write methods share a static
 * transaction: each reuses a live one or begins a ReadCommitted one, rolls it back on failure and
 * commits only when doCommit is true, most of them also requiring that no collective transaction
 * is open. Updates and deletes of the audit row match both Id and the caller's LastModified epoch,
 * so a zero row count reports UpdatedByOtherUser. Read methods build AuditType and
 * AuditParticipantType objects and fetch their translated text through getTextByLang; copyAudit
 * reuses getAudit and readAuditParticipants to duplicate an audit under another node.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Data.SQLite;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public partial class DBHandler
    {
        /// <summary>
        /// Updates the audit row and its language details in one transaction. Returns Successful,
        /// UpdatedByOtherUser, RecordAlreadyExists or Unsuccessful, and any failure rolls back the whole transaction.
        /// </summary>
        public static RecordUpdateStateType updateAudit(AuditType audit, out int lastModified, bool doCommit)
        {
            // The new stamp is taken before any database work, so the out value is assigned on
            // every return path, including failures. The same value is written to the audit row
            // and to its details row.
            lastModified = EpochNow();

            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                string tableName = "Audits";
                // Under Custom1 the audit rows live in C1Audits; the other columns used below are
                // the same in both tables.
                if (Globals.productCustomization == ProductCustomizationType.Custom1)
                    tableName = "C1Audits";

                // Globals.MinDate stands for "no date" and is stored as SQL null; any other value
                // keeps only its date part, formatted yyyy-MM-dd and wrapped in double quotes.
                string startDateText = "null";
                if (audit.StartDate != Globals.MinDate)
                    startDateText = "\"" + audit.StartDate.Date.ToString("yyyy-MM-dd") + "\"";

                string endDateText = "null";
                if (audit.EndDate != Globals.MinDate)
                    endDateText = "\"" + audit.EndDate.Date.ToString("yyyy-MM-dd") + "\"";

                // A transaction whose Connection is null is treated as finished and replaced;
                // otherwise the one already open is reused, so this update joins any earlier
                // uncommitted writes.
                if (transaction == null || transaction.Connection == null)
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                // The LastModified condition is the concurrency check: if another writer changed
                // the row since the caller read it, or the Id no longer exists, no row matches and
                // the method reports UpdatedByOtherUser.
                if (sqlCommand("UPDATE " + tableName +
                           "   SET NodeId = " + audit.NodeId.ToString() +
                           ",  AuditNum = " + audit.AuditNum.ToString() +
                           ",  StartDate = " + startDateText +
                           ",  EndDate = " + endDateText +
                           ",  LegislationUsed = " + ((int)audit.LegislationUsed).ToString() +
                           ",  LastModified = " + lastModified.ToString() +
                           " WHERE Id = " + audit.Id.ToString() +
                           "   AND LastModified = " + audit.LastModified.ToString(), conn).ExecuteNonQuery() == 0)
                {
                    // Each rollback is guarded by the Connection check, so a transaction that has
                    // already ended is not rolled back again.
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }
            }
            catch (Exception ex)
            {
                if (transaction.Connection != null)
                    transaction.Rollback();
                // Only an exception message containing "duplicate values" maps to
                // RecordAlreadyExists; every other error becomes Unsuccessful.
                if (ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                else
                    return RecordUpdateStateType.Unsuccessful;
            }

            // This second block runs in the same transaction, so a rollback here also undoes the
            // audit row update made above.
            try
            {
                // The text values are bound as parameters, while the audit id and stamp are
                // written into the SQL as integers. The details row is keyed by audit id and
                // language code, and updating first with an insert fallback amounts to an upsert.
                SQLiteCommand updateDetails = sqlCommand("UPDATE AuditDetails" +
                                                         "    SET Auditee = @auditee" +
                                                         ", WeatherConditions = @weatherConditions" +
                                                         ",  Other = @other" +
                                                         ",  LastModified = " + lastModified.ToString() +
                                                         " WHERE AuditId = " + audit.Id.ToString() +
                                                         "   AND LangCode = @langCode", conn);
                updateDetails.Parameters.AddWithValue("@auditee", audit.Auditee);
                updateDetails.Parameters.AddWithValue("@weatherConditions", audit.WeatherConditions);
                updateDetails.Parameters.AddWithValue("@other", audit.Other);
                updateDetails.Parameters.AddWithValue("@langCode", audit.LangCode);
                // Zero updated rows means no details exist yet in this language, so a new row is
                // inserted.
                if (updateDetails.ExecuteNonQuery() == 0)
                {
                    SQLiteCommand insertDetails = sqlCommand("INSERT INTO AuditDetails " +
                                                             "(AuditId, " +
                                                             "LangCode," +
                                                             "Auditee, " +
                                                             " WeatherConditions, " +
                                                             "Other, " +
                                                             "LastModified) " +
                                                             "VALUES (" + audit.Id.ToString() + ", @langCode, @auditee, @weatherConditions, @other, " + lastModified.ToString() + ")", conn);
                    insertDetails.Parameters.AddWithValue("@langCode", audit.LangCode);
                    insertDetails.Parameters.AddWithValue("@auditee", audit.Auditee);
                    insertDetails.Parameters.AddWithValue("@weatherConditions", audit.WeatherConditions);
                    insertDetails.Parameters.AddWithValue("@other", audit.Other);
                    // An insert that writes no row is reported as RecordAlreadyExists, after
                    // rolling back the audit update.
                    if (insertDetails.ExecuteNonQuery() == 0)
                    {
                        if (transaction.Connection != null)
                            transaction.Rollback();
                        return RecordUpdateStateType.RecordAlreadyExists;
                    }
                }

                // The audit trail entry is written only when the node is found; double quotes in
                // its name are doubled before the text is passed on.
                StructureNodeType node = getCompanyNodeByNodeId(audit.NodeId, audit.LangCode);
                if (node != null)
                    insertAuditTrail("Update Audit with Number " + audit.AuditNum.ToString() + " for Project/Site " + node.Name.Replace("\"", "\"\""));

                // When doCommit is false or a collective transaction is open, the transaction
                // stays open so that the next write method reuses it and someone else commits.
                if (collectiveTransactionOpen == false && transaction.Connection != null && doCommit == true)
                    transaction.Commit();
                return RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                if (transaction.Connection != null)
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                else
                    return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Removes an audit and every dependent row in one transaction. The children go first and
        /// the audit row last, behind the LastModified check, so a concurrent change rolls back all
        /// the child deletions. Any exception yields Unsuccessful; no duplicate mapping is done
        /// here.
        /// </summary>
        public static RecordUpdateStateType deleteAudit(AuditType audit, bool doCommit)
        {
            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                string tableName = "Audits";
                string tableNameFields = "AuditFields";
                // Custom1 also swaps the field tables, so the Lang suffix below yields
                // C1AuditFieldsLang instead of AuditFieldsLang.
                if (Globals.productCustomization == ProductCustomizationType.Custom1)
                {
                    tableName = "C1Audits";
                    tableNameFields = "C1AuditFields";
                }

                if (transaction == null || transaction.Connection == null)
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                sqlCommand("DELETE FROM AuditDetails" +
                           " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();
                sqlCommand("DELETE FROM AuditSections" +
                           " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();
                sqlCommand("DELETE FROM AuditSubsections" +
                           " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();
                sqlCommand("DELETE FROM " + tableNameFields + 
                           " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();
                sqlCommand("DELETE FROM " + tableNameFields + "Lang" +
                           " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();
                sqlCommand("DELETE FROM AuditFieldAttachments" +
                           " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();
                // Participant language rows are found through a subquery on AuditParticipants, so
                // they must be removed before the participants themselves are deleted.
                sqlCommand("DELETE FROM AuditParticipantsLang" +
                           " WHERE AuditParticipantId IN " +
                           "   (SELECT Id FROM AuditParticipants" +
                           "     WHERE AuditId = " + audit.Id.ToString() + ")", conn).ExecuteNonQuery();
                sqlCommand("DELETE FROM AuditParticipants" +
                           " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();

                // The audit row is deleted last; zero rows means it changed or vanished since the
                // caller read it, and everything above is rolled back.
                if (sqlCommand("DELETE FROM " + tableName +
                               " WHERE Id = " + audit.Id.ToString() +
                               "   AND LastModified = " + audit.LastModified.ToString(), conn).ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }


                StructureNodeType node = getCompanyNodeByNodeId(audit.NodeId, audit.LangCode);
                // The trail entry names the audit number and the audit's node, with double quotes
                // in the node name doubled.
                insertAuditTrail("Delete Audit " + audit.AuditNum.ToString() + " from Project/Site " + node.Name.Replace("\"", "\"\""));

                // The same commit rule applies as in updateAudit: commit only when asked and no
                // collective transaction is open.
                if (collectiveTransactionOpen == false && transaction.Connection != null && doCommit == true)
                    transaction.Commit();

                return RecordUpdateStateType.Successful;
            }
            catch (Exception)
            {
                if (transaction.Connection != null)
                    transaction.Rollback();
                return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Duplicates audit auditId under destNodeId with the next free audit number there.
        /// Details, participants, sections and subsections are always copied. Ratings, findings,
        /// comments, recommendations, references and attachments are copied only when their flags
        /// are set; otherwise their columns receive -1 or an empty value. Any failing step rolls
        /// back the whole copy.
        /// </summary>
        public static RecordUpdateStateType copyAudit(int auditId, string lang, int destNodeId, bool copyFindings, bool copyRatings, bool copyComments, bool copyRecommendation, 
                                                      bool copyReferences, bool copyAttachments, bool doCommit)
        {
            // One epoch value is used as LastModified on every row that the copy creates.
            int now = EpochNow();

            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                string tableAudits = "Audits";
                string tableAuditFields = "AuditFields";
                string c1Columns = "";
                if (Globals.productCustomization == ProductCustomizationType.Custom1)
                {
                    tableAudits = "C1Audits";
                    tableAuditFields = "C1AuditFields";
                    c1Columns = ", ComplianceInd, ProgressId, DeadlineId, CompletionDate";
                }

                // The source audit is loaded before any transaction begins, so a missing audit
                // returns without touching the data.
                AuditType audit = getAudit(auditId, lang);
                if (audit == null)
                    return RecordUpdateStateType.Unsuccessful;

                // The new number is one above the destination's current maximum; MAX yields NULL
                // when the node has no audits, so numbering starts at 1. For example, if the
                // destination holds audits 1 to 4, the copy gets 5.
                SQLiteDataReader dr = sqlCommand("SELECT MAX(AuditNum) " +
                                                 " FROM " + tableAudits +
                                                 " WHERE NodeId=" + destNodeId.ToString(), conn).ExecuteReader();
                int auditNum = 1;
                if (dr.Read() && dr[0] != DBNull.Value)
                    auditNum = dr.GetInt32(0) + 1;
                dr.Close();

                // we are about to change data
                if (transaction == null || transaction.Connection == null)
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                checkInsertLanguage(lang);
                int newAuditId = 0;

                SQLiteCommand cmd;
                // INSERT ... SELECT copies the dates and legislation from the source row,
                // overriding NodeId, AuditNum and LastModified.
                cmd = sqlCommand("INSERT INTO " + tableAudits +
                                 " (NodeId, AuditNum, StartDate, EndDate, " +
                                 " LegislationUsed, LastModified) " +
                                 " SELECT " + destNodeId.ToString() + ", " + auditNum.ToString() + ", StartDate, EndDate, " +
                                 " LegislationUsed, " + now.ToString() +
                                 " FROM " + tableAudits +
                                 " WHERE Id = " + auditId.ToString(), conn);
                if (cmd.ExecuteNonQuery() == 1)
                {
                    // SQLITE_SEQUENCE holds the highest id that SQLite has handed out for each
                    // AUTOINCREMENT table, and that value is read here as the new audit's id. The
                    // same command object is reused with new text.
                    cmd.CommandText = @"SELECT seq FROM SQLITE_SEQUENCE WHERE name='" + tableAudits + "';";
                    newAuditId = Convert.ToInt32(cmd.ExecuteScalar());
                }
                else
                {
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.Unsuccessful;
                }

                // Details rows in every language are copied, not just the requested one.
                sqlCommand("INSERT INTO AuditDetails (AuditId, LangCode, Auditee, " +
                           " WeatherConditions, Other, LastModified) " +
                           " SELECT " + newAuditId.ToString() + ", LangCode, Auditee, " +
                           " WeatherConditions, Other, " + now.ToString() +
                           " FROM AuditDetails" +
                           " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();

                // Participants are copied one at a time, because each new participant id is needed
                // to copy that participant's language rows, which are taken in all languages.
                Collection<AuditParticipantType> participants = readAuditParticipants(audit.Id, audit.LangCode);
                foreach (AuditParticipantType participant in participants)
                {
                    SQLiteCommand cmd1 = sqlCommand("INSERT INTO AuditParticipants (AuditId, FromDate, ToDate " +
                                                    ", FunctionId, LastModified) " +
                                                    "SELECT " + newAuditId.ToString() + ", FromDate, ToDate " +
                                                    ", FunctionId, " + now.ToString() +
                                                    " FROM AuditParticipants" +
                                                    " WHERE AuditParticipants.Id = " + participant.Id.ToString(), conn);
                    // If a participant insert writes no row, its language rows are skipped and the
                    // copy continues.
                    if (cmd1.ExecuteNonQuery() > 0)
                    {
                        cmd1.CommandText = @"SELECT seq FROM SQLITE_SEQUENCE WHERE name='AuditParticipants';";
                        int newParticipantId = Convert.ToInt32(cmd1.ExecuteScalar());

                        sqlCommand("INSERT INTO AuditParticipantsLang (AuditParticipantId, LangCode, FirstName, LastName, " +
                                   " ParticipantTitle, Company, LastModified) " +
                                   "SELECT " + newParticipantId.ToString() + ", LangCode, " +
                                   " FirstName, LastName, ParticipantTitle, Company, " + now.ToString() +
                                   " FROM AuditParticipantsLang" +
                                   " WHERE AuditParticipantsLang.AuditParticipantId = " + participant.Id.ToString(), conn).ExecuteNonQuery();
                    }
                }

                // Sections and subsections are copied as they are, relinked to the new audit id.
                sqlCommand("INSERT INTO AuditSections (AuditId, SectionId, LastModified) " +
                           "SELECT " + newAuditId.ToString() + ", SectionId, " + now.ToString() +
                           " FROM AuditSections" +
                           " WHERE AuditSections.AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();
                sqlCommand("INSERT INTO AuditSubsections (AuditId, SectionId, SubsectionId, LastModified) " +
                           "SELECT " + newAuditId.ToString() + ", SectionId, SubsectionId, " + now.ToString() +
                           " FROM AuditSubsections" +
                           " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();


                // Each flag puts either a source column name into the SELECT list, which copies
                // the value, or a constant: -1 for the rating and an empty quoted value for the
                // text columns.
                string ratingParam;
                if (copyRatings == true)
                    ratingParam = "RatingId";
                else
                    ratingParam = "-1";

                string findingsParam;
                if (copyFindings == true)
                    findingsParam = "Findings";
                else
                    findingsParam = "\"\"";
                string commentsParam;
                if (copyComments == true)
                    commentsParam = "Comments";
                else
                    commentsParam = "\"\"";
                string recommendationParam;
                if (copyRecommendation == true)
                    recommendationParam = "Recommendation";
                else
                    recommendationParam = "\"\"";
                string referencesParam;
                if (copyReferences == true)
                    referencesParam = "Referencess";
                else
                    referencesParam = "\"\"";
                string responsibleParam;
                // Responsible follows the findings flag and is only filled under Custom1.
                if (copyFindings == true && Globals.productCustomization==ProductCustomizationType.Custom1)
                    responsibleParam = "Responsible";
                else
                    responsibleParam = "\"\"";

                // Under Custom1, language rows and attachments are linked to their field row
                // through AuditFieldId, so fields are copied one by one to learn each new field
                // id. Other customizations copy all field rows in bulk by AuditId.
                if (Globals.productCustomization == ProductCustomizationType.Custom1)
                {
                    // The reader stays open while the inserts below run on the same connection.
                    SQLiteDataReader dr1 = sqlCommand("SELECT Id " +
                                                      " FROM " + tableAuditFields +
                                                      " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteReader();
                    while (dr1.Read() == true)
                    {
                        int newFieldId = 0;
                        // The Custom1 columns ComplianceInd, ProgressId, DeadlineId and
                        // CompletionDate are copied only when ratings are copied; otherwise they
                        // are left out of the insert.
                        SQLiteCommand cmd2 = sqlCommand(" INSERT INTO " + tableAuditFields + " (AuditId, SectionId, SubsectionId, FieldId, Version, " +
                                                        "RatingId, CARNo, LastModified " + 
                                                        (copyRatings == true ? c1Columns : "") + ") " +
                                                        "SELECT " + newAuditId.ToString() + ", SectionId, SubsectionId, FieldId, Version, " +
                                                        ratingParam + ", CARNo, " + now.ToString() +
                                                        (copyRatings == true ? c1Columns : "") + " FROM " + tableAuditFields +
                                                        " WHERE Id = " + dr1.GetInt32(0).ToString(), conn);
                        // A field row that cannot be inserted aborts the whole copy, because its
                        // dependent rows would have no field id to link to.
                        if (cmd2.ExecuteNonQuery() > 0)
                        {
                            cmd2.CommandText = @"SELECT seq FROM SQLITE_SEQUENCE WHERE name='" + tableAuditFields + "';";
                            newFieldId = Convert.ToInt32(cmd2.ExecuteScalar());
                        }
                        else
                        {
                            if (transaction.Connection != null)
                                transaction.Rollback();
                            return RecordUpdateStateType.Unsuccessful;
                        }

                        // The language rows of this source field are copied with the chosen text
                        // columns and linked to newFieldId. The Custom1 conditions in this
                        // statement always hold inside this branch.
                        sqlCommand("INSERT INTO " + tableAuditFields + "Lang (AuditId, SectionId, SubsectionId, FieldId, Findings, " +
                                   " Recommendation, Comments, Referencess " + 
                                   (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", Responsible" : "") + 
                                   ", LangCode, " +
                                   " LastModified" + (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", AuditFieldId" : "") + ") " +
                                   "SELECT " + newAuditId.ToString() + ", SectionId, SubsectionId, FieldId, " +
                                   findingsParam + ", " +
                                   recommendationParam + ", " +
                                   commentsParam + ", " +
                                   referencesParam + 
                                   (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", " + responsibleParam : "") + 
                                   ", LangCode, " +
                                   now.ToString() + 
                                   (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", " + newFieldId.ToString() : "") + 
                                   " FROM " + tableAuditFields + "Lang" +
                                   " WHERE AuditFieldId = " + dr1.GetInt32(0).ToString(), conn).ExecuteNonQuery();

                        // Attachments are matched by the old field id and relinked to the new
                        // field and audit.
                        if (copyAttachments == true)
                        {
                            sqlCommand("INSERT INTO AuditFieldAttachments (AuditId, SectionId, SubsectionId, FieldId, LangCode, " +
                                       " AttachedFileName, AttachedFile, LastModified" +
                                       (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", AuditFieldId" : "") + ") " +
                                       "SELECT " + newAuditId.ToString() + ", SectionId, SubsectionId, FieldId, LangCode, " +
                                       " AttachedFileName, AttachedFile, " + now.ToString() +
                                       (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", " + newFieldId.ToString() : "") +
                                       " FROM AuditFieldAttachments" +
                                       " WHERE AuditFieldId = " + dr1.GetInt32(0).ToString(), conn).ExecuteNonQuery();
                        }
                    }
                    dr1.Close();
                }
                else
                {
                    // In this branch c1Columns is empty, so the copyRatings conditions add nothing
                    // and only the rating column depends on the flag.
                    sqlCommand("INSERT INTO " + tableAuditFields + " (AuditId, SectionId, SubsectionId, FieldId, Version, " +
                               "RatingId, CARNo, LastModified "+
                               (copyRatings == true ? c1Columns : "") + ") " +
                               "SELECT " + newAuditId.ToString() + ", SectionId, SubsectionId, FieldId, Version, " +
                               ratingParam + ", CARNo, " + now.ToString() +
                               (copyRatings == true ? c1Columns : "") +
                               " FROM " + tableAuditFields +
                               " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();


                    // The Custom1 conditions are false here, so Responsible and its value are left
                    // out and the language rows are matched by AuditId rather than by field id.
                    sqlCommand("INSERT INTO " + tableAuditFields + "Lang (AuditId, SectionId, SubsectionId, FieldId, Findings, " +
                               " Recommendation, Comments, Referencess " +
                               (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", Responsible" : "") + ", LangCode, " +
                               " LastModified) " +
                               "SELECT " + newAuditId.ToString() + ", SectionId, SubsectionId, FieldId, " +
                               findingsParam + ", " +
                               recommendationParam + ", " +
                               commentsParam + ", " +
                               referencesParam +
                               (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", " + responsibleParam : "") + ", LangCode, " +
                               now.ToString() +
                               " FROM " + tableAuditFields + "Lang" +
                               " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();

                    if(copyAttachments == true)
                    {
                        sqlCommand("INSERT INTO AuditFieldAttachments (AuditId, SectionId, SubsectionId, FieldId, LangCode, " +
                                   " AttachedFileName, AttachedFile, LastModified) " +
                                   "SELECT " + newAuditId.ToString() + ", SectionId, SubsectionId, FieldId, LangCode, " +
                                   " AttachedFileName, AttachedFile, " + now.ToString() +
                                   " FROM AuditFieldAttachments" +
                                   " WHERE AuditId = " + audit.Id.ToString(), conn).ExecuteNonQuery();
                    }
                }

                StructureNodeType destNode;

                getCompanyNodeByNodeId(audit.NodeId, audit.LangCode);
                // The trail entry names the destination node, with double quotes doubled.
                destNode = getCompanyNodeByNodeId(destNodeId, audit.LangCode);
                insertAuditTrail("Copy Audit Num " + audit.AuditNum.ToString() + " to " + destNode.Name.Replace("\"", "\"\""));

                // The commit follows the shared rule; otherwise the copy waits in the open
                // transaction.
                if (collectiveTransactionOpen == false && transaction.Connection != null && doCommit == true)
                    transaction.Commit();

                return RecordUpdateStateType.Successful;
            }
            catch (Exception)
            {
                if (transaction.Connection != null)
                    transaction.Rollback();
                return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Returns audits sorted by NodeId then AuditNum. A non-empty extraWhere is appended
        /// verbatim after WHERE; an empty string returns every audit.
        /// </summary>
        public static Collection<AuditType> readAudits(string lang, string extraWhere = "")
        {
            Collection<AuditType> table = new Collection<AuditType>();

            if (conn.State != ConnectionState.Open)
                conn.Open();

            string tableName = "Audits";
            if (Globals.productCustomization == ProductCustomizationType.Custom1)
                tableName = "C1Audits";

            string query = "SELECT Id, NodeId, AuditNum, StartDate, EndDate, LegislationUsed, LastModified" +
                           "   FROM " + tableName;
            if (extraWhere != "")
                query += " WHERE " + extraWhere;

            query += " ORDER BY NodeId, AuditNum";

            SQLiteDataReader dr = sqlCommand(query, conn).ExecuteReader();
            while (dr.Read() == true)
            {
                // A stored date may carry a time after a space, so only the text before the first
                // space is parsed. Each format is tried in order until one succeeds, and the value
                // stays MinDate if none fit. A value valid under both the day-first and
                // month-first slash formats is read as day-first, because dd/MM/yyyy is tried
                // earlier.
                DateTime startDate = Globals.MinDate;
                if (dr[3] != DBNull.Value)
                {
                    int spaceIndex = dr[3].ToString().IndexOf(" ");
                    string startDateText = (spaceIndex > -1 ? dr[3].ToString().Substring(0, spaceIndex) : dr[3].ToString());
                    foreach (string format in (new string[] { "yyyy-MM-dd", "dd/MM/yyyy", "d/M/yyyy", "MM/dd/yyyy", "M/d/yyyy" }))
                    {
                        try
                        {
                            startDate = DateTime.ParseExact(startDateText, format, CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        break;
                    }
                }

                // The end date is parsed the same way as the start date.
                DateTime endDate = Globals.MinDate;
                if (dr[4] != DBNull.Value)
                {
                    int spaceIndex = dr[4].ToString().IndexOf(" ");
                    string endDateText = (spaceIndex > -1 ? dr[4].ToString().Substring(0, spaceIndex) : dr[4].ToString());
                    foreach (string format in (new string[] { "yyyy-MM-dd", "dd/MM/yyyy", "d/M/yyyy", "MM/dd/yyyy", "M/d/yyyy" }))
                    {
                        try
                        {
                            endDate = DateTime.ParseExact(endDateText, format, CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        break;
                    }
                }

                int id = dr.GetInt32(0);
                // getTextByLang returns the three values in the order requested; when it returns
                // null the audit gets empty text. Each AuditType's language code is set to the
                // requested lang.
                string[] text = getTextByLang(lang, "AuditDetails", new string[] { "Auditee", "WeatherConditions", "Other" }, 
                                              "AuditDetails.AuditId = " + id.ToString());
                if (text != null)
                    table.Add(new AuditType(dr.GetInt32(0), dr.GetInt32(1), lang, dr.GetInt32(2), startDate, endDate, (LegislationUsedType)dr.GetInt32(5), text[0], text[1], text[2], dr.GetInt32(6)));
                else
                    table.Add(new AuditType(dr.GetInt32(0), dr.GetInt32(1), lang, dr.GetInt32(2), startDate, endDate, (LegislationUsedType)dr.GetInt32(5), "", "", "", dr.GetInt32(6)));
            }
            dr.Close();

            return table;
        }

        /// <summary>
        /// Applies the same table choice and extraWhere handling as readAudits, and returns 0 when
        /// no row is read.
        /// </summary>
        public static int countAudits(string extraWhere = "")
        {
            int countAudits = 0;

            if (conn.State != ConnectionState.Open)
                conn.Open();

            string tableName = "Audits";
            if (Globals.productCustomization == ProductCustomizationType.Custom1)
                tableName = "C1Audits";

            string query = "SELECT COUNT(*) " +
                           "  FROM " + tableName;
            if (extraWhere != "")
                query += " WHERE " + extraWhere;

            SQLiteDataReader dr = sqlCommand(query, conn).ExecuteReader();
            if (dr.Read() == true)
                countAudits = dr.GetInt32(0);
            dr.Close();

            return countAudits;
        }

        /// <summary>
        /// Stamps C1Audits.ReportDate with SQLite's local current time in 'YYYY-MM-DD HH:MM:SS'
        /// form, guarded by the same LastModified check as the other updates. It always targets
        /// C1Audits, whatever the customization. Unlike the other write methods, it commits
        /// whenever doCommit is true, without checking collectiveTransactionOpen.
        /// </summary>
        public static RecordUpdateStateType updateC1AuditReportDate(AuditType audit, out int lastModified, bool doCommit)
        {
            lastModified = EpochNow();

            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                if (transaction == null || transaction.Connection == null)
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                if (sqlCommand("UPDATE C1Audits" +
                               "    SET ReportDate = strftime('%Y-%m-%d %H:%M:%S', datetime('now', 'localtime'))" +
                               ",  LastModified = " + lastModified.ToString() +
                               " WHERE Id = " + audit.Id.ToString() +
                               "   AND LastModified = " + audit.LastModified.ToString(), conn).ExecuteNonQuery() == 0)
                {
                    if (transaction != null && transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }

                if (transaction != null && transaction.Connection != null && doCommit == true)
                    transaction.Commit();
                return RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                if (transaction != null && transaction.Connection != null)
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                else
                    return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Returns an audit's participants ordered by Id. A non-empty extraWhere is ANDed after the
        /// audit filter, and copyAudit relies on this method to find the participants it
        /// duplicates.
        /// </summary>
        public static Collection<AuditParticipantType> readAuditParticipants(int auditId, string lang, string extraWhere = "")
        {
            Collection<AuditParticipantType> table = new Collection<AuditParticipantType>();

            if (conn.State != ConnectionState.Open)
                conn.Open();

            string query = "SELECT Id, AuditId, FromDate, ToDate, FunctionId, LastModified" +
                            "   FROM AuditParticipants" +
                            "  WHERE AuditId = " + auditId.ToString();
            if (extraWhere != "")
                query += " AND " + extraWhere;

            query += " ORDER BY Id";

            SQLiteDataReader dr = sqlCommand(query, conn).ExecuteReader();
            while (dr.Read() == true)
            {
                string firstName = "";
                string lastName = "";
                string title = "";
                string company = "";
                // Name, title and company come from the language table for the requested lang; if
                // getTextByLang returns null they stay empty strings.
                string[] text = getTextByLang(lang, "AuditParticipantsLang", new string[] { "FirstName", "LastName", "ParticipantTitle", "Company" },
                                              "AuditParticipantsLang.AuditParticipantId = " + dr.GetInt32(0).ToString());
                if (text != null)
                {
                    firstName = text[0];
                    lastName = text[1];
                    title = text[2];
                    company = text[3];
                }

                // Null participant dates become Globals.MinDate; any other value is converted with
                // Convert.ToDateTime rather than the format list used by readAudits.
                DateTime fromDate = Globals.MinDate;
                if (dr[2] != DBNull.Value)
                    fromDate = Convert.ToDateTime(dr[2]);

                DateTime toDate = Globals.MinDate;
                if (dr[3] != DBNull.Value)
                    toDate = Convert.ToDateTime(dr[3]);

                table.Add(new AuditParticipantType(dr.GetInt32(0), dr.GetInt32(1), lang, fromDate, toDate, dr.GetInt32(4), firstName, lastName, title, company, dr.GetInt32(5)));
            }
            dr.Close();

            return table;
        }
    }
}
