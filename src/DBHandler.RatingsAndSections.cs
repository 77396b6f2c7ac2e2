/*
 * Reads and maintains rating and section records in the SQLite database through the shared static
 * connection `conn`, and for most writes the shared `transaction`. Rating methods use the
 * C1Ratings or Ratings table depending on Globals.productCustomization, and add ColorId and Factor
 * columns depending on Globals.Version099OrLater and the Custom1 customization. The read methods
 * fold the rows of several languages into one row per id with CASE expressions inside MAX or MIN.
 * Updates and language-specific deletes match on LastModified and report UpdatedByOtherUser when
 * no row matches. Deletes first ask ratingIsUsed or sectionIsUsed, which leave a message in
 * lastErrorMessage.
 */
using System;
using static SafetyAudit.SafetyAuditTypes;
using System.Collections.ObjectModel;
using System.Data;

namespace SafetyAudit
{
    public partial class DBHandler
    {
        //======================
        //== Rating functions ==
        //======================
        public static Collection<RatingType> readRatings(string lang, string extraWhere = "")
        {
            // Filled once per grouped row; an empty collection means no rating matched the
            // language and the extra filter.
            Collection<RatingType> retVal = new Collection<RatingType>();
            // Every rating method picks its table the same way, so Custom1 ratings and standard
            // ratings never mix in one query.
            string table = Globals.productCustomization == ProductCustomizationType.Custom1 ? "C1Ratings" : "Ratings";

            // The connection is shared by all DBHandler methods and is opened lazily here; it is
            // not closed at the end.
            if (conn.State != ConnectionState.Open)
                conn.Open();

            // Rows in the requested language return their raw values. Rows in other languages are
            // offset by 1000000 (LastModified is negated instead), or have their text prefixed with
            // Languages.DisplayOrder spaces, before MAX (MIN for DisplayOrder) folds all languages of one
            // rating into a single row.
            string txtSQL = "SELECT " + table + ".RatingId, " +
                                   " MAX(CASE WHEN LangCode=@lang THEN " + table + ".DeadlineId ELSE " +
                                        table + ".DeadlineId + 1000000 END), " +
                                   table + ".CAR, " +
                                   " MAX(CASE WHEN LangCode=@lang THEN " + table + ".Name ELSE " +
                                        "SUBSTR('               ', 1, Languages.DisplayOrder) || " + table + ".Name END), " +
                                   " MAX(CASE WHEN LangCode=@lang THEN " + table + ".Description ELSE " +
                                        "SUBSTR('               ', 1, Languages.DisplayOrder) || " + table + ".Description END), " +
                                   " MIN(CASE WHEN LangCode=@lang THEN " + table + ".DisplayOrder ELSE " +
                                        table + ".DisplayOrder + 1000000 END), " +
                                   " MAX(CASE WHEN LangCode=@lang THEN " + table + ".LastModified ELSE " +
                                        "-" + table + ".LastModified END) " +
                            (Globals.Version099OrLater == true ? ", " + table + ".ColorId " : "") +
                            (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", " + table + ".Factor " : "") +
                            " FROM " + table + " INNER JOIN Languages ON " + table + ".LangCode = Languages.Code " +
                                " WHERE Languages.DisplayLang = @lang ";
            // extraWhere is added verbatim as SQL after the language filter, so it may refer to
            // the rating table or Languages columns and must be a complete boolean expression.
            if (extraWhere != "")
                txtSQL = txtSQL + " AND " + extraWhere;
            // Grouping by CAR, ColorId and Factor besides RatingId means these must be equal in
            // all language rows of a rating, or the rating appears once per distinct combination.
            // ORDER BY 6 sorts on the sixth selected column, the folded DisplayOrder, with
            // RatingId as tie-breaker.
            txtSQL = txtSQL + " GROUP BY " + table + ".RatingId, " + table + ".CAR " +
                            (Globals.Version099OrLater == true ? ", " + table + ".ColorId " : "") +
                            (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", " + table + ".Factor " : "") +
                            " ORDER BY 6, " + table + ".RatingId";

            System.Data.SQLite.SQLiteCommand cmd = sqlCommand(txtSQL, conn);
            cmd.Parameters.AddWithValue("@lang", lang);
            System.Data.SQLite.SQLiteDataReader dbReader = cmd.ExecuteReader();
            while (dbReader.Read())
            {
                // A value above 1000000 came from another language's row and had the offset added;
                // for example 1000003 is reduced back to deadline 3.
                int Deadline = dbReader.GetInt32(1);
                if (Deadline > 1000000)
                    Deadline = Deadline - 1000000;
                // MIN keeps the requested language's raw order when that row exists, because other
                // languages carry the offset; otherwise, for example, 1000002 becomes 2.
                int displayOrder1 = dbReader.GetInt32(5);
                if (displayOrder1 > 1000000)
                    displayOrder1 = displayOrder1 - 1000000;
                // Other-language timestamps were negated, so MAX keeps the requested language's
                // positive value whenever that row exists; a negative result means only other
                // languages exist and is flipped back.
                int lastModified1 = dbReader.GetInt32(6);
                if (lastModified1 < 0)
                    lastModified1 = -lastModified1;
                // ColorId follows the seven fixed columns at index 7 only when the version adds
                // it; Factor then moves to index 8, or stays at 7 when ColorId is absent.
                int myColorId = (Globals.Version099OrLater) ? dbReader.GetInt32(7) : 0;
                int myC1Factor = (Globals.productCustomization == ProductCustomizationType.Custom1) ? dbReader.GetInt32(Globals.Version099OrLater ? 8 : 7) : 0;
                // The record always carries the requested language code, even when its text came
                // from another language. Trim removes the DisplayOrder padding that the query adds
                // to other-language names and descriptions.
                retVal.Add(new RatingType(
                    dbReader.GetInt32(0),
                    lang,
                    dbReader.GetString(3).Trim(),
                    dbReader.GetString(4).Trim(),
                    Deadline,
                    dbReader.GetBoolean(2),
                    myColorId,
                    myC1Factor,
                    displayOrder1,
                    lastModified1));
            }
            // Rows are fully read before the reader is closed, so the returned collection does not
            // depend on the open reader.
            dbReader.Close();

            return retVal;
        }

        /// <summary>
        /// Return a specified rating for the given language
        /// </summary>
        public static RatingType getRating(string lang, int ratingId, string extraWhere = "")
        {
            // Stays null for a negative id or when no row exists in the language or in any
            // language displayed under it.
            RatingType retVal = null;

            if (ratingId >= 0)
            {
                string table = Globals.productCustomization == ProductCustomizationType.Custom1 ? "C1Ratings" : "Ratings";

                if (conn.State != ConnectionState.Open)
                    conn.Open();
                // The first UNION branch returns the exact-language row with DisplayOrder -1 so
                // that it sorts ahead of the rows from the second branch, which come from
                // languages shown under @lang. Only the first row is used, so the exact match wins
                // when present.
                string txtSQL = "SELECT " + table + ".RatingId, " + table + ".LangCode, " +
                                         table + ".Name, " + table + ".Description, " +
                                         table + ".DeadlineId, " + table + ".CAR, " +
                                         table + ".LastModified, -1 AS DisplayOrder " +
                            (Globals.Version099OrLater == true ? ", " + table + ".ColorId" : "") +
                            (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", " + table + ".Factor " : "") +
                            "  FROM " + table + " WHERE RatingId = " + ratingId.ToString() +
                                "   AND LangCode = @lang " +
                                " UNION " +
                                " SELECT " + table + ".RatingId, " + table + ".LangCode, " +
                                         table + ".Name, " + table + ".Description, " +
                                         table + ".DeadlineId, " + table + ".CAR, " +
                                         table + ".LastModified, DisplayOrder " +
                            (Globals.Version099OrLater == true ? ", " + table + ".ColorId" : "") +
                            (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", " + table + ".Factor " : "") +
                            "  FROM " + table + " INNER JOIN Languages ON " + table + ".LangCode = Languages.Code " +
                                " WHERE RatingId = " + ratingId.ToString() +
                                "   AND Languages.DisplayLang = @lang ";
                // Appended after the last WHERE, so the extra condition restricts only the second
                // UNION branch, not the exact-language row.
                if (extraWhere != "")
                    txtSQL = txtSQL + " AND " + extraWhere;
                // Sorting on DisplayOrder puts the -1 row of the exact language first; ties among
                // fallback languages fall to RatingId, which is the same for all rows here.
                txtSQL = txtSQL + " ORDER BY DisplayOrder, " + table + ".RatingId";
                System.Data.SQLite.SQLiteCommand cmd = sqlCommand(txtSQL, conn);
                cmd.Parameters.AddWithValue("@lang", lang);
                System.Data.SQLite.SQLiteDataReader dbReader = cmd.ExecuteReader();

                // Only the first row is read; the other rows are discarded when the reader closes.
                if (dbReader.Read())
                {
                    // Column positions are shifted by one compared with readRatings because
                    // LangCode is also selected: ColorId is at 8, Factor at 9, or at 8 without
                    // ColorId.
                    int myColorId = (Globals.Version099OrLater) ? dbReader.GetInt32(8) : 0;
                    int myC1Factor = (Globals.productCustomization == ProductCustomizationType.Custom1) ? dbReader.GetInt32(Globals.Version099OrLater ? 9 : 8) : 0;
                    // Unlike readRatings, the language code comes from the row, so a fallback row
                    // keeps its own LangCode, and the text is not trimmed. An exact match gets
                    // DisplayOrder -1, which updateRating treats as "leave unchanged".
                    retVal = new RatingType(dbReader.GetInt32(0), dbReader.GetString(1),
                        dbReader.GetString(2), dbReader.GetString(3),
                        dbReader.GetInt32(4), dbReader.GetBoolean(5), myColorId, myC1Factor,
                        dbReader.GetInt32(7), dbReader.GetInt32(6));
                }
                dbReader.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Insert a rating for a given language
        /// </summary>
        public static RecordUpdateStateType insertRating(int ratingId, string lang, string name, string description,
            int deadlineId, bool car, int colorId,
            int c1Factor, int displayOrder, out int lastModified, bool doCommit)
        {
            // Set before the try so the out value exists on every path; callers need it as the
            // LastModified value for later update or delete checks.
            lastModified = EpochNow();
            try
            {
                string table = (Globals.productCustomization == ProductCustomizationType.Custom1 ? "C1Ratings" : "Ratings");

                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                // A live shared transaction is joined rather than replaced; one that is null or
                // has no Connection is treated as finished and a new one is started.
                if ((transaction == null) || (transaction.Connection == null))
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                checkInsertLanguage(lang);

                // Insert the Rating
                System.Data.SQLite.SQLiteCommand cmd = sqlCommand("INSERT INTO " + table +
                            " (RatingId, LangCode, Name, Description, DeadlineId, CAR, DisplayOrder, LastModified " +
                            (Globals.Version099OrLater == true ? ", ColorId" : "") +
                            (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", Factor " : "") +
                            ") VALUES (" +
                            ratingId.ToString() + ", " +
                            "@lang, " +
                            "@name, " +
                            "@description, " +
                            deadlineId.ToString() + ", " +
                            car.ToString() + ", " +
                            displayOrder.ToString() + ", " +
                            lastModified.ToString() +
                            (Globals.Version099OrLater == true ? ", " + colorId.ToString() : "") +
                            (Globals.productCustomization == ProductCustomizationType.Custom1 ? ", " + c1Factor.ToString() : "") +
                            ")"
                    ,
                    conn);
                // Language, name and description go through parameters; ids, the order, the
                // timestamp and car (written as True or False by bool.ToString) are placed into
                // the SQL text.
                cmd.Parameters.AddWithValue("@lang", lang);
                cmd.Parameters.AddWithValue("@name", name);
                cmd.Parameters.AddWithValue("@description", description);
                // Exactly one affected row counts as success; any other count falls through to the
                // rollback.
                if (cmd.ExecuteNonQuery() == 1)
                {
                    insertAuditTrail("Insert Rating: " + name.Replace("\"", "\"\""));
                    // With doCommit false, or while a collective transaction is open, the insert
                    // stays pending in the shared transaction and the caller has to commit it
                    // later.
                    if ((collectiveTransactionOpen == false) && (transaction.Connection != null) && doCommit)
                        transaction.Commit();
                    return RecordUpdateStateType.Successful;
                }

                // The rollback discards the whole shared transaction, including any earlier
                // uncommitted work that joined it.
                if (transaction.Connection != null)
                    transaction.Rollback();
                return RecordUpdateStateType.Unsuccessful;
            }
            catch (Exception exc)
            {
                if (transaction.Connection != null)
                    transaction.Rollback();
                // A duplicate key is recognised only by the "duplicate values" text in the
                // exception message; every other failure maps to Unsuccessful.
                if (exc.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                else
                    return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Neither starts nor commits a transaction; the statement runs on the shared connection as
        /// it is.
        /// </summary>
        public static RecordUpdateStateType updateRating(RatingType rating, out int lastModified)
        {
            // The new timestamp is written into the row and returned, so the caller can replace
            // its stored LastModified for the next concurrency check.
            lastModified = EpochNow();
            try
            {

                string table = (Globals.productCustomization == ProductCustomizationType.Custom1 ? "C1Ratings" : "Ratings");

                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // Name, CAR and, depending on version and customization, ColorId and Factor are
                // always written; the remaining columns are optional.
                string txtSQL = "UPDATE " + table + "   SET Name = @name " +
                                "     , CAR = " + rating.CAR.ToString() +
                                    (Globals.Version099OrLater == true ? "     , ColorId = " + rating.ColorId.ToString() : "") +
                              (Globals.productCustomization == ProductCustomizationType.Custom1 ? "     , Factor = " + rating.C1Factor.ToString() : "");
                // An empty description leaves the stored one unchanged, so a description cannot be
                // cleared to empty through this method.
                if (rating.Description != "")
                    txtSQL = txtSQL + "     , Description = @description ";
                // A DeadlineId of -1 or lower keeps the stored deadline.
                if (rating.DeadlineId > -1)
                    txtSQL = txtSQL + "     , DeadlineId = " + rating.DeadlineId.ToString();
                // A DisplayOrder of -1 or lower keeps the stored order; getRating returns -1 for
                // an exact-language match, so such a record can be written back without changing
                // the order.
                if (rating.DisplayOrder > -1)
                    txtSQL = txtSQL + "     , DisplayOrder = " + rating.DisplayOrder.ToString();
                txtSQL = txtSQL + "     , LastModified = " + lastModified.ToString() +
                              " WHERE RatingId = " + rating.RatingId.ToString();
                // Without a LangCode every language row of the rating is updated and the timestamp
                // is not checked. With one, only that row changes, and only if its LastModified
                // still equals the value the caller read.
                if (rating.LangCode != "")
                    txtSQL = txtSQL + "   AND LangCode = @langCode " +
                                  "   AND LastModified = " + rating.LastModified.ToString();

                System.Data.SQLite.SQLiteCommand cmd = sqlCommand(txtSQL, conn);
                // All three parameters are bound on every call, even when the SQL text does not
                // use @langCode or @description.
                cmd.Parameters.AddWithValue("@langCode", rating.LangCode);
                cmd.Parameters.AddWithValue("@name", rating.Name);
                cmd.Parameters.AddWithValue("@description", rating.Description);
                // Zero rows means the timestamp no longer matched or the rating does not exist;
                // both are reported as UpdatedByOtherUser.
                if (cmd.ExecuteNonQuery() == 0)
                    return RecordUpdateStateType.UpdatedByOtherUser;
                insertAuditTrail("Update Rating: " + rating.Name.Replace("\"", "\"\""));
                return RecordUpdateStateType.Successful;
            }
            catch (Exception exc)
            {
                if (exc.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                else
                    return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Returns true as soon as any audit field row refers to the rating, in C1AuditFields for
        /// Custom1, otherwise in AuditFields.
        /// </summary>
        public static bool ratingIsUsed(int ratingId)
        {
            bool retVal = false;
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                string table = "AuditFields";
                if (Globals.productCustomization == ProductCustomizationType.Custom1)
                    table = "C1AuditFields";

                System.Data.SQLite.SQLiteDataReader dbReader = sqlCommand("SELECT RatingId " +
                                "  FROM " + table + " WHERE RatingId = " + ratingId.ToString(), conn).ExecuteReader();
                if (dbReader.Read())
                {
                    // The message is kept in lastErrorMessage for the caller to show, since only a
                    // bool is returned.
                    lastErrorMessage = Utils.AppMessage("27");
                    retVal = true;
                }
                dbReader.Close();
                return retVal;
            }
            catch (Exception)
            {
                lastErrorMessage = Utils.AppMessage("4");
                // Any failure during the check counts as "in use", so a delete that depends on it
                // is refused instead of going ahead unchecked.
                return true;
            }
        }

        public static RecordUpdateStateType deleteRating(RatingType rating)
        {
            // Stays true when the delete removes the last remaining language rows, and only then
            // does the usage check run.
            bool checkAssigned = true;
            try
            {
                string table = (Globals.productCustomization == ProductCustomizationType.Custom1 ? "C1Ratings" : "Ratings");

                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // If the rating still exists in another language, deleting one language leaves the
                // rating in place, so its references in audit fields do not block the delete.
                if (rating.LangCode != "")
                {
                    System.Data.SQLite.SQLiteCommand checkCmd = sqlCommand("SELECT RatingId " +
                                    "  FROM " + table + " WHERE RatingId = " + rating.RatingId.ToString() +
                                    " AND LangCode <> @langCode", conn);
                    checkCmd.Parameters.AddWithValue("@langCode", rating.LangCode);
                    System.Data.SQLite.SQLiteDataReader dbReader = checkCmd.ExecuteReader();
                    if (dbReader.Read())
                        checkAssigned = false;
                    dbReader.Close();
                }
                // ratingIsUsed leaves the reason in lastErrorMessage when it blocks the delete.
                if (checkAssigned && ratingIsUsed(rating.RatingId))
                    return RecordUpdateStateType.CannotDelete;

                // Without a LangCode all language rows of the rating are deleted; with one, only
                // that row, and only if its LastModified is unchanged.
                string txtSql = "DELETE FROM " + table + " WHERE RatingId = " + rating.RatingId.ToString();
                if (rating.LangCode != "")
                    txtSql = txtSql + " AND LangCode = @langCode " +
                         " AND LastModified = " + rating.LastModified.ToString();
                System.Data.SQLite.SQLiteCommand cmd = sqlCommand(txtSql, conn);
                cmd.Parameters.AddWithValue("@langCode", rating.LangCode);
                // Zero deleted rows means the row was already changed or removed; no transaction
                // is opened here, so nothing is rolled back.
                if (cmd.ExecuteNonQuery() == 0)
                    return RecordUpdateStateType.UpdatedByOtherUser;
                insertAuditTrail("Delete Rating: " + rating.Name.Replace("\"", "\"\""));
                return RecordUpdateStateType.Successful;
            }
            catch (Exception)
            {
                // Any exception, including one from the usage check, returns Unsuccessful.
                return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Takes the highest id across all language rows; for ids 1, 4 and 7 it returns 7.
        /// </summary>
        public static int getMaxRatingId()
        {
            int retVal = 0;
            string table = Globals.productCustomization == ProductCustomizationType.Custom1 ? "C1Ratings" : "Ratings";

            if (conn.State != ConnectionState.Open)
                conn.Open();

            string txtSQL = "SELECT MAX(RatingId) " +
                        "  FROM " + table;

            System.Data.SQLite.SQLiteDataReader dbReader = sqlCommand(txtSQL, conn).ExecuteReader();
            // MAX yields NULL on an empty table, so the result stays 0 in that case.
            if ((dbReader.Read()) && (dbReader[0] != System.DBNull.Value))
                retVal = dbReader.GetInt32(0);
            dbReader.Close();

            return retVal;
        }

        //========================
        //== Section functions ==
        //========================

        public static Collection<SectionType> readAllSections(string extraWhere = "")
        {
            // Returns one row per section and language, each taken from that language's latest
            // version, and unlike readSections it does not fold languages together.
            Collection<SectionType> retVal = new Collection<SectionType>();

            if (conn.State != ConnectionState.Open)
                conn.Open();

            // NULL VersionDate is compared as '0', which sorts before any yyyy-MM-dd text, so an
            // undated row is chosen only when no dated version exists. insertSection stores only
            // the date, so two versions created on the same day both match the maximum and both
            // are returned.
            string txtSQL = "SELECT SectionId, LangCode, Name, LastModified, Version, VersionDate " +
                            "  FROM Sections " +
                            " WHERE IFNULL(Sections.VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM Sections AS s1 WHERE s1.SectionId = Sections.SectionId and s1.LangCode = Sections.LangCode) ";

            // The extra condition is added verbatim after the version filter.
            if (extraWhere != "")
            {
                txtSQL = txtSQL + " AND " + extraWhere;
            }

            txtSQL = txtSQL + " ORDER BY SectionId";

            System.Data.SQLite.SQLiteDataReader dbReader = sqlCommand(txtSQL, conn).ExecuteReader();
            while (dbReader.Read())
            {
                // A missing VersionDate becomes Globals.MinDate instead of failing in
                // Convert.ToDateTime.
                DateTime iDate = Globals.MinDate;
                if (dbReader[5] != System.DBNull.Value)
                    iDate = Convert.ToDateTime(dbReader[5]);

                // The constructor takes id, language, version, date, name and LastModified in that
                // order; this is the only section reader that fills LastModified.
                retVal.Add(new SectionType(dbReader.GetInt32(0),
                                           dbReader.GetString(1),
                                           dbReader.GetInt32(4),
                                           iDate,
                                           dbReader.GetString(2),
                                           dbReader.GetInt32(3)));
            }
            dbReader.Close();

            return retVal;
        }

        /// <summary>
        /// Get list of all the sections for the given language
        /// </summary>
        public static Collection<SectionType> readSections(string lang, string extraWhere = "")
        {
            // Gives one row per section for the requested language, folding languages displayed
            // under it in the same way as readRatings.
            Collection<SectionType> retVal = new Collection<SectionType>();

            if (conn.State != ConnectionState.Open)
                conn.Open();

            // Names from other languages get DisplayOrder spaces in front, so MAX picks the
            // requested language's name when it exists. In SQLite the bare Version and VersionDate
            // columns take their values from the row that supplied that maximum.
            string txtSQL = "SELECT Sections.SectionId, " +
                                   "MAX(CASE WHEN LangCode=@lang THEN Sections.Name ELSE " +
                                        "SUBSTR('               ', 1, Languages.DisplayOrder) || Sections.Name END), " +
                                   "Version, VersionDate " +
                        "  FROM Sections INNER JOIN Languages ON Sections.LangCode = Languages.Code " +
                        " WHERE Languages.DisplayLang = @lang " +
                            " AND IFNULL(Sections.VersionDate, '0') = (SELECT MAX(IFNULL(VersionDate, '0')) FROM Sections AS s1 WHERE s1.SectionId = Sections.SectionId and s1.LangCode = Sections.LangCode) ";
            if (extraWhere != "")
            {
                txtSQL = txtSQL + " AND " + extraWhere;
            }

            // ORDER BY 2 sorts on the folded name, including any leading padding, before it is
            // trimmed.
            txtSQL = txtSQL + " GROUP BY Sections.SectionId " +
                            " ORDER BY 2";

            System.Data.SQLite.SQLiteCommand cmd = sqlCommand(txtSQL, conn);
            cmd.Parameters.AddWithValue("@lang", lang);
            System.Data.SQLite.SQLiteDataReader dbReader = cmd.ExecuteReader();
            while (dbReader.Read())
            {
                DateTime iDate = Globals.MinDate;
                if (dbReader[3] != System.DBNull.Value)
                    iDate = Convert.ToDateTime(dbReader[3]);

                // The requested language is set as LangCode whatever row supplied the name, and
                // the constructor used here takes no LastModified.
                retVal.Add(new SectionType(dbReader.GetInt32(0),
                                           lang,
                                           dbReader.GetInt32(2),
                                           iDate,
                                           dbReader.GetString(1).Trim()));
            }
            dbReader.Close();

            return retVal;
        }

        /// <summary>
        /// Unlike the other section readers it has no latest-version filter, and groups by Version
        /// so that each version of one section becomes one row.
        /// </summary>
        public static Collection<SectionType> readAllSectionVersions(string sectionId, string lang, string extraWhere = "")
        {
            Collection<SectionType> retVal = new Collection<SectionType>();

            if (conn.State != ConnectionState.Open)
                conn.Open();

            string txtSQL = "SELECT Sections.SectionId, " +
                                   "MAX(CASE WHEN LangCode=@lang THEN Sections.Name ELSE " +
                                        "SUBSTR('               ', 1, Languages.DisplayOrder) || Sections.Name END), " +
                                   "Version, VersionDate " +
                        "  FROM Sections INNER JOIN Languages ON Sections.LangCode = Languages.Code " +
                        " WHERE Languages.DisplayLang = @lang " +
                            " AND Sections.SectionId = @sectionId";
            if (extraWhere != "")
                txtSQL = txtSQL + " AND " + extraWhere;

            // ORDER BY 3 sorts the versions by their Version number.
            txtSQL = txtSQL + " GROUP BY Sections.SectionId, Version " +
                            " ORDER BY 3";

            System.Data.SQLite.SQLiteCommand cmd = sqlCommand(txtSQL, conn);
            cmd.Parameters.AddWithValue("@lang", lang);
            cmd.Parameters.AddWithValue("@sectionId", sectionId);
            System.Data.SQLite.SQLiteDataReader dbReader = cmd.ExecuteReader();
            while (dbReader.Read())
            {
                DateTime iDate = Globals.MinDate;
                if (dbReader[3] != System.DBNull.Value)
                    iDate = Convert.ToDateTime(dbReader[3]);

                retVal.Add(new SectionType(dbReader.GetInt32(0),
                                           lang,
                                           dbReader.GetInt32(2),
                                           iDate,
                                           dbReader.GetString(1).Trim()));
            }
            dbReader.Close();

            return retVal;
        }

        /// <summary>
        /// Insert a Section for the given language as a new version
        /// </summary>
        public static RecordUpdateStateType insertSection(int sectionId, string lang, string name, out int lastModified, bool doCommit = true)
        {
            // Returned to the caller as the LastModified of the new row, which updateSection and
            // deleteSection later match against.
            lastModified = EpochNow();
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                // Joins a live shared transaction or starts a new one, as insertRating does, so
                // the version lookup and the insert run in the same transaction.
                if ((transaction == null) || (transaction.Connection == null))
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                checkInsertLanguage(lang);

                // The first version of a section in a language is 0.
                int newVers = 0;

                // Get the next version
                System.Data.SQLite.SQLiteCommand versCmd = sqlCommand("SELECT MAX(Version) " +
                                "  FROM Sections " +
                                " WHERE SectionId = " + sectionId.ToString() +
                                "   AND LangCode = @lang ", conn);
                versCmd.Parameters.AddWithValue("@lang", lang);
                System.Data.SQLite.SQLiteDataReader dbReader = versCmd.ExecuteReader();
                // MAX is NULL when the section has no row in this language yet; otherwise the next
                // version is one higher, so existing versions 0 and 1 give 2.
                if (dbReader.Read() && dbReader[0] != System.DBNull.Value)
                    newVers = dbReader.GetInt32(0) + 1;
                dbReader.Close();

                // Insert the Section
                System.Data.SQLite.SQLiteCommand cmd = sqlCommand("INSERT INTO Sections (" +
                            "SectionId, LangCode, Version, VersionDate, Name, LastModified) " +
                            "VALUES (" + sectionId.ToString() + ", " +
                            "@lang, " +
                            newVers.ToString() + ", " +
                            "\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\", " +
                            "@name, " +
                            lastModified.ToString() + ")"
                    , conn);
                // The version number, date and timestamp go into the SQL text; the date is
                // enclosed in double quotes, which SQLite reads as a string because no column has
                // that name.
                cmd.Parameters.AddWithValue("@lang", lang);
                cmd.Parameters.AddWithValue("@name", name);
                if (cmd.ExecuteNonQuery() == 1)
                {
                    // The audit entry also records the new version number, so each version can be
                    // traced.
                    insertAuditTrail("Insert Section: ID:" + sectionId.ToString() + "  NAME:" + name.Replace("\"", "\"\"") + "  VERSION: " + newVers.ToString());
                    // A pending insert remains in the shared transaction when doCommit is false or
                    // a collective transaction is open.
                    if ((collectiveTransactionOpen == false) && (transaction.Connection != null) && doCommit)
                        transaction.Commit();
                    return RecordUpdateStateType.Successful;
                }

                    // A row count other than one discards the shared transaction, including work
                    // that other calls left pending in it.
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.Unsuccessful;
                }
            catch (Exception exc)
            {
                if (transaction.Connection != null)
                    transaction.Rollback();
                // Duplicates are detected from the message text, as in insertRating.
                if (exc.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                else
                    return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Renames exactly one row in place, the one whose SectionId, language and LastModified
        /// match, without creating a new version; it joins an existing transaction but does not
        /// start one.
        /// </summary>
        public static RecordUpdateStateType updateSection(SectionType section, out int lastModified, bool doCommit)
        {
            lastModified = EpochNow();
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                System.Data.SQLite.SQLiteCommand cmd = sqlCommand("UPDATE Sections " +
                            "   SET Name = @name " +
                            "     , LastModified = " + lastModified.ToString() +
                            " WHERE SectionId = " + section.SectionId.ToString() +
                            "   AND LangCode = @langCode " +
                            "   AND LastModified = " + section.LastModified.ToString()
                , conn);
                cmd.Parameters.AddWithValue("@langCode", section.LangCode);
                cmd.Parameters.AddWithValue("@name", section.Name);
                // No matching row means the timestamp changed or the row is gone; the shared
                // transaction is rolled back and the caller is told UpdatedByOtherUser.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    if ((transaction != null) && (transaction.Connection != null))
                        transaction.Rollback();
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }
                insertAuditTrail("Update Section: " + section.Name.Replace("\"", "\"\""));

                // Commits only an existing live transaction and only when no collective
                // transaction is open and doCommit is set.
                if ((collectiveTransactionOpen == false) && (transaction != null) && (transaction.Connection != null) && doCommit)
                    transaction.Commit();

                return RecordUpdateStateType.Successful;
            }
            catch (Exception exc)
            {
                if ((transaction != null) && (transaction.Connection != null))
                    transaction.Rollback();
                if (exc.Message.Contains("duplicate values"))
                    return RecordUpdateStateType.RecordAlreadyExists;
                else
                    return RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Returns true when the section is referenced by an audit section, or for Custom1 also by
        /// SSFields.
        /// </summary>
        public static bool sectionIsUsed(int sectionId)
        {
            // Check if the section is used anywhere
            bool retVal = false;
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                System.Data.SQLite.SQLiteDataReader dbReader = sqlCommand("SELECT SectionId " +
                                "  FROM AuditSections " +
                                " WHERE SectionId = " + sectionId.ToString(), conn).ExecuteReader();
                if (dbReader.Read())
                {
                    lastErrorMessage = Utils.AppMessage("42");
                    retVal = true;
                }
                dbReader.Close();

                // The second query runs only if the first found nothing, so lastErrorMessage
                // always describes the first reason found.
                if ((retVal == false) && (Globals.productCustomization == ProductCustomizationType.Custom1))
                {
                    dbReader = sqlCommand("SELECT SectionId " +
                                "  FROM SSFields " +
                                " WHERE SectionId = " + sectionId.ToString(), conn).ExecuteReader();
                    if (dbReader.Read())
                    {
                        lastErrorMessage = Utils.AppMessage("C1-35");
                        retVal = true;
                    }
                    dbReader.Close();
                }

                return retVal;
            }
            catch (Exception)
            {
                lastErrorMessage = Utils.AppMessage("4");
                // As in ratingIsUsed, a failed check blocks the delete and sets message "4".
                return true;
            }
        }

        /// <summary>
        /// Opens or joins the shared transaction so that deleting child rows and the section rows
        /// either all commit or all roll back.
        /// </summary>
        public static RecordUpdateStateType deleteSection(SectionType section, bool doCommit = true)
        {
            bool checkAssigned = true;
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                if ((transaction == null) || (transaction.Connection == null))
                    transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                // A section that still exists in another language is not fully removed, so usage
                // is not checked and child rows are kept.
                if (section.LangCode != "")
                {
                    System.Data.SQLite.SQLiteCommand checkCmd = sqlCommand("SELECT 1  " +
                                    "  FROM Sections WHERE SectionId = " + section.SectionId.ToString() +
                                    "   AND LangCode <> @langCode ", conn);
                    checkCmd.Parameters.AddWithValue("@langCode", section.LangCode);
                    System.Data.SQLite.SQLiteDataReader dbReader = checkCmd.ExecuteReader();
                    if (dbReader.Read())
                        checkAssigned = false;
                    dbReader.Close();
                }

                // The rollback also discards any uncommitted work from earlier calls in the shared
                // transaction.
                if (checkAssigned && sectionIsUsed(section.SectionId))
                {
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.CannotDelete;
                }

                // Subsections are deleted only when the section disappears completely. For
                // Custom1, SSFields references already count as usage in sectionIsUsed, so they
                // are not deleted here.
                if (checkAssigned)
                {
                    // Delete the subsections
                    sqlCommand("DELETE FROM Subsections " +
                                " WHERE SectionId = " + section.SectionId.ToString(), conn).ExecuteNonQuery();
                    // Delete the section's SS fields
                    if (Globals.productCustomization != ProductCustomizationType.Custom1)
                    {
                        sqlCommand("DELETE FROM SSFields " +
                                    " WHERE SectionId = " + section.SectionId.ToString(), conn).ExecuteNonQuery();
                    }
                }

                // Without a LangCode every version in every language is deleted. With one, only
                // rows of that language whose LastModified matches are deleted, which can be
                // several versions if they share the timestamp.
                string sSql = "DELETE FROM Sections " +
                                " WHERE SectionId = " + section.SectionId.ToString();
                if (section.LangCode != "")
                    sSql = sSql + "   AND LangCode = @langCode " +
                        "   AND LastModified = " + section.LastModified.ToString();

                System.Data.SQLite.SQLiteCommand cmd = sqlCommand(sSql, conn);
                cmd.Parameters.AddWithValue("@langCode", section.LangCode);
                // Rolling back here also undoes the subsection and SSFields deletes made earlier
                // in this call.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    return RecordUpdateStateType.UpdatedByOtherUser;
                }
                // Only the id is logged here, not the name.
                insertAuditTrail("Delete Section: " + section.SectionId.ToString());

                // With doCommit false or a collective transaction open, the deletes stay pending
                // until the caller commits.
                if ((collectiveTransactionOpen == false) && (transaction.Connection != null) && doCommit)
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
        /// Covers every version and language row; returns 0 when the Sections table is empty.
        /// </summary>
        public static int getMaxSectionId()
        {
            int retVal = 0;

            if (conn.State != ConnectionState.Open)
                conn.Open();

            string txtSQL = "SELECT MAX(SectionId) " +
                        "  FROM Sections";

            System.Data.SQLite.SQLiteDataReader dbReader = sqlCommand(txtSQL, conn).ExecuteReader();
            if ((dbReader.Read()) && (dbReader[0] != System.DBNull.Value))
                retVal = dbReader.GetInt32(0);
            dbReader.Close();

            return retVal;
        }
    }
}
