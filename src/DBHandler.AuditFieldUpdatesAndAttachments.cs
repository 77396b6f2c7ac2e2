/*
 * Persists edits to audit fields and their file attachments in SQLite, through the shared static
 * connection and transaction of DBHandler. updateAuditField rewrites a field's main row and its
 * per-language text row, and on a field move it also repoints the attachments through
 * updateAuditFieldAttachments. deleteAuditFields removes the attachments first, then the language
 * rows, then the main rows. The writers reuse any open transaction and commit only when asked and
 * when no collective transaction is open; an audit-trail line is written before each commit.
 * Optimistic concurrency works by matching the stored LastModified epoch in the WHERE clause and
 * treating a zero-row update as a change by another user.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Data;
using System.Data.SQLite;
using System.Windows;

namespace SafetyAudit
{
	public partial class DBHandler
	{
        /// <summary>
        /// Saves one audit field in two steps: first the main row in AuditFields (or C1AuditFields
        /// for Custom1), then its text row in the matching Lang table, inserting that text row when
        /// none exists for the language. A positive newFieldId moves the item to that field and
        /// takes the field's latest SSFields version. On success auditField.LastModified is set to
        /// the new stamp, which is why it is passed by ref.
        /// </summary>
        static public SafetyAuditTypes.RecordUpdateStateType updateAuditField(ref SafetyAuditTypes.AuditFieldType auditField, bool doCommit, int newFieldId = 0)
        {
            // With no connection object the method writes nothing and reports Successful.
            if (conn == null)
            {
                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }

            // One epoch stamp is shared by the main row, the text row and the in-memory object, so
            // the next save's LastModified match sees the same value in all three.
            int now = EpochNow();
            string table = "AuditFields";
            string c1Elements = "";
            string c1Responsible = "";
            string c1NamedElements = "";
            string c1NamedResponsibles = "";

            // Custom1 writes to the C1 tables and also carries compliance, progress, deadline,
            // completion date and the responsible text; the other fragments stay empty so the
            // shared query text is unchanged for other products.
            if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
            {
                table = "C1AuditFields";
                string c1CompletionDate = "null";
                // Globals.MinDate means no completion date, so the SQL literal null is written;
                // any other date goes in as a quoted yyyy-MM-dd string with the time dropped.
                if (auditField.C1CompletionDate != Globals.MinDate)
                {
                    c1CompletionDate = "\"" + auditField.C1CompletionDate.Date.ToString("yyyy-MM-dd") + "\"";
                }
                c1Elements = ", ComplianceInd=" + auditField.C1Compliance.ToString() + ", ProgressId=" + auditField.C1ProgressId.ToString() + ", DeadlineId=" + auditField.C1DeadlineId.ToString() + ", CompletionDate=" + c1CompletionDate;
                c1Responsible = ", Responsible=@responsible";
                c1NamedElements = ", Responsible";
                c1NamedResponsibles = ", @responsible";
                // In multiple-fields mode the Lang row is tied to its parent by AuditFieldId, so a
                // fallback insert must name that column and supply the parent's Id.
                if (Globals.FieldsMultiple)
                {
                    c1NamedElements += ", AuditFieldId";
                    c1NamedResponsibles += ", " + auditField.Id.ToString();
                }
            }

            // -1 means no version was found, and the queries then write "Version = Version", which
            // leaves the stored version as it is.
            int version = -1;

            try
			{
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                // An existing transaction is reused so this update can join a larger unit of work;
                // a new one is started only when none is live.
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                }

                // On a move the version is taken as the highest SSFields version of the target
                // field. If no row matches, MAX returns NULL, the DBNull check fails and version
                // stays -1.
                if (newFieldId > 0)
                {
                    string whereClause = "SELECT MAX(Version) " +
				        " FROM SSFields " +
				        " WHERE ";
                    // Custom1 field ids are looked up without section and subsection scoping.
                    if (Globals.productCustomization != SafetyAuditTypes.ProductCustomizationType.Custom1)
                    {
                        whereClause += " SectionId = " + auditField.SectionId.ToString() + " AND SubsectionId = " + auditField.SubsectionId.ToString() + " AND ";
                    }
                    whereClause += " FieldId = " + newFieldId.ToString();
                    SQLiteDataReader reader = sqlCommand(whereClause, conn).ExecuteReader();
                    if (reader.Read() && reader[0] != DBNull.Value)
                    {
                        version = reader.GetInt32(0);
                    }
                    reader.Close();
                }

                // "FieldId = FieldId" keeps the current field when no move is asked for; for
                // newFieldId 7 the clause becomes "FieldId = 7".
                string insertFieldQuery = "UPDATE " + table +
				           "   SET FieldId = " + (newFieldId > 0 ? newFieldId.ToString() : "FieldId") +
				           "     , Version = " + (version == -1 ? "Version" : version.ToString()) + 
				           "     , RatingId = " + auditField.RatingId.ToString() +
				           "     , CARNo = " + auditField.CARNo.ToString() +
				           "     , LastModified = " + now.ToString() +
				           c1Elements +
				           " WHERE AuditId = " + auditField.AuditId.ToString();
                if (Globals.productCustomization != SafetyAuditTypes.ProductCustomizationType.Custom1)
                {
                    insertFieldQuery += "   AND SectionId = " + auditField.SectionId.ToString() +
				           "   AND SubsectionId = " + auditField.SubsectionId.ToString();
                }
                // Rows are keyed by FieldId in single-field mode. In multiple-fields mode Custom1
                // keys by the row Id, and other products by audit, section and subsection alone.
                if (Globals.FieldsMultiple == false)
                {
                    insertFieldQuery += "   AND FieldId = " + auditField.FieldId.ToString();
                }
                else
                {
                    if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                    {
                        insertFieldQuery += "   AND Id = " + auditField.Id.ToString();
                    }
                }
                // The stored LastModified must still equal the value the caller loaded. If another
                // save has stamped the row since, the UPDATE matches nothing.
                insertFieldQuery += "   AND LastModified = " + auditField.LastModified.ToString();
                // Zero rows means the row was changed or removed meanwhile; the transaction is
                // rolled back and the caller is told another user updated it.
                if (sqlCommand(insertFieldQuery, conn).ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }

                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }
            }
			catch (System.Exception e)
			{
                if (transaction.Connection != null)
                {
                    transaction.Rollback();
                }

                // Exceptions are mapped by message text: one containing "duplicate values" becomes
                // RecordAlreadyExists, anything else Unsuccessful, and in both cases the
                // transaction has been rolled back.
                if (e.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }

			// The second step runs only after the main row was updated, inside the same
			// transaction, so a failure here also rolls back the main-row change.
			try
			{
				// The text columns go in as parameters, while ids and the stamp are concatenated.
				// The Lang row is not checked against LastModified, so it is overwritten whatever
				// its stamp.
				string insertTextQuery = "UPDATE " + table + "Lang" +
				           "    SET FieldId = " + (newFieldId > 0 ? newFieldId.ToString() : "FieldId") +
				           "     , Version = " + (version == -1 ? "Version" : version.ToString()) +
				           "     , Findings = @findings" +
				           "     , Recommendation = @recommendation" +
				           "     , Comments = @comments" +
				           "     , Referencess = @references" +
				           "     , LastModified = " + now.ToString() +
				           c1Responsible +
				           " WHERE AuditId = " + auditField.AuditId.ToString();
                if (Globals.productCustomization != SafetyAuditTypes.ProductCustomizationType.Custom1)
                {
                    insertTextQuery += "   AND SectionId = " + auditField.SectionId.ToString() +
                        "   AND SubsectionId = " + auditField.SubsectionId.ToString();
                }
                if (Globals.FieldsMultiple == false)
                {
                    insertTextQuery += "   AND FieldId = " + auditField.FieldId.ToString();
                }
                else
                {
                    if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                    {
                        insertTextQuery += "   AND AuditFieldId = " + auditField.Id.ToString();
                    }
                }
                // Only the row in the field's own language is touched; other translations keep
                // their text.
                insertTextQuery += "   AND LangCode = @langCode";
				SQLiteCommand updateTextCmd = sqlCommand(insertTextQuery, conn);
				updateTextCmd.Parameters.AddWithValue("@langCode", auditField.LangCode);
				updateTextCmd.Parameters.AddWithValue("@findings", auditField.Findings);
				updateTextCmd.Parameters.AddWithValue("@recommendation", auditField.Recommendation);
				updateTextCmd.Parameters.AddWithValue("@comments", auditField.Comments);
				updateTextCmd.Parameters.AddWithValue("@references", auditField.References);
				if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
				{
					updateTextCmd.Parameters.AddWithValue("@responsible", auditField.C1Responsible);
				}
				// No text row for this language yet, so one is inserted, taking the version either
				// from the SSFields lookup or from the main row just updated.
				if (updateTextCmd.ExecuteNonQuery() == 0)
				{
					string versionValue = version.ToString();
					// Without a looked-up version the new Lang row copies Version from its parent
					// row via a subquery built with the same keys as the main update, limited to
					// one row.
					if (version == -1)
					{
						versionValue = "(SELECT Version FROM " + table + " WHERE AuditId = @auditId";
						if (Globals.productCustomization != SafetyAuditTypes.ProductCustomizationType.Custom1)
						{
							versionValue += " AND SectionId = @sectionId AND SubsectionId = @subsectionId";
						}
						if (Globals.FieldsMultiple == false)
						{
							versionValue += " AND FieldId = @fieldId";
						}
						else if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
						{
							versionValue += " AND Id = @id";
						}
						versionValue += " LIMIT 1)";
					}
					// Section and subsection ids are always written here, even for Custom1 where
					// the update does not filter on them. The field id is the move target when one
					// was given.
					SQLiteCommand insertTextCmd = sqlCommand("INSERT INTO " + table + "Lang (AuditId, SectionId, SubsectionId, FieldId, Version, LangCode, Findings, " +
						" Recommendation, Comments, Referencess, LastModified" + c1NamedElements + ") " +
						" VALUES (" + auditField.AuditId.ToString() + ", " + auditField.SectionId.ToString() + ", " +
						auditField.SubsectionId.ToString() + ", " + (newFieldId > 0 ? newFieldId.ToString() : auditField.FieldId.ToString()) + ", " +
						versionValue + ", @langCode, " + 
						"@findings, " +
						"@recommendation, " +
						"@comments, " +
						"@references, " +
						now.ToString() + c1NamedResponsibles + ")", conn);
					insertTextCmd.Parameters.AddWithValue("@langCode", auditField.LangCode);
					if (version == -1)
					{
						insertTextCmd.Parameters.AddWithValue("@auditId", auditField.AuditId);
						insertTextCmd.Parameters.AddWithValue("@sectionId", auditField.SectionId);
						insertTextCmd.Parameters.AddWithValue("@subsectionId", auditField.SubsectionId);
						insertTextCmd.Parameters.AddWithValue("@fieldId", newFieldId > 0 ? newFieldId : auditField.FieldId);
						insertTextCmd.Parameters.AddWithValue("@id", auditField.Id);
					}
					// A single space is appended to every text value on this insert path only; the
					// UPDATE path stores the text unchanged.
					insertTextCmd.Parameters.AddWithValue("@findings", auditField.Findings + " ");
					insertTextCmd.Parameters.AddWithValue("@recommendation", auditField.Recommendation + " ");
					insertTextCmd.Parameters.AddWithValue("@comments", auditField.Comments + " ");
					insertTextCmd.Parameters.AddWithValue("@references", auditField.References + " ");
					if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
					{
						insertTextCmd.Parameters.AddWithValue("@responsible", auditField.C1Responsible);
					}
					// A zero-row insert is reported like a concurrency conflict after rolling
					// back.
					if (insertTextCmd.ExecuteNonQuery() == 0)
					{
						if (transaction.Connection != null)
						{
							transaction.Rollback();
						}

						return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
					}
				}

                // The new stamp becomes the object's LastModified so the next save's concurrency
                // check matches what was just written.
                auditField.LastModified = now;

                // Attachments are moved only when the target field differs from the current one;
                // saving to the same field leaves them in place.
                if (newFieldId > 0 && newFieldId != auditField.FieldId)
                {
					// update attacchments as well
					SafetyAuditTypes.RecordUpdateStateType updateReturnData = SafetyAuditTypes.RecordUpdateStateType.Successful;
					// The attachment object carries the current FieldId and newFieldId is the move
					// argument. doCommit is false so the attachment change stays inside this
					// transaction.
					updateReturnData = updateAuditFieldAttachments(new SafetyAuditTypes.AuditFieldAttachmentType(0, auditField.AuditId, auditField.SectionId, auditField.SubsectionId, 
						auditField.FieldId, "ENG", "", null, auditField.Id), false, newFieldId);
					// Successful and UpdatedByOtherUser both let the save go on; any other result
					// rolls back the whole field update and is returned as is.
					switch (updateReturnData)
					{
						case SafetyAuditTypes.RecordUpdateStateType.Successful:
						case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
							break;
						default:
						    if (transaction != null && transaction.Connection != null)
						    {
						        transaction.Rollback();
						    }

						    return updateReturnData;
					}
				}

				// The audit-trail text names the field by its SSFields description (the moved-to
				// field on a move), the audit number and the node name, with double quotes
				// doubled. It reads ssFieldArray[0], so the field must exist in SSFields.
				SafetyAuditTypes.AuditType audit = getAudit(auditField.AuditId, "ENG");
				SafetyAuditTypes.StructureNodeType node = getCompanyNodeByNodeId(audit.NodeId, audit.LangCode);
				Collection<SafetyAuditTypes.SSFieldType> ssFieldArray = readSSFields(auditField.SectionId, auditField.SubsectionId, auditField.LangCode, "FieldId=" + (newFieldId > 0 ? newFieldId.ToString() : auditField.FieldId.ToString()), false);
				insertAuditTrail("Update Field " + ssFieldArray[0].Description.Replace("\"", "\"\"") + " for Audit number " + audit.AuditNum.ToString() + 
					" (Node: " + node.Name.Replace("\"", "\"\"") + ")");

                // Inside a collective transaction, or with doCommit false, the work stays
                // uncommitted for the owner of the transaction to finish.
                if (collectiveTransactionOpen == false && transaction.Connection != null & doCommit)
                {
                    transaction.Commit();
                }

                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
			catch (System.Exception e)
			{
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

		/// <summary>
		/// Deletes audit-field rows and their language rows, after first removing their attachments
		/// without committing. A FieldId of 0 or less widens the delete to every field under the
		/// section (and subsection) and turns off the zero-row checks and the audit trail.
		/// SubsectionId -1 compares the column with itself, which matches any non-null subsection.
		/// </summary>
		static public SafetyAuditTypes.RecordUpdateStateType deleteAuditFields(SafetyAuditTypes.AuditFieldType auditField, bool doCommit)
		{
			string table = "AuditFields";
			if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
			{
				table = "C1AuditFields";
			}

			try
			{
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

				SafetyAuditTypes.RecordUpdateStateType updateReturnData = SafetyAuditTypes.RecordUpdateStateType.Successful;
				// Attachments go first with doCommit false, so they join the same transaction as
				// the rows removed below.
				updateReturnData = deleteAuditFieldAttachments(new SafetyAuditTypes.AuditFieldAttachmentType (0, auditField.AuditId, 
						auditField.SectionId, auditField.SubsectionId, auditField.FieldId, "ENG", "", null, auditField.Id), false);
				switch (updateReturnData)
				{
					case SafetyAuditTypes.RecordUpdateStateType.Successful:
					case SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser:
						// The transaction is started only after the attachment step, which may
						// already have opened one on the shared field.
						if (transaction == null || transaction.Connection == null)
						{
							transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
						}

						string deleteTextQuery = "DELETE FROM " + table + "Lang" +
						           "  WHERE AuditId = " + auditField.AuditId.ToString() +
						           " AND SectionId = " + auditField.SectionId.ToString() +
						           " AND SubsectionId = " + (auditField.SubsectionId > -1 ? auditField.SubsectionId.ToString() : "SubsectionId");
						// In multiple-fields mode the Lang rows belong to the parent row through
						// AuditFieldId, so the parent Id is used rather than FieldId.
						if (auditField.FieldId > 0)
						{
						    if (Globals.FieldsMultiple == false)
						    {
						        deleteTextQuery += "   AND FieldId = " + auditField.FieldId.ToString();
						    }
						    else
						    {
						        deleteTextQuery += "   AND AuditFieldId = " + auditField.Id.ToString();
						    }
						}
				
						// For a single field, a missing language row counts as a failure; for a
						// section-wide delete, zero rows is accepted.
						if (sqlCommand(deleteTextQuery, conn).ExecuteNonQuery() == 0 && auditField.FieldId > 0)
						{
							if (transaction.Connection != null)
							{
								transaction.Rollback();
							}

							return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
						}

						string deleteFieldQuery = "DELETE FROM " + table +
						           " WHERE AuditId = " + auditField.AuditId.ToString() +
						           " AND SectionId = " + auditField.SectionId.ToString() +
						           " AND SubsectionId = " + (auditField.SubsectionId > -1 ? auditField.SubsectionId.ToString() : "SubsectionId");
						if (auditField.FieldId > 0)
						{
						    if (Globals.FieldsMultiple == false)
						    {
						        // Only single-field mode checks LastModified, so a row changed by
						        // someone else is not deleted; multiple-fields mode deletes by Id
						        // without that check.
						        deleteFieldQuery += " AND FieldId = " + auditField.FieldId.ToString() +
						               " AND LastModified = " + auditField.LastModified.ToString();
						    }
						    else
						    {
						        deleteFieldQuery += " AND Id = " + auditField.Id.ToString();
						    }
                        }

						// A zero-row delete of a single field means the concurrency check failed
						// or the row is already gone.
						if (sqlCommand(deleteFieldQuery, conn).ExecuteNonQuery() == 0 && auditField.FieldId > 0)
						{
							if (transaction.Connection != null)
							{
								transaction.Rollback();
							}

							return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
						}

						// Section-wide deletes write no audit-trail line.
						if (auditField.FieldId > 0)
						{
							SafetyAuditTypes.AuditType audit = getAudit(auditField.AuditId, "ENG");
							SafetyAuditTypes.StructureNodeType node = getCompanyNodeByNodeId(audit.NodeId, audit.LangCode);
							Collection<SafetyAuditTypes.SSFieldType> ssFieldArray = readSSFields(auditField.SectionId, auditField.SubsectionId, auditField.LangCode, "FieldId=" + auditField.FieldId.ToString(), false);
							insertAuditTrail("Delete Field " + ssFieldArray[0].Description.Replace("\"", "\"\"") + " from Audit number " + audit.AuditNum.ToString() +
								" (Node: " + node.Name.Replace("\"", "\"\"") + ")");
						}

						// Same commit rule as the other writers: only outside a collective
						// transaction and only when doCommit is set.
						if (collectiveTransactionOpen == false && transaction.Connection != null & doCommit)
						{
							transaction.Commit();
						}

						return SafetyAuditTypes.RecordUpdateStateType.Successful;
					default:
						if (transaction != null && transaction.Connection != null)
						{
							transaction.Rollback();
						}

                        return updateReturnData;
				}
			}
			catch (System.Exception)
			{
				if (transaction.Connection != null)
				{
					transaction.Rollback();
				}
				return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
			}
		}

		/// <summary>
		/// Sets CompletionDate on every rated Custom1 field of one audit to today plus a number of
		/// days read from C1Deadlines. The field's own DeadlineId is tried first, then the deadline
		/// linked to its rating, then zero days. Fields with RatingId 0 or less are left alone.
		/// </summary>
		static public SafetyAuditTypes.RecordUpdateStateType c1RecomputeAuditFieldCompletionDates(int auditId, bool doCommit)
		{
			int now = EpochNow();

			try
			{
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                }

                // Deadline names are cast to integers and turned into a DATE modifier; a name of
                // "30" gives DATE('now', '+30 day'). Each lookup prefers the row in the current
                // language and otherwise takes any one row.
                SQLiteCommand recomputeCmd = sqlCommand("UPDATE C1AuditFields " + 
                    "   SET CompletionDate = DATE('now', '+' || IFNULL((SELECT CAST(name AS INTEGER) " +
                    " FROM C1Deadlines " +
                    " WHERE C1Deadlines.DeadlineId=C1AuditFields.DeadlineId " +
                    " ORDER BY CASE C1Deadlines.LangCode WHEN @currentLanguage THEN 0 ELSE 1 END ASC LIMIT 1), " +
                    " IFNULL((SELECT CAST(C1Deadlines.Name AS INTEGER) " +
                    " FROM C1Deadlines " +
                    " INNER JOIN C1Ratings ON C1Ratings.DeadlineId = C1Deadlines.DeadlineId " +
                    " WHERE C1Ratings.RatingId = C1AuditFields.RatingId " +
                        " ORDER BY CASE C1Deadlines.LangCode WHEN @currentLanguage THEN 0 ELSE 1 END ASC LIMIT 1), " +
                    "'0')) || ' day') " +
                    "     , LastModified = " + now.ToString() +
                    " WHERE AuditId = " + auditId.ToString() + " AND RatingId > 0", conn);
                // The current language decides which deadline row wins the ORDER BY when several
                // translations exist.
                recomputeCmd.Parameters.AddWithValue("@currentLanguage", Convert.ToString(Globals.CurrentLanguage));
                recomputeCmd.ExecuteNonQuery();

                // Unlike the other writers here, the commit depends only on doCommit and a live
                // transaction, not on collectiveTransactionOpen.
                if (transaction != null && transaction.Connection != null & doCommit)
                {
                    transaction.Commit();
                }

                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
			catch (System.Exception e)
			{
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

		/// <summary>
		/// Returns attachments in one of two modes. With id 0 or less it lists every attachment of
		/// the item, without file bytes; with a positive id it returns that single attachment
		/// together with its bytes. An empty collection comes back when there is no database
		/// connection.
		/// </summary>
		static public Collection<SafetyAuditTypes.AuditFieldAttachmentType> readAuditFieldAttachments(int auditId, int sectionId, int subsectionId, int fieldId, int id, int auditFieldId, string lang)
		{
			Collection<SafetyAuditTypes.AuditFieldAttachmentType>  retCol = new Collection<SafetyAuditTypes.AuditFieldAttachmentType>();
			if (isConnectedToDB() == false)
			{
			    return retCol;
			}

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

			string afaQuery;
			// In list mode the item is matched by section, subsection and field, or by
			// AuditFieldId in multiple-fields mode; LangCode is not filtered.
			if (id <= 0)
			{
				afaQuery = "SELECT Id, AuditId, SectionId, SubsectionId, FieldId, AttachedFileName, AuditFieldId " +
				    "  FROM AuditFieldAttachments " +
				    " WHERE AuditId = " + auditId.ToString();
				if (Globals.FieldsMultiple == false)
				{
				    afaQuery += " AND SectionId = " + sectionId.ToString() + " AND SubsectionId = " + subsectionId.ToString() +
				        " AND FieldId = " + fieldId.ToString();
				}
				else
				{
				    afaQuery += " AND AuditFieldId = " + auditFieldId.ToString();
                }
			}
			else
			{
				afaQuery = "SELECT Id, AuditId, SectionId, SubsectionId, FieldId, AttachedFileName, AuditFieldId " +
				    "  FROM AuditFieldAttachments " +
				    " WHERE Id = " + id.ToString();
			}

			SQLiteDataReader reader = sqlCommand(afaQuery, conn).ExecuteReader();
			while (reader.Read())
			{
				byte[] attachedFile = null;
				// The blob is read with a separate scalar query and only in single-id mode, so
				// listing a field does not load every file into memory.
				if (id > 0)
				{
					afaQuery = "SELECT AttachedFile" +
						           "  FROM AuditFieldAttachments " +
						           " WHERE Id = " + reader.GetInt32(0).ToString();

					object retVal = sqlCommand(afaQuery, conn).ExecuteScalar();
					if (retVal != null && retVal.GetType() != typeof(System.DBNull))
					{
						attachedFile = (byte[])retVal;
					}
				}

				// Audit, section, subsection, field and language in the result come from the
				// arguments rather than the row; a NULL AuditFieldId becomes 0.
				retCol.Add(new SafetyAuditTypes.AuditFieldAttachmentType(reader.GetInt32(0), auditId, sectionId,
					subsectionId, fieldId, lang, reader.GetString(5), attachedFile, reader[6] != DBNull.Value ? reader.GetInt32(6) : 0));
			}

			reader.Close();

			return retCol;
		}

		/// <summary>
		/// Counts an item's attachments with the same item match as the list mode of
		/// readAuditFieldAttachments, without reading any file data; it returns 0 when not
		/// connected.
		/// </summary>
		public static int countAuditFieldAttachments(int auditId, int sectionId, int subsectionId, int fieldId, int auditFieldId, string lang)
		{
			if (isConnectedToDB() == false)
			{
			    return 0;
			}

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            string afaQuery = "SELECT COUNT(*) " +
                "  FROM AuditFieldAttachments " +
                " WHERE AuditId = " + auditId.ToString();

            // Single-field mode counts by section, subsection and field; multiple-fields mode
            // counts by the parent AuditFieldId alone.
            if (Globals.FieldsMultiple == false)
            {
                afaQuery += " AND SectionId = " + sectionId.ToString() + " AND SubsectionId = " + subsectionId.ToString() +
				        " AND FieldId = " + fieldId.ToString();
            }
            else
            {
                afaQuery += " AND AuditFieldId = " + auditFieldId.ToString();
            }

			SQLiteDataReader reader = sqlCommand(afaQuery, conn).ExecuteReader();

            int count = 0;
			if (reader.Read())
			{
				count = reader.GetInt32(0);
			}

			reader.Close();

			return count;
		}

		/// <summary>
		/// Inserts one attachment row, returns its new key through newId (-1 if the insert never
		/// completes) and writes an audit-trail line. On failure the transaction is rolled back and
		/// the result is mapped like the other writers.
		/// </summary>
		static public SafetyAuditTypes.RecordUpdateStateType insertAuditFieldAttachment(SafetyAuditTypes.AuditFieldAttachmentType attachedFile, bool doCommit, out int newId)
		{
			newId = -1;
			int now = EpochNow();

			try
			{
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                }

				SQLiteCommand insCmd = sqlCommand("INSERT INTO AuditFieldAttachments (AuditId, LangCode, " +
					" SectionId, SubsectionId, " +
					" FieldId, AttachedFileName, AttachedFile, LastModified" +
					(Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? ", AuditFieldId" : "") + ") " +
						" VALUES (" + attachedFile.AuditId.ToString() + ", @langCode, " +
						attachedFile.SectionId.ToString() + ", " + attachedFile.SubsectionId.ToString() + ", " +
						attachedFile.FieldId.ToString() + ", " +
						" @fileName, @file, " + now.ToString() +
						(Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? ", " + attachedFile.AuditFieldId.ToString() : "") + ")", conn);
				insCmd.Parameters.AddWithValue("@langCode", attachedFile.LangCode);
				insCmd.Parameters.AddWithValue("@fileName", attachedFile.AttachedFileName);

				if (attachedFile.AttachedFile != null)
				{
					insCmd.Parameters.Add("@file", DbType.Binary).Value = attachedFile.AttachedFile;
				}

				if (insCmd.ExecuteNonQuery() == 0)
				{
					if (transaction.Connection != null)
					{
						transaction.Rollback();
					}

					return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
				}

				// SQLITE_SEQUENCE holds the last AUTOINCREMENT value of each table, and the insert
				// has just raised it, so it reads back the new row's Id within this transaction.
				insCmd.CommandText = "SELECT seq FROM SQLITE_SEQUENCE WHERE name='AuditFieldAttachments';";
				newId = Convert.ToInt32(insCmd.ExecuteScalar());

				// The audit-trail line names the file, the field description, the audit number and
				// the node, with double quotes doubled.
				SafetyAuditTypes.AuditType audit = getAudit(attachedFile.AuditId, "ENG");
				SafetyAuditTypes.StructureNodeType node = getCompanyNodeByNodeId(audit.NodeId, audit.LangCode);
				Collection<SafetyAuditTypes.SSFieldType> ssFieldArray = readSSFields(attachedFile.SectionId, attachedFile.SubsectionId, attachedFile.LangCode, "FieldId=" + attachedFile.FieldId.ToString(), false);
				insertAuditTrail("Attach File " + attachedFile.AttachedFileName.Replace("\"", "\"\"") + " to Field " + ssFieldArray[0].Description.Replace("\"", "\"\"") + " for Audit number " + audit.AuditNum.ToString() +
					" (Node: " + node.Name.Replace("\"", "\"\"") + ")");

				// Committed only outside a collective transaction and when doCommit is set;
				// otherwise the new row and its id remain pending.
				if (collectiveTransactionOpen == false && transaction.Connection != null && doCommit)
				{
					transaction.Commit();
				}

				return SafetyAuditTypes.RecordUpdateStateType.Successful;
			}
            catch (System.Exception e)
            {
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

		/// <summary>
		/// Two modes. When newFieldId &gt; 0, all attachments of the item, in the given language,
		/// are repointed to that field. Otherwise the name and bytes of the item's attachment
		/// with attachedFile.Id are replaced, or a new attachment is inserted when none matches.
		/// </summary>
		static public SafetyAuditTypes.RecordUpdateStateType updateAuditFieldAttachments(SafetyAuditTypes.AuditFieldAttachmentType attachedFile, bool doCommit, int newFieldId = 0)
		{
			// The same stamp goes on any inserted row. Attachment rows updated in place keep their
			// LastModified, and no concurrency check is made on them.
			int now = EpochNow();

			try
			{
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                }

                // A move changes only FieldId; a replace swaps both the file name and the bytes.
                string afaQuery = "UPDATE AuditFieldAttachments ";
				if (newFieldId > 0)
				{
				    afaQuery += " SET FieldId = " + newFieldId.ToString();
				}
				else
				{
				    afaQuery += " SET AttachedFileName = @fileName" +
				        " , AttachedFile = @file ";
                }
				afaQuery += " WHERE AuditId = " + attachedFile.AuditId.ToString();
                // The item match mirrors readAuditFieldAttachments: section, subsection and field
                // in single-field mode, or AuditFieldId in multiple-fields mode.
                if (Globals.FieldsMultiple == false)
                {
                    afaQuery += " AND SectionId = " + attachedFile.SectionId.ToString() + " AND SubsectionId = " + attachedFile.SubsectionId.ToString() +
				        " AND FieldId = " + attachedFile.FieldId.ToString();
                }
                else
                {
                    afaQuery += " AND AuditFieldId = " + attachedFile.AuditFieldId.ToString();
                }
				afaQuery += " AND LangCode = @langCode";
				// Only the one attachment is replaced; a move takes all of the item's.
				if (newFieldId <= 0)
				{
				    afaQuery += " AND Id = @id";
				}

				SQLiteCommand updFAFile = sqlCommand(afaQuery, conn);
				updFAFile.Parameters.AddWithValue("@langCode", attachedFile.LangCode);
				if (newFieldId <= 0)
				{
					updFAFile.Parameters.AddWithValue("@fileName", attachedFile.AttachedFileName);
					updFAFile.Parameters.AddWithValue("@id", attachedFile.Id);
				}

				if (attachedFile.AttachedFile != null)
				{
					updFAFile.Parameters.Add("@file", DbType.Binary).Value = attachedFile.AttachedFile;
				}

				// Zero rows when replacing means the attachment is new, so it is inserted. A move
				// that matches nothing simply goes on to the audit trail.
				if (updFAFile.ExecuteNonQuery() == 0)
				{
					if (newFieldId == 0)
					{
						// new file attachment
						SQLiteCommand insCmd = sqlCommand("INSERT INTO AuditFieldAttachments (AuditId, LangCode, " +
							" SectionId, SubsectionId, " +
							" FieldId, AttachedFileName, AttachedFile, LastModified" +
							(Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? ", AuditFieldId" : "") + ") " +
								" VALUES (" + attachedFile.AuditId.ToString() + ", @langCode, " +
								attachedFile.SectionId.ToString() + ", " + attachedFile.SubsectionId.ToString() + ", " +
								(newFieldId > 0 ? newFieldId.ToString() : attachedFile.FieldId.ToString()) + ", " +
								" @fileName, @file, " + now.ToString() +
								(Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1 ? ", " + attachedFile.AuditFieldId.ToString() : "") + ")", conn);
						insCmd.Parameters.AddWithValue("@langCode", attachedFile.LangCode);
						insCmd.Parameters.AddWithValue("@fileName", attachedFile.AttachedFileName);

						if (attachedFile.AttachedFile != null)
						{
							insCmd.Parameters.Add("@file", DbType.Binary).Value = attachedFile.AttachedFile;
						}

						if (insCmd.ExecuteNonQuery() == 0)
						{
						    if (transaction.Connection != null)
						    {
						        transaction.Rollback();
						    }

							return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
						}
					}
				}

				// The audit trail uses the target field on a move; on the move call from
				// updateAuditField the file name is the empty string passed there.
				SafetyAuditTypes.AuditType audit = getAudit(attachedFile.AuditId, "ENG");
				SafetyAuditTypes.StructureNodeType node = getCompanyNodeByNodeId(audit.NodeId, audit.LangCode);
				Collection<SafetyAuditTypes.SSFieldType> ssFieldArray = readSSFields(attachedFile.SectionId, attachedFile.SubsectionId, attachedFile.LangCode, "FieldId=" +
					(newFieldId > 0 ? newFieldId.ToString() : attachedFile.FieldId.ToString()), false);
				insertAuditTrail("Update Attached File " + attachedFile.AttachedFileName.Replace("\"", "\"\"") + " in Field " + ssFieldArray[0].Description.Replace("\"", "\"\"") + " for Audit number " + audit.AuditNum.ToString() +
					" (Node: " + node.Name.Replace("\"", "\"\"") + ")");

                if (collectiveTransactionOpen == false && transaction.Connection != null & doCommit)
                {
                    transaction.Commit();
                }

                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
			catch (System.Exception e)
			{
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
    }
}
