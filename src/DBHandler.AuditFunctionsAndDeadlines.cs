/*
 * Reads and writes audit functions, deadlines and ratings in a SQLite database, where each item is
 * stored as one row per language, keyed by its numeric id plus LangCode. Reads come in two forms:
 * raw table reads that take an optional extra WHERE fragment, and language-resolved reads that
 * join Languages and pick one name per id, preferring the requested language and falling back to
 * others. Writes use an epoch LastModified stamp for optimistic concurrency, so updates and
 * deletes match the stamp the caller read and report UpdatedByOtherUser when no row matches.
 * Inserts first make sure the language row exists, then run inside the shared static transaction,
 * which is committed only when doCommit is set and no collective transaction is open. Each
 * successful insert, update or delete of a function or deadline writes an audit trail entry.
 * Deadline and rating queries use the C1 tables under the Custom1 customization and the plain
 * tables otherwise.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;

namespace SafetyAudit
{
    public partial class DBHandler
    {

        /// <summary>  Method: checkInsertLanguage - check to see if Language has been added to Database and add it if not.
        ///            Required input: string (Language code)
        ///            Returns: SafetyAuditTypes.RecordUpdateStateType
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType checkInsertLanguage(string langCode)
        {
            // Looks for the code first in Globals.AllFileLangs. Only when it is absent there does
            // the method search Globals.AllLangs and insert that entry's code, name and display
            // order. A code found in neither list inserts nothing. The method reports Successful
            // on every path, so callers cannot tell these cases apart, and it does not add the
            // code to AllFileLangs itself.
            bool foundLang = false;
            foreach (SafetyAuditTypes.LanguageType lang in Globals.AllFileLangs)
            {
                if (lang.Code == langCode)
                {
                    foundLang = true;
                    break;
                }
            }
            if (!foundLang)
            {
                foreach (SafetyAuditTypes.LanguageType lang in Globals.AllLangs)
                {
                    if (lang.Code == langCode)
                    {
                        // Only the first matching AllLangs entry is inserted; the break prevents a
                        // second insert if the list holds the code twice.
                        insertLanguage(lang.Code, lang.Name, lang.DisplayOrder);
                        break;
                    }
                }
            }
            return SafetyAuditTypes.RecordUpdateStateType.Successful;
        }

        /// <summary>  Method: readAllAuditFunctions - read from Database
        ///            Required input: string (extra Where clause, can be empty string)
        ///            Returns: Collection of SafetyAuditTypes.AuditFunctionType records
        /// </summary>
        public static Collection<SafetyAuditTypes.AuditFunctionType> readAllAuditFunctions(string extraWhere = "")
        {
            // Returns unresolved language rows: one record per FunctionId and LangCode pair, each
            // with its stored LastModified. Sorting is by FunctionId only, so the rows of one
            // function in different languages have no defined relative order.
            Collection<SafetyAuditTypes.AuditFunctionType> result = new Collection<SafetyAuditTypes.AuditFunctionType>();

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            string cmd = "SELECT FunctionId, LangCode, Name, Auditor, ApprovalHierarchy, LastModified " +
                         "  FROM AuditFunctions ";
            // An empty extraWhere adds no WHERE clause. Any other value becomes the whole
            // condition verbatim, so it must be a complete predicate over AuditFunctions columns.
            if (extraWhere != "")
            {
                cmd += " WHERE " + extraWhere;
            }
            cmd += " ORDER BY FunctionId";

            SQLiteDataReader reader = sqlCommand(cmd, conn).ExecuteReader();
            while (reader.Read())
            {
                // Indexes follow the SELECT list. Column 3 Auditor is read as a bool, column 4
                // ApprovalHierarchy is narrowed to short, and column 5 is the stamp later matched
                // by update and delete. In the default unchecked context the cast wraps: a stored
                // 32768 becomes -32768.
                result.Add(new SafetyAuditTypes.AuditFunctionType(reader.GetInt32(0),
                                                                  reader.GetString(1),
                                                                  reader.GetString(2),
                                                                  reader.GetBoolean(3),
                                                                  (short)reader.GetInt32(4),
                                                                  reader.GetInt32(5))
                          );
            }
            reader.Close();
            return result;
        }

        /// <summary>  Method: readAuditFunctions - read from Database - sorted by display hierarchy
        ///            Required input: string (Language), string (extra Where clause, can be empty string)
        ///            Returns: Collection of SafetyAuditTypes.AuditFunctionType records
        /// </summary>
        public static Collection<SafetyAuditTypes.AuditFunctionType> readAuditFunctions(string lang, string extraWhere = "")
        {
            // Resolves one row per FunctionId for a display language. The join keeps only
            // Languages rows whose DisplayLang equals @lang, and GROUP BY collapses each
            // function's language rows into one.
            Collection<SafetyAuditTypes.AuditFunctionType> result = new Collection<SafetyAuditTypes.AuditFunctionType>();

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            // A name in the requested language is used as is. A name from another language gets
            // Languages.DisplayOrder leading spaces, capped at the fifteen in the literal. When
            // names start with a character that sorts above a space, MAX prefers the unpadded
            // name, and among padded names the one with fewer spaces. Example: for @lang 'en',
            // 'Welder' in 'en' beats '  Schweisser' from a language with DisplayOrder 2. A
            // DisplayOrder of 0 adds no padding, so such a name competes directly with the
            // requested one.
            string cmd = "SELECT AuditFunctions.FunctionId, AuditFunctions.Auditor, AuditFunctions.ApprovalHierarchy, " +
                         " MAX(CASE WHEN LangCode=@lang THEN AuditFunctions.Name " +
                         "          ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || AuditFunctions.Name END) " +
                         " FROM AuditFunctions INNER JOIN Languages ON AuditFunctions.LangCode = Languages.Code " +
                         " WHERE Languages.DisplayLang = @lang ";
            if (extraWhere != "")
            {
                // Here extraWhere is joined with AND to the language filter, so the same fragment
                // works for both read methods, but it may refer to either joined table.
                cmd += " AND " + extraWhere;
            }
            // Auditor and ApprovalHierarchy are grouping keys, so language rows of one function
            // that disagree on them would give separate result rows.
            // updateAuditFunctionAuditorApprovalHierarchy keeps them equal across languages. ORDER
            // BY 3 sorts by ApprovalHierarchy, the third selected column, not by name.
            cmd += " GROUP BY AuditFunctions.FunctionId, AuditFunctions.Auditor, AuditFunctions.ApprovalHierarchy " +
                   " ORDER BY 3";

            SQLiteCommand command = sqlCommand(cmd, conn);
            // One @lang parameter serves both the CASE test and the join filter.
            command.Parameters.AddWithValue("@lang", lang);
            SQLiteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                // Column order differs from the constructor's. The name is column 3, trimmed to
                // drop fallback padding, and Auditor and ApprovalHierarchy are columns 1 and 2.
                // LangCode is set to the requested language even when the name came from another
                // one, and LastModified is 0. A record built here therefore matches no row
                // carrying a real stamp if it is passed to updateAuditFunction or
                // deleteAuditFunction.
                result.Add(new SafetyAuditTypes.AuditFunctionType(reader.GetInt32(0),
                                                                  lang,
                                                                  reader.GetString(3).Trim(),
                                                                  reader.GetBoolean(1),
                                                                  (short)reader.GetInt32(2),
                                                                  0)
                    );
            }
            reader.Close();
            return result;
        }

        /// <summary>  Method: getAuditFunction - read single record from Database
        ///            Required input: string (Language), int, string (extra Where clause, can be empty string)
        ///            Returns: SafetyAuditTypes.AuditFunctionType record
        /// </summary>
        public static SafetyAuditTypes.AuditFunctionType getAuditFunction(string lang, int functionId, string extraWhere = "")
        {
            // Returns null for a negative id without querying, and null when no row matches.
            SafetyAuditTypes.AuditFunctionType result = null;

            if (functionId >= 0)
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // The first branch fetches the row stored exactly in @lang and tags it -1. The
                // second fetches every language row visible for display language @lang, tagged
                // with that language's DisplayOrder. Sorting on the tag puts the exact match first
                // when it exists, otherwise the lowest-ordered fallback. UNION can keep both
                // copies of an exact match because their tags differ.
                string cmd = "SELECT AuditFunctions.FunctionId, AuditFunctions.LangCode, AuditFunctions.Auditor, " +
                             "       AuditFunctions.ApprovalHierarchy, AuditFunctions.Name, AuditFunctions.LastModified, " +
                             "       -1 AS DisplayOrder " +
                             "  FROM AuditFunctions " +
                             " WHERE FunctionId = " + functionId.ToString() +
                             "   AND LangCode = @lang " +
                             "UNION " +
                             "SELECT AuditFunctions.FunctionId, AuditFunctions.LangCode, AuditFunctions.Auditor, " +
                             "       AuditFunctions.ApprovalHierarchy, AuditFunctions.Name, AuditFunctions.LastModified, " +
                             "       DisplayOrder " +
                             "  FROM AuditFunctions INNER JOIN Languages ON AuditFunctions.LangCode = Languages.Code " +
                             " WHERE FunctionId = " + functionId.ToString() +
                             "   AND Languages.DisplayLang = @lang ";
                // The fragment is appended after the second SELECT's WHERE, so it filters only the
                // fallback branch; the exact-language row is returned regardless of it.
                if (extraWhere != "")
                {
                    cmd += " AND " + extraWhere;
                }
                cmd += " ORDER BY DisplayOrder, AuditFunctions.FunctionId";

                SQLiteCommand command = sqlCommand(cmd, conn);
                command.Parameters.AddWithValue("@lang", lang);
                SQLiteDataReader reader = command.ExecuteReader();
                // Only the first row is used. The name is neither padded nor trimmed, and LangCode
                // and LastModified belong to the row actually found, so the result carries a real
                // stamp for updateAuditFunction.
                if (reader.Read())
                {
                    result = new SafetyAuditTypes.AuditFunctionType(reader.GetInt32(0),
                                                                    reader.GetString(1),
                                                                    reader.GetString(4),
                                                                    reader.GetBoolean(2),
                                                                    (short)reader.GetInt32(3),
                                                                    reader.GetInt32(5)
                                                                    );
                }
                reader.Close();
            }
            return result;
        }

        /// <summary>  Method: insertAuditFunction - insert record in Database
        ///            Required input: int, string, string, bool, short, out int (last modified)
        ///                              Note: 'last modified';  bool 'doCommit' - commit now, or do manually later or not at all
        ///            Returns: SafetyAuditTypes.RecordUpdateStateType
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType insertAuditFunction(int functionId, string lang, string name,
                                                                         bool auditor, short approvalHierarchy, out int lastModified, bool doCommit)
        {
            // The stamp is set before the try so the out parameter holds a value on every return,
            // failures included. The same stamp is written to the new row and then to every
            // sibling language row.
            lastModified = EpochNow();
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                // Reuses the shared static transaction while it is still attached to a connection,
                // so several inserts can accumulate in it. A null transaction, or one already
                // ended whose Connection is null, is replaced by a new ReadCommitted transaction.
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }
                // Ensures the Languages row exists before inserting. Its result is ignored, which
                // changes nothing since it always reports Successful.
                checkInsertLanguage(lang);
                SQLiteCommand command = sqlCommand("INSERT INTO AuditFunctions (FunctionId, LangCode, Name, Auditor, ApprovalHierarchy," +
                                                   "                            LastModified) " +
                                                   "       VALUES (" + functionId.ToString() + ", @lang, @name" +
                                                   "               , " + auditor.ToString() + ", " + approvalHierarchy.ToString() +
                                                   "               , " + lastModified.ToString() + ")", conn);
                command.Parameters.AddWithValue("@lang", lang);
                command.Parameters.AddWithValue("@name", name);
                // Any count other than exactly one inserted row rolls back the whole shared
                // transaction, including earlier uncommitted work made through it.
                if (command.ExecuteNonQuery() == 1)
                {
                    insertAuditTrail("Insert Audit Function: " + name.Replace("\"", "\"\""));
                    // Copies Auditor, ApprovalHierarchy and the new stamp onto every language row
                    // of this FunctionId, so all translations agree and share one LastModified.
                    // The result of this call is ignored here.
                    updateAuditFunctionAuditorApprovalHierarchy(functionId, auditor, approvalHierarchy, ref lastModified);
                    // Commits only when the caller asks with doCommit and no collective
                    // transaction is open. Otherwise the insert stays pending in the shared
                    // transaction until whoever owns it commits.
                    if ((!collectiveTransactionOpen) && (transaction.Connection != null) && doCommit)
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
            catch (Exception e)
            {
                // An exception from the insert, the audit trail or the propagation rolls back the
                // shared transaction. A message containing 'duplicate values' maps to
                // RecordAlreadyExists; any other message maps to Unsuccessful.
                if (transaction.Connection != null)
                {
                    transaction.Rollback();
                }
                if (e.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }
        }

        /// <summary>  Method: updateAuditFunction - update record in Database
        ///            Required input: SafetyAuditTypes.AuditFunctionType, out int (last modified)
        ///            Returns: SafetyAuditTypes.RecordUpdateStateType
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType updateAuditFunction(SafetyAuditTypes.AuditFunctionType function, out int lastModified)
        {
            // Optimistic update of one language row: the WHERE requires the caller's LastModified
            // to still be stored, and the row receives the fresh stamp. Unlike the insert, this
            // method neither starts nor commits a transaction.
            lastModified = EpochNow();
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                SQLiteCommand command = sqlCommand("UPDATE AuditFunctions " +
                                                   "   SET Name = @name" +
                                                   "     , Auditor = " + function.Auditor.ToString() +
                                                   "     , ApprovalHierarchy = " + function.ApprovalHierarchy.ToString() +
                                                   "     , LastModified = " + lastModified.ToString() +
                                                   " WHERE FunctionId = " + function.FunctionId.ToString() + "" +
                                                   "   AND LangCode = @langCode " +
                                                   "   AND LastModified = " + function.LastModified.ToString(), conn);
                command.Parameters.AddWithValue("@name", function.Name);
                command.Parameters.AddWithValue("@langCode", function.LangCode);
                // Zero rows means the id and language row is gone or its stamp changed since it
                // was read; both cases report UpdatedByOtherUser. Example: a record read with
                // LastModified 1000, after another save wrote 1005, matches nothing.
                if (command.ExecuteNonQuery() == 0)
                {
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }
                else
                {
                    insertAuditTrail("Update Audit Function: " + function.Name.Replace("\"", "\"\""));
                    // After the name change, the shared fields and the new stamp go to every
                    // language row of the function, and that call's result becomes this method's
                    // result. The out lastModified then equals the stamp stored on all those rows.
                    return updateAuditFunctionAuditorApprovalHierarchy(function.FunctionId, function.Auditor, function.ApprovalHierarchy, ref lastModified);
                }
            }
            catch (Exception e)
            {
                if (e.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }
        }

        /// <summary>  Method: updateAuditFunctionAuditorApprovalHierarchy - update record in Database
        ///            Required input: int (Function ID), bool (Audit Auditor), int (Audit Approval Hierarchy), ref int(Last Modified)
        ///            Returns: SafetyAuditTypes.RecordUpdateStateType
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType updateAuditFunctionAuditorApprovalHierarchy(int functionId, bool auditor,
                                                                                                 int approvalHierarchy, ref int lastModified)
        {
            // Writes Auditor, ApprovalHierarchy and LastModified on every row with this
            // FunctionId, whatever its language, with no stamp check. lastModified is passed by
            // ref but only read. The affected-row count is discarded, so an id with no rows still
            // yields Successful.
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                sqlCommand("UPDATE AuditFunctions " +
                           "   SET Auditor = " + auditor.ToString() +
                           "     , ApprovalHierarchy = " + approvalHierarchy.ToString() +
                           "     , LastModified = " + lastModified.ToString() +
                           " WHERE FunctionId = " + functionId.ToString(), conn).ExecuteNonQuery();
                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
            catch (Exception e)
            {
                if (e.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }
        }

        /// <summary>  Method: auditFunctionIsUsed - check to see if record is used
        ///            Required input: int (Function ID)
        ///            Returns: bool
        /// </summary>
        public static bool auditFunctionIsUsed(int functionId)
        {
            // A function counts as used when any AuditParticipants row references its FunctionId.
            // Only existence matters, so the first row read decides.
            bool result = false;
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                IDataReader reader;
                reader = sqlCommand("SELECT FunctionId " +
                                    "  FROM AuditParticipants " +
                                    " WHERE FunctionId = " + functionId.ToString(), conn).ExecuteReader();
                if (reader.Read())
                {
                    // Sets lastErrorMessage from app message '32' for the caller. When the
                    // function is unused, lastErrorMessage is left as it was.
                    lastErrorMessage = Utils.AppMessage("32");
                    result = true;
                }
                reader.Close();
                return result;
            }
            catch (System.Exception)
            {
                // A failed query is treated as 'used', with message '4', so a delete is blocked
                // rather than carried out when the check cannot run.
                lastErrorMessage = Utils.AppMessage("4");
                return true;
            }
        }

        /// <summary>  Method: deleteAuditFunction - delete record from Database
        ///            Required input: SafetyAuditTypes.AuditFunctionType
        ///            Returns: SafetyAuditTypes.RecordUpdateStateType
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType deleteAuditFunction(SafetyAuditTypes.AuditFunctionType function)
        {
            // lastLang stays true when LangCode is empty or no other language row exists for the
            // id. Only in that case does the usage check apply.
            bool lastLang = true;
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                // With a LangCode, this looks for a row of the same function in another language.
                // Finding one means removing this translation leaves the function in place, so the
                // usage check is skipped.
                if (function.LangCode != "")
                {
                    SQLiteCommand selectCommand = sqlCommand("SELECT FunctionId  " +
                                                             "  FROM AuditFunctions " +
                                                             " WHERE FunctionId = " + function.FunctionId.ToString() +
                                                             " AND LangCode <> @langCode", conn);
                    selectCommand.Parameters.AddWithValue("@langCode", function.LangCode);
                    IDataReader reader;
                    reader = selectCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        lastLang = false;
                    }
                    reader.Close();
                }
                // Example: function 7 exists in 'en' and 'de' and participants reference it.
                // Deleting the 'de' row proceeds, but deleting the remaining 'en' row afterwards
                // returns CannotDelete.
                if (lastLang && auditFunctionIsUsed(function.FunctionId))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.CannotDelete;
                }

                string cmd = "DELETE FROM AuditFunctions " +
                             " WHERE FunctionId = " + function.FunctionId.ToString();
                // An empty LangCode deletes all language rows of the id with no stamp check. With
                // a LangCode, only that row is deleted, and only if its LastModified still
                // matches.
                if (function.LangCode != "")
                {
                    cmd += "   AND LangCode = @langCode " +
                           "   AND LastModified = " + function.LastModified.ToString();
                }
                SQLiteCommand deleteCommand = sqlCommand(cmd, conn);
                if (function.LangCode != "")
                {
                    deleteCommand.Parameters.AddWithValue("@langCode", function.LangCode);
                }
                // Zero deleted rows is reported as UpdatedByOtherUser, which covers both a changed
                // stamp and a row that is already gone.
                if (deleteCommand.ExecuteNonQuery() == 0)
                {
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }
                else
                {
                    insertAuditTrail("Delete Audit Function: " + function.Name.Replace("\"", "\"\""));
                    return SafetyAuditTypes.RecordUpdateStateType.Successful;
                }
            }
            catch (System.Exception)
            {
                // Any exception, including one from the probe or the usage check's caller side,
                // yields Unsuccessful; this method touches no transaction.
                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>  Method: getMaxAuditFunctionId - get the maximum Id in Database
        ///            Required input: none
        ///            Returns: int
        /// </summary>
        public static int getMaxAuditFunctionId()
        {
            // MAX over an empty table returns one NULL row, which the DBNull check turns into 0.
            // Otherwise the result is the largest FunctionId across all languages.
            int result = 0;

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            SQLiteDataReader reader = sqlCommand("SELECT MAX(FunctionId) " +
                                                 "  FROM AuditFunctions", conn).ExecuteReader();
            if (reader.Read() && reader[0] != DBNull.Value)
            {
                result = reader.GetInt32(0);
            }
            reader.Close();

            return result;
        }

        /// <summary>  Method: readAllDeadlines - read from Database
        ///            Required input: string (extra Where clause, can be empty string)
        ///            Returns: Collection of SafetyAuditTypes.DeadlineType records
        /// </summary>
        public static Collection<SafetyAuditTypes.DeadlineType> readAllDeadlines(string extraWhere = "")
        {
            // Reads raw deadline rows from C1Deadlines under Custom1 and from Deadlines otherwise.
            // Every deadline table access in this class chooses the table the same way.
            Collection<SafetyAuditTypes.DeadlineType> result = new Collection<SafetyAuditTypes.DeadlineType>();

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            string cmd = "SELECT DeadlineId, LangCode, Name, DisplayOrder, LastModified " +
                         "  FROM " + (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? " C1Deadlines " : " Deadlines ");
            if (extraWhere != "")
            {
                cmd += " WHERE " + extraWhere;
            }
            // Sorted by DisplayOrder, then DeadlineId. In SQLite, NULL sorts before any number, so
            // deadlines without a DisplayOrder come first.
            cmd += " ORDER BY DisplayOrder, DeadlineId";

            SQLiteDataReader reader = sqlCommand(cmd, conn).ExecuteReader();
            while (reader.Read())
            {
                int displayOrder = 0;
                // A NULL DisplayOrder becomes 0 in the record and is then indistinguishable from a
                // stored 0.
                if (reader[3] != DBNull.Value)
                {
                    displayOrder = reader.GetInt32(3);
                }
                result.Add(new SafetyAuditTypes.DeadlineType(reader.GetInt32(0),
                                                             reader.GetString(1),
                                                             reader.GetString(2),
                                                             displayOrder,
                                                             reader.GetInt32(4))
                          );
            }
            reader.Close();
            return result;
        }

        /// <summary>  Method: readDeadlines - read from Database - sorted by display hierarchy
        ///            Required input: string (Language), string (extra Where clause, can be empty string)
        ///            Returns: Collection of SafetyAuditTypes.DeadlineType records
        /// </summary>
        public static Collection<SafetyAuditTypes.DeadlineType> readDeadlines(string lang, string extraWhere = "")
        {
            Collection<SafetyAuditTypes.DeadlineType> result = new Collection<SafetyAuditTypes.DeadlineType>();
            string dboName = (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? "C1Deadlines" : "Deadlines");

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            // Names are resolved as in readAuditFunctions: other-language names are padded by
            // their language's DisplayOrder and MAX is taken. The third column uses the requested
            // language's own DisplayOrder, or the other rows' DisplayOrder plus 1000000, and MIN
            // prefers the former. Deadlines with no row in @lang therefore sort after those that
            // have one. Example: a deadline stored only in another language with DisplayOrder 5
            // yields 1000005.
            string cmd = "SELECT " + dboName + ".DeadlineId, " +
                         " MAX(CASE WHEN LangCode=@lang THEN " + dboName + ".Name " +
                            "          ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || " + dboName + ".Name END), " +
                         " MIN(CASE WHEN LangCode=@lang THEN " + dboName + ".DisplayOrder " +
                         "          ELSE " + dboName + ".DisplayOrder + 1000000 END) " +
                         " FROM " + dboName + " INNER JOIN Languages ON " + dboName + ".LangCode = Languages.Code " +
                         " WHERE Languages.DisplayLang = @lang ";
            if (extraWhere != "")
            {
                cmd += " AND " + extraWhere;
            }
            // ORDER BY 3, 2 sorts by that computed order, then by the resolved name while it is
            // still padded.
            cmd += " GROUP BY " + dboName + ".DeadlineId " +
                   " ORDER BY 3, 2";

            SQLiteCommand command = sqlCommand(cmd, conn);
            command.Parameters.AddWithValue("@lang", lang);
            SQLiteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                // The computed order is copied into the record unchanged, so a fallback deadline
                // carries 1000000 or more. The value is 0 only when every DisplayOrder of the
                // deadline is NULL, since MIN ignores NULLs and NULL plus 1000000 stays NULL.
                int displayOrder = 0;
                if (reader[2] != DBNull.Value)
                {
                    displayOrder = reader.GetInt32(2);
                }
                // LangCode is set to the requested language and LastModified to 0, whichever row
                // supplied the name.
                result.Add(new SafetyAuditTypes.DeadlineType(reader.GetInt32(0),
                                                             lang,
                                                             reader.GetString(1).Trim(),
                                                             displayOrder,
                                                             0)
                    );
            }
            reader.Close();
            return result;
        }

        /// <summary>  Method: getDeadline - read single record from Database
        ///            Required input: string (Language), int, string (extra Where clause, can be empty string)
        ///            Returns: SafetyAuditTypes.DeadlineType record
        /// </summary>
        public static SafetyAuditTypes.DeadlineType getDeadline(string lang, int deadlineId, string extraWhere = "")
        {
            // Returns null for a negative id or when nothing matches.
            SafetyAuditTypes.DeadlineType result = null;

            if (deadlineId >= 0)
            {
                string dboName = (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? "C1Deadlines" : "Deadlines");
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // Uses the same two-branch UNION as getAuditFunction. The exact-language row gets
                // DispOrder -1, fallbacks get their language's DisplayOrder, ORDER BY 5 sorts on
                // that fifth column, and the first row wins. extraWhere again reaches only the
                // second branch.
                string cmd = "SELECT " + dboName + ".DeadlineId, " + dboName + ".LangCode, " + dboName + ".Name, " +
                             dboName + ".LastModified, -1 AS DispOrder " +
                             "  FROM " + dboName +
                             " WHERE DeadlineId = " + deadlineId.ToString() +
                             "   AND LangCode = @lang " +
                             "UNION " +
                             "SELECT " + dboName + ".DeadlineId, " + dboName + ".LangCode, " + dboName + ".Name, " +
                             dboName + ".LastModified, Languages.DisplayOrder " +
                             "  FROM " + dboName + " INNER JOIN Languages ON " + dboName + ".LangCode = Languages.Code " +
                             " WHERE DeadlineId = " + deadlineId.ToString() +
                             "   AND Languages.DisplayLang = @lang ";
                if (extraWhere != "")
                {
                    cmd += " AND " + extraWhere;
                }
                cmd += " ORDER BY 5";

                SQLiteCommand command = sqlCommand(cmd, conn);
                command.Parameters.AddWithValue("@lang", lang);
                SQLiteDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    // The fourth argument comes from column 4, the DispOrder used for sorting, not
                    // from the deadline's DisplayOrder column. An exact match therefore carries -1
                    // there, and a fallback carries its language's display order. LastModified
                    // comes from column 3.
                    result = new SafetyAuditTypes.DeadlineType(reader.GetInt32(0),
                                                               reader.GetString(1),
                                                               reader.GetString(2),
                                                               reader.GetInt32(4),
                                                               reader.GetInt32(3)
                                                              );
                }
                reader.Close();
            }
            return result;
        }

        /// <summary>  Method: insertDeadline - insert record in Database
        ///            Required input: int, string, string, int, out int (last modified)
        ///                              Note: 'last modified';  bool 'doCommit' - commit now, or do manually later or not at all
        ///            Returns: SafetyAuditTypes.RecordUpdateStateType
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType insertDeadline(int deadlineId, string lang, string name, int displayOrder,
                                                                     out int lastModified, bool doCommit)
        {
            // The stamp is set before the try so the out value exists on every return, and the
            // same stamp is written to the new row.
            lastModified = EpochNow();
            try
            {
                string dboName = (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? "C1Deadlines" : "Deadlines");
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                // Joins or starts the shared transaction exactly as insertAuditFunction does.
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }
                checkInsertLanguage(lang);
                string extraDBFields = "";
                string extraValues = "";
                // A displayOrder of -1 or less leaves DisplayOrder out of the INSERT, so its value
                // comes from the table definition; 0 and above are written. Example: displayOrder
                // 3 gives '(DeadlineId, LangCode, Name, DisplayOrder, LastModified) VALUES (id,
                // @lang, @name, 3, stamp)'.
                if (displayOrder > -1)
                {
                    extraDBFields += ", DisplayOrder";
                    extraValues += ", " + displayOrder.ToString();
                }
                SQLiteCommand command = sqlCommand("INSERT INTO " + dboName + " (DeadlineId, LangCode, Name" + extraDBFields +
                                                   ", LastModified) " +
                                                   "       VALUES (" + deadlineId.ToString() + ", @lang, @name" + extraValues +
                                                   "               , " + lastModified.ToString() + ")", conn);
                command.Parameters.AddWithValue("@lang", lang);
                command.Parameters.AddWithValue("@name", name);
                // Unlike insertAuditFunction, nothing is copied to other language rows, so each
                // translation keeps its own DisplayOrder and stamp. Commit and rollback follow the
                // same doCommit and collective-transaction rules.
                if (command.ExecuteNonQuery() == 1)
                {
                    insertAuditTrail("Insert Deadline: " + name.Replace("\"", "\"\""));
                    if ((!collectiveTransactionOpen) && (transaction.Connection != null) && doCommit)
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
            catch (Exception e)
            {
                // Rolls back the shared transaction on any exception. A 'duplicate values' message
                // maps to RecordAlreadyExists; any other message maps to Unsuccessful.
                if (transaction.Connection != null)
                {
                    transaction.Rollback();
                }
                if (e.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }
        }

        /// <summary>  Method: updateDeadline - update record in Database
        ///            Required input: SafetyAuditTypes.DeadlineType, out int (last modified)
        ///            Returns: SafetyAuditTypes.RecordUpdateStateType
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType updateDeadline(SafetyAuditTypes.DeadlineType deadline, out int lastModified)
        {
            // Builds a partial update: LastModified is always refreshed, Name only when it is
            // non-empty, and DisplayOrder only when it is above -1.
            lastModified = EpochNow();
            try
            {
                string dboName = (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? "C1Deadlines" : "Deadlines");
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                string cmd = "UPDATE " + dboName + " SET LastModified = " + lastModified.ToString();
                if (deadline.Name != "")
                {
                    cmd += ", Name = @name ";
                }
                if (deadline.DisplayOrder > -1)
                {
                    cmd += ", DisplayOrder = " + deadline.DisplayOrder.ToString();
                }
                cmd += " WHERE DeadlineId = " + deadline.DeadlineId.ToString();
                // A non-empty LangCode limits the update to that translation and requires its
                // stamp to match. An empty LangCode updates every language row of the id with no
                // stamp check. Example: empty LangCode, empty Name and DisplayOrder 4 set
                // DisplayOrder 4 and a new stamp on all translations.
                if (deadline.LangCode != "")
                {
                    cmd += " AND LangCode = @langCode" +
                           "  AND LastModified = " + deadline.LastModified.ToString();
                }
                SQLiteCommand command = sqlCommand(cmd, conn);
                // Parameters are added under the same conditions that put @name and @langCode into
                // the text, so the SQL and its bindings stay in step.
                if (deadline.Name != "")
                {
                    command.Parameters.AddWithValue("@name", deadline.Name);
                }
                if (deadline.LangCode != "")
                {
                    command.Parameters.AddWithValue("@langCode", deadline.LangCode);
                }
                // Zero rows is reported as UpdatedByOtherUser. The audit entry uses deadline.Name
                // even when it was empty and left unchanged.
                if (command.ExecuteNonQuery() == 0)
                {
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }
                else
                {
                    insertAuditTrail("Update Deadline: " + deadline.Name.Replace("\"", "\"\""));
                    return SafetyAuditTypes.RecordUpdateStateType.Successful;
                }
            }
            catch (Exception e)
            {
                if (e.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }
        }

        /// <summary>  Method: deadlineIsUsed - check to see if record is used
        ///            Required input: int (Deadline ID)
        ///            Returns: bool
        /// </summary>
        public static bool deadlineIsUsed(int deadlineId)
        {
            // A deadline is used when any row in Ratings, or in C1Ratings under Custom1,
            // references its DeadlineId. A failed query counts as 'used', with message '4', so
            // deletion is blocked.
            bool result = false;
            try
            {
                string dboName = (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? "C1Ratings" : "Ratings");
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                IDataReader reader;
                reader = sqlCommand("SELECT DeadlineId " +
                                    "  FROM " + dboName + " " +
                                    " WHERE DeadlineId = " + deadlineId.ToString(), conn).ExecuteReader();
                if (reader.Read())
                {
                    lastErrorMessage = Utils.AppMessage("37");
                    result = true;
                }
                reader.Close();
                return result;
            }
            catch (System.Exception)
            {
                lastErrorMessage = Utils.AppMessage("4");
                return true;
            }
        }

        /// <summary>  Method: deleteDeadline - delete record from Database
        ///            Required input: SafetyAuditTypes.DeadlineType
        ///            Returns: SafetyAuditTypes.RecordUpdateStateType
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType deleteDeadline(SafetyAuditTypes.DeadlineType deadline)
        {
            // Unlike deleteAuditFunction, there is no empty-LangCode mode here. Both the
            // other-language probe and the DELETE always filter on LangCode, and the DELETE always
            // requires a matching LastModified.
            bool lastLang = true;
            try
            {
                string dboName = (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? "C1Deadlines" : "Deadlines");
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                SQLiteCommand selectCommand = sqlCommand("SELECT DeadlineId " +
                                                         " FROM " + dboName + " " +
                                                         " WHERE DeadlineId = " + deadline.DeadlineId.ToString() +
                                                         " AND LangCode <> @langCode", conn);
                selectCommand.Parameters.AddWithValue("@langCode", deadline.LangCode);
                IDataReader reader;
                reader = selectCommand.ExecuteReader();
                if (reader.Read())
                {
                    lastLang = false;
                }
                reader.Close();
                // The rating check runs only when no other translation remains, so removing one of
                // several translations is allowed even if ratings reference the id.
                if (lastLang && deadlineIsUsed(deadline.DeadlineId))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.CannotDelete;
                }

                SQLiteCommand deleteCommand = sqlCommand("DELETE FROM " + dboName +
                                                         " WHERE DeadlineId = " + deadline.DeadlineId.ToString() +
                                                         " AND LangCode = @langCode" +
                                                         "  AND LastModified = " + deadline.LastModified.ToString(), conn);
                deleteCommand.Parameters.AddWithValue("@langCode", deadline.LangCode);
                // No row deleted means the stamp changed or the row is already gone, reported as
                // UpdatedByOtherUser.
                if (deleteCommand.ExecuteNonQuery() == 0)
                {
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }
                else
                {
                    insertAuditTrail("Delete Deadline: " + deadline.Name.Replace("\"", "\"\""));
                    return SafetyAuditTypes.RecordUpdateStateType.Successful;
                }
            }
            catch (System.Exception)
            {
                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>  Method: getMaxDeadlineId - get the maximum Id in Database
        ///            Required input: none
        ///            Returns: int
        /// </summary>
        public static int getMaxDeadlineId()
        {
            // Returns 0 when the selected deadline table is empty, because MAX then returns NULL.
            // Otherwise it returns the highest DeadlineId across all languages.
            int result = 0;

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            SQLiteDataReader reader = sqlCommand("SELECT MAX(DeadlineId) " +
                                                 "  FROM " + (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? "C1Deadlines" : "Deadlines"), conn).ExecuteReader();
            if (reader.Read() && reader[0] != DBNull.Value)
            {
                result = reader.GetInt32(0);
            }
            reader.Close();

            return result;
        }

        /// <summary>  Method: readAllRatings - read all from Database
        ///            Required input: string (optional extra where clause)
        ///            Returns: Collection of SafetyAuditTypes.RatingType records
        /// </summary>
        public static Collection<SafetyAuditTypes.RatingType> readAllRatings(string extraWhere = "")
        {
            // Reads raw rating rows from C1Ratings under Custom1 or from Ratings otherwise, sorted
            // by DisplayOrder, then RatingId.
            Collection<SafetyAuditTypes.RatingType> result = new Collection<SafetyAuditTypes.RatingType>();

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            // ColorId and Factor are only selected when the schema has them, so their column
            // indexes shift: ColorId is 8 and Factor is 9. Factor is read at 9 when ColorId
            // is also present, else at 8.
            string cmd = "SELECT RatingId, LangCode, Name, Description, DeadlineId, CAR, DisplayOrder, LastModified " +
                         (Globals.Version099OrLater ? ", ColorId " : "" ) +
                         (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? ", Factor " : "" ) +
                         "  FROM " + (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? " C1Ratings " : " Ratings ");
            // extraWhere becomes the whole WHERE condition, as in readAllAuditFunctions.
            if (extraWhere != "")
            {
                cmd += " WHERE " + extraWhere;
            }
            cmd += " ORDER BY DisplayOrder, RatingId";

            SQLiteDataReader reader = sqlCommand(cmd, conn).ExecuteReader();
            while (reader.Read())
            {
                // Constructor arguments are not in column order. After CAR (column 5, read as
                // bool) come ColorId and Factor, each 0 when not selected, and only then
                // DisplayOrder (6) and LastModified (7).
                result.Add(new SafetyAuditTypes.RatingType(reader.GetInt32(0),
                                                           reader.GetString(1),
                                                           reader.GetString(2),
                                                           reader.GetString(3),
                                                           reader.GetInt32(4),
                                                           reader.GetBoolean(5),
                                                           Globals.Version099OrLater ? reader.GetInt32(8) : 0,
                                                           Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? reader.GetInt32(Globals.Version099OrLater ? 9 : 8) : 0,
                                                           reader.GetInt32(6),
                                                           reader.GetInt32(7))
                          );
            }
            reader.Close();
            return result;
        }
    }
}
