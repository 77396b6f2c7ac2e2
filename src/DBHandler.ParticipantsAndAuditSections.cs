/*
 * Stores and reads the people and sections attached to an audit in the SQLite database, through
 * the shared static connection conn and the shared transaction field. Most write methods open conn
 * if needed, reuse the current transaction or begin one, run their SQL and, on success, usually
 * write an audit trail entry. They commit only when doCommit is true and collectiveTransactionOpen
 * is false, so several calls can form one unit by passing doCommit false. Rows carry a
 * LastModified epoch stamp, and updates and deletes match on the caller's stamp. The section
 * update and delete methods chain into the subsection and field deletes.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.SQLite;
using System.Collections.ObjectModel;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public partial class DBHandler
    {
        private static void addParticipantLangParameters(SQLiteCommand cmdSQL, AuditParticipantType auditPart)
        {
            cmdSQL.Parameters.AddWithValue("@langCode", auditPart.LangCode);
            cmdSQL.Parameters.AddWithValue("@firstName", auditPart.FirstName);
            cmdSQL.Parameters.AddWithValue("@lastName", auditPart.LastName);
            cmdSQL.Parameters.AddWithValue("@participantTitle", auditPart.ParticipantTitle);
            cmdSQL.Parameters.AddWithValue("@company", auditPart.Company);
        }

        /// <summary>
        /// Inserts a participant in two steps inside the shared transaction: first the
        /// AuditParticipants row, whose new id is written back into auditPart, then the language
        /// row keyed by that id. auditPart is passed by ref so the caller receives both Id and
        /// LastModified. Any failure rolls the transaction back, and an exception whose message
        /// contains "duplicate values" becomes RecordAlreadyExists.
        /// </summary>
        public static RecordUpdateStateType insertAuditParticipant(ref AuditParticipantType auditPart, bool doCommit)
        {
            // One timestamp is taken up front so the base row, the language row and
            // auditPart.LastModified all carry the same value, which later update and delete calls
            // must match.
            int tNow = EpochNow();
            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                // Dates are stored as their short date text with the time part dropped, wrapped in
                // double quotes so they sit in the SQL as literals; the update method builds them
                // the same way, so both write the same text for the same date.
                string s_fromDate = "\"" + auditPart.FromDate.Date.ToShortDateString() + "\"";
                string s_toDate = "\"" + auditPart.ToDate.Date.ToShortDateString() + "\"";

                // Use a transaction to ensure that all records get inserted
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                // Only ids, dates and the timestamp are written directly into this SQL; the
                // free-text fields go through parameters in the second step.
                SQLiteCommand cmdSQL = sqlCommand("INSERT INTO AuditParticipants (AuditId, FromDate, ToDate, FunctionId, " +
                                                    "LastModified) " +
                                                "VALUES (" + auditPart.AuditId.ToString() + ", " + s_fromDate + ", " + s_toDate + ", " + auditPart.FunctionId.ToString() + 
                                                    ", " + tNow.ToString() + ")", conn);
                // An insert that affects no rows counts as failure and undoes everything in the
                // transaction, including any earlier work grouped into it.
                if (cmdSQL.ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.Unsuccessful;
                }
                // Reads the last id SQLite assigned to AuditParticipants from its sequence table,
                // on the same connection and transaction, so it is the id of the row just
                // inserted.
                cmdSQL.CommandText = "SELECT seq FROM SQLITE_SEQUENCE WHERE name='AuditParticipants';";
                auditPart.Id = Convert.ToInt32(cmdSQL.ExecuteScalar());
                auditPart.LastModified = tNow;
            }
            catch (Exception ex)
            {
                // Throughout this file, a transaction whose Connection is null is treated as
                // already ended, so these checks keep a rollback from running again after a nested
                // call or earlier branch has ended it.
                if (transaction.Connection != null)
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                return RecordUpdateStateType.Unsuccessful;
            }

            // Second step: the base row exists but nothing is committed yet, so a failure here
            // still rolls back the participant row as well.
            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                SQLiteCommand cmdSQL = sqlCommand("INSERT INTO AuditParticipantsLang (LangCode, AuditParticipantId, FirstName, " +
                                                    " LastName, ParticipantTitle, Company, LastModified) " +
                                                "VALUES (@langCode, " + auditPart.Id.ToString() + ", " +
                                                " @firstName, @lastName, " +
                                                " @participantTitle, @company, " + tNow.ToString() + ")", conn);
                // The language row takes its LangCode and names from auditPart; exactly one
                // inserted row counts as success.
                addParticipantLangParameters(cmdSQL, auditPart);
                if (cmdSQL.ExecuteNonQuery() == 1)
                {
                    // The audit is looked up with "ENG" to get its number and node, and the node
                    // name is then read in the audit's own LangCode. Double quotes in names are
                    // doubled before they go into the trail text.
                    AuditType recAudit = getAudit(auditPart.AuditId, "ENG");
                    StructureNodeType recNode = getCompanyNodeByNodeId(recAudit.NodeId, recAudit.LangCode);
                    insertAuditTrail("Insert Participant " + auditPart.FirstName.Replace("\"", "\"\"") + 
                                        " " + auditPart.LastName.Replace("\"", "\"\"") + " for Audit number " + 
                                        recAudit.AuditNum.ToString() + " (Node: " + recNode.Name.Replace("\"", "\"\"") + ")");

                    // With doCommit false, or while collectiveTransactionOpen is set, the
                    // transaction stays open and the caller has to commit or roll it back.
                    if (!collectiveTransactionOpen && transaction.Connection != null && doCommit)
                        transaction.Commit();

                    return RecordUpdateStateType.Successful;
                }
                else
                {
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.Unsuccessful;
                }
            }
            catch (Exception ex)
            {
                if (transaction.Connection != null)
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Saves changed dates, function and names for an existing participant, using
        /// auditPart.LastModified as the version stamp. The base row is updated only if its stored
        /// LastModified still equals the caller's; otherwise UpdatedByOtherUser is returned. Then
        /// the language row for auditPart.LangCode is updated, or inserted if that language has no
        /// row yet.
        /// </summary>
        public static RecordUpdateStateType updateAuditParticipant(ref AuditParticipantType auditPart, bool doCommit)
        {
            int tNow = EpochNow();
            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                // Use a transaction to ensure that all records get inserted
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                string s_fromDate = "\"" + auditPart.FromDate.Date.ToShortDateString() + "\"";
                string s_toDate = "\"" + auditPart.ToDate.Date.ToShortDateString() + "\"";

                // Example: the caller read the row with LastModified 1000 and another save has
                // since stored 1005. The WHERE matches nothing, ExecuteNonQuery returns 0, and the
                // transaction is rolled back.
                if (sqlCommand("UPDATE AuditParticipants" +
                                "   SET FromDate = " + s_fromDate +
                                "     , ToDate = " + s_toDate +
                                "     , FunctionId = " + auditPart.FunctionId.ToString() +
                                "     , LastModified = " + tNow.ToString() +
                                " WHERE Id = " + auditPart.Id.ToString() + 
                                "   AND LastModified = " + auditPart.LastModified.ToString(), conn).ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }
                // The new stamp is written back only after the base update succeeded, so a caller
                // that gets a failure still holds the old value.
                auditPart.LastModified = tNow;
            }
            catch (Exception ex)
            {
                if (transaction.Connection != null)
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                return RecordUpdateStateType.Unsuccessful;
            }

            try
            {
                // This update has no LastModified check; the stamp check on the base row above
                // covers the whole participant.
                SQLiteCommand cmdUpdate = sqlCommand("UPDATE AuditParticipantsLang" +
                                "   SET FirstName = @firstName" +
                                "     , LastName = @lastName" +
                                "     , ParticipantTitle = @participantTitle" +
                                "     , Company = @company" + 
                                "     , LastModified = " + tNow.ToString() +
                                " WHERE AuditParticipantId = " + auditPart.Id.ToString() +
                                "   AND LangCode = @langCode", conn);
                addParticipantLangParameters(cmdUpdate, auditPart);
                // Zero rows here means there is no row for this language and participant, not a
                // conflict, so it falls through to an insert.
                if (cmdUpdate.ExecuteNonQuery() == 0)
                {
                    // The entry does not exist in the requested language
                    SQLiteCommand cmdInsert = sqlCommand("INSERT INTO AuditParticipantsLang (AuditParticipantId, LangCode, FirstName, LastName, " +
                                                    " ParticipantTitle, Company, LastModified) " +
                                                "VALUES (" + auditPart.Id.ToString() + ", @langCode, " +
                                                " @firstName, " +
                                                " @lastName, " +
                                                " @participantTitle, " +
                                                " @company, " + tNow.ToString() + ")", conn);
                    addParticipantLangParameters(cmdInsert, auditPart);
                    if (cmdInsert.ExecuteNonQuery() == 0)
                    {
                        if (transaction != null && transaction.Connection != null)
                            transaction.Rollback();
                        // A failed insert of the missing language row is reported to the caller as
                        // UpdatedByOtherUser rather than Unsuccessful.
                        return RecordUpdateStateType.UpdatedByOtherUser;
                    }

                }

                // The trail entry is written on both the update path and the insert path of the
                // language row.
                AuditType recAudit = getAudit(auditPart.AuditId, "ENG");
                StructureNodeType recNode = getCompanyNodeByNodeId(recAudit.NodeId, recAudit.LangCode);
                insertAuditTrail("Update Participant " + auditPart.FirstName.Replace("\"", "\"\"") + " " + auditPart.LastName.Replace("\"", "\"\"") + 
                                    " for Audit number " + recAudit.AuditNum.ToString() + " (Node: " + recNode.Name.Replace("\"", "\"\"") + ")");

                if (!collectiveTransactionOpen && transaction.Connection != null && doCommit)
                    transaction.Commit();

                return RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                if (transaction.Connection != null)
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Removes a participant: all its language rows first, then the base row guarded by the
        /// LastModified stamp, then a trail entry. auditPart is taken by value, since nothing is
        /// written back.
        /// </summary>
        public static RecordUpdateStateType deleteAuditParticipant(AuditParticipantType auditPart, bool doCommit)
        {
            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                // Use a transaction to ensure that all records get inserted
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                // Every language row of the participant is deleted, whatever auditPart.LangCode
                // holds; a participant with no language row at all makes this return Unsuccessful.
                if (sqlCommand("DELETE FROM AuditParticipantsLang" +
                                " WHERE AuditParticipantId = " + auditPart.Id.ToString(), conn).ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.Unsuccessful;
                }

                // If the stamp no longer matches, the language deletes above are rolled back
                // together with this step, so no participant is left without its names.
                if (sqlCommand("DELETE FROM AuditParticipants" +
                                " WHERE Id = " + auditPart.Id.ToString() +
                                "   AND LastModified = " + auditPart.LastModified.ToString(), conn).ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }

                AuditType recAudit = getAudit(auditPart.AuditId, "ENG");
                StructureNodeType recNode = getCompanyNodeByNodeId(recAudit.NodeId, recAudit.LangCode);
                insertAuditTrail("Delete Participant " + auditPart.FirstName.Replace("\"", "\"\"") + " " + auditPart.LastName.Replace("\"", "\"\"") + 
                                    " from Audit number " + recAudit.AuditNum.ToString() + " (Node: " + recNode.Name.Replace("\"", "\"\"") + ")");

                if (!collectiveTransactionOpen && transaction.Connection != null && doCommit)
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
        /// Returns the sections attached to an audit, each named in lang where such a name exists.
        /// extraWhere is appended after AND as raw SQL and filters only the first SELECT, not the
        /// added placeholder. When the audit has fields with SectionId 0, one extra row is added
        /// with id 0, section 0 and an empty name.
        /// </summary>
        public static Collection<AuditSectionType> readAuditSections(int auditId, string lang, string extraWhere = "")
        {
            Collection<AuditSectionType> retList = new Collection<AuditSectionType>();

            if (conn.State != ConnectionState.Open)
                conn.Open();

            // The inner query keeps, per section and language, only the row with the latest
            // VersionDate (NULL counts as '0'), using only languages whose DisplayLang equals
            // lang. It then folds the remaining languages into one name per section with MAX.
            // Names in other languages get SUBSTR(' ', 1, DisplayOrder) in front, one space when
            // DisplayOrder is 1 or more. Example: 'ENG' has "Fire" and another language has "Feu"
            // with DisplayOrder 2. The candidates are "Fire" and " Feu", and MAX picks "Fire"
            // because a space sorts below letters.
            string sqlCmd = "SELECT r1.Id, r1.AuditId, r1.SectionId, r2.Name, r1.LastModified  FROM AuditSections AS r1 LEFT JOIN" +
                            "       (SELECT Sections.SectionId, MAX(CASE WHEN LangCode=@lang THEN Sections.Name ELSE SUBSTR(' ', 1, Languages.DisplayOrder) || Sections.Name END) AS Name" +
                            "          FROM Sections INNER JOIN Languages ON Sections.LangCode = Languages.Code" +
                            "         WHERE Languages.DisplayLang = @lang" +
                            "           AND IFNULL(Sections.VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM Sections AS s1 WHERE s1.SectionId = Sections.SectionId and s1.LangCode = Sections.LangCode)" +
                            "        GROUP BY Sections.SectionId) AS r2 ON r1.SectionId = r2.SectionId" +
                            " WHERE r1.AuditId = " + auditId.ToString();
            if (extraWhere != "")
                sqlCmd += " AND " + extraWhere;
            // The placeholder row comes from the field table chosen by
            // Globals.productCustomization. UNION drops duplicate rows, so many section-less
            // fields still give a single placeholder.
            sqlCmd += " UNION SELECT 0, AuditId, 0, '', 0 FROM " + (Globals.productCustomization == ProductCustomizationType.Custom1 ? "C1AuditFields" : "AuditFields") + " WHERE AuditId = " + auditId.ToString() + " AND SectionId = 0 ";
            // Sorted by name; the placeholder's empty name sorts ahead of any non-empty name.
            sqlCmd += " ORDER BY r2.Name";

            SQLiteCommand cmdSQL = sqlCommand(sqlCmd, conn);
            cmdSQL.Parameters.AddWithValue("@lang", lang);
            SQLiteDataReader recSet = cmdSQL.ExecuteReader();
            while (recSet.Read())
            {
                // Names are read as stored, so a name taken from another language keeps its
                // leading space here, unlike in the subsection reader, which trims.
                AuditSectionType recSec = new AuditSectionType(recSet.GetInt32(0), recSet.GetInt32(1), recSet.GetInt32(2), recSet.GetString(3), recSet.GetInt32(4));
                retList.Add(recSec);
            }
            recSet.Close();

            return retList;
        }
        
        /// <summary>
        /// Attaches one section to an audit and sets lastModified to the stamp written, so the
        /// caller can later update or delete that row. On success a trail entry names the section.
        /// </summary>
        public static RecordUpdateStateType insertAuditSection(int auditId, int sectionId, ref int lastModified, bool doCommit)
        {
            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                // Use a transaction to ensure that all records get inserted
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                // lastModified is assigned before the insert runs, so the caller's variable
                // changes even if the insert then fails.
                lastModified = EpochNow();
                if (sqlCommand("INSERT INTO AuditSections (AuditId, SectionId, LastModified) VALUES (" + auditId.ToString() + ", " + sectionId.ToString() + ", " + lastModified.ToString() + ")", conn).ExecuteNonQuery() == 1)
                {
                    AuditType recAudit = getAudit(auditId, "ENG");
                    StructureNodeType recNode = getCompanyNodeByNodeId(recAudit.NodeId, recAudit.LangCode);
                    // The section name is read in the audit's language, and the first match is
                    // used for the trail text.
                    Collection<SectionType> recSecType = readSections(recAudit.LangCode, "SectionId = " + sectionId.ToString());
                    insertAuditTrail("Insert Section " + recSecType[0].Name + " for Audit Number " + recAudit.AuditNum.ToString() + " (Node: " + recNode.Name.Replace("\"", "\"\"") + ")");

                    if (!collectiveTransactionOpen && transaction != null && transaction.Connection != null && doCommit)
                        transaction.Commit();

                    return RecordUpdateStateType.Successful;
                }
                else
                {
                    if (transaction != null && transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.Unsuccessful;
                }
            }
            catch (Exception ex)
            {
                if (transaction != null && transaction.Connection != null)
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Replaces a section on an audit by deleting the old one with its subsections, then
        /// inserting newSectionId. Both calls pass doCommit false, so only this method decides
        /// whether to commit. auditSection.LastModified goes by ref into the insert and carries the
        /// new stamp afterwards. auditSection.SectionId keeps the old id, which the trail entry
        /// uses for the old name.
        /// </summary>
        public static RecordUpdateStateType updateAuditSection(ref AuditSectionType auditSection, int newSectionId, bool doCommit)
        {
            try
            {
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                // The delete runs its own stamp check, and any result other than Successful, such
                // as UpdatedByOtherUser, is passed back unchanged.
                RecordUpdateStateType updState = deleteAuditSections(auditSection, false);
                if (updState != RecordUpdateStateType.Successful)
                {
                    if (transaction != null && transaction.Connection != null)
                        transaction.Rollback();
                    return updState;
                }
                // newSectionId is not written into auditSection, so SectionId still holds the old
                // id when this method returns.
                updState = insertAuditSection(auditSection.AuditId, newSectionId, ref auditSection.LastModified, false);
                if (updState == RecordUpdateStateType.Successful)
                {
                    AuditType recAudit = getAudit(auditSection.AuditId, "ENG");
                    StructureNodeType recNode = getCompanyNodeByNodeId(recAudit.NodeId, recAudit.LangCode);
                    // Both names are read in the audit's language, and the first match of each is
                    // used.
                    Collection<SectionType> recOldSecType = readSections(recAudit.LangCode, "SectionId = " + auditSection.SectionId.ToString());
                    Collection<SectionType> recNewSecType = readSections(recAudit.LangCode, "SectionId = " + newSectionId.ToString());
                    insertAuditTrail("Update Section " + recOldSecType[0].Name + " to " + recNewSecType[0].Name + " in Audit Number " + recAudit.AuditNum.ToString() + " (Node: " + recNode.Name.Replace("\"", "\"\"") + ")");

                    if (!collectiveTransactionOpen && transaction != null && transaction.Connection != null && doCommit)
                        transaction.Commit();

                    return RecordUpdateStateType.Successful;
                }
                else
                {
                    if (transaction != null && transaction.Connection != null)
                        transaction.Rollback();
                    return updState;
                }
            }
            catch (Exception ex)
            {
                if (transaction != null && transaction.Connection != null)
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Deletes a section from an audit together with its subsections. The subsections go first
        /// through deleteAuditSubsections with doCommit false, and then the AuditSections row is
        /// removed if its stamp matches. A section id of 0, as in the readAuditSections
        /// placeholder, passes even when no row is deleted, and it writes no trail entry.
        /// </summary>
        public static RecordUpdateStateType deleteAuditSections(AuditSectionType auditSection, bool doCommit)
        {
            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();
                RecordUpdateStateType retVal = RecordUpdateStateType.Successful;

                // The probe object carries the audit and section with subsection id -1 and stamp
                // 0; what -1 selects is decided inside deleteAuditSubsections.
                retVal = deleteAuditSubsections(new AuditSubsectionType(0, auditSection.AuditId, auditSection.SectionId, -1, "", 0), false);

                switch (retVal)
                {
                    // UpdatedByOtherUser from the subsection delete is accepted like success here,
                    // so the section row is still removed.
                    case RecordUpdateStateType.UpdatedByOtherUser:
                    case RecordUpdateStateType.Successful:
                        // For a real section, zero deleted rows means the stamp has changed, and
                        // the whole transaction is rolled back, including the subsection deletes.
                        if (sqlCommand("DELETE FROM AuditSections" +
                                        " WHERE AuditId = " + auditSection.AuditId.ToString() + " AND SectionId = " + auditSection.SectionId.ToString() +
                                        "   AND LastModified = " + auditSection.LastModified.ToString(), conn).ExecuteNonQuery() == 0 && auditSection.SectionId > 0)
                        {
                            if (transaction.Connection != null)
                                transaction.Rollback();
                            return RecordUpdateStateType.UpdatedByOtherUser;
                        }
                        if (auditSection.SectionId > 0)
                        {
                            AuditType recAudit = getAudit(auditSection.AuditId, "ENG");
                            StructureNodeType recNode = getCompanyNodeByNodeId(recAudit.NodeId, recAudit.LangCode);
                            // Unlike in the insert, the section name for the trail is always read
                            // in "ENG".
                            Collection<SectionType> recSecType = readSections("ENG", "SectionId=" + auditSection.SectionId.ToString());
                            insertAuditTrail("Delete Section " + recSecType[0].Name + " from Audit number " + recAudit.AuditNum.ToString() + " (Node: " + recNode.Name.Replace("\"", "\"\"") + ")");
                        }

                        if (!collectiveTransactionOpen && transaction.Connection != null && doCommit)
                            transaction.Commit();

                        return RecordUpdateStateType.Successful;
                    // Any other result from the subsection delete, for example Unsuccessful,
                    // triggers a rollback and is returned as is.
                    default:
                        if (transaction != null && transaction.Connection != null)
                            transaction.Rollback();
                        return retVal;
                }
            }
            catch (Exception)
            {
                if (transaction.Connection != null)
                    transaction.Rollback();
                return RecordUpdateStateType.Unsuccessful;
            }
        }



        /// <summary>
        /// Returns the subsections attached to an audit, named in lang and built like the section
        /// reader. sectionId -1 lists the subsections of every section, and 0 or more limits the
        /// list to that section. For sectionId 0 or less, a placeholder row with all ids 0 and an
        /// empty name is added when the audit has fields with SectionId 0.
        /// </summary>
        public static Collection<AuditSubsectionType> readAuditSubsections(int auditId, int sectionId, string lang, string extraWhere = "")
        {
            Collection<AuditSubsectionType> retList = new Collection<AuditSubsectionType>();

            if (conn.State != ConnectionState.Open)
                conn.Open();

            // An INNER JOIN is used here, so an attached subsection with no name row in any of the
            // languages taking part is left out. The latest-VersionDate and MAX choice works as
            // for sections, per section and subsection pair.
            string sqlCmd = "SELECT r1.Id, r1.AuditId, r1.SectionId, r1.SubsectionId, r2.Name, r1.LastModified" +
                            "  FROM AuditSubsections AS r1 INNER JOIN " +
                            " (SELECT Subsections.SectionId, Subsections.SubsectionId, MAX(CASE WHEN LangCode=@lang THEN Subsections.Name ELSE SUBSTR(' ', 1, Languages.DisplayOrder) || Subsections.Name END) AS Name" +
                            "  FROM Subsections INNER JOIN Languages ON Subsections.LangCode = Languages.Code" +
                            "  WHERE Languages.DisplayLang = @lang" +
                            "  AND IFNULL(Subsections.VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM Subsections AS s1 WHERE s1.SectionId = Subsections.SectionId AND s1.SubsectionId = Subsections.SubsectionId AND s1.LangCode = Subsections.LangCode)" + 
                            "  GROUP BY Subsections.SectionId, Subsections.SubsectionId) AS r2 ON r1.SectionId = r2.SectionId AND r1.SubsectionId = r2.SubsectionId" +
                            " WHERE r1.AuditId = " + auditId.ToString();
            if (sectionId > -1)
                sqlCmd += " AND r1.SectionId = " + sectionId.ToString();
            if (extraWhere != "")
                sqlCmd += " AND " + extraWhere;
            // With sectionId -1 the placeholder appears alongside the listed subsections; with a
            // positive sectionId it is never added.
            if (sectionId <= 0)
                sqlCmd += " UNION SELECT 0, AuditId, 0, 0, '', 0 FROM " + (Globals.productCustomization == ProductCustomizationType.Custom1 ? "C1AuditFields" : "AuditFields") + " WHERE AuditId = " + auditId.ToString() + " AND SectionId = 0 ";
            // Ordering by subsection id puts the placeholder's id 0 before any positive subsection
            // id.
            sqlCmd += " ORDER BY r1.SubsectionId";

            SQLiteCommand cmdSQL = sqlCommand(sqlCmd, conn);
            cmdSQL.Parameters.AddWithValue("@lang", lang);
            SQLiteDataReader recSet = cmdSQL.ExecuteReader();
            while (recSet.Read())
            {
                // Trim removes the leading space that marks a name taken from another language.
                AuditSubsectionType recSub = new AuditSubsectionType(recSet.GetInt32(0), recSet.GetInt32(1), recSet.GetInt32(2), recSet.GetInt32(3), recSet.GetString(4).Trim(), recSet.GetInt32(5));
                retList.Add(recSub);
            }
            recSet.Close();

            return retList;
        }

        /// <summary>
        /// Attaches a subsection to an audit section and sets lastModified to the stamp written. It
        /// opens conn if needed but begins no transaction, so it runs in whatever transaction is
        /// current. It commits that transaction under the usual doCommit and
        /// collectiveTransactionOpen rules.
        /// </summary>
        public static RecordUpdateStateType insertAuditSubsection(int auditId, int sectionId, int subsectionId, ref int lastModified, bool doCommit)
        {
            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                // As in the section insert, lastModified is set before the insert runs.
                lastModified = EpochNow();
                if (sqlCommand("INSERT INTO AuditSubsections (AuditId, SectionId, SubsectionId, LastModified)" +
                                    " VALUES (" + auditId.ToString() + ", " + sectionId.ToString() + ", " + subsectionId.ToString() + ", " + lastModified.ToString() + ")", conn).ExecuteNonQuery() == 1)
                {
                    AuditType recAudit = getAudit(auditId, "ENG");
                    StructureNodeType recNode = getCompanyNodeByNodeId(recAudit.NodeId, recAudit.LangCode);
                    // The trail entry names the section, read in "ENG", but not the subsection.
                    Collection<SectionType> recSecType = readSections("ENG", "SectionId=" + sectionId.ToString());
                    insertAuditTrail("Insert Subsection to Audit Number " + recAudit.AuditNum.ToString() +
                                        " (Node: " + recNode.Name.Replace("\"", "\"\"") + ", Section " + recSecType[0].Name.Replace("\"", "\"\"") + ")");

                    if (!collectiveTransactionOpen && transaction.Connection != null && doCommit)
                        transaction.Commit();

                    return RecordUpdateStateType.Successful;
                }
                else
                {
                    if (transaction != null && transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.Unsuccessful;
                }
            }
            catch (Exception ex)
            {
                if (transaction != null && transaction.Connection != null)
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Moves an audit subsection row to newSubsectionId in place, guarded by its LastModified
        /// stamp, and then deletes all fields recorded under the old subsection id. auditSub is
        /// passed by ref and receives the new stamp and the new subsection id. Like the subsection
        /// insert, it uses the current transaction without beginning one.
        /// </summary>
        public static RecordUpdateStateType updateAuditSubsection(ref AuditSubsectionType auditSub, int newSubsectionId, bool doCommit)
        {
            try
            {
                if (newSubsectionId == 0)  // Nothing to do, will lead to error
                    return RecordUpdateStateType.Successful;

                if (conn.State != ConnectionState.Open)
                    conn.Open();

                int tNow = EpochNow();
                // The row is matched on audit, section, old subsection and stamp; if any of them
                // has changed, nothing is updated, and UpdatedByOtherUser is returned after a
                // rollback.
                if (sqlCommand("UPDATE AuditSubsections" +
                                "    SET SubsectionId = " + newSubsectionId.ToString() +
                                "     , LastModified = " + tNow.ToString() +
                                " WHERE AuditId = " + auditSub.AuditId.ToString() +
                                "   AND SectionId = " + auditSub.SectionId.ToString() +
                                "   AND SubsectionId = " + auditSub.SubsectionId.ToString() +
                                "   AND LastModified = " + auditSub.LastModified.ToString(), conn).ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }
                // Only the stamp is updated at this point, so auditSub carries the new
                // LastModified while the field delete below still sees the old subsection id.
                auditSub.LastModified = tNow;

                // Delete all fields in this subsection
                RecordUpdateStateType updRes = RecordUpdateStateType.Successful;
                // The fields are deleted using auditSub.SubsectionId, which still holds the id
                // from before the UPDATE above; the new id is stored in auditSub after that.
                updRes = deleteAuditFields(new AuditFieldType(0, auditSub.AuditId, auditSub.SectionId, auditSub.SubsectionId, 0, 0, "", 0, "", 0, "ENG", "", "", "", "", 0, 0, ""), false);
                auditSub.SubsectionId = newSubsectionId;
                switch (updRes)
                {
                    // UpdatedByOtherUser from the field delete counts as success, as the
                    // subsection delete result does in deleteAuditSections.
                    case RecordUpdateStateType.Successful:
                    case RecordUpdateStateType.UpdatedByOtherUser:                      
                        AuditType recAudit = getAudit(auditSub.AuditId, "ENG");
                        StructureNodeType recNode = getCompanyNodeByNodeId(recAudit.NodeId, recAudit.LangCode);
                        Collection<SectionType> recNewSecType = readSections("ENG", "SectionId=" + auditSub.SectionId.ToString());
                        // The trail entry reads the new subsection's name in "ENG" within its
                        // section and uses the first match.
                        Collection<SubsectionType> recNewSubType = readSubsections(auditSub.SectionId, "ENG", "SubsectionId=" + newSubsectionId.ToString());
                        insertAuditTrail("Update Subsection to " + recNewSubType[0].Name + " in Audit Number " + recAudit.AuditNum.ToString() +
                                            " (Node: " + recNode.Name.Replace("\"", "\"\"") + ", Section " + recNewSecType[0].Name.Replace("\"", "\"\"") + ")");

                        if (!collectiveTransactionOpen && transaction.Connection != null && doCommit)
                            transaction.Commit();

                        return RecordUpdateStateType.Successful;
                    // Any other field-delete result rolls back the subsection change as well and
                    // is returned to the caller.
                    default:
                        if (transaction != null && transaction.Connection != null)
                            transaction.Rollback();
                        return updRes;
                }
            }
            catch (Exception ex)
            {
                if (transaction.Connection != null)
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                return RecordUpdateStateType.Unsuccessful;
            }
        }
    }
}
