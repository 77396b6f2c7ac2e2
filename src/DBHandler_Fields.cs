/*
 * Reads audit field definitions from the SSFields table into SSFieldType collections through three
 * query builders that share the static conn connection and open it when it is not already open.
 * Each builds SQL by appending optional filters and an extraWhere condition, keeps only rows
 * carrying the newest VersionDate for each field key, then maps reader columns by position and
 * replaces NULL values with defaults. readAllSSFields and readC1AllSSFields return one entry per
 * language row, while readSSFields collapses languages into one entry per field and prefers text
 * in the requested language. The C1 readers also call getTextByLang to attach a translated
 * legislation name.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Text;
using System.Windows.Forms;
using static SafetyAudit.SafetyAuditTypes;

namespace SafetyAudit
{
    public partial class DBHandler
    {
        /// <summary>
        /// Loop through the audit definition fields and read records into a collection.
        /// </summary>
        /// <returns>
        /// Collection of SSField objects.
        /// </returns>
        public static Collection<SSFieldType> readAllSSFields(int sectionId = -1, int subsectionId = -1, string extraWhere = "")
        {
            Collection<SSFieldType> resultAllList = new Collection<SSFieldType>();

            // The connection is shared by every method and opened on demand; the methods here
            // close their readers but leave the connection open.
            if (conn.State != System.Data.ConnectionState.Open) conn.Open();
            string sql = "SELECT SectionId, SubsectionId, FieldId, LangCode, Description, Legislation, Citation, EULegislation, LastModified, Version, VersionDate, C1SystemId, FieldEnabled, C1LegislationText " +
                         "  FROM SSFields ";
            string wst = "";

            // A negative sectionId or subsectionId (the -1 defaults) skips that filter; each
            // filter that is applied either starts the WHERE clause or extends it with AND.
            if (sectionId > -1)
            {
                wst += " WHERE SectionId = " + sectionId.ToString();
            }

            if (subsectionId > -1)
            {
                wst += (wst.Length > 0 ? " AND " : " WHERE ") +
                        " SubsectionId = " + subsectionId.ToString();
            }
            // Keeps only the latest version of each section, subsection, field and language. A
            // NULL VersionDate counts as '0', which sorts below any date text, so an undated row
            // survives only when its key has no dated row; rows tied on the newest date are all
            // returned.
            wst += (wst != "" ? " AND " : " WHERE ") +
                    " IFNULL(VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM SSFields AS s1 WHERE s1.SectionId = SSFields.SectionId and s1.SubsectionId = SSFields.SubsectionId and s1.FieldId = SSFields.FieldId and s1.LangCode = SSFields.LangCode) ";
            sql += wst;

            // wst always holds the version clause by this point, so extraWhere is always joined
            // with AND and must be a bare SQL condition without a leading WHERE or AND.
            if (extraWhere != "") sql += (wst.Length > 0 ? " AND " : " WHERE ") + extraWhere;

            // Rows whose C1DisplayOrder is NULL or empty get the text '-1' as their first sort
            // key; section, subsection and field ids then order the rest.
            sql += " ORDER BY CASE WHEN IFNULL(C1DisplayOrder,'')='' then '-1' else C1DisplayOrder END, SectionId, SubsectionId, FieldId";

            SQLiteCommand command = sqlCommand(sql, conn);
            SQLiteDataReader reader = command.ExecuteReader();
            // Columns are read by position, so the index numbers below must match the SELECT list
            // order. NULL text becomes an empty string, a NULL VersionDate becomes Globals.MinDate
            // and a NULL C1SystemId becomes 0.
            while (reader.Read())
            {
                string desc = "";
                if (reader[4] != DBNull.Value) desc = reader.GetString(4);

                string question = "";
                if (reader[5] != DBNull.Value) question = reader.GetString(5);

                string law = "";
                if (reader[6] != DBNull.Value) law = reader.GetString(6);

                string eulaw = "";
                if (reader[7] != DBNull.Value) eulaw = reader.GetString(7);

                DateTime verDate = Globals.MinDate;
                if (reader[10] != DBNull.Value) verDate = Convert.ToDateTime(reader[10]);

                int c1SystemId = 0;
                if (reader[11] != DBNull.Value) c1SystemId = Convert.ToInt32(reader[11]);

                bool enabled = true;
                // FieldEnabled is true when NULL or any non-zero value; only 0 disables the field.
                if (reader[12] != DBNull.Value) enabled = (Convert.ToInt32(reader[12]) == 0 ? false : true);

                string c1LegText = "";
                if (reader[13] != DBNull.Value) c1LegText = reader.GetString(13);

                // Legislation, Citation and EULegislation fill the question, law and eulaw
                // arguments. Version (column 9) and LastModified (column 8) are read without a
                // NULL check, so those columns must hold integers for the row to load.
                resultAllList.Add(new SSFieldType(reader.GetInt32(0),
                                                  reader.GetInt32(1),
                                                  reader.GetInt32(2),
                                                  reader.GetString(3),
                                                  reader.GetInt32(9),
                                                  verDate,
                                                  desc,
                                                  question,
                                                  law,
                                                  eulaw,
                                                  reader.GetInt32(8),
                                                  0, //c1LegislationId
                                                  c1SystemId,
                                                  enabled,
                                                  c1LegText));
            }
            reader.Close();

            return resultAllList;
        }

        /// <summary>
        /// Read all subsection fields across audit types.
        /// </summary>
        /// <returns>
        /// Collection of SSField objects.
        /// </returns>
        public static Collection<SSFieldType> readC1AllSSFields(int legislationId = -1, string extraWhere = "")
        {
            Collection<SSFieldType> resultAllList = new Collection<SSFieldType>();

            if (conn.State != System.Data.ConnectionState.Open) conn.Open();
            string sql = "SELECT SectionId, SubsectionId, FieldId, LangCode, Description, Legislation, Citation, EULegislation, LastModified, Version, VersionDate, C1LegislationId, C1SystemId, FieldEnabled, C1LegislationText " +
                         "  FROM SSFields ";
            string wst = "";

            // Only a non-negative legislationId filters; the default -1 returns fields for every
            // legislation.
            if (legislationId > -1)
            {
                wst += " WHERE C1LegislationId = " + legislationId.ToString();
            }

            // Unlike readAllSSFields, the newest-version test matches only FieldId and LangCode,
            // so when one field id appears under several sections or subsections, only rows
            // holding the newest date across all of them are kept.
            wst += (wst != "" ? " AND " : " WHERE ") +
                    " IFNULL(VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM SSFields AS s1 WHERE s1.FieldId = SSFields.FieldId and s1.LangCode = SSFields.LangCode) ";
            sql += wst;

            if (extraWhere != "") sql += (wst.Length > 0 ? " AND " : " WHERE ") + extraWhere;

            // Ordering uses the raw C1DisplayOrder without the '-1' substitution used by the other
            // readers, then legislation, field and version date.
            sql += " ORDER BY C1DisplayOrder, C1LegislationId, FieldId, VersionDate";

            SQLiteCommand command = sqlCommand(sql, conn);
            SQLiteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                string desc = "";
                if (reader[4] != DBNull.Value) desc = reader.GetString(4);

                string question = "";
                if (reader[5] != DBNull.Value) question = reader.GetString(5);

                string law = "";
                if (reader[6] != DBNull.Value) law = reader.GetString(6);

                string eulaw = "";
                if (reader[7] != DBNull.Value) eulaw = reader.GetString(7);

                // Version may be NULL here and then defaults to 0.
                int revision = 0;
                if (reader[9] != DBNull.Value) revision = Convert.ToInt32(reader[9]);

                DateTime verDate = Globals.MinDate;
                if (reader[10] != DBNull.Value) verDate = Convert.ToDateTime(reader[10]);

                int c1SystemId = 0;
                if (reader[12] != DBNull.Value) c1SystemId = Convert.ToInt32(reader[12]);

                bool enabled = true;
                if (reader[13] != DBNull.Value) enabled = (Convert.ToInt32(reader[13]) == 0 ? false : true);

                string c1LegText = "";
                if (reader[14] != DBNull.Value) c1LegText = reader.GetString(14);

                string c1LegTextTranslation = "";
                // A null legislation id is read as 0. Any non-zero id needs one extra query per
                // row to fetch the legislation name in the row's own language.
                int c1LegislationId = 0;
                if (reader[11] != DBNull.Value) c1LegislationId = reader.GetInt32(11);
                if (c1LegislationId != 0)
                {
                    // A null result from getTextByLang leaves the translation empty; otherwise
                    // only the first requested column, Name, is used.
                    string[] c1Text = getTextByLang(reader.GetString(3), "C1Legislation", new string[] { "Name" }, "C1Legislation.LegislationId = " + c1LegislationId.ToString());
                    if (c1Text != null) c1LegTextTranslation = c1Text[0];
                }

                resultAllList.Add(new SSFieldType(reader.GetInt32(0),
                                                  reader.GetInt32(1),
                                                  reader.GetInt32(2),
                                                  reader.GetString(3),
                                                  revision,
                                                  verDate,
                                                  desc,
                                                  question,
                                                  law,
                                                  eulaw,
                                                  reader.GetInt32(8),
                                                  c1LegislationId,
                                                  c1SystemId,
                                                  enabled,
                                                  c1LegText,
                                                  c1LegTextTranslation));
            }
            reader.Close();

            return resultAllList;
        }

        /// <summary>
        /// Loop through the SSFields and read records into a collection.
        /// </summary>
        /// <param name="enforceSectionSubsection">
        /// if true, then only return fields for the specified section/subsection.
        /// </param>
        /// <returns>
        /// Collection of SSField objects.
        /// </returns>
        public static Collection<SSFieldType> readSSFields(int sectionId, int subsectionId, string lang, string extraWhere = "", bool enforceSectionSubsection = false)
        {
            Collection<SSFieldType> resultList = new Collection<SSFieldType>();

            // Both ids must be zero or more; otherwise no query runs and an empty collection is
            // returned.
            if (sectionId >= 0 && subsectionId >= 0)
            {
                if (conn.State != System.Data.ConnectionState.Open) conn.Open();
                // Each text column picks one value per field with MAX. Text in the requested
                // language is used as is, while text in any other language is prefixed by as many
                // spaces as that language's DisplayOrder (up to 15). Spaces sort low, so an
                // unpadded value in lang normally wins, and among fallbacks the fewest spaces win.
                // Example: with no row in lang and fallbacks at DisplayOrder 1 and 3, ' Text'
                // beats '   Text'.
                string sql = "SELECT SSFields.FieldId, " +
                             "       MAX(CASE WHEN LangCode=@lang THEN SSFields.Description ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || SSFields.Description END), " +
                             "       MAX(CASE WHEN LangCode=@lang THEN SSFields.Legislation ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || SSFields.Legislation END), " +
                             "       MAX(CASE WHEN LangCode=@lang THEN SSFields.Citation ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || SSFields.Citation END), " +
                             "       MAX(CASE WHEN LangCode=@lang THEN SSFields.EULegislation ELSE SUBSTR('               ', 1, Languages.DisplayOrder) || SSFields.EULegislation END), " +
                             "       C1LegislationId, C1SystemId, FieldEnabled, C1LegislationText " +
                             "  FROM SSFields INNER JOIN Languages ON SSFields.LangCode = Languages.Code " +
                             " WHERE Languages.DisplayLang = @lang " +
                             (enforceSectionSubsection ? " AND SSFields.SectionId = " + sectionId.ToString() +
                                                         " AND SSFields.SubsectionId = " + subsectionId.ToString()
                                                       : "") +
                             "   AND IFNULL(SSFields.VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM SSFields AS s1 WHERE s1.FieldId = SSFields.FieldId AND Languages.Code = s1.LangCode) ";

                // extraWhere is appended with AND after the version clause; it must be a bare
                // condition and can refer to SSFields or Languages columns because of the join.
                if (extraWhere != "") sql += " AND " + extraWhere;

                // Grouping by FieldId together with the C1 columns gives one row per field, unless
                // those columns differ between its language rows, in which case the field appears
                // once per distinct combination.
                sql += " GROUP BY SSFields.FieldId, C1LegislationId, C1SystemId, FieldEnabled, C1LegislationText " +
                       " ORDER BY CASE WHEN IFNULL(SSFields.C1DisplayOrder,'')='' then '-1' else SSFields.C1DisplayOrder END, SSFields.FieldId, SSFields.VersionDate DESC";

                SQLiteCommand command = sqlCommand(sql, conn);
                // Only lang is bound as a parameter; it drives both the CASE expressions and the
                // DisplayLang filter, which limits the join to languages listed for display in
                // lang.
                command.Parameters.AddWithValue("@lang", lang);
                SQLiteDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    string desc = "";
                    // Trim strips the fallback-language padding added by the query.
                    if (reader[1] != DBNull.Value) desc = reader.GetString(1).Trim();

                    string question = "";
                    if (reader[2] != DBNull.Value) question = reader.GetString(2).Trim();

                    string law = "";
                    if (reader[3] != DBNull.Value) law = reader.GetString(3).Trim();

                    string eulaw = "";
                    if (reader[4] != DBNull.Value) eulaw = reader.GetString(4).Trim();

                    // VersionDate is not selected by this query, so every entry carries
                    // Globals.MinDate.
                    DateTime verDate = Globals.MinDate;
                    int c1LegislationId = 0;
                    if (reader[5] != DBNull.Value) c1LegislationId = reader.GetInt32(5);

                    int c1SystemId = 0;
                    if (reader[6] != DBNull.Value) c1SystemId = Convert.ToInt32(reader[6]);

                    bool enabled = true;
                    if (reader[7] != DBNull.Value) enabled = (Convert.ToInt32(reader[7]) == 0 ? false : true);

                    string c1LegText = "";
                    if (reader[8] != DBNull.Value) c1LegText = reader.GetString(8);

                    string c1LegTextTranslation = "";
                    if (c1LegislationId != 0)
                    {
                        // Unlike readC1AllSSFields, the legislation name is fetched in the
                        // requested language, one extra query per row with a non-zero id.
                        string[] c1Text = getTextByLang(lang, "C1Legislation", new string[] { "Name" }, "C1Legislation.LegislationId = " + c1LegislationId.ToString());
                        if (c1Text != null) c1LegTextTranslation = c1Text[0];
                    }

                    // sectionId, subsectionId and lang come from the arguments, not the rows, so
                    // when enforceSectionSubsection is false every field is stamped with the
                    // caller's ids, and each entry carries lang even when its text came from a
                    // fallback language.
                    resultList.Add(new SSFieldType(sectionId,
                                                   subsectionId,
                                                   reader.GetInt32(0),
                                                   lang,
                                                   c1LegislationId,
                                                   verDate,
                                                   desc,
                                                   question,
                                                   law,
                                                   eulaw,
                                                   0,
                                                   c1LegislationId,
                                                   c1SystemId,
                                                   enabled,
                                                   c1LegText,
                                                   c1LegTextTranslation));
                }
                reader.Close();
            }
            return resultList;
        }

    }
}
