/*
 * Reads, inserts, updates and deletes subsection names kept in the Subsections table, one row per
 * section, subsection, language and version. All methods share the static conn connection, and the
 * write methods share the static transaction, which is reused while its connection is set and
 * committed only when no collective transaction is open; failures roll it back and return a
 * RecordUpdateStateType. Readers keep only the newest VersionDate per key, while updates and
 * language-specific deletes match LastModified so a record changed since it was read is reported
 * as UpdatedByOtherUser. deleteSubsection calls subsectionIsUsed before removing rows and may also
 * remove the subsection's SSFields rows.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public partial class DBHandler
    {
        /// <summary>
        /// Loop through the subsection table and read records into a collection.
        /// </summary>
        /// <returns>
        /// Collection of Subsection objects.
        /// </returns>
        public static Collection<SubsectionType> readAllSubsections(int sectionId = -1, string extraWhere = "")
        {
            Collection<SubsectionType> resultAllList = new Collection<SubsectionType>();

            if (conn.State != System.Data.ConnectionState.Open) conn.Open();
            // The WHERE clause always starts with the newest-version test per section, subsection
            // and language, with a NULL VersionDate counted as '0'; later filters are therefore
            // added with AND.
            string sql = "SELECT SectionId, SubsectionId, LangCode, Name, LastModified, Version, VersionDate " +
                         "  FROM Subsections " + 
                         " WHERE IFNULL(Subsections.VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM Subsections AS s1 WHERE s1.SectionId = Subsections.SectionId AND s1.SubsectionId = Subsections.SubsectionId AND s1.LangCode = Subsections.LangCode) ";
            string wst = "";

            // A negative sectionId (the -1 default) returns subsections of every section.
            if (sectionId > -1)
            {
                wst = " AND SectionId = " + sectionId.ToString();
                sql += wst;
            }

            if (extraWhere != "") sql += " AND " + extraWhere;

            // Within each subsection, the row in Globals.CurrentLanguage sorts first because its
            // key is the empty string, and other languages follow by code.
            sql += " ORDER BY SectionId, SubsectionId, CASE WHEN LangCode=@currentLang THEN '' ELSE LangCode END";

            SQLiteCommand command = sqlCommand(sql, conn);
            command.Parameters.AddWithValue("@currentLang", Globals.CurrentLanguage);
            SQLiteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                DateTime lastMod = Globals.MinDate;
                // Column 6 is VersionDate; NULL becomes Globals.MinDate before it is passed as the
                // record date.
                if (reader[6] != DBNull.Value) lastMod = Convert.ToDateTime(reader[6]);

                // Arguments are taken by column index: Version (5), the date, Name (3) and
                // LastModified (4); Version and LastModified are read without NULL checks.
                resultAllList.Add(new SubsectionType(reader.GetInt32(0),
                                                     reader.GetInt32(1),
                                                     reader.GetString(2),
                                                     reader.GetInt32(5),
                                                     lastMod,
                                                     reader.GetString(3),
                                                     reader.GetInt32(4)));
            }
            reader.Close();

            return resultAllList;
        }

        /// <summary>
        /// Loop through the subsection table and read records into a collection.
        /// </summary>
        /// <returns>
        /// Collection of Subsection objects.
        /// </returns>
        public static Collection<SubsectionType> readSubsections(int sectionId, string lang, string extraWhere = "")
        {
            Collection<SubsectionType> resultList = new Collection<SubsectionType>();
            // Unlike readSSFields, sectionId must be greater than zero; 0 or less returns an empty
            // collection without querying.
            if (sectionId > 0)
            {
                if (conn.State != System.Data.ConnectionState.Open) conn.Open();
                // MAX chooses one name per subsection: names in lang are taken as is and others
                // get DisplayOrder leading spaces, so lang is normally preferred, otherwise the
                // fallback with the lowest DisplayOrder. Because MAX is the only aggregate, SQLite
                // takes the bare Version and VersionDate from the row whose name was chosen.
                string sql = "SELECT Subsections.SubsectionId, " +
                             "       MAX(CASE WHEN LangCode=@lang THEN Subsections.Name " +
                             "                                            ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || Subsections.Name END), " +
                             "       Version, VersionDate " +
                             "  FROM Subsections INNER JOIN Languages ON Subsections.LangCode = Languages.Code " +
                             " WHERE Languages.DisplayLang = @lang " +
                             "   AND Subsections.SectionId = " + sectionId.ToString() +
                             "   AND IFNULL(Subsections.VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM Subsections AS s1 WHERE s1.SectionId = Subsections.SectionId AND s1.SubsectionId = Subsections.SubsectionId AND s1.LangCode = Subsections.LangCode) ";

                if (extraWhere != "") sql += " AND " + extraWhere;

                // ORDER BY 2 sorts on the chosen name before the padding is trimmed, so names
                // taken from another language, which start with spaces, sort ahead of names in
                // lang.
                sql += " GROUP BY Subsections.SubsectionId " +
                       " ORDER BY 2";

                SQLiteCommand command = sqlCommand(sql, conn);
                command.Parameters.AddWithValue("@lang", lang);
                SQLiteDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    DateTime verDate = Globals.MinDate;
                    if (reader[3] != DBNull.Value) verDate = Convert.ToDateTime(reader[3]);

                    // Trim strips the fallback padding; lang is recorded even when the name came
                    // from another language.
                    resultList.Add(new SubsectionType(sectionId,
                                                      reader.GetInt32(0),
                                                      lang,
                                                      reader.GetInt32(2),
                                                      verDate,
                                                      reader.GetString(1).Trim()));
                }
                reader.Close();
            }
            return resultList;

        }

        /// <summary>
        /// Insert subsections
        /// </summary>
        /// <param name="doCommit">
        /// Not used; the record is committed unless a collective transaction is open.
        /// </param>
        /// <returns>
        /// the update state of the record.
        /// </returns>
        public static RecordUpdateStateType insertSubsection(int sectionId, int subsectionId, string lang, string name, out int lastModified, bool doCommit = true)
        {
            // The epoch stamp is returned through lastModified even when the insert fails; it
            // becomes the row's LastModified, which later updates and deletes must match.
            lastModified = EpochNow();

            try
            {
                if (conn.State != System.Data.ConnectionState.Open) conn.Open();

                // A transaction left open by an earlier call is joined; a new one starts only when
                // none exists or its Connection has been cleared by a commit or rollback.
                if (transaction == null || transaction.Connection == null) transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                checkInsertLanguage(lang);

                // Each insert adds a new version row rather than replacing one: the version is one
                // more than the highest for this section, subsection and language, or 0 when none
                // exists. Example: existing versions 0 and 1 give version 2.
                int version = 0;
                SQLiteCommand command = sqlCommand("SELECT MAX(Version) " +
                                                   "  FROM Subsections" +
                                                   " WHERE SectionId = " + sectionId.ToString() +
                                                   "   AND SubsectionId = " + subsectionId.ToString() +
                                                   "   AND LangCode = @lang", conn);
                command.Parameters.AddWithValue("@lang", lang);
                SQLiteDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    if (reader[0] != DBNull.Value) version = reader.GetInt32(0) + 1;
                }
                reader.Close();

                // VersionDate is stored as yyyy-MM-dd text, whose string order matches date order,
                // so the readers' MAX(VersionDate) test selects this row as newest; two versions
                // written on the same day tie and both pass that test.
                command = sqlCommand("INSERT INTO Subsections (SectionId, SubsectionId, LangCode, Version, VersionDate, Name, LastModified) " +
                                          "VALUES (" + sectionId.ToString() +
                                                ", " + subsectionId.ToString() +
                                                ", @lang" +
                                                ", " + version.ToString() +
                                                ", \"" + DateTime.Now.ToString("yyyy-MM-dd") + "\"" +
                                                ", @name" +
                                                ", " + lastModified.ToString() + ")", conn);
                command.Parameters.AddWithValue("@lang", lang);
                command.Parameters.AddWithValue("@name", name);
                // Exactly one inserted row counts as success; the audit trail entry is written
                // before the commit decision.
                if (command.ExecuteNonQuery() == 1)
                {
                    insertAuditTrail("Insert Subsection: ID:" + sectionId.ToString() + "." + subsectionId.ToString() +
                                                 "  NAME:" + name.Replace("\"", "\"\"") +
                                                 "  VERSION: " + version.ToString());

                    // While collectiveTransactionOpen is set, the insert stays pending in the
                    // shared transaction.
                    if (!collectiveTransactionOpen && transaction.Connection != null) transaction.Commit();

                    return RecordUpdateStateType.Successful;
                }
                else
                {
                    if (transaction.Connection != null) transaction.Rollback();
                    return RecordUpdateStateType.Unsuccessful;
                }
            }
            catch (Exception excp)
            {
                if (transaction.Connection != null) transaction.Rollback();

                // An exception whose message contains "duplicate values" is reported as
                // RecordAlreadyExists after the rollback; any other exception as Unsuccessful.
                if (excp.Message.Contains("duplicate values")) return RecordUpdateStateType.RecordAlreadyExists;

                return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Update subsections.
        /// </summary>
        /// <param name="doCommit">
        ///  <paramref name="doCommit"/> should be set to <see langword="false" />, to prevent
        /// committing the subsection record to the database.
        /// </param>
        /// <returns>
        /// the update state of the record.
        /// </returns>
        public static RecordUpdateStateType updateSubsection(SubsectionType subsection, out int lastModified, bool doCommit)
        {
            lastModified = EpochNow();

            try
            {
                if (conn.State != System.Data.ConnectionState.Open) conn.Open();

                if (transaction == null || transaction.Connection == null) transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                // LastModified in the WHERE clause acts as an optimistic lock: the row changes
                // only if it still carries the stamp the caller read, and it then receives the new
                // stamp. Example: a record read with stamp 100 that another save has restamped to
                // 150 matches no row.
                SQLiteCommand command = sqlCommand("UPDATE Subsections " +
                                              "   SET Name = @name" +
                                              "     , LastModified = " + lastModified.ToString() +
                                              " WHERE SectionId = " + subsection.SectionId.ToString() +
                                              "   AND SubsectionId = " + subsection.SubsectionId.ToString() +
                                              "   AND LangCode = @lang" +
                                              "   AND LastModified = " + subsection.LastModified.ToString(), conn);
                command.Parameters.AddWithValue("@name", subsection.Name);
                command.Parameters.AddWithValue("@lang", subsection.LangCode);
                int rowsAffected = command.ExecuteNonQuery();

                // Zero rows means the key is gone or the stamp has changed; both are reported as
                // UpdatedByOtherUser after a rollback.
                if (rowsAffected == 0)
                {
                    if (transaction.Connection != null) transaction.Rollback();
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }

                insertAuditTrail("Update Subsection: " + subsection.Name.Replace("\"", "\"\""));

                // The commit needs doCommit true and no collective transaction; otherwise the
                // change stays pending in the shared transaction.
                if (!collectiveTransactionOpen && transaction.Connection != null && doCommit) transaction.Commit();

                return RecordUpdateStateType.Successful;
            }
            catch (Exception excp)
            {
                if (transaction.Connection != null) transaction.Rollback();

                if (excp.Message.Contains("duplicate values")) return RecordUpdateStateType.RecordAlreadyExists;

                return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Test if the subsection is used in any audits.
        /// </summary>
        /// <returns>
        /// true if match found.
        /// </returns>
        public static bool subsectionIsUsed(int sectionId, int subsectionId)
        {
            bool result = false;

            try
            {
                if (conn.State != System.Data.ConnectionState.Open) conn.Open();

                // Any AuditSubsections row for this section and subsection marks it as used, and
                // the matching message is stored in lastErrorMessage for the caller.
                SQLiteDataReader reader = sqlCommand("SELECT SubsectionId " +
                                                     "  FROM AuditSubsections" +
                                                     " WHERE SectionId = " + sectionId.ToString() +
                                                     "   AND SubsectionId = " + subsectionId.ToString(), conn).ExecuteReader();
                if (reader.Read())
                {
                    lastErrorMessage = Utils.AppMessage("47");
                    result = true;
                }
                reader.Close();

                // Only under the Custom1 customization do existing SSFields rows also count as
                // use; other customizations let deleteSubsection remove those fields instead.
                if (!result && Globals.productCustomization == ProductCustomizationType.Custom1)
                {
                    reader = sqlCommand("SELECT SubsectionId " +
                                        "  FROM SSFields" +
                                        " WHERE SectionId = " + sectionId.ToString() +
                                        "   AND SubsectionId = " + subsectionId.ToString(), conn).ExecuteReader();
                    if (reader.Read())
                    {
                        lastErrorMessage = Utils.AppMessage("C1-36");
                        result = true;
                    }
                    reader.Close();
                }

                return result;
            }
            catch (Exception)
            {
                // A failed query is reported as in use, so a failed check makes deleteSubsection
                // return CannotDelete.
                lastErrorMessage = Utils.AppMessage("4");
                return true;
            }
        }

        /// <summary>
        /// Delete subsections and all relating fields except for used subsections or subsections with translations.
        /// </summary>
        /// <param name="doCommit">
        /// <paramref name="doCommit"/> should be set to <see langword="false" />, to prevent
        /// committing the subsection record to the database.
        /// </param>
        /// <returns>
        /// the update state of the record.
        /// </returns>
        public static RecordUpdateStateType deleteSubsection(SubsectionType subsection, bool doCommit = true)
        {
            // check if there are other translations or if the subsection is in use (when deleting the subsection translation)
            bool deleteSubsection = true;

            try
            {
                if (conn.State != System.Data.ConnectionState.Open) conn.Open();

                if (transaction == null || transaction.Connection == null) transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                // When a LangCode is given and another language row exists for the same
                // subsection, only this translation is removed, and the usage check and the
                // SSFields delete are skipped. Other versions of the same language do not count,
                // since the test is LangCode <> @lang.
                if (subsection.LangCode != "")
                {
                    SQLiteCommand checkCommand = sqlCommand("SELECT 1 " +
                                                         "  FROM Subsections" +
                                                         " WHERE SectionId = " + subsection.SectionId.ToString() +
                                                         "   AND SubsectionId = " + subsection.SubsectionId.ToString() +
                                                         "   AND LangCode <> @lang", conn);
                    checkCommand.Parameters.AddWithValue("@lang", subsection.LangCode);
                    SQLiteDataReader readerOld = checkCommand.ExecuteReader();
                    if (readerOld.Read()) deleteSubsection = false;
                    readerOld.Close();
                }

                // When the whole subsection is being removed, a subsection used by an audit (or,
                // in Custom1, by fields) is refused as CannotDelete.
                if (deleteSubsection && subsectionIsUsed(subsection.SectionId, subsection.SubsectionId))
                {
                    if (transaction.Connection != null) transaction.Rollback();
                    return RecordUpdateStateType.CannotDelete;
                }

                // Outside Custom1, the subsection's fields in every language are removed with it;
                // in Custom1, subsectionIsUsed has already refused any subsection that still has
                // fields.
                if (deleteSubsection && Globals.productCustomization != ProductCustomizationType.Custom1)
                {
                    sqlCommand("DELETE FROM SSFields " +
                               " WHERE SectionId = " + subsection.SectionId.ToString() +
                               "   AND SubsectionId = " + subsection.SubsectionId.ToString(), conn).ExecuteNonQuery();
                }

                // An empty LangCode deletes every language and version row of the subsection
                // without a LastModified check; with a LangCode, only rows of that language still
                // carrying the caller's stamp are deleted.
                string sql = "DELETE FROM Subsections " +
                             " WHERE SectionId = " + subsection.SectionId.ToString() +
                             "   AND SubsectionId = " + subsection.SubsectionId.ToString();
                if (subsection.LangCode != "")
                {
                    sql += "   AND LangCode = @lang" +
                           "   AND LastModified = " + subsection.LastModified.ToString();
                }

                SQLiteCommand deleteCommand = sqlCommand(sql, conn);
                if (subsection.LangCode != "") deleteCommand.Parameters.AddWithValue("@lang", subsection.LangCode);

                // Deleting no row is treated as a concurrent change; the rollback also covers the
                // SSFields delete issued earlier on the same connection.
                if (deleteCommand.ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null) transaction.Rollback();
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }

                insertAuditTrail("Delete Subsection: " + subsection.SubsectionId.ToString());

                // As in updateSubsection, the commit needs doCommit and no open collective
                // transaction.
                if (!collectiveTransactionOpen && transaction.Connection != null && doCommit) transaction.Commit();

                return RecordUpdateStateType.Successful;
            }
            catch (Exception)
            {
                if (transaction.Connection != null) transaction.Rollback();

                return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Get the maximum subsectionId for a section.
        /// </summary>
        /// <returns>
        /// Returns integer of the greatest used subsectionId.
        /// </returns>
        public static int getMaxSubsectionId(int sectionId)
        {
            int result = 0;
            // A sectionId of 0 or less, or a section with no subsection rows, yields 0; otherwise
            // the maximum covers every language and version row of the section.
            if (sectionId > 0)
            {
                if (conn.State != System.Data.ConnectionState.Open) conn.Open();

                SQLiteDataReader reader = sqlCommand("SELECT MAX(SubsectionId) " +
                                                     "  FROM Subsections" +
                                                     " WHERE SectionId = " + sectionId.ToString(), conn).ExecuteReader();
                if (reader.Read())
                {
                    if (reader[0] != DBNull.Value) result = reader.GetInt32(0);
                }
                reader.Close();
            }
            return result;
        }

    }
}
