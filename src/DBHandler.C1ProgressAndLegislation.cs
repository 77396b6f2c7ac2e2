/*
 * Database access for a set of per-language lookup records (progress types and versioned
 * legislation references) and for deleting field attachments, all run on the shared static
 * connection conn and transaction. Each method opens conn when it is not already open. The insert,
 * attachment-delete and legislation-enable methods start a transaction when none is active and
 * commit only when doCommit is true and collectiveTransactionOpen is false, so a caller can group
 * several changes and commit once. Updates and deletes compare the caller's LastModified stamp
 * with the stored one and report UpdatedByOtherUser when no row matches. The readers fill gaps in
 * the requested language with rows from other languages, choosing among them with padded text and
 * offset numbers inside SQL aggregates.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;

namespace SafetyAudit
{
    // C1: methods start
    public partial class DBHandler
    {
        // C1 - delete file attachments table
        public static SafetyAuditTypes.RecordUpdateStateType deleteAuditFieldAttachments(SafetyAuditTypes.AuditFieldAttachmentType attachedFile, bool doCommit)
        {
            // The timestamp is taken before the try block, so it is set even when the delete
            // fails.
            int epochTimeNow = EpochNow();

            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                // A transaction with no Connection is treated as finished, so a new one is begun;
                // otherwise the delete joins the transaction already open.
                if (transaction == null || transaction.Connection == null)
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                String sqlCmd = "DELETE FROM AuditFieldAttachments ";
                // Id 0 selects rows by their key columns instead of by a single row Id.
                if (attachedFile.Id == 0)
                {
                    // A key part of 0 or less becomes a comparison of the column with itself,
                    // which matches any non-null value. Example: AuditId 7, SectionId 3,
                    // SubsectionId 0 and FieldId 0 deletes every attachment of section 3 in audit
                    // 7.
                    sqlCmd += " WHERE AuditId = " + attachedFile.AuditId.ToString() +
                              " AND SectionId = " + (attachedFile.SectionId > 0 ? attachedFile.SectionId.ToString() : "SectionId") +
                              " AND SubsectionId = " + (attachedFile.SubsectionId > 0 ? attachedFile.SubsectionId.ToString() : "SubsectionId") +
                              " AND FieldId = " + (attachedFile.FieldId > 0 ? attachedFile.FieldId.ToString() : "FieldId");
                    // AuditFieldId is part of the key only when Globals.FieldsMultiple is set.
                    if (Globals.FieldsMultiple)
                        sqlCmd += " AND AuditFieldId = " + (attachedFile.AuditFieldId > 0 ? attachedFile.AuditFieldId.ToString() : "AuditFieldId");
                }
                else
                    sqlCmd += " WHERE Id = " + attachedFile.Id.ToString();

                int sqlRows = sqlCommand(sqlCmd, conn).ExecuteNonQuery();

                // if the record doesn't exist any more, then another user has updated it 
                // if the Id is 0, then it's an unseen record so is OK to have no change in the database
                if (attachedFile.Id > 0 && sqlRows == 0)
                {
                    // A missing row with a real Id counts as a failure, and the open transaction
                    // is rolled back before returning.
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }

                // The audit and its node are read only to build the audit trail text below.
                SafetyAuditTypes.AuditType audit = DBHandler.getAudit(attachedFile.AuditId, "ENG");
                SafetyAuditTypes.StructureNodeType node = getCompanyNodeByNodeId(audit.NodeId, audit.LangCode);

                // The audit trail is written only for a single-row delete. It uses the first field
                // returned by readSSFields, so that call is expected to find the field.
                if (attachedFile.Id > 0)
                {
                    // get question text
                    System.Collections.ObjectModel.Collection<SafetyAuditTypes.SSFieldType> fields = readSSFields(attachedFile.SectionId, attachedFile.SubsectionId, attachedFile.LangCode, "FieldId=" + attachedFile.FieldId.ToString());
                    // Embedded double quotes are doubled in every user-supplied part of the
                    // message.
                    insertAuditTrail("Delete Attached File " + attachedFile.AttachedFileName.Replace("\"", "\"\"") +
                                     " from Field " + fields[0].Description.Replace("\"", "\"\"") +
                                     " for Audit number " + audit.AuditNum.ToString() + " (Node: " + node.Name.Replace("\"", "\"\"") + ")");
                }

                // When the commit is skipped, the delete stays pending in the shared transaction
                // for a later commit or rollback.
                if (!collectiveTransactionOpen && transaction.Connection != null && doCommit)
                    transaction.Commit();
                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                // Any exception rolls back the whole shared transaction, including work done
                // earlier by other methods in it.
                if (transaction.Connection != null)
                    transaction.Rollback();
                // The outcome is chosen by matching the exception message text; any other error is
                // reported as Unsuccessful.
                if (ex.Message.Contains("duplicate values"))
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                else
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        // C1 Progress Type Methods
        public static Collection<SafetyAuditTypes.C1ProgressType> readAllC1Progress(string extraWhere = "")
        {
            Collection<SafetyAuditTypes.C1ProgressType> fTypes = new Collection<SafetyAuditTypes.C1ProgressType>();

            if (conn.State != System.Data.ConnectionState.Open)
                conn.Open();

            // Returns every language row without fallback; extraWhere is appended unchanged as a
            // raw SQL condition.
            string sqlCmd = "SELECT TypeId, LangCode, Name, DisplayOrder, LastModified, ColorId, Factor " +
                            "  FROM C1Progress ";
            if (extraWhere != "")
                sqlCmd += " WHERE " + extraWhere;
            // Sorting by TypeId as well keeps the order stable when several rows share a
            // DisplayOrder.
            sqlCmd += " ORDER BY DisplayOrder, TypeId";

            SQLiteDataReader rData = sqlCommand(sqlCmd, conn).ExecuteReader();
            while (rData.Read())
            {
                // The constructor takes its arguments in a different order from the SELECT:
                // TypeId, LangCode, Name, ColorId, Factor, DisplayOrder, LastModified.
                fTypes.Add(new SafetyAuditTypes.C1ProgressType(rData.GetInt32(0), rData.GetString(1), rData.GetString(2), 
                                                                  rData.GetInt32(5), rData.GetInt32(6), rData.GetInt32(3), rData.GetInt32(4)));
            }
            rData.Close();

            return fTypes;
        }

        /// <summary>
        /// Returns one row per TypeId for lang, using rows from the other languages listed in
        /// Languages for this display language when lang has no row. The LangCode of every result
        /// is set to lang, wherever its values came from.
        /// </summary>
        public static Collection<SafetyAuditTypes.C1ProgressType> readC1Progress(String lang, String extraWhere = "")
        {
            Collection<SafetyAuditTypes.C1ProgressType> fTypes = new Collection<SafetyAuditTypes.C1ProgressType>();

            if (conn.State != System.Data.ConnectionState.Open)
                conn.Open();

            // get the types that exists for this language, then if another of this TypeId exists for an earlier language
            // add it with a sort order defined by this languages sort order, so it appears in the same relative position
            // TypeId should be identical for all languages, name is the only thing that should change
            // other fields will be replicated, but will not be defaulted seperately for each language like Name is
            string sqlCmd = "SELECT C1Progress.TypeId, " +
                            "             MAX(CASE WHEN LangCode=@lang THEN C1Progress.Name ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || C1Progress.Name END), " +
                            "             MIN(CASE WHEN LangCode=@lang THEN C1Progress.DisplayOrder ELSE C1Progress.DisplayOrder + 1000000 END), " +
                            "             MAX(CASE WHEN LangCode=@lang THEN C1Progress.LastModified ELSE -C1Progress.LastModified END), " +
                            "             C1Progress.ColorId, " +
                            "             C1Progress.Factor " +
                            "  FROM C1Progress INNER JOIN Languages ON C1Progress.LangCode = Languages.Code " +
                            "  WHERE Languages.DisplayLang = @lang ";
            // extraWhere is added with AND, so it narrows the rows before grouping.
            if (extraWhere != "")
                sqlCmd += " AND " + extraWhere;
            // ColorId and Factor are grouping keys, so a TypeId whose color or factor differs
            // between languages produces more than one row. ORDER BY 3 sorts on the offset display
            // order, so types without a row in lang follow all types that have one.
            sqlCmd += " GROUP BY C1Progress.TypeId, C1Progress.ColorId, C1Progress.Factor " +
                      "  ORDER BY 3, C1Progress.TypeId";

            SQLiteCommand cmd = sqlCommand(sqlCmd, conn);
            cmd.Parameters.AddWithValue("@lang", lang);
            // In the name MAX, lang's own name has no leading spaces and beats every padded name;
            // among fallbacks, fewer spaces wins. Example: " Alpha" (DisplayOrder 1) beats "
            // Beta" (DisplayOrder 2), and Trim then gives "Alpha".
            SQLiteDataReader rData = cmd.ExecuteReader();
            while (rData.Read())
            {
                // if Sort order is > 1000000 then no entry existed for this language
                int displayOrder = rData.GetInt32(2);
                // Example: a type that exists only in a fallback language with DisplayOrder 5
                // arrives as 1000005 and is restored to 5.
                if (displayOrder > 1000000)
                    displayOrder -= 1000000;
                // if lastModified is negative it came from another language, put it back to its usual value
                int lastModified = rData.GetInt32(3);
                // Rows in the requested language keep their stored LastModified, so an
                // optimistic-lock check against the stored value matches.
                if (lastModified < 0)
                    lastModified = -lastModified;

                // A fallback LastModified is returned as the smallest stored stamp among those
                // rows, because MAX over negated values picks the smallest magnitude.
                fTypes.Add(new SafetyAuditTypes.C1ProgressType(rData.GetInt32(0), lang, rData.GetString(1).Trim(),
                                                                  rData.GetInt32(4), rData.GetInt32(5), displayOrder, lastModified));
            }
            rData.Close();

            return fTypes;
        }

        /// <summary>
        /// Returns null when typeId is negative or no row matches. Otherwise it returns the row in
        /// lang when one exists, or else the row from the listed language with the lowest
        /// Languages.DisplayOrder.
        /// </summary>
        public static SafetyAuditTypes.C1ProgressType getC1Progress(String lang, int typeId, String extraWhere = "")
        {
            SafetyAuditTypes.C1ProgressType fType = null;

            // A negative typeId skips the query entirely.
            if (typeId >= 0)
            {
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                // The first SELECT tags lang's own row with DisplayOrder -1 so it sorts ahead of
                // every fallback row from the second SELECT.
                string sqlCmd = "SELECT C1Progress.TypeId, C1Progress.LangCode, C1Progress.Name, C1Progress.LastModified, -1 AS DisplayOrder, C1Progress.ColorId, C1Progress.Factor " +
                                "  FROM C1Progress " +
                                "  WHERE TypeId = " + typeId.ToString() +
                                "   AND LangCode = @lang " +
                                " UNION SELECT C1Progress.TypeId, C1Progress.LangCode, C1Progress.Name, C1Progress.LastModified, Languages.DisplayOrder, C1Progress.ColorId, C1Progress.Factor " +
                                "  FROM C1Progress INNER JOIN Languages ON C1Progress.LangCode = Languages.Code " +
                                "  WHERE TypeId = " + typeId.ToString() +
                                "   AND Languages.DisplayLang = @lang ";
                // extraWhere follows the second SELECT's WHERE, so it filters only the fallback
                // half of the union.
                if (extraWhere != "")
                    sqlCmd += " AND " + extraWhere;
                // Only the first row is read, so this ordering decides which language is returned.
                sqlCmd += " ORDER BY DisplayOrder, C1Progress.TypeId";

                SQLiteCommand cmd = sqlCommand(sqlCmd, conn);
                cmd.Parameters.AddWithValue("@lang", lang);
                SQLiteDataReader rData = cmd.ExecuteReader();
                if (rData.Read())
                {
                    // The DisplayOrder passed here is the -1 tag or the language's display order,
                    // not the type's own order. A row read in its own language therefore carries
                    // -1, which updateC1Progress treats as leaving DisplayOrder unchanged.
                    fType = new SafetyAuditTypes.C1ProgressType(rData.GetInt32(0), rData.GetString(1), rData.GetString(2), 
                                                                   rData.GetInt32(5), rData.GetInt32(6), rData.GetInt32(4), rData.GetInt32(3));
                }
                rData.Close();
            }

            return fType;
        }

        // insert a default Type
        public static SafetyAuditTypes.RecordUpdateStateType insertC1Progress(int typeId, String lang, String name, int colorId, int factor, int displayOrder, out int lastModified, bool doCommit)
        {
            // The stamp is also written as the row's LastModified, so the caller can use it in a
            // later update or delete.
            lastModified = EpochNow();

            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                if (transaction == null || transaction.Connection == null)
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                checkInsertLanguage(lang);

                // typeId is supplied by the caller and not generated here. Double quotes in the
                // name are doubled so it stays one quoted value.
                SQLiteCommand cmd = sqlCommand("INSERT INTO C1Progress " +
                                               "     (typeId, LangCode, Name, DisplayOrder, LastModified, ColorId, Factor) " +
                                               "  VALUES (" + typeId.ToString() +
                                               ", @lang, \"" + name.Replace("\"", "\"\"") + "\"" +
                                               ", " + displayOrder.ToString() + ", " + lastModified.ToString() + ", " + colorId.ToString() +
                                               ", " + factor.ToString() + ")", conn);
                cmd.Parameters.AddWithValue("@lang", lang);
                // Any affected-row count other than 1 rolls the transaction back and reports
                // Unsuccessful.
                if (cmd.ExecuteNonQuery() == 1) 
                {
                    // The audit trail entry is written before the commit.
                    insertAuditTrail("Insert Finding Type: " + name.Replace("\"", "\"\""));
                    if (!collectiveTransactionOpen && transaction.Connection != null && doCommit)
                        transaction.Commit();
                    return SafetyAuditTypes.RecordUpdateStateType.Successful;
                }

                if (transaction.Connection != null)
                    transaction.Rollback();
                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
            catch (Exception ex)
            {
                if (transaction.Connection != null)
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                else
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        // update on Name, Color, Factor, Sort Order
        public static SafetyAuditTypes.RecordUpdateStateType updateC1Progress(SafetyAuditTypes.C1ProgressType fType, out int lastModified)
        {
            // Runs without beginning, committing or rolling back a transaction itself.
            lastModified = EpochNow();

            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                String sqlCmd = "UPDATE C1Progress " +
                                "   SET ColorId = " + fType.ColorId.ToString() +
                                "     , Factor = " + fType.Factor.ToString();
                // An empty Name leaves the stored name as it is.
                if (fType.Name != "")
                    sqlCmd += "     , Name = \"" + fType.Name.Replace("\"", "\"\"") + "\" ";
                // DisplayOrder -1 leaves the stored order as it is; 0 and above overwrite it.
                if (fType.DisplayOrder > -1)
                    sqlCmd += "     , DisplayOrder = " + fType.DisplayOrder.ToString();
                sqlCmd += "     , LastModified = " + lastModified.ToString() +
                          " WHERE TypeId = " + fType.TypeId.ToString();
                // With an empty LangCode, every language row of the TypeId is updated and no
                // LastModified check is made. Otherwise only the row whose stamp still equals the
                // caller's is changed. Example: the caller holds 1000 but the row now has 1200, so
                // 0 rows change.
                if (fType.LangCode != "")
                    sqlCmd += "   AND LangCode = @langCode " +
                              "   AND LastModified = " + fType.LastModified.ToString();

                SQLiteCommand cmd = sqlCommand(sqlCmd, conn);
                // The parameter is always added, even when the SQL does not reference it.
                cmd.Parameters.AddWithValue("@langCode", fType.LangCode);

                // if the record doesn't exist any more, then another user has updated it
                if (cmd.ExecuteNonQuery() == 0)
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;

                // ColorId and Factor are written to the matched rows even when Name and
                // DisplayOrder are left unchanged.
                insertAuditTrail("Update Finding Type: " + fType.Name.Replace("\"", "\"\""));
                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("duplicate values"))
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                else
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Reports whether any C1AuditFields row refers to the type, checked across all languages
        /// because audit fields store only ProgressId.
        /// </summary>
        public static bool c1ProgressIsUsed(int typeId)
        {
            bool isUsed = false;

            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                // see if this Type is used on any audits (by any language)
                SQLiteDataReader rData = sqlCommand("SELECT ProgressId " +
                                                       "  FROM C1AuditFields " +
                                                        "  WHERE ProgressId = " + typeId.ToString(), conn).ExecuteReader();
                // One matching row is enough; lastErrorMessage is set for the caller to show.
                if (rData.Read())
                {
                    lastErrorMessage = Utils.AppMessage("C1-11");
                    isUsed = true;
                }
                rData.Close();
                return isUsed;
            }
            catch (Exception ex)
            {
                // A failed check returns true, so callers such as deleteC1Progress refuse the
                // delete instead of going ahead.
                lastErrorMessage = Utils.AppMessage("4");
                return true;
            }
        }

        // delete the Type, make sure it's not used in an existing audit
        public static SafetyAuditTypes.RecordUpdateStateType deleteC1Progress(SafetyAuditTypes.C1ProgressType fType)
        {
            // fullDelete stays true when LangCode is empty, which removes every language row of
            // the type.
            bool fullDelete = true;

            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                // check if this is the last language
                if (fType.LangCode != "")
                {
                    // If a row exists in another language, only this language's name row is
                    // removed and the type itself survives.
                    SQLiteCommand checkCmd = sqlCommand("SELECT TypeId " +
                                                        "  FROM C1Progress " +
                                                        "  WHERE TypeId = " + fType.TypeId.ToString() +
                                                        " AND LangCode <> @langCode", conn);
                    checkCmd.Parameters.AddWithValue("@langCode", fType.LangCode);
                    SQLiteDataReader rData = checkCmd.ExecuteReader();
                    if (rData.Read())
                        fullDelete = false;
                    rData.Close();
                }

                // The usage check runs only when the last row of the type would go, since audits
                // refer to the TypeId and not to a language row.
                if (fullDelete && c1ProgressIsUsed(fType.TypeId))
                    return SafetyAuditTypes.RecordUpdateStateType.CannotDelete;

                String sqlCmd = "DELETE FROM C1Progress " +
                                "  WHERE TypeId = " + fType.TypeId.ToString();
                // A language-specific delete must also match the caller's LastModified, the same
                // optimistic check used by updateC1Progress.
                if (fType.LangCode != "")
                    sqlCmd += " AND LangCode = @langCode " +
                              "  AND LastModified = " + fType.LastModified.ToString();

                SQLiteCommand cmd = sqlCommand(sqlCmd, conn);
                cmd.Parameters.AddWithValue("@langCode", fType.LangCode);

                // if the record doesn't exist any more, then another user has updated it
                if (cmd.ExecuteNonQuery() == 0)
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;

                insertAuditTrail("Delete Finding Type: " + fType.Name.Replace("\"", "\"\""));
                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        // get the maximum Id asigned
        public static int getMaxC1ProgressId()
        {
            // Returns 0 for an empty table, because MAX yields NULL when there are no rows.
            int maxId = 0;

            if (conn.State != System.Data.ConnectionState.Open)
                conn.Open();

            SQLiteDataReader rData = sqlCommand("SELECT MAX(TypeId) " +
                                                   "  FROM C1Progress", conn).ExecuteReader();
            // The DBNull check covers the single NULL row that MAX returns on an empty table.
            if (rData.Read() && rData[0] != DBNull.Value)
                maxId = rData.GetInt32(0);
            rData.Close();

            return maxId;
        }

        // C1 Legislation Methods
        public static Collection<SafetyAuditTypes.C1LegislationType> readAllC1Legislation(String extraWhere = "")
        {
            Collection<SafetyAuditTypes.C1LegislationType> legislations = new Collection<SafetyAuditTypes.C1LegislationType>();

            if (conn.State != System.Data.ConnectionState.Open)
                conn.Open();
            // Keeps only the current version per LegislationId and language: rows whose
            // VersionDate equals the latest date for that pair, with NULL dates compared as '0'.
            // Rows that share the latest date are all returned.
            string sqlCmd = "SELECT Id, LegislationId, LangCode, Name, LastModified, Version, VersionDate, DocumentName, SystemId, LegEnabled " +
                            "  FROM C1Legislation " +
                            "  WHERE IFNULL(C1Legislation.VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM C1Legislation AS s1 WHERE s1.LegislationId = C1Legislation.LegislationId and s1.LangCode = C1Legislation.LangCode) ";
            // extraWhere is appended as raw SQL after the version filter.
            if (extraWhere != "")
                sqlCmd += " AND " + extraWhere;
            sqlCmd += " ORDER BY LegislationId";

            SQLiteDataReader rData = sqlCommand(sqlCmd, conn).ExecuteReader();
            while (rData.Read())
            {
                // Nullable columns get defaults: VersionDate becomes Globals.MinDate, DocumentName
                // an empty string and SystemId 0.
                DateTime versionDate = Globals.MinDate;
                if (rData[6] != DBNull.Value)
                    versionDate = Convert.ToDateTime(rData[6]);
                String documentName = "";
                if (rData[7] != DBNull.Value)
                    documentName = rData[7].ToString();
                int systemId = 0;
                if (rData[8] != DBNull.Value)
                    systemId = Convert.ToInt32(rData[8]);
                // A NULL LegEnabled counts as enabled; otherwise any non-zero value is true.
                bool legEnabled = true;
                if (rData[9] != DBNull.Value)
                    legEnabled = Convert.ToInt32(rData[9]) == 0 ? false : true;

                legislations.Add(new SafetyAuditTypes.C1LegislationType(rData.GetInt32(0), rData.GetInt32(1), rData.GetString(2), 
                                                                      rData.GetInt32(5), versionDate, rData.GetString(3), 
                                                                      rData.GetInt32(4), systemId, legEnabled, documentName, null));
            }
            rData.Close();

            return legislations;
        }

        /// <summary>
        /// Returns the current version of each legislation for lang, filling Name, DocumentName and
        /// Id from other listed languages in the same way as readC1Progress. LastModified and
        /// SystemId are returned as 0 and LegEnabled as false.
        /// </summary>
        public static Collection<SafetyAuditTypes.C1LegislationType> readC1Legislation(String lang, String extraWhere = "")
        {
            Collection<SafetyAuditTypes.C1LegislationType> legislations = new Collection<SafetyAuditTypes.C1LegislationType>();

            if (conn.State != System.Data.ConnectionState.Open)
                conn.Open();

            // IFNULL(VersionDate, '0') set's the date for when a date doesn't exist to '0' so it will appear some where in the MaxDate = VersionDate
            // (SELECT MAX(IFNULL(VersionDate, '0')) FROM C1Legislation AS s1 WHERE s1.LegislationId = C1Legislation.LegislationId and s1.LangCode = C1Legislation.LangCode)
            //         = sort out current version (exclude old versions) (the date in '0' will never be in eqiuality with the Max Date, unless it's the only date)

            // get the types that exists for this language, then if another of this LegislationId exists for an earlier language
            // add it with a sort order defined by this languages sort order, so it appears in the same relative position
            // LegislationId should be identical for all languages, name is the only thing that should change
            // DocumentName and Id are defaulted for each language the same way as Name
            string sqlCmd = "SELECT C1Legislation.LegislationId, " +
                            "             MAX(CASE WHEN LangCode=@lang THEN C1Legislation.Name ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || C1Legislation.Name END), " +
                            "             Version, VersionDate, " +
                            "             MAX(CASE WHEN LangCode=@lang THEN C1Legislation.DocumentName ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || C1Legislation.DocumentName END), " +
                            "             MAX(CASE WHEN LangCode=@lang THEN C1Legislation.Id || '' ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || C1Legislation.Id END) " +
                            "  FROM C1Legislation INNER JOIN Languages ON C1Legislation.LangCode = Languages.Code " +
                            "  WHERE Languages.DisplayLang = @lang " +
                            "  AND IFNULL(C1Legislation.VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM C1Legislation AS s1 WHERE s1.LegislationId = C1Legislation.LegislationId and s1.LangCode = C1Legislation.LangCode) ";
            if (extraWhere != "")
                sqlCmd += " AND " + extraWhere;
            // ORDER BY 2 sorts on the aggregated name before Trim, so its leading padding spaces
            // take part in the sort.
            sqlCmd += " GROUP BY C1Legislation.LegislationId " +
                      "  ORDER BY 2";


            SQLiteCommand cmd = sqlCommand(sqlCmd, conn);
            cmd.Parameters.AddWithValue("@lang", lang);
            SQLiteDataReader rData = cmd.ExecuteReader();
            while (rData.Read())
            {
                DateTime versionDate = Globals.MinDate;
                if (rData[3] != DBNull.Value)
                    versionDate = Convert.ToDateTime(rData[3]);
                String documentName = "";
                if (rData[4] != DBNull.Value)
                    documentName = rData[4].ToString().Trim();

                // Id is joined to an empty string in the SQL so the space-padding choice also
                // works on it. The chosen text is trimmed and parsed back to an int, for example "
                // 42" becomes 42.
                legislations.Add(new SafetyAuditTypes.C1LegislationType(Convert.ToInt32(rData.GetString(5).Trim()), 
                                                                            rData.GetInt32(0), lang, 
                                                                            rData.GetInt32(2), 
                                                                            versionDate, 
                                                                            rData.GetString(1).Trim(),
                                                                            0, 0, false, 
                                                                            documentName, null));
            }
            rData.Close();

            return legislations;
        }

        /// <summary>
        /// Returns one row per Version of a single legislation, oldest version number first, with
        /// the name and attached file name chosen by the same language fallback. Id, LastModified
        /// and SystemId are returned as 0 and LegEnabled as false.
        /// </summary>
        public static Collection<SafetyAuditTypes.C1LegislationType> readAllC1LegislationVersions(string legislationId, String lang, String extraWhere = "")
        {
            Collection<SafetyAuditTypes.C1LegislationType> legislations = new Collection<SafetyAuditTypes.C1LegislationType>();

            if (conn.State != System.Data.ConnectionState.Open)
                conn.Open();

            // Unlike the other legislation readers, this query has no current-version filter, so
            // every version is included.
            string sqlCmd = "SELECT C1Legislation.LegislationId, " +
                            "             MAX(CASE WHEN LangCode=@lang THEN C1Legislation.Name ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || C1Legislation.Name END), " +
                            "             Version, VersionDate, " +
                            "  MAX(CASE WHEN LangCode=@lang THEN C1Legislation.AttachedFileName ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || C1Legislation.AttachedFileName END) " +
                            "  FROM C1Legislation INNER JOIN Languages ON C1Legislation.LangCode = Languages.Code " +
                            "  WHERE Languages.DisplayLang = @lang" +
                "     AND C1Legislation.LegislationId = @legislationId";
            if (extraWhere != "")
                sqlCmd += " AND " + extraWhere;
            // Grouping by Version keeps the versions apart; ORDER BY 3 sorts on Version.
            sqlCmd += " GROUP BY C1Legislation.LegislationId, C1Legislation.Version" +
                      "  ORDER BY 3";

            SQLiteCommand cmd = sqlCommand(sqlCmd, conn);
            cmd.Parameters.AddWithValue("@lang", lang);
            cmd.Parameters.AddWithValue("@legislationId", legislationId);
            SQLiteDataReader rData = cmd.ExecuteReader();
            while (rData.Read())
            {
                DateTime versionDate = Globals.MinDate;
                if (rData[3] != DBNull.Value)
                    versionDate = Convert.ToDateTime(rData[3]);

                // Column 4, the attached file name, is passed without Trim, unlike the name.
                legislations.Add(new SafetyAuditTypes.C1LegislationType(0,
                                                                        rData.GetInt32(0), lang,
                                                                        rData.GetInt32(2),
                                                                        versionDate,
                                                                        rData.GetString(1).Trim(), 
                                                                        0, 0, false, 
                                                                        rData.GetString(4), null));
            }
            rData.Close();

            return legislations;
        }

        // insert a default legislation reference
        public static SafetyAuditTypes.RecordUpdateStateType insertC1Legislation(int legislationId, String lang, String name, string documentName, int systemId, 
                                                                                 out int newId, out int lastModified, bool doCommit)
        {
            // newId stays 0 unless the insert succeeds.
            lastModified = EpochNow();
            newId = 0;

            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                if (transaction == null || transaction.Connection == null)
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                checkInsertLanguage(lang);

                // check what the next version number should be
                int version = 0;
                // The next version number is one above the highest for this LegislationId and
                // language, or 0 when none exists. Example: stored versions 0 and 1 give 2.
                SQLiteCommand versionCmd = sqlCommand("SELECT MAX(Version) " +
                                                      "  FROM C1Legislation" +
                                                      "  WHERE LegislationId = " + legislationId.ToString() +
                                                      " AND LangCode = @lang", conn);
                versionCmd.Parameters.AddWithValue("@lang", lang);
                SQLiteDataReader rData = versionCmd.ExecuteReader();
                // MAX returns one NULL row when nothing matches, so the DBNull check keeps version
                // at 0.
                if (rData.Read() && rData[0] != DBNull.Value)
                    version = rData.GetInt32(0) + 1;
                rData.Close();

                // VersionDate is the local time as "yyyy-MM-dd HH:mm:ss". This text orders by
                // time, which the MAX(VersionDate) current-version filters in the readers rely on.
                // A systemId of 0 or less is stored as NULL.
                SQLiteCommand cmd = sqlCommand("INSERT INTO C1Legislation (LegislationId, LangCode, Version, VersionDate, Name, DocumentName, SystemId, LastModified) " +
                                               "  VALUES (" + legislationId.ToString() + ", @lang, " + version.ToString() +
                                                            ", \"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\", \"" + name.Replace("\"", "\"\"") + "\", \"" + documentName.Replace("\"", "\"\"") + "\", " + 
                                                              (systemId > 0 ? systemId.ToString() : "null") + ", " + lastModified.ToString() + ")", conn);
                cmd.Parameters.AddWithValue("@lang", lang);
                if (cmd.ExecuteNonQuery() == 1)
                {
                    // LastInsertRowId is read from conn straight after the insert, before
                    // insertAuditTrail runs any further command.
                    newId = (Int32)conn.LastInsertRowId;
                    insertAuditTrail("Insert Legislation: ID:" + legislationId.ToString() + "  NAME:" + name.Replace("\"", "\"\"") + "  VERSION: " + version.ToString());
                    if (!collectiveTransactionOpen && transaction.Connection != null && doCommit)
                        transaction.Commit();
                    return SafetyAuditTypes.RecordUpdateStateType.Successful;
                }

                if (transaction.Connection != null)
                    transaction.Rollback();
                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
            catch (Exception ex)
            {
                if (transaction.Connection != null) 
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                else
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        // update the latest version of a document with whether it's to be checked in audits
        public static SafetyAuditTypes.RecordUpdateStateType updateC1LegislationEnabled(SafetyAuditTypes.C1LegislationType legislation, out int lastModified, bool doCommit)
        {
            // Does not begin a transaction, but commits or rolls back one that is already open,
            // checking it for null first.
            lastModified = EpochNow();

            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                // LegEnabled is written as the quoted text "1" or "0"; readAllC1Legislation
                // converts it back with Convert.ToInt32.
                String sqlCmd = "UPDATE C1Legislation " +
                                "   SET LegEnabled = \"" + (legislation.LegEnabled ? 1 : 0).ToString() + "\" " +
                                "     , LastModified = " + lastModified.ToString() +
                                " WHERE LegislationId = " + legislation.LegislationId.ToString();
                // No Version is in the WHERE clause. With LangCode set, the caller's LastModified
                // picks out the rows; with LangCode empty, all versions in all languages of this
                // LegislationId are changed.
                if (legislation.LangCode != "")
                    sqlCmd += "   AND LangCode = @langCode " +
                              "   AND LastModified = " + legislation.LastModified.ToString();

                SQLiteCommand cmd = sqlCommand(sqlCmd, conn);
                cmd.Parameters.AddWithValue("@langCode", legislation.LangCode);

                // if the record doesn't exist any more, then another user has updated it
                if (cmd.ExecuteNonQuery() == 0)
                {
                    // A stale stamp rolls back the whole shared transaction before reporting
                    // UpdatedByOtherUser.
                    if (transaction != null && transaction.Connection != null)
                        transaction.Rollback();
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }

                insertAuditTrail("Update Legislation: " + legislation.Name.Replace("\"", "\"\"") + (legislation.LegEnabled ? " Enabled" : " Disabled"));
                // As in the other writers, the commit is left to the caller when doCommit is false
                // or a collective transaction is open.
                if (!collectiveTransactionOpen && transaction != null && transaction.Connection != null && doCommit)
                    transaction.Commit();
                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                if (transaction != null &&  transaction.Connection != null)
                    transaction.Rollback();
                if (ex.Message.Contains("duplicate values"))
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                else
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Returns true when any audit field whose SSFields row has this C1LegislationId exists. It
        /// returns true on error as well, so a failed check blocks rather than allows a change.
        /// </summary>
        public static bool c1LegislationIsUsed(int legislationId)
        {
            bool isUsed = false;

            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                // see if this Type is used on any audits (by any language)
                String tableName = "AuditFields";
                // Under the Custom1 customization, audit fields are read from C1AuditFields
                // instead of AuditFields.
                if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                    tableName = "C1AuditFields";
                SQLiteDataReader rData = sqlCommand("SELECT " + tableName + ".FieldId " +
                                                       "  FROM " + tableName + " INNER JOIN SSFields ON SSFields.FieldId = " + tableName + ".FieldId " +
                                                        "  WHERE C1LegislationId = " + legislationId.ToString(), conn).ExecuteReader();
                // One matching row is enough to mark the legislation as used and set
                // lastErrorMessage.
                if (rData.Read())
                {
                    lastErrorMessage = Utils.AppMessage("C1-20");
                    isUsed = true;
                }
                rData.Close();
                return isUsed;
            }
            catch (Exception ex)
            {
                // Any exception is reported with a general message and counted as used.
                lastErrorMessage = Utils.AppMessage("4");
                return true;
            }
        }
    }
    // C1: methods end
}
