/*
 * Stores the company structure tree and the language list in SQLite, through the shared static
 * connection `conn` and the shared `transaction`. Each tree node is one CompanyStructure row plus
 * one CompanyStructureNames row per language. Most writes open the connection if needed and start
 * a ReadCommitted transaction when none is live. They commit at the end unless
 * `collectiveTransactionOpen` is set or the caller passed doCommit false. Failures roll back and
 * are mapped to RecordUpdateStateType values. Deleting and copying recurse down the tree with
 * doCommit false, so only the outermost call commits, and at site level they hand off to
 * deleteAudit and copyAudit.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;
using System.Text;
using System.Windows.Forms;

#pragma warning disable IDE0063 // Use simple 'using' statement

namespace SafetyAudit
{
    public partial class DBHandler
    {
	    /// <summary>
	    /// Inserts a node in two phases, first the structure row and then its names row in
	    /// node.LangCode, both in one transaction. The caller supplies node.Id; the copy code below
	    /// picks ids with getMaxNodeId()+1. lastModified is set before anything runs, so the out
	    /// value is filled even when the method fails. It matches the structure row's timestamp;
	    /// the names row takes its own EpochNow() call.
	    /// </summary>
	    public static SafetyAuditTypes.RecordUpdateStateType insertCompanyNode(SafetyAuditTypes.StructureNodeType node, out int lastModified)
	    {
		    lastModified = EpochNow();

            try
            {
                // The shared connection is opened on demand and left open, so the following calls
                // reuse it.
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                }
                // Ensures the node's language is known before any node rows are written; this call
                // runs before this method begins its own transaction.
                checkInsertLanguage(node.LangCode);
                // Level is stored as its integer value, and ParentId is stored here and again in
                // the names row.
                String structureSql = "INSERT INTO CompanyStructure (Id, ParentId, NodeLevel, LastModified) VALUES (" + node.Id.ToString() + ", " + node.ParentId.ToString() + ",  " + ((int)node.Level).ToString() + ", " + lastModified.ToString() + ")";

                // The code treats a transaction whose Connection is null as finished, which is the
                // state after a commit or rollback. In that case it starts a new one; otherwise it
                // joins the transaction already open.
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                }
                // Zero affected rows counts as failure, and the transaction is rolled back before
                // returning.
                if (sqlCommand(structureSql, conn).ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }

            }
            catch (Exception ex)
            {
                if (transaction.Connection != null)
                {
                    transaction.Rollback();
                }
                // Duplicate keys are recognised only by this text in the exception message. An
                // insert that reuses an existing Id therefore returns RecordAlreadyExists rather
                // than Unsuccessful.
                if (ex.Message.Contains("duplicate values"))
                {
                    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
                }
                else
                {
                    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
                }
            }

            // This phase is reached only when the structure row was inserted. Any failure here
            // rolls back that row as well, because both phases share the transaction.
            try
		    {
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                }
                // Each text field is wrapped in double quotes, with inner double quotes doubled.
                // For example, Acme "North" is written as "Acme ""North""". Only the language code
                // is bound as a parameter.
                String namesSql = "INSERT INTO CompanyStructureNames (NodeId, LangCode, Name, Country, Address, Contractor, Subcontractors, ParentId, LastModified) VALUES (" + node.Id.ToString() + ", @langCode, \"" + node.Name.Replace("\"", "\"\"") + "\", \"" + node.Country.Replace("\"", "\"\"") + "\", \"" + node.Address.Replace("\"", "\"\"") + "\", \"" + node.Contractor.Replace("\"", "\"\"") + "\", \"" + node.Subcontractors.Replace("\"", "\"\"") + "\", " + node.ParentId.ToString() + ",  " + EpochNow().ToString() + ")";

                SQLiteCommand namesCmd = sqlCommand(namesSql, conn);
                namesCmd.Parameters.AddWithValue("@langCode", node.LangCode);
                // Exactly one inserted row is success; anything else rolls back both rows.
                if (namesCmd.ExecuteNonQuery() == 1)
                {
                    // The audit trail entry is written before the commit, so a later rollback of
                    // the collective transaction discards it along with the node.
                    insertAuditTrail("Insert Company node: " + node.Name.Replace("\"", "\"\""));


                    // While a collective transaction is open, the rows stay pending and whoever
                    // opened that transaction must commit them.
                    if (!collectiveTransactionOpen && transaction.Connection != null)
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
		    catch (Exception ex)
		    {
                if (transaction.Connection != null)
                {
                    transaction.Rollback();
                }
			    if(ex.Message.Contains("duplicate values")) 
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
	    /// Updates a node under an optimistic check on the structure row's LastModified, then
	    /// updates or creates its names row for node.LangCode. Both rows get the same new
	    /// lastModified. That value is returned through the out parameter so the caller can keep it
	    /// for the next update.
	    /// </summary>
	    public static SafetyAuditTypes.RecordUpdateStateType updateCompanyNode(SafetyAuditTypes.StructureNodeType node, out int lastModified)
	    {
		    lastModified = EpochNow();

		    try
		    {
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                }
                
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                }

                // The WHERE clause also requires the stored LastModified to equal the one the
                // caller read. For example, suppose the node was read at 1000 and someone else
                // saved it at 1005. No row then matches, and the method returns
                // UpdatedByOtherUser. A missing Id gives the same result.
                String structureSql = "UPDATE CompanyStructure"
                            + "   SET ParentId = " + node.ParentId.ToString()
                            + "     , NodeLevel = " + ((int)node.Level).ToString()
                            + "     , LastModified = " + lastModified.ToString()
                            + " WHERE Id = " + node.Id.ToString()
                            + "   AND LastModified = " + node.LastModified.ToString();
                                

                if (sqlCommand(structureSql, conn).ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }
		    }
		    catch (Exception ex)
		    {
                if (transaction.Connection != null)
                {
                    transaction.Rollback();
                }
                if (ex.Message.Contains("duplicate values"))
			    {
				    return SafetyAuditTypes.RecordUpdateStateType.RecordAlreadyExists;
			    }
			    else
			    {
				    return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
			    }
		    }

            // This phase runs only after the guarded structure update changed a row.
            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                }
                
                // The names update is not guarded by LastModified; it matches only on node id and
                // language.
                String namesSql = "UPDATE CompanyStructureNames"
                        + "   SET Name = \"" + node.Name.Replace("\"", "\"\"") + "\""
                        + "     , Country = \"" + node.Country.Replace("\"", "\"\"") + "\""
                        + "     , Address = \"" + node.Address.Replace("\"", "\"\"") + "\""
                        + "     , Contractor = \"" + node.Contractor.Replace("\"", "\"\"") + "\""
                        + "     , Subcontractors = \"" + node.Subcontractors.Replace("\"", "\"\"") + "\""
                        + "     , ParentId = " + node.ParentId.ToString() 
                        + "     , LastModified = " + lastModified.ToString()
                        + " WHERE NodeId = " + node.Id.ToString()
                        + "   AND LangCode = @langCode";
                
                SQLiteCommand updateCmd = sqlCommand(namesSql, conn);
                updateCmd.Parameters.AddWithValue("@langCode", node.LangCode);
                // Zero rows here means the node has no text in this language yet, for example a
                // node created under another language. The row is then inserted, so saving in a
                // new language adds a translation.
                if(updateCmd.ExecuteNonQuery() == 0)
                {
                    String insertNamesSql = "INSERT INTO CompanyStructureNames (NodeId, LangCode, Name, Country, Address, Contractor, Subcontractors, ParentId, LastModified) VALUES (" + node.Id.ToString() + ", @langCode, \"" + node.Name.Replace("\"", "\"\"") + "\", \"" + node.Country.Replace("\"", "\"\"") + "\", \"" + node.Address.Replace("\"", "\"\"") + "\", \"" + node.Contractor.Replace("\"", "\"\"") + "\", \"" + node.Subcontractors.Replace("\"", "\"\"") + "\", " + node.ParentId.ToString() + ",  " + lastModified.ToString() + ")";

                    SQLiteCommand insertCmd = sqlCommand(insertNamesSql, conn);
                    insertCmd.Parameters.AddWithValue("@langCode", node.LangCode);
                    // An insert that adds nothing is reported as UpdatedByOtherUser, and both
                    // phases are rolled back.
                    if (insertCmd.ExecuteNonQuery() == 0)
                    {
                        if (transaction.Connection != null)
                        {
                            transaction.Rollback();
                        }
                        return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                    }
                }

                insertAuditTrail("Update Company node: " + node.Name.Replace("\"", "\"\""));


                if (!collectiveTransactionOpen && transaction.Connection != null)
                {
                    transaction.Commit();
                }
                return SafetyAuditTypes.RecordUpdateStateType.Successful;

            }
            catch (Exception ex)
            {
                if (transaction.Connection != null)
                {
                    transaction.Rollback();
                }
                if (ex.Message.Contains("duplicate values"))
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
        /// Deletes a node together with everything below it, then its names rows in every language
        /// and its structure row. Recursive calls pass doCommit false, so the commit happens only
        /// in the outermost call, and not at all while a collective transaction is open.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType deleteCompanyNode(SafetyAuditTypes.StructureNodeType node, bool doCommit = true)
	    {
		    try
		    {
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                }
                
                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                }

                // For company and project levels, the children are found by ParentId and each is
                // deleted recursively. The recursive calls share this transaction and leave the
                // commit to this call. An inner failure rolls it back, and the deletion stops with
                // the child's result.
                if (node.Level == SafetyAuditTypes.StructureLevelType.Contract || node.Level == SafetyAuditTypes.StructureLevelType.Project)
                {
                    // The reader stays open while the recursive calls run further commands on the
                    // same connection, and it is closed on both exit paths.
                    SQLiteDataReader rdr = sqlCommand("SELECT Id, NodeLevel"
                                                  + "   FROM CompanyStructure"
                                                  + "  WHERE ParentId = " + node.Id.ToString(), conn).ExecuteReader();
                    while (rdr.Read())
                    {
                        // The child is rebuilt from only its Id and NodeLevel, with empty texts
                        // and LastModified 0. Those two values steer the deletion, and the child's
                        // audit trail entry therefore carries an empty name.
                        SafetyAuditTypes.RecordUpdateStateType childResult = deleteCompanyNode(new SafetyAuditTypes.StructureNodeType(rdr.GetInt32(0), Globals.CurrentLanguage,
                                                       "", "", "", "", "", node.Id, (SafetyAuditTypes.StructureLevelType)rdr.GetInt32(1), 0), false);
                        if (childResult != SafetyAuditTypes.RecordUpdateStateType.Successful)
                        {
                            rdr.Close();
                            return childResult;
                        }
                    }
                    rdr.Close();

                }
                else if (node.Level == SafetyAuditTypes.StructureLevelType.Site)
                {
                    // The audit table depends on the product customization. The same choice is
                    // made again in deleteLanguage.
                    String auditTable = "Audits";
                    if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1) auditTable = "C1Audits";

                    SQLiteDataReader rdr = sqlCommand("SELECT Id, AuditNum, LastModified"
                                                  + "   FROM " + auditTable
                                                  + "  WHERE NodeId = " + node.Id.ToString(), conn).ExecuteReader();
                    while (rdr.Read())
                    {
                        // Each audit is rebuilt from its Id, AuditNum and stored LastModified,
                        // with placeholder dates and texts. It is passed with doCommit false, so
                        // its removal joins this transaction.
                        SafetyAuditTypes.RecordUpdateStateType auditResult = deleteAudit(new SafetyAuditTypes.AuditType(rdr.GetInt32(0), node.Id, Globals.CurrentLanguage, rdr.GetInt32(1),
                                                                    new DateTime(), new DateTime(),
                                                                    SafetyAuditTypes.LegislationUsedType.National, "", "", "", rdr.GetInt32(2)), false);
                        // A failed audit delete has rolled the transaction back; the site's
                        // deletion stops with its result.
                        if (auditResult != SafetyAuditTypes.RecordUpdateStateType.Successful)
                        {
                            rdr.Close();
                            return auditResult;
                        }
                    }
                    rdr.Close();
                }

                // Names rows are deleted before the structure row. If none exist, for example
                // because another user already deleted the node, the whole deletion is rolled back
                // and reported as UpdatedByOtherUser.
                if(sqlCommand("DELETE FROM CompanyStructureNames"
                            + "  WHERE NodeId = " + node.Id.ToString(), conn).ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }

                // Reaching this point with no structure row left is reported the same way, after
                // the names deletion has been rolled back.
                if (sqlCommand("DELETE FROM CompanyStructure"
                            + "  WHERE Id = " + node.Id.ToString(), conn).ExecuteNonQuery() == 0)
                {
                    if (transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;
                }

                insertAuditTrail("Delete project/site: " + node.Name.Replace("\"", "\"\""));


                // doCommit is false in recursive calls, so only the top call commits. All levels
                // of the subtree become permanent together.
                if (!collectiveTransactionOpen && doCommit && transaction.Connection != null)
                {
                    transaction.Commit();
                }
                return SafetyAuditTypes.RecordUpdateStateType.Successful;

            }
            catch (Exception)
            {
                if (transaction.Connection != null)
                {
                    transaction.Rollback();
                }
                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;
            }
        }

        /// <summary>
        /// Reads one node's structure row and its texts in lang. It returns null when the id is not
        /// found, and also returns null on any exception because the catch is empty. If
        /// getTextByLang returns null, the node is still returned with all five texts empty.
        /// </summary>
        public static SafetyAuditTypes.StructureNodeType getCompanyNodeByNodeId(int nodeId, string lang)
	    {
		    SafetyAuditTypes.StructureNodeType currentNode = null;

		    try
		    {
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                }

                SQLiteDataReader rdr = sqlCommand("SELECT Id, ParentId, NodeLevel, LastModified"
                            + "   FROM CompanyStructure"
                            + "  WHERE Id = " + nodeId.ToString(), conn).ExecuteReader();

				if(rdr.Read())
				{
                    String name = "";
                    String country = "";
                    String address = "";
                    String contractor = "";
                    String subcontractors = "";

                    // The column array fixes the indices read below, from 0 for Name to 4 for
                    // Subcontractors. Reordering one requires reordering the other.
                    String[] node = getTextByLang(lang, "CompanyStructureNames", new string[] { "Name", "Country", "Address", "Contractor", "Subcontractors" },
                                                                  "CompanyStructureNames.NodeId = " + nodeId.ToString());
                    if (node != null)
                    {
                        name = node[0];
                        country = node[1];
                        address = node[2];
                        contractor = node[3];
                        subcontractors = node[4];
                    }
					currentNode = new SafetyAuditTypes.StructureNodeType(rdr.GetInt32(0), lang,
                                                                  name, country, address, contractor, subcontractors, 
																  rdr.GetInt32(1), (SafetyAuditTypes.StructureLevelType)rdr.GetInt32(2), rdr.GetInt32(3));
				}

				rdr.Close();
			
		    }
		    catch(Exception)
		    {
		    }

		    return currentNode;

	    }

        /// <summary>
        /// Copies the source node's subtree under destNodeId. With includeSourceNode true, the
        /// source itself is first copied as a new child of dest, with texts in every language, and
        /// the rest goes under that copy. With false, the source's children or audits go straight
        /// under dest. Recursive calls always include their node and pass doCommit false. The flags
        /// are only passed through to copyAudit for site-level audits.
        /// </summary>
        public static bool copyCompanyNodeStructure(int sourceNodeId, int destNodeId, string lang, bool includeSourceNode, bool copyFindings, bool copyRatings, bool copyComments, bool copyRecommendation, bool copyReferences, bool copyAttachments, bool doCommit = true)
	    {
		    // Copying a node onto itself, or from or to id 0, does nothing and still reports
		    // success.
		    if (sourceNodeId == destNodeId || sourceNodeId == 0 || destNodeId == 0) return true;
		    try
		    {
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                }

                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                }

                // If the source does not exist, sourceNode is null. Its first use then throws, and
                // the inner catch turns that into a rollback and false.
                SafetyAuditTypes.StructureNodeType sourceNode = getCompanyNodeByNodeId(sourceNodeId, lang);

				int nodeId = destNodeId;

			    try
			    {

                    if (includeSourceNode)
				    {
					    // The new id is the current maximum plus one, for example 42 becomes 43.
					    // getMaxNodeId reads on the same connection, so it sees rows inserted
					    // earlier in this transaction, and the next copied node in the same run
					    // gets 44.
					    int newNodeId = getMaxNodeId() + 1;

                        String structureSql = "INSERT INTO CompanyStructure (Id, ParentId, NodeLevel, LastModified) VALUES ("
											    + newNodeId.ToString() + ", "
											    + destNodeId.ToString() + ", "
											    + ((int)sourceNode.Level).ToString() + ", "
											    + EpochNow().ToString() + ")";
                        if (sqlCommand(structureSql, conn).ExecuteNonQuery() == 0)
						{
                            if (transaction.Connection != null)
                            {
                                transaction.Rollback();
                            }
							return false;
						}

                        // The copy's text in lang is taken from sourceNode as read in lang.
                        checkInsertLanguage(lang);
                        String namesSql = "INSERT INTO CompanyStructureNames (NodeId, ParentId, LangCode, Name, Country, Address, Contractor, Subcontractors, LastModified) VALUES ("
												+ newNodeId.ToString() + ", "
												+ destNodeId.ToString() + ", @lang, \""
												+ sourceNode.Name.Replace("\"", "\"\"") + "\", \""
                                                + sourceNode.Country.Replace("\"", "\"\"") + "\", \""
                                                + sourceNode.Address.Replace("\"", "\"\"") + "\", \""
                                                + sourceNode.Contractor.Replace("\"", "\"\"") + "\", \""
                                                + sourceNode.Subcontractors.Replace("\"", "\"\"") + "\", "
												+ EpochNow().ToString() + ")";
                        SQLiteCommand namesCmd = sqlCommand(namesSql, conn);
                        namesCmd.Parameters.AddWithValue("@lang", lang);
                        if (namesCmd.ExecuteNonQuery() == 0)
						{
                            if (transaction.Connection != null)
                            {
                                transaction.Rollback();
                            }
                            return false;
						}

						// Copies the source's rows in every other language under the new id and
						// parent. The row count is not checked, because the source may have no
						// other languages.
						String otherLanguagesSql = "INSERT INTO CompanyStructureNames (NodeId, ParentId, LangCode, Name, Country, Address, Contractor, Subcontractors, LastModified) "
										+ " SELECT " + newNodeId.ToString() + ", "
											    + destNodeId.ToString() + ", "
											    + "LangCode, Name, Country, Address, Contractor, Subcontractors, "
											    + EpochNow().ToString()
									    + "   FROM CompanyStructureNames "
									    + "  WHERE NodeId = " + sourceNode.Id.ToString()
									    + "    AND LangCode <> @lang";
						SQLiteCommand otherLanguagesCmd = sqlCommand(otherLanguagesSql, conn);
						otherLanguagesCmd.Parameters.AddWithValue("@lang", lang);
						otherLanguagesCmd.ExecuteNonQuery();

						// From here on, children and audits are attached to the copy instead of
						// dest.
						nodeId = newNodeId;
				    }

				    if(sourceNode.Level != SafetyAuditTypes.StructureLevelType.Site)
				    {
                        // Each node returned for the source id is copied recursively. Because
                        // includeSourceNode is true there, every level below keeps its own node.
                        Collection<SafetyAuditTypes.StructureNodeType> nodes = readCompanyStructure(lang, sourceNode.Id);

					    foreach(SafetyAuditTypes.StructureNodeType node in nodes)
					    {
						    if(!copyCompanyNodeStructure(node.Id, nodeId, lang, true, copyFindings, copyRatings, copyComments, copyRecommendation, copyReferences, copyAttachments, false))
						    {
                                if (transaction.Connection != null)
                                {
                                    transaction.Rollback();
                                }
							    return false;
						    }

					    }
				    }
				    else
				    {
					    // At site level the source's audits are copied to the target node instead.
					    // Each copy joins this transaction through doCommit false.
					    String condition = " NodeId=" + sourceNodeId.ToString() + " ";
					    Collection<SafetyAuditTypes.AuditType> audits = readAudits(lang, condition);
					    
					    foreach(SafetyAuditTypes.AuditType audit in audits)
					    {
						    SafetyAuditTypes.RecordUpdateStateType result = copyAudit(audit.Id, lang, nodeId, copyFindings, copyRatings, copyComments, copyRecommendation, copyReferences, copyAttachments, false);

						    if(result != SafetyAuditTypes.RecordUpdateStateType.Successful)
						    {
                                if (transaction.Connection != null)
                                {
                                    transaction.Rollback();
                                }
                                return false;
						    }
					    }
				    }
			    }
			    catch(Exception ex)
			    {
				    // An exception whose message mentions duplicate values is ignored. Execution
				    // continues to the audit trail entry and the commit, keeping whatever was
				    // copied before the exception.
				    if(!ex.Message.Contains("duplicate values")) 
				    {
                        if (transaction.Connection != null)
                        {
                            transaction.Rollback();
                        }
                        return false;
				    }
			    }

			    // if the insert did not fail, then an audit trail record need to be inserted
			    SafetyAuditTypes.StructureNodeType source = getCompanyNodeByNodeId(sourceNodeId, lang);
			    SafetyAuditTypes.StructureNodeType dest = getCompanyNodeByNodeId(destNodeId, lang);

			    // Both nodes are read again in lang only to name them in the trail entry. A null
			    // result throws here, and the outer catch turns that into a rollback and false.
			    insertAuditTrail("Copy structure from " + source.Name.Replace("\"","\"\"") + " to " + dest.Name.Replace("\"","\"\""));

                if (!collectiveTransactionOpen && doCommit && transaction.Connection != null)
                {
                    transaction.Commit();
                }

                return true;

		    }
		    catch
		    {
                if (transaction.Connection != null)
                {
                    transaction.Rollback();
                }
			    return false;
		    }
	    }

	    /// <summary>
	    /// Returns the largest Id in CompanyStructure, or 0 when the table is empty, because MAX
	    /// then yields NULL.
	    /// </summary>
	    public static int getMaxNodeId()
	    {
		    int result = 0;

            if (conn.State != System.Data.ConnectionState.Open)
            {
                conn.Open();
            }

            SQLiteDataReader rdr = sqlCommand("SELECT MAX(Id)"
							+ "   FROM CompanyStructure", conn).ExecuteReader();
		
			if(rdr.Read())
			{
				if(rdr[0] != DBNull.Value)
				{
					result = rdr.GetInt32(0);
				}
			}

			rdr.Close();

			return result;

	    }


        /// <summary>
        /// Returns Languages rows ordered by DisplayOrder. An empty displayLang returns every pair
        /// of code and display language. Otherwise it returns only the names of the languages as
        /// seen in that display language.
        /// </summary>
        public static Collection<SafetyAuditTypes.LanguageType> readLanguages(String displayLang = "")
        {
            Collection<SafetyAuditTypes.LanguageType> queryResult = new Collection<SafetyAuditTypes.LanguageType>();
            if (conn.State != System.Data.ConnectionState.Open)
            {
                conn.Open();
            }

            String str = "SELECT Code, DisplayLang, Name, DisplayOrder, LastModified"
                            + "   FROM Languages ";

            // The clause and its parameter are added under the same test and must stay paired. A
            // parameter without the clause, or the reverse, breaks the command.
            if (displayLang != "")
            {
                str += " WHERE DisplayLang = @displayLang ";
            }

            str += " ORDER BY DisplayOrder";

            SQLiteCommand cmd = sqlCommand(str, conn);
            if (displayLang != "")
            {
                cmd.Parameters.AddWithValue("@displayLang", displayLang);
            }
            SQLiteDataReader rdr = cmd.ExecuteReader();

            while (rdr.Read())
            {
                queryResult.Add(new SafetyAuditTypes.LanguageType(rdr.GetString(0), rdr.GetString(1), rdr.GetString(2),
                                                    rdr.GetInt32(3), "", rdr.GetInt32(4)));
            }
            rdr.Close();

            return queryResult;
        }


        /// <summary>
        /// Adds a language as its own display row (Code = DisplayLang = code). Then, for every
        /// language that has such a self row, it adds two cross rows. Example: with en ("English",
        /// order 1) present, inserting de "Deutsch" order 2 adds (de,de,Deutsch,2),
        /// (de,en,Deutsch,2) and (en,de,English,1). Cross names are copied untranslated, and
        /// updateLanguage can change them later.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType insertLanguage(String code, String name, int displayOrder)
        {

            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                }

                SQLiteDataReader rdr;

                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                }

                SQLiteCommand insertCmd = sqlCommand(" INSERT INTO Languages (Code, DisplayLang, Name, DisplayOrder, LastModified) "
                        + " VALUES (@code, @code, \""
                        + name.Replace("\"", "\"\"") + "\","
                        + displayOrder.ToString() + ", "
                        + EpochNow().ToString() + ")", conn);
                insertCmd.Parameters.AddWithValue("@code", code);
                // result is overwritten by every later insert, so in the end it holds only the row
                // count of the last one.
                int result = insertCmd.ExecuteNonQuery();

                // Code = DisplayLang selects the self row of each existing language. The rows
                // inserted inside the loop always have Code different from DisplayLang, so they
                // never feed back into this reader.
                SQLiteCommand selectCmd = sqlCommand("SELECT Code, Name, DisplayOrder "
                        + "  FROM Languages "
                        + "  WHERE Code = DisplayLang "
                        + "  AND Code <> @code ", conn);
                selectCmd.Parameters.AddWithValue("@code", code);
                rdr = selectCmd.ExecuteReader();

                while (rdr.Read())
                {
                    string otherLangCode = rdr.GetString(0);
                    string otherLangName = rdr.GetString(1);
                    int otherDisplayOrder = rdr.GetInt32(2);
                    SQLiteCommand insertOtherCmd = sqlCommand(" INSERT INTO Languages (Code, DisplayLang, Name, DisplayOrder, LastModified) "
                                + " VALUES (@code, @otherLangCode, \""
                                + name.Replace("\"", "\"\"") + "\","
                                + displayOrder.ToString() + ", "
                                + EpochNow().ToString() + ")", conn);
                    insertOtherCmd.Parameters.AddWithValue("@code", code);
                    insertOtherCmd.Parameters.AddWithValue("@otherLangCode", otherLangCode);
                    result = insertOtherCmd.ExecuteNonQuery();
                    SQLiteCommand insertReverseCmd = sqlCommand(" INSERT INTO Languages (Code, DisplayLang, Name, DisplayOrder, LastModified) "
                                + " VALUES (@otherLangCode, @code, \""
                                + otherLangName.Replace("\"", "\"\"") + "\","
                                + otherDisplayOrder.ToString() + ", "
                                + EpochNow().ToString() + ")", conn);
                    insertReverseCmd.Parameters.AddWithValue("@otherLangCode", otherLangCode);
                    insertReverseCmd.Parameters.AddWithValue("@code", code);
                    result = insertReverseCmd.ExecuteNonQuery();
                }
                rdr.Close();

                // The trail entry is written only when the last insert added a row.
                if (result > 0)
                {
                    insertAuditTrail("Insert Language: " + code.Replace("\"", "\"\""));
                }

                if (!collectiveTransactionOpen && transaction.Connection != null)
                {
                    transaction.Commit();
                }

                return SafetyAuditTypes.RecordUpdateStateType.Successful;

            }
            catch (Exception)
            {
                // Inside a collective transaction, a failure is not rolled back here and is left
                // to whoever owns that transaction.
                if (!collectiveTransactionOpen && transaction.Connection != null)
                {
                    transaction.Rollback();
                }
                return SafetyAuditTypes.RecordUpdateStateType.Successful;
            }
        }

        /// <summary>
        /// Updates a single pair of code and display language, guarded by LastModified. The change
        /// is committed here unless a collective transaction is open.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType updateLanguage(SafetyAuditTypes.LanguageType lang)
        {
            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                }

                // The LastModified guard works as in updateCompanyNode. It covers only the single
                // row named by code and display language, so the same language's names in other
                // display languages are left unchanged.
                String str = "UPDATE Languages"
                            + "   SET Name = \"" + lang.Name.Replace("\"", "\"\"") + "\""
                            + "     , DisplayOrder = " + lang.DisplayOrder.ToString()
                            + "     , LastModified = " + EpochNow().ToString()
                            + " WHERE Code = @code"
                            + "   AND DisplayLang = @displayLang"
                            + "   AND LastModified = " + lang.LastModified.ToString();

                if (transaction == null || transaction.Connection == null)
                {
                    transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                }

                SQLiteCommand cmd = sqlCommand(str, conn);
                cmd.Parameters.AddWithValue("@code", lang.Code);
                cmd.Parameters.AddWithValue("@displayLang", lang.DisplayLang);
                // No row matched, either because the row changed since it was read or because it
                // does not exist. This path neither commits nor rolls back.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    return SafetyAuditTypes.RecordUpdateStateType.UpdatedByOtherUser;

                }
                else
                {
                    insertAuditTrail("Update Language: " + lang.Name.Replace("\"", "\"\""));
                    if (!collectiveTransactionOpen && transaction.Connection != null)
                    {
                        transaction.Commit();
                    }
                    return SafetyAuditTypes.RecordUpdateStateType.Successful;
                }

            }
            catch (Exception ex)
            {
                // Exceptions are mapped by message text as in the node methods, and there is no
                // rollback here.
                if (ex.Message.Contains("duplicate values"))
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
        /// Refuses to delete a language while any checked table still has rows in it. The first use
        /// found is reported in lastErrorMessage, and the method returns CannotDelete. Otherwise
        /// every Languages row where the language is the code or the display language is removed.
        /// This method neither begins nor commits a transaction itself.
        /// </summary>
        public static SafetyAuditTypes.RecordUpdateStateType deleteLanguage(String lang)
        {
            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                }

                String langTitleTable = "AuditFields";
                String auditTitle = "Audits";
                if (Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1)
                {
                    langTitleTable = "C1AuditFields";
                    auditTitle = "C1Audits";
                }

                // Each branch of the UNION returns an area label and a detail string for one kind
                // of use. The final LIMIT 1 applies to the whole compound query, so at most one
                // use is reported. For example, if only Settings holds rows for fr, the message
                // reads "Cannot delete language fr because it is used in Settings (Lang: fr)".
                SQLiteCommand checkCmd = sqlCommand("SELECT \"Settings\", \"Lang: \" || LangCode"
                                        + "  FROM Settings "
                                        + " WHERE LangCode = @lang "
                                        + " UNION SELECT \"Company Structure\", \"Node: \" || Name"
                                        + "  FROM CompanyStructureNames "
                                        + " WHERE LangCode = @lang "
                                        + " UNION SELECT \"DealLines\", \"Deadline: \" || Name"
                                            + "  FROM " + ((Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1) ? "C1Deadlines" : "Deadlines")
                                        + " WHERE LangCode = @lang "

                                        + " UNION SELECT \"Ratings\", \"Rating: \" || Name"
                                            + "  FROM " + ((Globals.productCustomization == SafetyAuditTypes.ProductCustomizationType.Custom1) ? "C1Ratings" : "Ratings")
                                        + " WHERE LangCode = @lang "
                                        + " UNION SELECT \"AuditFunctions\", \"Function: \" || Name"
                                            + "  FROM AuditFunctions "
                                        + " WHERE LangCode = @lang "
                                        + " UNION SELECT \"Sections\", \"Section: \" || Name"
                                            + "  FROM Sections "
                                        + " WHERE LangCode = @lang "
                                        + " UNION SELECT \"Subsections\", \"Subsection: \" || Name"
                                            + "  FROM Subsections "
                                        + " WHERE LangCode = @lang "
                                        + " UNION SELECT \"Fields\", \"Field: \" || Description"
                                            + "  FROM SSFields "
                                        + " WHERE LangCode = @lang "
                                        + " UNION SELECT \"Audits\", \"AuditNum: \" || AuditNum || \"  Project/Site: \" || CompanyStructureNames.Name"
                                            + "  FROM (" + auditTitle + " INNER JOIN AuditDetails ON " + auditTitle + ".Id = AuditDetails.AuditId) "
                                                        + "  INNER JOIN CompanyStructureNames ON " + auditTitle + ".NodeId = CompanyStructureNames.NodeId AND AuditDetails.LangCode = CompanyStructureNames.LangCode"
                                        + " WHERE AuditDetails.LangCode = @lang "
                                        + " UNION SELECT \"Audit Fields\", \"AuditNum: \" || AuditNum || \"  Project/Site: \" || CompanyStructureNames.Name || \" Section: \" || Sections.Name || \" Subsection: \" || Subsections.Name || \" Field: \" || SSFields.Description"
                                            + "  FROM ( ( ( (" + auditTitle + " INNER JOIN CompanyStructureNames ON " + auditTitle + ".NodeId = CompanyStructureNames.NodeId) "
                                                        + "  INNER JOIN " + langTitleTable + "Lang ON " + auditTitle + ".Id = " + langTitleTable + "Lang.AuditId AND CompanyStructureNames.LangCode = " + langTitleTable + "Lang.LangCode) "
                                                        + "  INNER JOIN Sections ON Sections.SectionId = " + langTitleTable + "Lang.SectionId AND Sections.LangCode = " + langTitleTable + "Lang.LangCode) "
                                                        + "  INNER JOIN Subsections ON Subsections.SectionId = " + langTitleTable + "Lang.SectionId AND Subsections.SubsectionId = " + langTitleTable + "Lang.SubsectionId AND Subsections.LangCode = " + langTitleTable + "Lang.LangCode) "
                                                        + "  INNER JOIN SSFields ON SSFields.SectionId = " + langTitleTable + "Lang.SectionId AND SSFields.SubsectionId = " + langTitleTable + "Lang.SubsectionId AND SSFields.FieldId = " + langTitleTable + "Lang.FieldId AND SSFields.LangCode = " + langTitleTable + "Lang.LangCode"
                                        + " WHERE " + langTitleTable + "Lang.LangCode = @lang LIMIT 1 ", conn);
                checkCmd.Parameters.AddWithValue("@lang", lang);
                SQLiteDataReader rdr = checkCmd.ExecuteReader();

                // A single row is enough to block the deletion; nothing has been changed at this
                // point.
                if (rdr.Read())
                {
                    lastErrorMessage = String.Format("Cannot delete language {0} because it is used in {1} ({2}).", lang, rdr.GetString(0), rdr.GetString(1));
                    rdr.Close();
                    return SafetyAuditTypes.RecordUpdateStateType.CannotDelete;
                }

                rdr.Close();

                // Removes the language's own names and its rows as a display language. Example:
                // deleting de removes (de,de), (de,en) and (en,de).
                SQLiteCommand deleteCmd = sqlCommand("DELETE FROM Languages"
                            + "  WHERE Code = @lang"
                            + "   OR DisplayLang = @lang", conn);
                deleteCmd.Parameters.AddWithValue("@lang", lang);
                deleteCmd.ExecuteNonQuery();



                insertAuditTrail("Delete Language: " + lang.Replace("\"", "\"\""));

                return SafetyAuditTypes.RecordUpdateStateType.Successful;

            }
            catch (Exception)
            {
                // Any exception, from the check or from the delete, replaces lastErrorMessage with
                // this general message.
                lastErrorMessage = String.Format("Language {0} cannot be deleted", lang);
                return SafetyAuditTypes.RecordUpdateStateType.Unsuccessful;

            }


        }
    }
}
