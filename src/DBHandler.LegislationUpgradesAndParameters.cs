/*
 * Deletes, reads, imports and attaches documents to C1Legislation rows, applies one-off schema and
 * data upgrades, and reads and writes name/value application parameters, all through the shared
 * static SQLite connection. Most writers follow one pattern: open the connection if it is closed,
 * start a ReadCommitted transaction when none exists or the stored one is finished (its Connection
 * is null), run their SQL, and commit only when no collective transaction is open and the caller
 * passed doCommit. This lets several calls be batched under one outer commit. The legislation
 * writers roll back on an exception and return a RecordUpdateStateType value. The index and
 * SystemId upgrade routines and the parameter writers instead commit whenever a live transaction
 * exists, without checking collectiveTransactionOpen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;
using System.Windows.Forms;
using System.Collections.ObjectModel;

namespace SafetyAudit
{
    public partial class DBHandler
    {
        /// <summary>
        /// Deletes one language row of a legislation, or every row of it when LangCode is empty,
        /// and removes its SSFields only once no other language row would remain. For a
        /// language-specific delete the row must still carry the caller's LastModified value, so a
        /// row changed since it was read is left alone and UpdatedByOtherUser is returned.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType deleteC1Legislation(SafetyAuditTypes.C1LegislationType legislation, bool doCommit)
        {
            try
            {
                if (conn.State != ConnectionState.Open) { conn.Open(); }
                if (transaction == null || transaction.Connection == null) { transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted); }
                bool otherLangExists = false;
                // Example: LegislationId 7 has "en" and "el" rows. Deleting "en" finds the "el"
                // row, so otherLangExists becomes true and the shared SSFields stay in place for
                // "el".
                if (legislation.LangCode != "")
                {
                    SQLiteCommand cmd1 = sqlCommand("SELECT 1 " +
                                                    "  FROM C1Legislation " +
                                                    " WHERE LegislationId = " + legislation.LegislationId.ToString() +
                                                    "   AND LangCode <> @langCode", conn);
                    cmd1.Parameters.AddWithValue("@langCode", legislation.LangCode);
                    SQLiteDataReader rdr1 = cmd1.ExecuteReader();
                    otherLangExists = rdr1.Read();
                    rdr1.Close();
                }
                // SSFields rows hang off the LegislationId, not a language row, so they go only
                // when the whole legislation is deleted or the last language is removed. This runs
                // before the legislation delete; if that delete then matches nothing, the rollback
                // below restores these rows too.
                if (legislation.LangCode == "" || !otherLangExists)
                {
                    sqlCommand("DELETE FROM SSFields " +
                               " WHERE C1LegislationId = " + legislation.LegislationId.ToString(), conn).ExecuteNonQuery();
                }
                string sqlStatement = 
                    "DELETE FROM C1Legislation " +
                        " WHERE LegislationId = " + legislation.LegislationId.ToString();
                        // The LastModified filter is the optimistic concurrency check. With an
                        // empty LangCode it is skipped and every row with this LegislationId is
                        // removed.
                        if (legislation.LangCode != "")
                        {
                            sqlStatement = sqlStatement + "   AND LangCode = @langCode " +
                                                          "   AND LastModified = " + legislation.LastModified.ToString();
                        }
                SQLiteCommand cmd = sqlCommand(sqlStatement, conn);
                if (legislation.LangCode != "")
                {
                    cmd.Parameters.AddWithValue("@langCode", legislation.LangCode);
                }
                // Zero affected rows means the language row was deleted, or its LastModified
                // changed since it was read, or, with an empty LangCode, that no row existed. The
                // whole transaction, including the SSFields delete, is rolled back.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null) { transaction.Rollback(); }
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }

                insertAuditTrail("Delete Legislation: " + legislation.LegislationId.ToString());

                // The commit is left to the caller when a collective transaction is open or
                // doCommit is false; the audit-trail row written above then stays pending together
                // with the delete.
                if (!collectiveTransactionOpen && transaction.Connection != null && doCommit) { transaction.Commit(); }

                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception)
            {
                // A database error rolls back everything pending in the shared transaction,
                // including earlier calls that did not commit, and reports Unsuccessful.
                if (transaction.Connection != null) { transaction.Rollback(); }

                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Returns the highest LegislationId in C1Legislation, or 0 when the table is empty because
        /// MAX yields NULL there. importC1LegislationFromXlsm adds 1 to this to number a new
        /// legislation, so an empty table gives LegislationId 1. It reads through the shared
        /// connection and so also sees rows the current transaction has not yet committed.
        /// </summary>
        public static int getMaxC1LegislationId()
        {
            int maxC1LegislationId = 0;

            if (conn.State != ConnectionState.Open) { conn.Open(); }

            SQLiteDataReader rdr = sqlCommand("SELECT MAX(LegislationId) " +
                                               "  FROM C1Legislation", conn).ExecuteReader();
            if (rdr.Read())
            {
                if (rdr[0] != DBNull.Value)
                {
                    maxC1LegislationId = rdr.GetInt32(0);
                }
            }

            rdr.Close();

            return maxC1LegislationId;
        }

        /// <summary>
        /// Loads the single C1Legislation row whose primary key Id equals id, together with its
        /// stored document bytes, in a collection of zero or one element. The collection is empty
        /// when the database is not connected, when id is zero or negative, or when no row matches;
        /// indexing element 0 of it then throws.
        /// </summary>
        public static Collection<SafetyAuditTypes.C1LegislationType>
            readC1LegislationDocument(int id)
        {
            Collection<SafetyAuditTypes.C1LegislationType> legislations =
                      new Collection<SafetyAuditTypes.C1LegislationType>();

            if (!isConnectedToDB()) { return legislations; }

            if (conn.State != ConnectionState.Open) { conn.Open(); }

            string sqlStatement = "";

            if (id > 0)
            {
                sqlStatement = "SELECT Id, LegislationId, LangCode, Version, VersionDate, Name, LastModified, DocumentName, SystemId, LegEnabled " +
                                 "  FROM C1Legislation " +
                                " WHERE Id = " + id.ToString();
            }
            else
            {
                return legislations;
            }

            SQLiteDataReader rdr = sqlCommand(sqlStatement, conn).ExecuteReader();

            // The query filters on the primary key, so at most one row is read, hence if rather
            // than while.
            if (rdr.Read())
            {
                byte[] file = null;
                // The blob is fetched by a second query on the same connection while the reader is
                // still open. A NULL DocumentFile leaves file null.
                sqlStatement = "SELECT DocumentFile " +
                                 "  FROM C1Legislation " +
                                " WHERE Id = " + rdr.GetInt32(0).ToString();
                object fileObject = sqlCommand(sqlStatement, conn).ExecuteScalar();
                if (fileObject != null && fileObject.GetType() != typeof(DBNull))
                {
                    file = (byte[])fileObject;
                }
                // NULL columns fall back to defaults: VersionDate to Globals.MinDate, SystemId to
                // 0 and LegEnabled to true. A stored LegEnabled of 0 gives false and any other
                // number gives true.
                DateTime versionDate = Globals.MinDate;
                if (rdr[4] != DBNull.Value)
                {
                    versionDate = Convert.ToDateTime(rdr[4]);
                }

                int systemId = 0;
                if (rdr[8] != DBNull.Value)
                {
                    systemId = Convert.ToInt32(rdr[8]);
                }

                bool isEnabled = true;
                if (rdr[9] != DBNull.Value)
                {
                    isEnabled = (Convert.ToInt32(rdr[9]) == 0) ? false : true;
                }
                // Double quotes in Name and DocumentName are doubled, so a name stored as Act "A"
                // comes back as Act ""A"". The constructor takes DocumentName and the file after
                // SystemId and Enabled, unlike the column order of the SELECT.
                legislations.Add(new SafetyAuditTypes.C1LegislationType(
                    rdr.GetInt32(0),    // Id
                    rdr.GetInt32(1),    // LegislationId
                    rdr.GetString(2),   // LangCode
                    rdr.GetInt32(3),    // Version
                    versionDate,        // Version Date
                    rdr.GetString(5).Replace("\"", "\"\""),    // Name
                    rdr.GetInt32(6),    // LastModified
                    systemId,           // SystemId
                    isEnabled,          // Enabled
                    rdr.GetString(7).Replace("\"", "\"\""),    // Document Name
                    file));             // Document
            }

            rdr.Close();

            return legislations;
        }

        /// <summary>
        /// Writes the attached file name and bytes into the C1Legislation row with the
        /// legislation's Id and records an audit entry. An empty AttachedFileName clears the
        /// document by storing NULL in DocumentFile and an empty DocumentName.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType updateLegislationDocument(
            SafetyAuditTypes.C1LegislationType legislation, bool doCommit)
        {
            EpochNow();
            try
            {
                if (conn.State != ConnectionState.Open) { conn.Open(); }
                if (transaction == null || transaction.Connection == null) { transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted); }

                // The file name is embedded between double quotes with its inner quotes doubled,
                // e.g. a"b becomes "a""b". The bytes travel as the @file parameter.
                string sqlStatement = "UPDATE C1Legislation " +
                                         " SET DocumentName = \"" + legislation.AttachedFileName.Replace("\"", "\"\"") + "\" , " +
                                       " DocumentFile = " + (legislation.AttachedFileName != "" ? " @file " : " null ") +
                                      " WHERE Id = " + legislation.Id.ToString();

                SQLiteCommand cmd = sqlCommand(sqlStatement, conn);

                // @file is bound only when AttachedFile is set. When the name is empty, the
                // statement uses null and needs no parameter.
                if (legislation.AttachedFile != null)
                {
                    cmd.Parameters.Add("@file", DbType.Binary).Value = legislation.AttachedFile;
                }

                // The affected row count is not checked, so an Id with no row still returns
                // Successful.
                cmd.ExecuteNonQuery();

                insertAuditTrail("Update Legislation Document " +
                    legislation.AttachedFileName.Replace("\"", "\"\"") +
                    " for Legislation " + legislation.Name);

                if (!collectiveTransactionOpen && transaction.Connection != null && doCommit) { transaction.Commit(); }

                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                if (transaction.Connection != null) { transaction.Rollback(); }

                // After the rollback, a message containing "duplicate values" is reported as
                // RecordAlreadyExists; any other failure returns Unsuccessful.
                if (ex.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }

                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Copies the DocumentFile bytes of the C1Legislation row with Id id onto the row with Id
        /// targetId. The target's DocumentName is not touched, and fileName only decides whether
        /// the target gets the bytes or NULL. No audit entry is written here.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType copyLegislationDocument(
            int id, int targetId, string fileName, bool doCommit)
        {
            EpochNow();
            try
            {
                if (conn.State != ConnectionState.Open) { conn.Open(); }
                if (transaction == null || transaction.Connection == null) { transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted); }

                // first read the Legislation Document to make a copy of it
                Collection<SafetyAuditTypes.C1LegislationType> legislations = readC1LegislationDocument(id);

                // next update the Legislation Document under the target Legislation
                string sqlStatement = "UPDATE C1Legislation " +
                                         " SET DocumentFile = " + (fileName != "" ? " @file " : " null ") +
                                      " WHERE Id = " + targetId.ToString();

                SQLiteCommand cmd = sqlCommand(sqlStatement, conn);

                // readC1LegislationDocument returns an empty collection when id matches no row or
                // is not positive. Indexing element 0 then throws, which the catch below turns
                // into a rollback and Unsuccessful.
                if (legislations[0].AttachedFile != null)
                {
                    cmd.Parameters.Add("@file", DbType.Binary).Value = legislations[0].AttachedFile;
                }

                cmd.ExecuteNonQuery();

                if (!collectiveTransactionOpen && transaction.Connection != null && doCommit) { transaction.Commit(); }

                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception ex)
            {
                if (transaction.Connection != null) { transaction.Rollback(); }

                if (ex.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }

                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Creates or refreshes the legislation identified by the external importId in language
        /// lang, returning the affected row Id in newId and the EpochNow stamp in lastModified. The
        /// newest matching row decides the action. A different name inserts a new row under the
        /// same LegislationId. An equal name with a different display order or a disabled flag
        /// updates DisplayOrder and re-enables the row in place. No row at all inserts a new
        /// legislation numbered one above the current maximum.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType importC1LegislationFromXlsm(
            int importId, string lang, string name, int displayOrder, out int newId,
            out int lastModified, bool doCommit)
        {
            // lastModified is set before the try, so the caller receives the stamp even when the
            // import fails. The same value is written to LastModified of an inserted row.
            lastModified = EpochNow();
            newId = 0;
            try
            {
                if (conn.State != ConnectionState.Open) { conn.Open(); }
                if (transaction == null || transaction.Connection == null) { transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted); }

                checkInsertLanguage(lang);

                int legislationIdDB = 0;
                string nameDB = "";
                int orderDB = 0;
                bool enabledDB = true;
                int idDB = 0;

                bool legislationExists = false;
                bool isInsert = false;
                bool isUpdate = false;

                // Ordering by VersionDate descending makes the first row read the newest version
                // for this SystemId and language; older versions play no part in the decision.
                SQLiteCommand cmdRead = sqlCommand("SELECT LegislationId, Name, LastModified, " +
                                                  "       DisplayOrder, LegEnabled, Id " +
                                                  "  FROM C1Legislation " +
                " WHERE SystemId = " + importId.ToString() + " AND LangCode = @lang " +
                                                  " ORDER BY VersionDate desc", conn);
                cmdRead.Parameters.AddWithValue("@lang", lang);
                SQLiteDataReader rdr = cmdRead.ExecuteReader();
                if (rdr.Read())
                {
                    legislationExists = true;
                    if (rdr[0] != DBNull.Value)
                    {
                        legislationIdDB = rdr.GetInt32(0);
                    }

                    if (rdr[1] != DBNull.Value)
                    {
                        nameDB = rdr.GetString(1);
                    }

                    if (rdr[2] != DBNull.Value)
                    {
                        rdr.GetInt32(2);
                    }
                    if (rdr[3] != DBNull.Value)
                    {
                        orderDB = rdr.GetInt32(3);
                    }
                    if (rdr[4] != DBNull.Value)
                    {
                        enabledDB = rdr.GetInt32(4) == 0 ? false : true;
                    }
                    if (rdr[5] != DBNull.Value)
                    {
                        idDB = rdr.GetInt32(5);
                    }
                }
                rdr.Close();

                if (legislationExists)
                {
                    // Example: the newest row has Name "A", DisplayOrder 3 and LegEnabled 1.
                    // Importing "A" with order 5 sets only isInsert and takes the in-place update.
                    // Importing "B" with any order sets isUpdate and inserts a new row. Importing
                    // "A" with order 3 sets neither, and nothing is written.
                    if (nameDB != name)
                    {
                        isUpdate = true;
                    }

                    if (orderDB != displayOrder || !enabledDB)
                    {
                        isInsert = true;
                    }

                    // With isInsert set and isUpdate clear, the existing row is updated in place,
                    // not inserted. When the name also changed, isUpdate takes precedence and a
                    // new row is inserted below instead.
                    if (!isUpdate && isInsert)
                    {
                        newId = idDB;
                        // Exactly one row must change; any other count rolls back and returns
                        // Unsuccessful.
                        if (sqlCommand("UPDATE C1Legislation " +
                            "  SET DisplayOrder = " + displayOrder.ToString() + "   , LegEnabled = 1 " +
                            " WHERE Id = " + idDB.ToString(), conn).ExecuteNonQuery() == 1)
                        {
                            insertAuditTrail("Update Legislation: ID:" + legislationIdDB.ToString() +
                                    "  NAME:" + name.Replace("\"", "\"\"") +
                                    "  ORDER: " + displayOrder.ToString() + "  ENABLED");

                            if (!collectiveTransactionOpen && transaction.Connection != null && doCommit) { transaction.Commit(); }
                            return SafetyAuditTypes.RecordUpdateStateType.Successful;
                        }
                        else
                        {
                            if (transaction.Connection != null) { transaction.Rollback(); }
                            return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                        }
                    }
                }

                if (!legislationExists || isUpdate)
                {
                    // A name change keeps the existing LegislationId, so the new row joins the
                    // same legislation with a newer VersionDate. A first import takes the next
                    // free number, e.g. 13 when the highest LegislationId is 12.
                    int legislationId = isUpdate ? legislationIdDB : getMaxC1LegislationId() + 1;
                    // New rows get Version 0, the current local time as VersionDate in yyyy-MM-dd
                    // HH:mm:ss form, an empty DocumentName and LegEnabled 1. The name is
                    // double-quoted with inner quotes doubled, while lang goes in as a parameter.
                    SQLiteCommand cmdInsert = sqlCommand("INSERT INTO C1Legislation (LegislationId,LangCode,Version,VersionDate,Name,DocumentName,LastModified,SystemId,DisplayOrder,LegEnabled) " +
                        " VALUES (" + legislationId.ToString() + ", @lang, 0, \"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\", \"" +
                                    name.Replace("\"", "\"\"") + "\", \"\", " +
                                    lastModified.ToString() + ", " +
                                    importId.ToString() + ", " +
                                    displayOrder.ToString() + ", 1)", conn);
                    cmdInsert.Parameters.AddWithValue("@lang", lang);
                    if (cmdInsert.ExecuteNonQuery() == 1)
                    {
                        // LastInsertRowId on this connection gives the rowid of the row just
                        // inserted, which is returned as newId.
                        newId = (int)conn.LastInsertRowId;
                        insertAuditTrail("Import Legislation: ID:" + legislationId.ToString() +
                                    "  NAME:" + name.Replace("\"", "\"\""));

                        if (!collectiveTransactionOpen && transaction.Connection != null && doCommit) { transaction.Commit(); }
                        return SafetyAuditTypes.RecordUpdateStateType.Successful;
                    }
                    else
                    {
                        if (transaction.Connection != null) { transaction.Rollback(); }
                        return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                    }
                }
            }
            catch (Exception ex)
            {
                if (transaction.Connection != null) { transaction.Rollback(); }

                if (ex.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }

                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }

            // Reached only when the newest row already matches name, display order and enabled
            // state. No statement was run, newId stays 0, and the transaction is left open rather
            // than committed.
            return SafetyAuditTypes.RecordUpdateStateType.Successful;
        }

        /// <summary>
        /// Ensures that tableName exists and has columnName, probing each with a one-row SELECT and
        /// treating any exception as absence. A missing table is created with just this column, and
        /// a missing column is added with ALTER TABLE. In either case an index named indexName is
        /// created on the column when one is given. Returns true when something was created and
        /// false when both already existed. An error in the CREATE or ALTER itself is not caught
        /// and reaches the caller.
        /// </summary>
        public static bool CheckAddTableColumn(string tableName, string columnName, string attributes, string indexName = "", bool doCommit = true)
        {
            try
            {
                if (conn.State != ConnectionState.Open) { conn.Open(); }
                if (transaction == null || transaction.Connection == null) { transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted); }

                // Only whether this throws matters: any failure of the probe, whatever its cause,
                // leads to the CREATE TABLE below.
                sqlCommand("SELECT * " +
                           " FROM " + tableName + " LIMIt 1", conn).ExecuteReader().Close();
            }
            catch (Exception)
            {
                // attributes is appended verbatim after the column name. For example, tableName
                // Notes, columnName Text and attributes TEXT NOT NULL give CREATE TABLE Notes
                // (Text TEXT NOT NULL).
                string sqlStatement = "CREATE TABLE " + tableName +
                                " (" + columnName + " " + attributes + ")";
                if (indexName != "")
                {
                    // Both statements are sent as one command text and run in sequence.
                    sqlStatement = sqlStatement + "; CREATE INDEX " + indexName + " ON " + tableName + " (" + columnName + ");";
                }

                sqlCommand(sqlStatement, conn).ExecuteNonQuery();

                if (!collectiveTransactionOpen && transaction.Connection != null && doCommit) { transaction.Commit(); }
                return true;
            }

            try
            {
                if (conn.State != ConnectionState.Open) { conn.Open(); }
                if (transaction == null || transaction.Connection == null) { transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted); }

                // The table exists, so a failure here is taken to mean the column is missing.
                sqlCommand("SELECT " + columnName + " FROM " + tableName + " LIMIt 1", conn).ExecuteReader().Close();
            }
            catch (Exception)
            {
                string sqlStatement = "ALTER TABLE " + tableName +
                                " ADD " + columnName + " " + attributes;
                if (indexName != "")
                {
                    sqlStatement = sqlStatement + "; CREATE INDEX " + indexName + " ON " + tableName + " (" + columnName + ");";
                }

                sqlCommand(sqlStatement, conn).ExecuteNonQuery();

                if (!collectiveTransactionOpen && transaction.Connection != null && doCommit) { transaction.Commit(); }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes every row of tableName without dropping the table. Any exception is swallowed:
        /// nothing is rolled back and the caller gets no indication of failure.
        /// </summary>
        public static void TruncateTable(string tableName, bool doCommit)
        {
            try
            {
                if (conn.State != ConnectionState.Open) { conn.Open(); }
                if (transaction == null || transaction.Connection == null) { transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted); }

                sqlCommand("DELETE FROM " + tableName, conn).ExecuteNonQuery();

                if (!collectiveTransactionOpen && transaction.Connection != null && doCommit) { transaction.Commit(); }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// One-off data upgrade that links C1AuditFieldsLang and AuditFieldAttachments rows to
        /// C1AuditFields by Id and replaces an index on C1AuditFieldsLang. All three statements
        /// share one transaction. A failure in any of them, for example UIdxC1AuditFieldsLang no
        /// longer existing on a second run, rolls back the whole upgrade, and the error is
        /// swallowed.
        /// </summary>
        public static void c1PopulateAuditFieldId()
        {
            try
            {
                if (conn.State != ConnectionState.Open) { conn.Open(); }
                if (transaction == null || transaction.Connection == null) { transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted); }

                // For each row, the correlated subquery picks the C1AuditFields row with the same
                // AuditId, SectionId, SubsectionId and FieldId and the highest Version; e.g.
                // matching versions 1 and 3 give the Id of version 3. A row with no match gets
                // NULL.
                sqlCommand("UPDATE C1AuditFieldsLang " +
                           "   SET AuditFieldId = (SELECT Id " +
                           "                         FROM C1AuditFields " +
                           "                        WHERE C1AuditFields.AuditId = C1AuditFieldsLang.AuditId " +
                           "                          AND C1AuditFields.SectionId = C1AuditFieldsLang.SectionId " +
                           "                          AND C1AuditFields.SubsectionId = C1AuditFieldsLang.SubsectionId " +
                           "                          AND C1AuditFields.FieldId = C1AuditFieldsLang.FieldId " +
                           "                        ORDER BY C1AuditFields.Version DESC " +
                           "                        LIMIT 1)", conn).ExecuteNonQuery();

                // UIdxC1AuditFieldsLang is dropped and a plain CREATE INDEX over AuditId,
                // SectionId, SubsectionId, FieldId, LangCode and Version takes its place. DROP
                // INDEX fails if the index is already gone.
                sqlCommand("DROP INDEX UIdxC1AuditFieldsLang;" +
                           "CREATE INDEX IdxC1AuditFieldsLang ON C1AuditFieldsLang (AuditId, SectionId, SubsectionId, FieldId, LangCode, Version);", conn).ExecuteNonQuery();

                sqlCommand("UPDATE AuditFieldAttachments " +
                           "   SET AuditFieldId = (SELECT Id " +
                           "                         FROM C1AuditFields " +
                           "                        WHERE C1AuditFields.AuditId = AuditFieldAttachments.AuditId " +
                           "                          AND C1AuditFields.SectionId = AuditFieldAttachments.SectionId " +
                           "                          AND C1AuditFields.SubsectionId = AuditFieldAttachments.SubsectionId " +
                           "                          AND C1AuditFields.FieldId = AuditFieldAttachments.FieldId " +
                           "                        ORDER BY C1AuditFields.Version DESC " +
                           "                        LIMIT 1)", conn).ExecuteNonQuery();

                // Commits even when a collective transaction is open, so any pending work from
                // earlier calls is committed with it.
                if (transaction != null && transaction.Connection != null) { transaction.Commit(); }

            }
            catch (Exception)
            {
                if (transaction.Connection != null) { transaction.Rollback(); }
            }
        }

        /// <summary>
        /// Replaces UIdxAuditFieldsLang on AuditFieldsLang with a plain index IdxAuditFieldsLang
        /// over AuditId, SectionId, SubsectionId, FieldId, LangCode and Version. Both statements
        /// run in one command within the shared transaction. If the drop fails, for instance
        /// because the index is already gone, the transaction is rolled back and the error is
        /// swallowed.
        /// </summary>
        public static void AlterAuditFieldsLang()
        {
            try
            {
                if (conn.State != ConnectionState.Open) { conn.Open(); }
                if (transaction == null || transaction.Connection == null) { transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted); }

                sqlCommand("DROP INDEX UIdxAuditFieldsLang;" +
                           "CREATE INDEX IdxAuditFieldsLang ON AuditFieldsLang (AuditId, SectionId, SubsectionId, FieldId, LangCode, Version);", conn).ExecuteNonQuery();

                if (transaction != null && transaction.Connection != null) { transaction.Commit(); }

            }
            catch (Exception)
            {
                if (transaction.Connection != null) { transaction.Rollback(); }
            }
        }
        /// <summary>
        /// One-off data upgrade that assigns SystemId values to legislations and C1SystemId values
        /// to their SSFields while they are still unset (NULL or "0"). Two cases are checked
        /// independently. When the row with LegislationId 1 has a fixed name, every legislation
        /// with LegislationId up to 50 and its fields are numbered from their own ids. When a
        /// legislation whose name starts with ISO 45001 is found, it gets SystemId 10000 and its
        /// fields consecutive numbers from 10001.
        /// </summary>
        public static void PopulateC1LegislationSystemId()
        {
            try
            {
                if (conn.State != ConnectionState.Open) { conn.Open(); }
                if (transaction == null || transaction.Connection == null) { transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted); }

                bool isLnd = false;
                bool isIso45001 = false;
                int iso45001_leg_id = 0;

                SQLiteDataReader rdr = sqlCommand("SELECT Name, SystemId " +
                                                  "  FROM C1Legislation " +
                                                  " WHERE LegislationId = 1", conn).ExecuteReader();
                if (rdr.Read())
                {
                    // The name is compared exactly, and the flag is set only when SystemId is NULL
                    // or reads as "0", so a database already numbered is left unchanged.
                    if (rdr.GetString(0) == "Υ.Α. 16440/93")
                    {
                        if ((rdr[1] == DBNull.Value || rdr.GetString(1) == "0"))
                        {
                            isLnd = true;
                        }
                    }
                }
                rdr.Close();

                SQLiteDataReader rdr2 = sqlCommand("SELECT LegislationId, SystemId " +
                                                  "  FROM C1Legislation " +
                                                  " WHERE Name LIKE 'ISO 45001%'", conn).ExecuteReader();
                // Only the first row matching the LIKE pattern is examined, and its SystemId must
                // also still be unset.
                if (rdr2.Read())
                {
                    if (rdr2[1] == DBNull.Value || rdr2.GetString(1) == "0")
                    {
                        iso45001_leg_id = Convert.ToInt32(rdr2[0]);
                        isIso45001 = true;
                    }
                }
                rdr2.Close();

                if (isLnd)
                {
                    // Both updates reuse existing numbers: SystemId copies LegislationId and
                    // C1SystemId copies FieldId, limited to legislations numbered 50 or lower.
                    sqlCommand("UPDATE C1Legislation " +
                                  "   SET SystemId = LegislationId " +
                                  " WHERE LegislationId <= 50", conn).ExecuteNonQuery();
                    sqlCommand("UPDATE SSFields " +
                                  "   SET C1SystemId = FieldId " +
                                  " WHERE C1LegislationId <= 50", conn).ExecuteNonQuery();
                }
                if (isIso45001)
                {
                    sqlCommand("UPDATE C1Legislation " +
                                  "   SET SystemId = 10000 " +
                                  " WHERE LegislationId = " + iso45001_leg_id.ToString(), conn).ExecuteNonQuery();
                    SQLiteDataReader rdr3 = sqlCommand("SELECT Id " +
                                                       "  FROM SSFields " +
                                                       " WHERE C1LegislationId = " + iso45001_leg_id.ToString() +
                                                       " ORDER BY Id", conn).ExecuteReader();
                    // Fields are numbered in Id order; e.g. fields with Ids 40, 41 and 45 receive
                    // C1SystemId 10001, 10002 and 10003. Each UPDATE runs on the same connection
                    // while rdr3 is still reading.
                    int fldCounter = 10001;
                    while (rdr3.Read())
                    {
                        sqlCommand("UPDATE SSFields " +
                                      "   SET C1SystemId = " + fldCounter.ToString() +
                                      " WHERE Id = " + Convert.ToInt32(rdr3[0]).ToString(), conn).ExecuteNonQuery();
                        fldCounter++;
                    }
                    rdr3.Close();
                }

                // Commits regardless of collectiveTransactionOpen. Any exception rolls everything
                // back and is swallowed.
                if (transaction != null && transaction.Connection != null) { transaction.Commit(); }
            }
            catch (Exception)
            {
                if (transaction.Connection != null) { transaction.Rollback(); }
            }
        }

        /// <summary>
        /// Returns every ApplicationParameters row as "ParamId=ParamValue", e.g. ParamId Theme with
        /// value Dark gives "Theme=Dark"; an '=' inside a value is not escaped. An empty table
        /// yields an empty list, and the query has no ORDER BY.
        /// </summary>
        public static List<string> readApplicationParameters()
        {
            List<string> apps = new List<string>();

            if (conn.State != ConnectionState.Open) { conn.Open(); }

            SQLiteDataReader rdr = sqlCommand("SELECT ParamId, ParamValue " +
                                              "  FROM ApplicationParameters ", conn).ExecuteReader();

            while (rdr.Read())
            {
                apps.Add(rdr.GetString(0) + "=" + rdr.GetString(1));
            }

            rdr.Close();

            return apps;
        }

        /// <summary>
        /// Returns the ParamValue stored for paramId, or an empty string when no row exists. A
        /// missing parameter and one stored as an empty string therefore look the same to the
        /// caller.
        /// </summary>
        public static string readApplicationParameter(string paramId)
        {
            string param = "";

            if (conn.State != ConnectionState.Open) { conn.Open(); }

            SQLiteCommand cmd = sqlCommand("SELECT ParamValue " +
                                              "  FROM ApplicationParameters " +
                                              " WHERE ParamId = @paramId ", conn);
            cmd.Parameters.AddWithValue("@paramId", paramId);
            SQLiteDataReader rdr = cmd.ExecuteReader();

            if (rdr.Read())
            {
                param = rdr.GetString(0);
            }

            rdr.Close();

            return param;
        }

        /// <summary>
        /// Inserts one parameter row. The INSERT has no column list, so paramId fills the table's
        /// first column and paramValue its second. On any error, such as a constraint violation,
        /// the transaction is rolled back and the error swallowed.
        /// </summary>
        public static void InsertApplicationParameters(string paramId, string paramValue)
        {
            try
            {
                if (conn.State != ConnectionState.Open) { conn.Open(); }
                if (transaction == null || transaction.Connection == null) { transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted); }

                SQLiteCommand cmd = sqlCommand(" INSERT INTO ApplicationParameters " +
                           " VALUES (@paramId, " +
                                    "@paramValue)", conn);
                cmd.Parameters.AddWithValue("@paramId", paramId);
                cmd.Parameters.AddWithValue("@paramValue", paramValue);
                cmd.ExecuteNonQuery();

                // Commits the shared transaction whenever it is live, without checking
                // collectiveTransactionOpen.
                if (transaction != null && transaction.Connection != null) { transaction.Commit(); }

            }
            catch (Exception)
            {
                if (transaction.Connection != null) { transaction.Rollback(); }
            }
        }

        /// <summary>
        /// Stores paramValue under paramId as an upsert: it updates the existing row, and falls
        /// back to InsertApplicationParameters when no row matched.
        /// </summary>
        public static void UpdateApplicationParameters(string paramId, string paramValue)
        {
            try
            {
                if (conn.State != ConnectionState.Open) { conn.Open(); }
                if (transaction == null || transaction.Connection == null) { transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted); }

                SQLiteCommand cmd = sqlCommand(" UPDATE ApplicationParameters " +
                           "    SET ParamValue = @paramValue " +
                           "  WHERE ParamID = @paramId", conn);
                cmd.Parameters.AddWithValue("@paramValue", paramValue);
                cmd.Parameters.AddWithValue("@paramId", paramId);
                // Zero affected rows means paramId is not stored yet, and the insert then performs
                // its own commit, so only the update path commits here. ParamID and ParamId name
                // the same column because SQLite column names are case-insensitive.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    InsertApplicationParameters(paramId, paramValue);
                }
                else
                {
                    if (transaction != null && transaction.Connection != null) { transaction.Commit(); }
                }

            }
            catch (Exception)
            {
                if (transaction.Connection != null) { transaction.Rollback(); }
            }
        }

        /// <summary>
        /// Lists the progress history of one audit field in Id order. Each entry is built from its
        /// Id, the given auditFieldId, the date passed through handleDateItem and the ProgressId.
        /// Returns an empty collection when the field has no history, and reads without starting a
        /// transaction.
        /// </summary>
        public static Collection<SafetyAuditTypes.C1AuditFieldProgressHistoryType>
                    readC1AuditFieldsProgressHistory(int auditFieldId)
        {
            Collection<SafetyAuditTypes.C1AuditFieldProgressHistoryType> progressHistory =
                      new Collection<SafetyAuditTypes.C1AuditFieldProgressHistoryType>();

            if (conn.State != ConnectionState.Open) { conn.Open(); }

            SQLiteDataReader rdr = sqlCommand(
                                  "SELECT Id, ProgressDate, ProgressId " +
                                  "  FROM C1AuditFieldsProgressHistory " +
                                  " WHERE AuditFieldId = " + auditFieldId.ToString() +
                                  " ORDER BY Id", conn).ExecuteReader();
            while (rdr.Read())
            {
                DateTime progressDate = handleDateItem(rdr[1], true);
                progressHistory.Add(new SafetyAuditTypes.C1AuditFieldProgressHistoryType(
                    Convert.ToInt32(rdr[0]),    // Id
                    auditFieldId,
                    progressDate,
                    Convert.ToInt32(rdr[2])     // ProgressId
                    ));
            }

            rdr.Close();

            return progressHistory;
        }
    }
}
