/*
 * Gives the rest of the program static access to one SQLite database: opening and closing it,
 * building a new file, and reading and writing language-dependent text, labels, settings,
 * passwords, the audit trail and the company structure. All methods share one connection and one
 * transaction held in static fields, and sqlCommand attaches that transaction to new commands
 * while it is still live. Write methods open a transaction if none is live and commit it
 * themselves unless a collective transaction was begun; in that case the caller ends the batch
 * with the collective commit or rollback. Updates match the LastModified epoch value read earlier
 * and report UpdatedByOtherUser when no row matches. connectToDB must run first, since most
 * methods use the stored connection without a null check.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data.SQLite;
using System.Data;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using SafetyAudit.Properties;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
	public partial class DBHandler
	{
        /// <summary>
        /// Full connection string for the open database, set by connectToDB from the connectString
        /// prefix plus the absolute file path.
        /// </summary>
        public static string connectionString;

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC, truncated to Int32 and used as the
        /// LastModified stamp. For example, one day after the epoch gives 86400.
        /// </summary>
        static int EpochNow()
        {
            DateTime now = DateTime.UtcNow;
            TimeSpan span = (now - new DateTime(1970, 1, 1));
            return (Int32)span.TotalSeconds;
        }
        /// <summary>
        /// Falls back to application message "4" when no specific error text has been stored, for
        /// example by deleteLabels.
        /// </summary>
        public static string getLastErrorMessage()
        {
            if (lastErrorMessage == "")
            {
                return Utils.AppMessage("4");
            }
            return lastErrorMessage;
        }

        /// <summary>
        /// Opens the database file and probes it with a query on the Languages table. The probe's
        /// Read result is ignored, so an empty Languages table still counts as success; only an
        /// error such as a missing table makes this return false. The connection stays assigned and
        /// open in that case.
        /// </summary>
        public static bool connectToDB(string dbFileName)
        {
            SQLiteCommand command1;

            // Resolving to an absolute path makes a relative file name depend on the current
            // directory only at connect time.
            string db = Path.GetFullPath(dbFileName);
            connectionString = connectString + db;              // build connection string
            conn = new SQLiteConnection(connectionString, true);

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            try
            {
                string command = "SELECT 1   FROM Languages ";

                // A transaction left over from an earlier connection is disposed and replaced by
                // one on the new connection, so later commands never bind to a transaction of a
                // closed connection.
                if (transaction != null)
                {
                    transaction.Dispose();
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }
                command1 = new SQLiteCommand(command, conn, transaction);
                SQLiteDataReader reader = command1.ExecuteReader();

                reader.Read();
                reader.Close();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Closes the connection and clears the pools so that no pooled handle keeps the file open.
        /// conn is nulled only when it was not already closed. isConnectedToDB relies on that null.
        /// If conn is already null, the State access throws and the catch returns false.
        /// </summary>
        public static bool disconnectFromDB()
        {
            try
            {
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                    SQLiteConnection.ClearAllPools();
                    conn = null;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Starts a batch in which single-record writers skip their own commit. The flag is set
        /// only once, so a nested call does nothing. An existing live transaction is reused rather
        /// than replaced.
        /// </summary>
        public static void beginCollectiveTransaction()
        {
            if (!collectiveTransactionOpen)
            {
                collectiveTransactionOpen = true;
                // Throughout this class, a transaction whose Connection is null is treated as
                // already finished. This is how a committed or rolled-back transaction is
                // recognised when the field itself was not cleared.
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }
            }
        }
        /// <summary>
        /// Ends a batch. Unlike commitTransaction, it leaves the field set. The finished
        /// transaction is then detected through its null Connection, and the next writer begins a
        /// new one.
        /// </summary>
        public static void commitCollectiveTransaction()
        {
            if (transaction != null && transaction.Connection != null)
            {
                transaction.Commit();
            }
            collectiveTransactionOpen = false;
        }
        public static void rollbackCollectiveTransaction()
        {
            if (transaction != null && transaction.Connection != null)
            {
                transaction.Rollback();
            }
            collectiveTransactionOpen = false;
        }
        /// <summary>
        /// Commits and clears the shared transaction. Single-record writers call this when no
        /// collective batch is open. It also resets the collective flag in every case.
        /// </summary>
        public static void commitTransaction()
        {
            if (transaction != null && transaction.Connection != null)
            {
                transaction.Commit();
                transaction = null;
            }
            collectiveTransactionOpen = false;
        }
        /// <summary>
        /// Rolls back and clears the shared transaction, and resets the collective flag, so a
        /// failed write also ends any batch that was open.
        /// </summary>
        public static void rollbackTransaction()
        {
            if (transaction != null && transaction.Connection != null)
            {
                transaction.Rollback();
                transaction = null;
            }
            collectiveTransactionOpen = false;
        }
        public static bool isConnectedToDB()
        {
            return conn != null;
        }
        /// <summary>
        /// Every command built here joins the live transaction, so reads see uncommitted writes
        /// from the same batch. Audit rows are committed or rolled back together with the change
        /// they describe.
        /// </summary>
        private static SQLiteCommand sqlCommand(string sSql, SQLiteConnection conn)
        {  
            // returns an SQLiteCommand object that is linked to the current transaction, if any

            if (transaction == null || transaction.Connection == null)
            {
                return (new SQLiteCommand(sSql, conn));
            }
            else return (new SQLiteCommand(sSql, conn, transaction));
        }

        /// <summary>
        /// Builds a new database file. It connects, detects the schema version, then inserts each
        /// known language with display order 1, 2, 3 and so on. It then writes the settings and a
        /// root Contract node. Finally it removes the question sections that were not chosen. Any
        /// failed step returns false, and an exception is shown in a message box.
        /// </summary>
        public static bool CreateDB(string dbFileName, string currentLang, SettingsType settings,
            bool includeLegislation = true, bool includeISO45001 = false)
        {
            try
            {
                if (connectToDB(dbFileName))
                {
                    // Must run before updateSettings, because the Recommendations column is
                    // included only when Globals.Version099OrLater is set.
                    VersionIs099OrLater();
                    int langOrder = 0;
                    int lastModified;
                    foreach (LanguageType lang in Globals.AllLangs)
                    {
                        langOrder++;
                        if (insertLanguage(lang.Code, lang.Name, langOrder) != RecordUpdateStateType.Successful)
                        {
                            return false;
                        }
                    }
                    // On a fresh file the settings row does not exist yet, so updateSettings takes
                    // its insert path and the incoming LastModified is not used for matching.
                    lastModified = 0;
                    if (updateSettings(settings, out lastModified) != RecordUpdateStateType.Successful)
                    {
                        return false;
                    }
                    // The root node takes the next free id, parent -1 and the contract name as its
                    // text in the current language.
                    if (insertCompanyNode(
                        new StructureNodeType(getMaxNodeId() + 1, currentLang, settings.ContractName, "", "", "", "", -1, StructureLevelType.Contract, 0),
                        out lastModified) != RecordUpdateStateType.Successful)
                    {
                        return false;
                    }

                    /* Remove legislation, if any */
                    if (Globals.productCustomization == ProductCustomizationType.Custom1)
                    {
                        /* Custom product type */
                        string sql = "DELETE FROM SSFields";
                        if (transaction == null || transaction.Connection == null)
                        {
                            transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                        }
                        sqlCommand(sql, conn).ExecuteNonQuery();
                        SQLiteDataReader reader = sqlCommand("SELECT Id, Citation FROM SSFields ORDER BY SectionId, SubsectionId, FieldId", conn).ExecuteReader();
                        int fieldId = 31;
                        while (reader.Read())
                        {
                            string art = reader[1].ToString().Replace("Art.", "").Trim();
                            if (art.IndexOf(".") > -1) //remove subsection citation
                            {
                                art = art.Substring(0, art.IndexOf("."));
                            }
                            sql = "UPDATE SSFields "
                                + "   SET FieldId = " + fieldId.ToString()
                                + "     , Citation = @citation"
                                + " WHERE Id = " + reader[0].ToString();
                            SQLiteCommand updateCommand = sqlCommand(sql, conn);
                            updateCommand.Parameters.AddWithValue("@citation", art);
                            updateCommand.ExecuteNonQuery();
                            fieldId++;
                        }
                        reader.Close();
                    }
                    else if (!(includeLegislation & includeISO45001))
                    {
                        // Reached when not both content groups are wanted. Legislation only
                        // deletes sections above 13. ISO 45001 only deletes sections below 14.
                        // Neither leaves the filter empty, so all rows of the three tables are
                        // removed.
                        if (transaction == null || transaction.Connection == null)
                        {
                            transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                        }
                        string filter = "";
                        if (includeLegislation && !includeISO45001)
                        {
                            filter = " WHERE SectionId > 13";
                        }
                        else if (!includeLegislation & includeISO45001)
                        {
                            filter = " WHERE SectionId < 14";
                        }
                        // The field rows are removed first, then subsections, then sections, with
                        // the same section filter on each table.
                        sqlCommand("DELETE FROM SSFields" + filter, conn).ExecuteNonQuery();
                        sqlCommand("DELETE FROM Subsections" + filter, conn).ExecuteNonQuery();
                        sqlCommand("DELETE FROM Sections" + filter, conn).ExecuteNonQuery();
                        // Kept ISO sections are renumbered down by ten in every table, so for
                        // example section 14 becomes section 4 and the numbering stays consistent
                        // across fields, subsections and sections.
                        if (!includeLegislation & includeISO45001)
                        {
                            sqlCommand("UPDATE SSFields SET SectionId = SectionId - 10", conn).ExecuteNonQuery();
                            sqlCommand("UPDATE Subsections SET SectionId = SectionId - 10", conn).ExecuteNonQuery();
                            sqlCommand("UPDATE Sections SET SectionId = SectionId - 10", conn).ExecuteNonQuery();
                        }
                        // This commit ends the transaction begun above but does not clear the
                        // field, so later writers detect it through its null Connection.
                        transaction.Commit();
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }
        private static string[] getTextByLang(string lang, string tableName, string[] fieldNames, string whereClause)
		{
            string[] fieldValues = new string[fieldNames.Length];

            string command = "SELECT ";

            // For fields {"Name","Country"} and table T this builds "SELECT T.Name,T.Country",
            // with a comma between columns but none after the last.
            for (int i = 0; i < fieldNames.Length; i++)
            {
                command += tableName + "." + fieldNames[i];
                if (i < fieldNames.Length - 1)
                {
                    command += ",";
                }
            }

            command += "  FROM " + tableName + " INNER JOIN Languages" +
                             "                              ON " + tableName + ".LangCode = Languages.Code ";

            string cond = " WHERE Languages.DisplayLang = @lang";      // 1st preference, current lang
            cond += "  AND Languages.Visible = 1";
            cond +=
                " " +
                " AND " + whereClause +
                " ORDER BY CASE WHEN Languages.Code = @lang" +
                " THEN 0 ELSE 1 END, Languages.DisplayOrder ";           // table lang (displaylang or file lang)

            SQLiteCommand sqlComm = sqlCommand(command + cond, conn);
            sqlComm.Parameters.AddWithValue("@lang", lang);
            if (transaction != null && transaction.Connection != null)
            {
                sqlComm.Transaction = transaction;
            }
            SQLiteDataReader reader = sqlComm.ExecuteReader();

            if (reader.Read())
            {
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    fieldValues[i] = reader[i].ToString();
                }
            }
            else
            {           /* try file lang first */
                reader.Close();
                cond = " WHERE Languages.DisplayLang = @lang";      // 2nd preference, file lang
                cond += "  AND Languages.Visible = 1";
                cond +=
                    " " +
                    " AND " + whereClause +
                    " ORDER BY CASE WHEN Languages.Code = @lang" +
                    " THEN 0 ELSE 1 END, Languages.DisplayOrder ";           // table lang (displaylang or file lang)

                // Same query text, but @lang is bound to the first file language, so its rows and
                // display order decide the result.
                SQLiteCommand fileLangComm = sqlCommand(command + cond, conn);
                fileLangComm.Parameters.AddWithValue("@lang", Globals.AllFileLangs[0].Code);
                reader = fileLangComm.ExecuteReader();
                if (reader.Read())
                {
                    for (int i = 0; i < fieldNames.Length; i++)
                    {
                        fieldValues[i] = reader[i].ToString();
                    }
                }
            }
            reader.Close();

            return fieldValues;
        }
        /// <summary>
        /// Detects the schema version by selecting the Recommendations column. A failing query sets
        /// the flag false. When no connection exists, the method returns without touching the flag,
        /// so it keeps its previous value.
        /// </summary>
        public static void VersionIs099OrLater()
        {
            if (!isConnectedToDB())
            {
                return;
            }
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            try
            {
                SQLiteDataReader reader;
                reader = sqlCommand("SELECT Recommendations "
                    + " FROM Settings ", conn).ExecuteReader();

                Globals.Version099OrLater = true;
                reader.Close();
            }
            catch
            {
                Globals.Version099OrLater = false;
            }
        }
        /// <summary>
        /// Turns a stored or imported date value into a DateTime. DBNull and text that matches no
        /// format give Globals.MinDate. Without appendTime, everything from the first space on is
        /// dropped before parsing. With appendTime, each format must be followed by " HH:mm:ss".
        /// </summary>
        private static DateTime handleDateItem(object item, bool appendTime = false)
        {
            /* this procedure is necessary to handle dates imported from an Excel field, 
             * where one might get dates in different formats depending on system date setting,
             * e.g.: dd/MM/yyyy, dd/M/yyyy, d/M/yyyy, MM/dd/yyyy, M/d/yyyy
             * The date stored in the database is always in yyyy-MM-dd format. */

            DateTime dt = Globals.MinDate;

            if (item != System.DBNull.Value)
            {
                string dateOnly = item.ToString(); 
                if (!appendTime)
                {   // remove time if any
                    int separator = item.ToString().IndexOf(" ");
                    dateOnly = (separator > -1 ? item.ToString().Substring(0, separator) : item.ToString());
                }
                /* convert string text to a DateTime variable and create a query filter to get only meetings for the selected date */
                foreach (string format in new string[] { "yyyy-MM-dd", "dd/MM/yyyy", "d/M/yyyy", "MM/dd/yyyy", "M/d/yyyy" })
                {
                    try
                    {
                        dt = DateTime.ParseExact(dateOnly, format + 
                            (appendTime ? " HH:mm:ss" : ""), 
                            System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    break;      /* exit for loop if parse has been succesful */
                }
            }
            return dt;
        }
        /// <summary>
        /// Writes one audit row stamped with SQLite's local time and joins the live transaction, if
        /// any. Any exception is swallowed, so a failed audit write never stops the caller's
        /// operation.
        /// </summary>
        public static void insertAuditTrail(string description)
        {
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                string descr = description;
                // A 250-character description is stored as its first 200 characters.
                if (descr.Length > 200)
                {               // truncate to max 200 chars
                    descr = descr.Substring(0, 200);
                }

                SQLiteCommand auditCommand = sqlCommand("INSERT INTO AuditTrail (ActionDateTime, Description) " +
                    "VALUES (strftime('%Y-%m-%d %H:%M:%S', datetime('now','localtime')), " +
                    "@description)", conn);
                auditCommand.Parameters.AddWithValue("@description", descr);
                auditCommand.ExecuteNonQuery();
            }
            catch (Exception)
            {
                /* nothing */
            }
        }
        /// <summary>
        /// Returns the newest entries first, at most numRows of them. A count below 1 returns an
        /// empty collection without touching the database.
        /// </summary>
        public static Collection<AuditTrailType> readAuditTrail(int numRows)
        {
            Collection<AuditTrailType> cAuditTrail = new Collection<AuditTrailType>();

            if (numRows < 1)
            {
                return cAuditTrail;
            }

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            SQLiteCommand command = sqlCommand(
                "SELECT ActionDateTime, Description " +
                "  FROM AuditTrail " +
                " ORDER BY ActionDateTime DESC " +
                " LIMIT " + numRows.ToString(), conn);
            SQLiteDataReader reader = command.ExecuteReader();

            while (reader.Read())
            {
                cAuditTrail.Add(new AuditTrailType(
                    reader.GetDateTime(0), reader.GetString(1)));
            }
            reader.Close();

            return cAuditTrail;
        }
        /// <summary>
        /// Deletes the whole audit trail and, by default, writes one entry recording the clear, so
        /// the log is not left empty. It commits only when no collective batch is open. On failure
        /// it rolls back the live transaction, which may include earlier uncommitted batch writes.
        /// </summary>
        public static RecordUpdateStateType clearAuditTrail(bool insertClearAuditRec = true)
        {
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                string sql = "DELETE FROM AuditTrail";

                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                sqlCommand(sql, conn).ExecuteNonQuery();
                if (insertClearAuditRec)
                {
                    insertAuditTrail("Clear user actions log");
                }

                if (!collectiveTransactionOpen &&
                    transaction != null && transaction.Connection != null)
                {
                    transaction.Commit();
                }
                return RecordUpdateStateType.Successful;
            }
            catch (Exception)
            {
                if (transaction != null && transaction.Connection != null)
                {
                    transaction.Rollback();
                }
                return RecordUpdateStateType.Unsuccessful;
            }
        }
        /// <summary>
        /// Returns labels ordered by category, then code. An empty lang means all languages, and a
        /// non-empty where text is appended as a raw condition. A transaction is started if none is
        /// live and is left open after the read.
        /// </summary>
        public static Collection<LabelType> readLabels(string lang = "", string where = "")
        {
            Collection<LabelType> cLabels = new Collection<LabelType>();

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            if (transaction == null || transaction.Connection == null)
            {
                transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
            }

            string command =
                "SELECT Id, LangCode, LabelCode, LabelCateg, LabelDescr, LastModified, OrigLabelDescr " +
                "  FROM Labels ";
            if (lang != "")
            {
                command += " WHERE LangCode = @lang ";
            }
            // With lang "xx" and where "LabelCateg='A'" the clause becomes "WHERE LangCode = @lang
            // AND LabelCateg='A'". Without lang, the where text opens the clause itself.
            if (where != "")
            {
                command += (lang == "" ? " WHERE " : " AND ") + where + " ";
            }
            command += " ORDER BY LabelCateg, LabelCode";


            SQLiteCommand labelsCommand = new SQLiteCommand(command, conn, transaction);
            if (lang != "")
            {
                labelsCommand.Parameters.AddWithValue("@lang", lang);
            }
            SQLiteDataReader reader = labelsCommand.ExecuteReader();

            while (reader.Read())
            {
                // Columns 0 and 5 go through Convert.ToInt32 because SQLite returns integer
                // columns as 64-bit values.
                cLabels.Add(new LabelType(
                    Convert.ToInt32(reader[0]),
                    reader.GetString(1), reader.GetString(2), 
                    reader.GetString(3), reader.GetString(4),
                    Convert.ToInt32(reader[5]), reader.GetString(6)));

            }
            reader.Close();

            return cLabels;
        }
        /// <summary>
        /// Inserts one label stamped with the current epoch time. The same description is written
        /// both as LabelDescr and as OrigLabelDescr, so the first text stays available after later
        /// edits. It commits through commitTransaction unless a collective batch is open.
        /// </summary>
        public static RecordUpdateStateType insertLabel(LabelType label)
        {
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                string sql =
                    " INSERT INTO Labels (LangCode, LabelCode, LabelCateg, LabelDescr, LastModified, OrigLabelDescr) " +
                    " VALUES (@langCode, @labelCode, @labelCateg, " +
                    "@labelDescr, " + EpochNow().ToString() + ", " +
                    "@labelDescr)";

                SQLiteCommand insertCommand = new SQLiteCommand(sql, conn, transaction);
                insertCommand.Parameters.AddWithValue("@langCode", label.LangCode);
                insertCommand.Parameters.AddWithValue("@labelCode", label.LabelCode);
                insertCommand.Parameters.AddWithValue("@labelCateg", label.LabelCateg);
                insertCommand.Parameters.AddWithValue("@labelDescr", label.LabelDescription.ToString());
                insertCommand.ExecuteNonQuery();
                if (!collectiveTransactionOpen && transaction != null && transaction.Connection != null)
                {
                    commitTransaction();
                }
                return RecordUpdateStateType.Successful;
            }
            catch (Exception)
            {
                if (transaction != null && transaction.Connection != null)
                {
                    rollbackTransaction();
                }
                return RecordUpdateStateType.Successful;
            }
        }
        /// <summary>
        /// Saves a new description only if the row still carries the LastModified value the caller
        /// read. For example, a label read at 1000 and meanwhile saved by someone else at 1050
        /// matches no row and yields UpdatedByOtherUser. The command uses the transaction field
        /// directly and does not commit.
        /// </summary>
        public static RecordUpdateStateType updateLabel(LabelType label)
        {
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                SQLiteCommand command = new SQLiteCommand(
                    "UPDATE Labels " +
                    "   SET LabelDescr = @labelDescr" +
                    "     , LastModified = " + EpochNow().ToString() +
                    " WHERE LangCode = @langCode " +
                    "   AND LabelCode = @labelCode " +
                    "   AND LabelCateg = @labelCateg " +
                    "   AND LastModified = " + label.LastModified.ToString(), conn, transaction);
                command.Parameters.AddWithValue("@labelDescr", label.LabelDescription);
                command.Parameters.AddWithValue("@langCode", label.LangCode);
                command.Parameters.AddWithValue("@labelCode", label.LabelCode);
                command.Parameters.AddWithValue("@labelCateg", label.LabelCateg);
                int result = command.ExecuteNonQuery();
                if (result == 0)
                {
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }
                else
                {
                    insertAuditTrail("Update Label: " + label.LabelDescription);
                    return RecordUpdateStateType.Successful;
                }
            }
            catch (Exception ex)
            {
                // Errors are classified by message text: one containing "duplicate values" maps to
                // RecordAlreadyExists, and anything else maps to Unsuccessful.
                if (ex.Message.Contains("duplicate values"))
                {
                    return RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return RecordUpdateStateType.Unsuccessful;
                }
            }
        }
        /// <summary>
        /// Deletes labels using the same filter rules as readLabels. With both arguments empty,
        /// every label is removed. A failure stores a message for getLastErrorMessage. It neither
        /// starts nor commits a transaction.
        /// </summary>
        public static RecordUpdateStateType deleteLabels(string langCode = "", string where = "")
        {
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                string sql = "DELETE FROM Labels ";
                if (langCode != "")
                {
                    sql += " WHERE LangCode = @langCode ";
                }
                if (where != "")
                {
                    sql += (langCode == "" ? " WHERE " : " AND ") + where + " ";
                }
                SQLiteCommand command = new SQLiteCommand(sql, conn, transaction);
                if (langCode != "")
                {
                    command.Parameters.AddWithValue("@langCode", langCode);
                }
                command.ExecuteNonQuery();
                insertAuditTrail("Delete Label: " + langCode);
                return RecordUpdateStateType.Successful;
            }
            catch (Exception)
            {
                lastErrorMessage = string.Format("Label {0} cannot be deleted", langCode);
                return RecordUpdateStateType.Unsuccessful;
            }
        }
        /// <summary>
        /// Returns null when not connected. Otherwise only the first row of the union is used: the
        /// settings row in the given language if it exists, else the row of another language
        /// displayed in it, with the lowest DisplayOrder first.
        /// </summary>
        public static SettingsType readSettings(string lang)
        {
            SettingsType settings = null;

            if (!isConnectedToDB())
            {
                return settings;
            }
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            /* Read settings row for current language file, then 
            * use current display lang for other lang rows. 
            * Order by first row, then display order of table lang */
			/* Avoid show duplicate rows, when opening a file in a lang that has 
			 * already a row with data
			 * Those duplicated row creates a problem showing images */
            SQLiteCommand settingsCommand = sqlCommand(
                "SELECT 1 as Sort, 0 as DisplayOrder, Settings.LangCode, Settings.LegislationLang, " +
                " Settings.OwnerTitle, Settings.ContractName, " +
                 (Globals.Version099OrLater ? "Settings.Recommendations, " : "") +
                " Settings.LastModified " +
                " FROM Settings " +
                " WHERE Settings.LangCode = @lang" +
                " UNION SELECT 2, Languages.DisplayOrder, Settings.LangCode, Settings.LegislationLang, " +
                " Settings.OwnerTitle, " +
                " Settings.ContractName, " +
                (Globals.Version099OrLater ? "Settings.Recommendations, " : "") +
                " Settings.LastModified " +
                " FROM Settings INNER JOIN Languages " +
                " ON Settings.LangCode = Languages.Code " +
                " WHERE Settings.LangCode <> @lang AND Languages.DisplayLang = @lang" +
                " ORDER BY 1, 2", conn);
            settingsCommand.Parameters.AddWithValue("@lang", lang);
            SQLiteDataReader reader = settingsCommand.ExecuteReader();

            // With the Recommendations column present, LastModified is at index 7. Without it,
            // LastModified is at index 6 and Recommendations defaults to true.
            if (reader.Read())
            {
                settings = new SettingsType(reader.GetString(2), reader.GetString(3),
                    reader.GetString(4), reader.GetString(5), "", "", 
                    (Globals.Version099OrLater ? Convert.ToBoolean(reader[6]) : true), 
                    null, Convert.ToInt32(reader[(Globals.Version099OrLater ? 7 : 6)]));

            }
            reader.Close();
            // The logo is read by the LangCode of the row actually chosen, which can differ from
            // lang when a fallback row was used. The stored bytes are wrapped in a MemoryStream.
            SQLiteCommand logoCommand = sqlCommand("SELECT logo "
                + " FROM Settings "
                + " WHERE LangCode = @langCode", conn);
            logoCommand.Parameters.AddWithValue("@langCode", settings.LangCode);
            object ImageData = logoCommand.ExecuteScalar();                /* Read image */
            if (ImageData != null && ImageData.GetType() != typeof(DBNull))
            {
                byte[] imageBuffer = (byte[])ImageData;
                settings.ImageStream = new MemoryStream(imageBuffer);
            }
            return settings;
        }
        /// <summary>
        /// Inserts or updates the settings row for settings.LangCode. lastModified is set to the
        /// new stamp before any work, so the caller receives it even when the write fails. An
        /// update must match the caller's LastModified, and no match rolls back and reports
        /// UpdatedByOtherUser. Success is audited and committed unless a collective batch is open.
        /// </summary>
        public static RecordUpdateStateType updateSettings(SettingsType settings, out int lastModified)
        {
            lastModified = EpochNow();

            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                SQLiteCommand countCommand = sqlCommand
                    ("SELECT COUNT(*) FROM Settings WHERE LangCode=@langCode", conn);
                countCommand.Parameters.AddWithValue("@langCode", settings.LangCode);
                int counter = Convert.ToInt32(countCommand.ExecuteScalar());
                string sql = "";
                string adminPasswd = "";
                string passwd = "";

                if (counter > 0)
                {    // row found, update
                    sql = "UPDATE Settings SET LegislationLang = " +
                        "@legislationLang, " +
                        "OwnerTitle = @ownerTitle, " +
                        "ContractName = @contractName" +
                        (Globals.Version099OrLater ? ", Recommendations = " + settings.Recommendations.ToString() : "") +
                        ", LastModified = " + lastModified.ToString();
                    if (settings.Logo != null)
                    {
                        sql += ", Logo = @file ";
                    }
                    else
                    {
                        sql += ", Logo = null ";
                    }
                    sql += " WHERE LangCode = @langCode" +
                        "    AND LastModified = " + settings.LastModified.ToString();
                }
                else
                {                     // nothing found, insert
                    // Ensures the language row exists before a settings row refers to it.
                    checkInsertLanguage(settings.LangCode);
                    sql = "INSERT INTO Settings (LangCode, LegislationLang,  " +
                        " OwnerTitle, ContractName, " +
                        " AdminPasswd, Passwd, " +
                        (Globals.Version099OrLater ? " Recommendations, " : "") +
                        " LastModified, Logo) " +
                        " VALUES (" +
                        "@langCode, " +
                        "@legislationLang, " +
                        " @ownerTitle, " +
                        " @contractName, ";
                    // A new language row gets the caller's passwords, or otherwise copies the
                    // current ones through getPassword, so all rows keep the same credentials.
                    if (settings.AdminPasswd != "")
                    {
                        adminPasswd = settings.AdminPasswd;
                        passwd = settings.Passwd;
                    }
                    else
                    {
                        adminPasswd = getPassword(true);
                        passwd = getPassword(false);
                    }
                    sql += "@adminPasswd, @passwd, ";
                    if (Globals.Version099OrLater)
                    {
                        sql += settings.Recommendations.ToString() + ", ";
                    }
                    sql += lastModified.ToString() + ", ";
                    if (settings.Logo != null)
                    {
                        sql += "@file) ";
                    }
                    else
                    {
                        sql += "null) ";
                    }
                }

                SQLiteCommand command = sqlCommand(sql, conn);
                command.Parameters.AddWithValue("@langCode", settings.LangCode);
                command.Parameters.AddWithValue("@legislationLang", settings.LegislationLang);
                command.Parameters.AddWithValue("@ownerTitle", settings.OwnerTitle);
                command.Parameters.AddWithValue("@contractName", settings.ContractName);
                if (counter <= 0)
                {
                    command.Parameters.AddWithValue("@adminPasswd", adminPasswd);
                    command.Parameters.AddWithValue("@passwd", passwd);
                }
                // The logo is re-encoded as JPEG into a binary parameter, and the source object is
                // disposed once encoded.
                if (settings.Logo != null)
                {
                    /* Create a memory buffer with image's data */
                    Bitmap logo = new Bitmap(settings.Logo);
                    using (settings.Logo)
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            logo.Save(memoryStream, ImageFormat.Jpeg);
                            /* Create a SQLite parameter and add buffer to it */
                            command.Parameters.Add("@file", DbType.Binary).Value = memoryStream.GetBuffer();
                        }
                    }
                }
                int result = command.ExecuteNonQuery();
                if (result == 0)
                {
                    if (transaction != null && transaction.Connection != null)
                    {
                        rollbackTransaction();
                    }
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }
                else
                {
                    insertAuditTrail("Insert/Update Settings");
                    if (!collectiveTransactionOpen && transaction != null && transaction.Connection != null)
                    {
                        commitTransaction();
                    }
                    return RecordUpdateStateType.Successful;
                }
            }
            catch (Exception)
            {
                if (transaction != null && transaction.Connection != null)
                {
                    rollbackTransaction();
                }
                return RecordUpdateStateType.Unsuccessful;
            }
        }
        /// <summary>
        /// Returns the highest stored admin or user password across all settings rows. With several
        /// language rows this is the value they share when kept in step.
        /// </summary>
        public static string getPassword(bool special)
        {
            string passwd = "";

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            SQLiteDataReader reader =
                    sqlCommand("SELECT MAX(" +
                            (special ? " AdminPasswd " : " Passwd ") + ")" +
                        "  FROM Settings ", conn).ExecuteReader();
            if (reader.Read())
            {
                passwd = reader.GetString(0);
            }
            reader.Close();
            return passwd;
        }
        /// <summary>
        /// Compares the given text, case-sensitively, with the admin password of the first settings
        /// row returned. With no rows, it returns false.
        /// </summary>
        public static bool adminPasswordIsValid(string passwd)
        {
            bool retVal = false;

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            SQLiteDataReader reader =
                    sqlCommand("SELECT AdminPasswd " +
                        "  FROM Settings ", conn).ExecuteReader();
            if (reader.Read() && (reader.GetString(0) == passwd))
            {
                retVal = true;
            }
            reader.Close();
            return retVal;
        }
        public static bool passwordIsValid(string passwd)
        {
            bool retVal = false;

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            SQLiteDataReader reader =
                    sqlCommand("SELECT Passwd " +
                        "  FROM Settings ", conn).ExecuteReader();
            if (reader.Read() && (reader.GetString(0) == passwd))
            {
                retVal = true;
            }
            reader.Close();
            return retVal;
        }
        /// <summary>
        /// Sets the admin or user password on every settings row whose LastModified equals the
        /// given value, since no language filter is applied. When no row matches, it reports
        /// UpdatedByOtherUser and skips the audit entry. It neither starts nor commits a
        /// transaction.
        /// </summary>
        public static RecordUpdateStateType updatePassword(string passwd, bool isSpecial, ref int lastModified)
        {
            int updLastModified = EpochNow();

            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                SQLiteCommand command = sqlCommand(
                    "UPDATE Settings " +
                    " SET " + (isSpecial ? "AdminPasswd" : "Passwd") + 
                        "=@passwd, " +
                    " LastModified = " + updLastModified.ToString() +
                    " WHERE LastModified = " + lastModified.ToString(), conn);
                command.Parameters.AddWithValue("@passwd", passwd);

                if (command.ExecuteNonQuery() == 0)
                {
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }

                if (isSpecial)
                {
                    insertAuditTrail("Update Special Password");
                }
                else
                {
                    insertAuditTrail("Update User Password");
                }
                return RecordUpdateStateType.Successful;
            }
            catch (Exception)
            {
                return RecordUpdateStateType.Unsuccessful;
            }
        }
        /// <summary>
        /// Returns structure nodes ordered by level, then parent, then id. parentId -1 returns all
        /// nodes, and any other value returns only that node's direct children.
        /// </summary>
        public static Collection<StructureNodeType> readCompanyStructure(string lang, int parentId = -1)
		{
            Collection<StructureNodeType> cCompanyStructure = new Collection<StructureNodeType>();

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            string command =
               "SELECT Id, ParentId, NodeLevel, LastModified " +
               "  FROM CompanyStructure ";
            if (parentId != -1)
            {
                command += " WHERE CompanyStructure.ParentId = " + parentId.ToString();
            }
            command += " ORDER BY NodeLevel, ParentId, Id";
            
            
            SQLiteDataReader reader = sqlCommand(command, conn).ExecuteReader();

            while (reader.Read())
            {
                int nodeId = reader.GetInt32(0);
                string name = "";
                string country = "";
                string street = "";
                string contr = "";
                string subc = "";
                // Each node's texts come from a separate query with language fallback, run while
                // the outer reader is still open. When no text row matches, the name and other
                // text fields end up null, not empty.
                string[] fields = getTextByLang(lang, "CompanyStructureNames",
                    new string[] { "Name", "Country", "Address", "Contractor", "Subcontractors" },
                    "CompanyStructureNames.NodeId = " + nodeId.ToString());
                if (fields != null)
                {
                    name = fields[0];
                    country = fields[1];
                    street = fields[2];
                    contr = fields[3];
                    subc = fields[4];
                }

                cCompanyStructure.Add(new StructureNodeType(reader.GetInt32(0), 
                    lang, 
                    name, 
                    country, 
                    street, 
                    contr, 
                    subc, 
                    reader.GetInt32(1), 
                    (StructureLevelType)reader.GetInt32(2), 
                    reader.GetInt32(3)));
            }
            reader.Close();

            return cCompanyStructure;
        }

	}

}
