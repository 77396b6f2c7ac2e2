/*
 * Reads, inserts and deletes audit observation rows. Each row lives in AuditFields, or in
 * C1AuditFields under the Custom1 customization, and its texts live in a companion "Lang" table.
 * Both readers run one query over the field rows. For each row they then look up the description,
 * legislation, rating, progress and deadline names and the texts through getTextByLang, and build
 * one AuditFieldType per row. The insert and the subsection delete share DBHandler's static
 * connection and transaction and roll that transaction back on any failure. They commit only when
 * doCommit is set and no collective transaction is open, and each successful change writes an
 * audit trail line naming the audit number and company node.
 */
using System;
using System.Data;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using static SafetyAudit.SafetyAuditTypes;
using System.Runtime.ConstrainedExecution;
using System.Windows.Forms;

namespace SafetyAudit
{
    public partial class DBHandler
    {
        //-------------------- Section and SSection

        public static RecordUpdateStateType deleteAuditSubsections(AuditSubsectionType auditSub, bool doCommit)
        {
            // Any exception in the field cascade, the delete or the audit trail lookups rolls back
            // the shared transaction and reports Unsuccessful.
            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                // The field rows are removed first, with doCommit false so nothing is committed
                // before the subsection row itself is gone. The template record carries only the
                // audit, section and subsection ids; every other value is zero, empty or "ENG".
                RecordUpdateStateType lRUState = RecordUpdateStateType.Successful;

                //delete al fields for the sssection
                lRUState = deleteAuditFields(new AuditFieldType(0, auditSub.AuditId, auditSub.SectionId, auditSub.SubsectionId, 0, 0, "", 0, "", 0, "ENG", "", "", "", "", 0, 0, ""), false);

                // The subsection delete goes on only when the field cascade returns Successful or
                // UpdatedByOtherUser. Any other state rolls back and is returned unchanged.
                switch (lRUState)
                {
                    case RecordUpdateStateType.Successful:
                    case RecordUpdateStateType.UpdatedByOtherUser:

                        //delete the sssection
                        string lQueryStr = "DELETE FROM AuditSubsections ";

                        lQueryStr += " WHERE AuditId = " + auditSub.AuditId.ToString();
                        lQueryStr += " AND SectionId = " + auditSub.SectionId.ToString();
                        // A SubsectionId below 0 drops the subsection and LastModified filters, so
                        // every subsection row of that section in this audit is deleted. With 0 or
                        // above, the row must still carry the LastModified value the caller holds,
                        // which acts as an optimistic concurrency check.
                        if (auditSub.SubsectionId > -1)
                        {
                            lQueryStr += "   AND SubsectionId = " + auditSub.SubsectionId.ToString();
                            lQueryStr += "   AND LastModified = " + auditSub.LastModified.ToString();
                        }

                        // Zero affected rows count as a conflict only for positive ids. For
                        // example, SubsectionId 3 with a stale LastModified deletes nothing and
                        // returns UpdatedByOtherUser after rollback. SubsectionId 0, or a
                        // whole-section delete that finds no rows, still goes on to success.
                        if (sqlCommand(lQueryStr, conn).ExecuteNonQuery() == 0 && auditSub.SubsectionId > 0)
                        {
                            // Rollback is guarded by transaction.Connection, which
                            // System.Data.SQLite clears once a transaction has been committed or
                            // rolled back.
                            if (transaction.Connection != null)
                                transaction.Rollback(); 
                            return RecordUpdateStateType.UpdatedByOtherUser;
                        }
                        //audit trail
                        if (auditSub.SubsectionId > 0)
                        {
                            // The trail text uses the audit and section names read in English,
                            // plus the company node, whose name has double quotes doubled. The
                            // first match of each section and subsection lookup is used.
                            AuditType lAudit = getAudit(auditSub.AuditId, "ENG");
                            StructureNodeType lStructNode = getCompanyNodeByNodeId(lAudit.NodeId, lAudit.LangCode);
                            Collection<SectionType> lSection = readSections("ENG", "SectionId=" + auditSub.SectionId.ToString());
                            Collection<SubsectionType> lSSection = readSubsections(auditSub.SectionId, "ENG", "SubsectionId=" + auditSub.SubsectionId.ToString());
                            insertAuditTrail("Delete Subsection " + lSSection[0].Name + " from Section " + lSection[0].Name + " in Audit number " + lAudit.AuditNum.ToString() + " (Node: " + lStructNode.Name.Replace("\"", "\"\"") + ")");
                        }

                        // With doCommit false or a collective transaction open, the commit is left
                        // to the caller, so several changes can succeed or fail together.
                        if (!collectiveTransactionOpen && transaction.Connection != null && doCommit == true)
                            transaction.Commit();

                        return RecordUpdateStateType.Successful;
                    // Reached for every other state from deleteAuditFields; the transaction is
                    // rolled back before that state is handed back.
                    default:
                        if (transaction != null)
                        {
                            if (transaction.Connection != null)
                                transaction.Rollback();
                        }
                        return lRUState;
                }
            }
            catch (Exception Ex)
            {
                if (transaction.Connection != null)
                    transaction.Rollback(); return RecordUpdateStateType.Unsuccessful;
            }
        }


        //------------------ Observation
        // read audit observations for the list grid
        public static Collection<AuditFieldType> readAuditFields(int auditId, int sectionId, int subsectionId, string lang, string extraWhere = "")
        {
            // Returns the field rows of one subsection ordered by FieldId, or an empty collection
            // when none match. A non-empty extraWhere is ANDed onto the WHERE clause as raw SQL
            // against the field table's columns.
            Collection<AuditFieldType> lCol = new Collection<AuditFieldType>();

            if (conn.State != ConnectionState.Open)
                conn.Open();

            // The customization picks both the table and the column list. Under Custom1 the four
            // extra columns land at reader ordinals 9 to 12, and the text lookup gains Responsible
            // as a fifth column; the indexing below relies on both.
            string tableSuffix = "AuditFields";
            string cols = "";

            string[] langFieldsArr = { "Findings", "Recommendation", "Comments", "Referencess" };
            if (Globals.productCustomization == ProductCustomizationType.Custom1)
            {
                tableSuffix = "C1AuditFields";
                cols = ", ComplianceInd, ProgressId, DeadlineId, CompletionDate ";

                Array.Resize(ref langFieldsArr, langFieldsArr.Length + 1);
                langFieldsArr[langFieldsArr.Length - 1] = "Responsible";
            }

            // The column order fixes the ordinals read later: 0 Id, 1 AuditId, 2 SectionId, 3
            // SubsectionId, 4 FieldId, 5 RatingId, 6 CARNo, 7 LastModified, 8 Version.
            string lQueryStr = "SELECT Id, AuditId, SectionId, SubsectionId, FieldId, "
                + "       RatingId, CARNo, LastModified, Version " + cols + " "
                + " FROM " + tableSuffix
                + " WHERE AuditId = " + auditId.ToString()
                + "   AND SectionId = " + sectionId.ToString()
                + "   AND SubsectionId = " + subsectionId.ToString();
            if (extraWhere != "")
                lQueryStr += " AND " + extraWhere;

            lQueryStr += " ORDER BY FieldId";

            SQLiteDataReader lReader = sqlCommand(lQueryStr, conn).ExecuteReader();
            while (lReader.Read())
            {
                //get the field descr.
                string description = "";
                string leginf = "";
                // The description and legislation id come from SSFields. Outside Custom1 the field
                // is matched by section, subsection and field id; under Custom1 by field id alone.
                // Among several versions the row with the latest VersionDate wins, and a null date
                // counts as '0' on both sides, so undated rows still match when no dated row
                // exists for that language.
                string[] cells = getTextByLang(lang, "SSFields", new string[] { "Description", "C1LegislationId" },
                          ((Globals.productCustomization != ProductCustomizationType.Custom1) ? " SSFields.SectionId = " + lReader.GetInt32(2).ToString()
                                                                        + " AND SSFields.SubsectionId = " + lReader.GetInt32(3).ToString() + " AND " : "")
                         + " SSFields.FieldId = " + lReader.GetInt32(4).ToString()
                         + " AND IFNULL(SSFields.VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM SSFields AS s1 WHERE "
                                                        + ((Globals.productCustomization != ProductCustomizationType.Custom1) ? " s1.SectionId = SSFields.SectionId AND s1.SubsectionId = SSFields.SubsectionId AND " : "")
                                                            + " s1.FieldId = SSFields.FieldId AND s1.LangCode = Languages.Code)");
                // A null result leaves both description and legislation id empty, which also skips
                // the legislation lookup.
                if (cells != null)
                {
                    description = cells[0];
                    leginf = cells[1];
                }

                // get legislation name
                string legName = "";
                // leginf holds the C1LegislationId text. It is pasted into the filter as it is,
                // and later parsed with int.Parse for the record, becoming 0 when empty.
                if (leginf != "")
                {
                    string[] legs = getTextByLang(lang, "C1Legislation", new string[] { "Name" }, "C1Legislation.LegislationId = " + leginf);
                    if (legs != null)
                    {
                        legName = legs[0]; ;
                    }
                }

                // get rating name
                string rateName = "";
                // Under Custom1 the rating text is C1Ratings.Description, otherwise Ratings.Name.
                // A RatingId with no matching text leaves rateName empty.
                string ratingTable = ((Globals.productCustomization == ProductCustomizationType.Custom1) ? "C1Ratings" : "Ratings");
                string[] ratings = getTextByLang(lang, ratingTable, new string[] { ((Globals.productCustomization == ProductCustomizationType.Custom1) ? "Description" : "Name") },
                                                        ratingTable + ".RatingId = " + lReader.GetInt32(5).ToString());
                if (ratings != null)
                {
                    rateName = ratings[0];
                }

                // get Progress name
                string progressName = "";
                string deadlineName = "";
                // Progress and deadline names are looked up only when their ids are not null. A
                // null id becomes -1 in the record and leaves its name empty.
                if (Globals.productCustomization == ProductCustomizationType.Custom1)
                {
                    if (lReader[10] != DBNull.Value)      // ProgressId = 10
                    {
                        string[] progresses = getTextByLang(lang, "C1Progress", new string[] { "Name" }, "C1Progress.TypeId = " + lReader.GetInt32(10).ToString());
                        if (progresses != null)
                        {
                            progressName = progresses[0];
                        }
                    }

                    if (lReader[11] != DBNull.Value)      // DeadlineId = 11
                    {
                        string[] deadlines = getTextByLang(lang, "C1Deadlines", new string[] { "Name" }, "C1Deadlines.DeadlineId = " + lReader.GetInt32(11).ToString());
                        if (deadlines != null)
                        {
                            deadlineName = deadlines[0];
                        }
                    }
                }

                string lFindings = "";
                string lRecommendation = "";
                string lComments = "";
                string lReferences = "";
                string lResponsible = "";
                // By default the texts are keyed by the row's audit, section, subsection and field
                // ids.
                string langWhere = tableSuffix + "Lang.AuditId = " + lReader.GetInt32(1).ToString()
                                   + " AND " + tableSuffix + "Lang.SectionId = " + lReader.GetInt32(2).ToString()
                                   + " AND " + tableSuffix + "Lang.SubsectionId = " + lReader.GetInt32(3).ToString()
                                   + " AND " + tableSuffix + "Lang.FieldId = " + lReader.GetInt32(4).ToString();
                // With Custom1 and FieldsMultiple, texts are keyed by AuditFieldId instead,
                // matched to this row's Id. insertAuditField writes that column whenever
                // FieldsMultiple is set.
                if (Globals.productCustomization == ProductCustomizationType.Custom1
                    && Globals.FieldsMultiple == true)
                {
                    langWhere = tableSuffix + "Lang.AuditFieldId = " + lReader.GetInt32(0).ToString();
                }

                // lFields follows the order of langFieldsArr: Findings, Recommendation, Comments,
                // Referencess, then Responsible at index 4 under Custom1 only. A null result
                // leaves every text empty.
                string[] lFields = getTextByLang(lang, tableSuffix + "Lang", langFieldsArr, langWhere);
                if (lFields != null)
                {
                    lFindings = lFields[0];
                    lRecommendation = lFields[1];
                    lComments = lFields[2];
                    lReferences = lFields[3];
                }

                //Custom1 fields
                if (Globals.productCustomization == ProductCustomizationType.Custom1)
                {
                    if (lFields != null)
                    {
                        lResponsible = lFields[4];
                    }

                    // Globals.MinDate marks a missing completion date. A stored date is parsed as
                    // yyyy-MM-dd text, the format insertAuditField writes.
                    DateTime complDate = Globals.MinDate;
                    if (lReader[12] != DBNull.Value)      // CompletionDate = 12
                    {
                        complDate = DateTime.ParseExact(lReader[12].ToString(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // Version (ordinal 8) is passed sixth and LastModified (ordinal 7) near the
                    // end. The record's language is Globals.CurrentLanguage rather than the lang
                    // argument used for the lookups, and a null ComplianceInd becomes false.
                    lCol.Add(new AuditFieldType(lReader.GetInt32(0), lReader.GetInt32(1), lReader.GetInt32(2), lReader.GetInt32(3), lReader.GetInt32(4), lReader.GetInt32(8), description, lReader.GetInt32(5), rateName,
                        lReader.GetInt32(6), Globals.CurrentLanguage, (lReader[9] != DBNull.Value) ? lReader.GetBoolean(9): false, lFindings, // ComplianceInd = 9
                        (lReader[10] != DBNull.Value) ? lReader.GetInt32(10): -1 , progressName, lResponsible,        // ProgressId = 10
                        (lReader[11] != DBNull.Value) ? lReader.GetInt32(11): -1, deadlineName, complDate, lRecommendation,           // DeadlineId = 11
                        lComments, lReferences, lReader.GetInt32(7), (leginf != "") ? int.Parse(leginf) : 0, legName));      // LastModified = 7
                }
                else
                {
                    // The non-Custom1 record has no compliance, progress, deadline, responsible or
                    // completion date values.
                    lCol.Add(new AuditFieldType(lReader.GetInt32(0), lReader.GetInt32(1), lReader.GetInt32(2), lReader.GetInt32(3), lReader.GetInt32(4), lReader.GetInt32(8), description, lReader.GetInt32(5), rateName,
                        lReader.GetInt32(6), Globals.CurrentLanguage, lFindings, lRecommendation, lComments, lReferences, lReader.GetInt32(7), (leginf != "") ? int.Parse(leginf) : 0, legName));      // LastModified = 7
                }
            }
            // The reader is closed only after every row has been turned into a record.
            lReader.Close();

            return lCol;
        }


        // read audit observations for the Excel in batch - doesn't use optimal queries
        public static Collection<AuditFieldType> readAuditFields(int auditId, string lang, string extraWhere = "")
        {
            // Returns every field row of one audit, with the same per-row lookups as the
            // subsection reader, so each row costs several extra queries. A non-empty extraWhere
            // is ANDed onto the WHERE clause.
            Collection<AuditFieldType> lCol = new Collection<AuditFieldType>();

            if (conn.State != ConnectionState.Open)
                conn.Open();

            string tableSuffix = "AuditFields";
            string cols = "";

            string[] langFieldsArr = { "Findings", "Recommendation", "Comments", "Referencess" };
            if (Globals.productCustomization == ProductCustomizationType.Custom1)
            {
                tableSuffix = "C1AuditFields";
                cols = ", ComplianceInd, ProgressId, DeadlineId, CompletionDate ";

                Array.Resize(ref langFieldsArr, langFieldsArr.Length + 1);
                langFieldsArr[langFieldsArr.Length - 1] = "Responsible";
            }

            string lQueryStr = "SELECT Id, AuditId, SectionId, SubsectionId, FieldId, "
                + "       RatingId, CARNo, LastModified, Version " + cols + " "
                + " FROM " + tableSuffix
                + " WHERE AuditId = " + auditId.ToString();
            if (extraWhere != "")
                lQueryStr += " AND " + extraWhere;

            // Sorting by section, then subsection, then field keeps each subsection's rows
            // together and in field order.
            lQueryStr += " ORDER BY SectionId, SubsectionId, FieldId";
            SQLiteDataReader lReader = sqlCommand(lQueryStr, conn).ExecuteReader();
            while (lReader.Read())
            {
                //get the field descr.
                string description = "";
                string leginf = "";
                // This is the same SSFields lookup as in the subsection reader: match by field id
                // alone under Custom1, and take the latest VersionDate per language.
                string[] cells = getTextByLang(lang, "SSFields", new string[] { "Description", "C1LegislationId" },
                          ((Globals.productCustomization != ProductCustomizationType.Custom1) ? " SSFields.SectionId = " + lReader.GetInt32(2).ToString()
                                                                        + " AND SSFields.SubsectionId = " + lReader.GetInt32(3).ToString() + " AND " : "")
                         + " SSFields.FieldId = " + lReader.GetInt32(4).ToString()
                         + " AND IFNULL(SSFields.VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM SSFields AS s1 WHERE "
                                                        + ((Globals.productCustomization != ProductCustomizationType.Custom1) ? " s1.SectionId = SSFields.SectionId AND s1.SubsectionId = SSFields.SubsectionId AND " : "")
                                                            + " s1.FieldId = SSFields.FieldId AND s1.LangCode = Languages.Code)");
                if (cells != null)
                {
                    description = cells[0];
                    leginf = cells[1];
                }

                // get legislation name
                string legName = "";
                if (leginf != "")
                {
                    string[] legs = getTextByLang(lang, "C1Legislation", new string[] { "Name" }, "C1Legislation.LegislationId = " + leginf);
                    if (legs != null)
                    {
                        legName = legs[0];
                    }
                }

                // get rating name
                string rateName = "";
                // The rating text comes from C1Ratings.Description under Custom1 and Ratings.Name
                // otherwise.
                string ratingTable = ((Globals.productCustomization == ProductCustomizationType.Custom1) ? "C1Ratings" : "Ratings");
                string[] ratings = getTextByLang(lang, ratingTable, new string[] { ((Globals.productCustomization == ProductCustomizationType.Custom1) ? "Description" : "Name") },
                                                        ratingTable + ".RatingId = " + lReader.GetInt32(5).ToString());
                if (ratings != null)
                {
                    rateName = ratings[0];
                }

                // get Progress name
                string progressName = "";
                string deadlineName = "";
                if (Globals.productCustomization == ProductCustomizationType.Custom1)
                {
                    if (lReader[10] != DBNull.Value)      // ProgressId = 10
                    {
                        string[] progresses = getTextByLang(lang, "C1Progress", new string[] { "Name" }, "C1Progress.TypeId = " + lReader.GetInt32(10).ToString());
                        if (progresses != null)
                        {
                            progressName = progresses[0];
                        }
                    }

                    // ratingTable is reused for the deadline lookup. Inside this Custom1 branch
                    // the condition always yields C1Deadlines.
                    ratingTable = ((Globals.productCustomization == ProductCustomizationType.Custom1) ? "C1Deadlines" : "Deadlines");
                    if (lReader[11] != DBNull.Value)      // DeadlineId = 11
                    {
                        string[] deadlines = getTextByLang(lang, ratingTable, new string[] { "Name" }, ratingTable + ".DeadlineId = " + lReader.GetInt32(11).ToString());
                        if (deadlines != null)
                        {
                            deadlineName = deadlines[0];
                        }
                    }
                }

                string lFindings = "";
                string lRecommendation = "";
                string lComments = "";
                string lReferences = "";
                string lResponsible = "";
                string langWhere = tableSuffix + "Lang.AuditId = " + lReader.GetInt32(1).ToString()
                                   + " AND " + tableSuffix + "Lang.SectionId = " + lReader.GetInt32(2).ToString()
                                   + " AND " + tableSuffix + "Lang.SubsectionId = " + lReader.GetInt32(3).ToString()
                                   + " AND " + tableSuffix + "Lang.FieldId = " + lReader.GetInt32(4).ToString();
                // As in the per-subsection reader, texts are keyed by the row's own Id only with
                // FieldsMultiple in Custom1.
                if (Globals.productCustomization == ProductCustomizationType.Custom1
                    && Globals.FieldsMultiple == true)
                {
                    langWhere = tableSuffix + "Lang.AuditFieldId = " + lReader.GetInt32(0).ToString();
                }

                // As above, a null result leaves every text empty, and index 4 exists only under
                // Custom1.
                string[] lFields = getTextByLang(lang, tableSuffix + "Lang", langFieldsArr, langWhere);
                if (lFields != null)
                {
                    lFindings = lFields[0];
                    lRecommendation = lFields[1];
                    lComments = lFields[2];
                    lReferences = lFields[3];
                }

                //Custom1 fields
                if (Globals.productCustomization == ProductCustomizationType.Custom1)
                {
                    if (lFields != null)
                    {
                        lResponsible = lFields[4];
                    }

                    DateTime complDate = Globals.MinDate;
                    if (lReader[12] != DBNull.Value)      // CompletionDate = 12
                    {
                        // Here the completion date is read with GetDateTime rather than parsed
                        // from text. A null value keeps Globals.MinDate.
                        complDate = lReader.GetDateTime(12);
                    }

                    // Arguments follow the same order as in the subsection reader: Version sixth,
                    // LastModified near the end, and null ids mapped to false or -1.
                    lCol.Add(new AuditFieldType(lReader.GetInt32(0), lReader.GetInt32(1), lReader.GetInt32(2), lReader.GetInt32(3), lReader.GetInt32(4), lReader.GetInt32(8), description, lReader.GetInt32(5), rateName,
                        lReader.GetInt32(6), Globals.CurrentLanguage, (lReader[9] != DBNull.Value) ? lReader.GetBoolean(9) : false, lFindings, // ComplianceInd = 9
                        (lReader[10] != DBNull.Value) ? lReader.GetInt32(10) : -1, progressName, lResponsible,        // ProgressId = 10
                        (lReader[11] != DBNull.Value) ? lReader.GetInt32(11) : -1, deadlineName, complDate, lRecommendation,           // DeadlineId = 11
                        lComments, lReferences, lReader.GetInt32(7), (leginf != "") ? int.Parse(leginf) : 0, legName));      // LastModified = 7
                }
                else
                {
                    lCol.Add(new AuditFieldType(lReader.GetInt32(0), lReader.GetInt32(1), lReader.GetInt32(2), lReader.GetInt32(3), lReader.GetInt32(4), lReader.GetInt32(8), description, lReader.GetInt32(5), rateName,
                        lReader.GetInt32(6), Globals.CurrentLanguage, lFindings, lRecommendation, lComments, lReferences, lReader.GetInt32(7), (leginf != "") ? int.Parse(leginf) : 0, legName));      // LastModified = 7
                }
            }
            lReader.Close();

            return lCol;
        }




        public static RecordUpdateStateType insertAuditField(ref AuditFieldType auditField, bool doCommit)
        {
            // The method inserts the field row and then its text row within one transaction. It
            // writes the new Id and this single timestamp back into auditField through ref, and
            // the same epoch value becomes LastModified on both rows.
            int lNow = EpochNow();

            string tableSuffix = "AuditFields";
            string cols = "";
            string vals = "";
            string langCols = "";
            string langVals = "";

            // Custom1 values are inlined into the SQL text, while the text row gets a Responsible
            // parameter.
            if (Globals.productCustomization == ProductCustomizationType.Custom1)
            {
                tableSuffix = "C1AuditFields";
                cols = ", ComplianceInd, ProgressId, DeadlineId, CompletionDate ";

                // A completion date equal to Globals.MinDate is stored as SQL null. Any other date
                // is stored as a quoted yyyy-MM-dd string, which the subsection reader parses.
                string completionDate = "null";
                if (auditField.C1CompletionDate != Globals.MinDate)
                {
                    completionDate = "\"" + auditField.C1CompletionDate.Date.ToString("yyyy-MM-dd") + "\"";
                }
                vals = ", " + auditField.C1Compliance.ToString() + ", " + auditField.C1ProgressId.ToString()
                                  + ", " + auditField.C1DeadlineId.ToString() + ", " + completionDate + "";

                langCols = ", Responsible";
                langVals = ", @Responsible";
            }


            int maxVer = 0;
            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                // A ReadCommitted transaction is started when none is live. Otherwise the insert
                // joins the caller's transaction, and the commit rule below leaves that
                // transaction open.
                if (transaction == null || transaction.Connection == null)
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                //Versioned table
                SQLiteDataReader lReader = sqlCommand("SELECT MAX(Version) "
                                                     + " FROM SSFields "
                                                     + " WHERE "
                                                     + " FieldId = " + auditField.FieldId.ToString(), conn).ExecuteReader();
                // The new row takes the highest SSFields Version for this FieldId across all
                // sections. When the field has no SSFields rows, MAX is null and the version stays
                // 0.
                if (lReader.Read())
                {
                    if (lReader[0] != DBNull.Value)
                        maxVer = lReader.GetInt32(0);
                }
                lReader.Close();


                string lQueryStr = "INSERT INTO " + tableSuffix + " (AuditId, SectionId, SubsectionId, FieldId, Version, "
                    + "RatingId, CARNo, LastModified " + cols + ") VALUES (" + auditField.AuditId.ToString() + ", "
                    + auditField.SectionId.ToString() + ", "
                    + auditField.SubsectionId.ToString()
                    + ", " + auditField.FieldId.ToString() + ", " + maxVer.ToString()
                     + ", " + auditField.RatingId.ToString() + ", " + auditField.CARNo.ToString()
                     + ", " + lNow.ToString()
                     + vals
                      + ")";
                SQLiteCommand lCommand = sqlCommand(lQueryStr, conn);
                // An insert that affects no row rolls back and reports Unsuccessful.
                if (lCommand.ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                        transaction.Rollback(); return RecordUpdateStateType.Unsuccessful;
                }

                // SQLITE_SEQUENCE holds the last AUTOINCREMENT value per table, read here on the
                // same connection as the new row's Id. For example, if seq was 41, the insert
                // makes it 42 and auditField.Id becomes 42.
                lCommand.CommandText = "SELECT seq FROM SQLITE_SEQUENCE WHERE name='" + tableSuffix + "';";
                auditField.Id = Convert.ToInt32(lCommand.ExecuteScalar());

                auditField.LastModified = lNow;
            }
            catch (Exception Ex)
            {
                // After rollback, a message containing "duplicate values" maps to
                // RecordAlreadyExists; any other failure maps to Unsuccessful.
                if (transaction.Connection != null)
                    transaction.Rollback(); if (Ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                return RecordUpdateStateType.Unsuccessful;
            }

            //lang cols
            if (Globals.FieldsMultiple)
            {
                // Whenever FieldsMultiple is set, under either customization, the text row also
                // stores the new field row's Id. The Custom1 readers use that Id as the text
                // lookup key.
                langCols += ", AuditFieldId";
                langVals += ", " + auditField.Id.ToString();
            }

            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                // The language and texts go in as parameters, while ids, version and timestamp are
                // inlined. The version is the same maxVer given to the field row.
                SQLiteCommand lLangCommand = sqlCommand("INSERT INTO " + tableSuffix + "Lang (AuditId, SectionId, SubsectionId, FieldId, LangCode, Version, "
                     + " Findings, Recommendation, Comments, Referencess, LastModified" + langCols + ") VALUES (" + auditField.AuditId.ToString() + ", "
                     + auditField.SectionId.ToString() + ", "
                     + auditField.SubsectionId.ToString()
                     + ", " + auditField.FieldId.ToString() + ", @LangCode, " + maxVer.ToString() + ", "
                     + "@Findings, @Recommendation, @Comments"
                     + ", @References, " + lNow.ToString()
                     + langVals + ")", conn);
                lLangCommand.Parameters.AddWithValue("@LangCode", auditField.LangCode);
                lLangCommand.Parameters.AddWithValue("@Findings", auditField.Findings);
                lLangCommand.Parameters.AddWithValue("@Recommendation", auditField.Recommendation);
                lLangCommand.Parameters.AddWithValue("@Comments", auditField.Comments);
                lLangCommand.Parameters.AddWithValue("@References", auditField.References);
                if (Globals.productCustomization == ProductCustomizationType.Custom1)
                    lLangCommand.Parameters.AddWithValue("@Responsible", (object)auditField.C1Responsible ?? DBNull.Value);

                // Only exactly one inserted row counts as success. Anything else rolls back the
                // connection's transaction, which also discards the field row inserted above.
                if (lLangCommand.ExecuteNonQuery() == 1)
                {
                    //audit trail
                    AuditType lAudit = getAudit(auditField.AuditId, "ENG");
                    StructureNodeType lStructNode = getCompanyNodeByNodeId(lAudit.NodeId, lAudit.LangCode);
                    // The trail names the field by its description in the record's own language,
                    // while the audit is read in English. The first matching SSFields row is used.
                    Collection<SSFieldType> lSSField = readSSFields(auditField.SectionId, auditField.SubsectionId, auditField.LangCode, "FieldId=" + auditField.FieldId.ToString(), false);
                    insertAuditTrail("Insert Field " + lSSField[0].Description + " for Audit number " + lAudit.AuditNum.ToString() + " (Node: " + lStructNode.Name.Replace("\"", "\"\"") + ")");

                    // As in the delete, the commit is left to the caller when doCommit is false or
                    // a collective transaction is open.
                    if (!collectiveTransactionOpen && transaction.Connection != null && doCommit == true)
                        transaction.Commit();

                    return RecordUpdateStateType.Successful;
                }
                else
                {
                    if (transaction.Connection != null)
                        transaction.Rollback(); return RecordUpdateStateType.Unsuccessful;
                }
            }
            catch (Exception Ex)
            {
                // Failures here roll back both inserts, including failures in the audit trail
                // lookups that run after the text row was written. Duplicates again map to
                // RecordAlreadyExists.
                if (transaction.Connection != null)
                    transaction.Rollback(); if (Ex.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                return RecordUpdateStateType.Unsuccessful;
            }
        }
    }
}
