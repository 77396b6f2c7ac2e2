/*
 * Keeps the company's structure nodes in one in-memory collection held in a static field, so every
 * instance of this class reads and changes the same nodes. Lookups, updates and deletes scan the
 * collection in order and act on the first node whose Id matches. Nodes can also be added, read
 * back as the live collection, or replaced all at once.
 */
using System.Collections.ObjectModel;

namespace SafetyAudit
{
    class CompanyStructure
    {
        /// <summary>
        /// Static, so all instances share it. Ids are not checked for uniqueness, so if two nodes
        /// share an Id, the Id-based methods only ever reach the first one.
        /// </summary>
        static Collection<SafetyAuditTypes.StructureNodeType> structureNodes = new Collection<SafetyAuditTypes.StructureNodeType>();

        /// <summary>
        /// Retrieves a structure node by its id number
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public SafetyAuditTypes.StructureNodeType GetNodeById(int nodeId)
        {
            // This is a linear scan. When no node matches it returns null, so callers must check
            // the result.
            foreach (var node in structureNodes)
            {
                if (node.Id == nodeId)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a node
        /// </summary>
        /// <param name="node"></param>
        public bool AddNode(SafetyAuditTypes.StructureNodeType node)
        {
            // Neither the Id nor null is checked here, so the result is always true.
            structureNodes.Add(node);
            return true;
        }

        /// <summary>
        /// Updates a structure node by id
        /// </summary>
        /// <param name="node"></param>
        public bool UpdateNodeById(SafetyAuditTypes.StructureNodeType node)
        {
            foreach (var storedNode in structureNodes)
            {
                if (storedNode.Id == node.Id)
                {
                    // The fields are copied onto the stored object in place, and its Id is kept.
                    // Any reference earlier returned by GetNodeById sees the change.
                    storedNode.Name = node.Name;
                    storedNode.LangCode = node.LangCode;
                    storedNode.LastModified = node.LastModified;
                    storedNode.ParentId = node.ParentId;
                    return true;
                }
            }
            return false;
        }

        public bool DeleteNode(string id)
        {
            int the_id = 0;
            // A non-numeric id such as "abc" fails to parse, so the method returns false and
            // nothing is removed.
            if (int.TryParse(id, out the_id))
            {
                foreach (var storedNode in structureNodes)
                {
                    if (storedNode.Id == the_id)
                    {
                        // Removing inside the foreach works only because the method returns
                        // straight away. Continuing the loop after the change would make the
                        // enumerator throw.
                        structureNodes.Remove(storedNode);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets all nodes of the company structure
        /// </summary>
        /// <returns></returns>
        public Collection<SafetyAuditTypes.StructureNodeType> GetCompanyStructure()
        {
            // This is the stored collection itself, not a copy, so changes the caller makes to it
            // change the stored nodes.
            return structureNodes;
        }

        public void SetCompanyStructure(Collection<SafetyAuditTypes.StructureNodeType> str)
        {
            // Only the reference is replaced, so from now on the caller's collection and this
            // class share one object.
            structureNodes = str;
        }
    }
}
