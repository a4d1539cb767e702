/*
 * Keeps process-wide shared state for numbering members and nodes. It holds static dictionaries
 * from string keys to integer ids, a dictionary of node coordinates, a member id starting at 1 and
 * a node counter starting at 0. Each dictionary property creates an empty dictionary on first
 * read. The private constructor means the class is only used through its statics, so every caller
 * reads and changes the same collections.
 */
using System.Collections.Generic;

namespace ZalviVioUtil
{

    public sealed class MemberSettings
    {
        public static int MemberId { get; set; } = 1;
        
        private static Dictionary<string, int> memStartIdDict;
        private static Dictionary<string, int> memEndIdDict;

        private static Dictionary<string, GhcSkyCivPlugin.NodeCoordinates> allNodes = null;

        private MemberSettings()
        {
        }

        public static Dictionary<string, int> memberEndIdDict
        {
            get
            {
                if (memEndIdDict == null)
                {
                    memEndIdDict = new Dictionary<string, int>();
                }
                return memEndIdDict;
            }

            // Assigning null does not stick, because the next read replaces it with a new empty
            // dictionary; the same holds for the other settable dictionaries.
            set
            {
                memEndIdDict = value;
            }
        }

        public static Dictionary<string, int> memberStartIdDict
        {
            get
            {
                if (memStartIdDict == null)
                {
                    memStartIdDict = new Dictionary<string, int>();
                }
                return memStartIdDict;
            }

            set
            {
                memStartIdDict = value;
            }
        }

        private static Dictionary<string, int> nodeStartIdDict;

        public static Dictionary<string, int> NodeEndIdDict
        {
            get
            {
                if (nodeEndIdDict == null)
                {
                    nodeEndIdDict = new Dictionary<string, int>();
                }
                return nodeEndIdDict;
            }

            set
            {
                nodeEndIdDict = value;
            }
        }
        private static Dictionary<string, int> nodeEndIdDict;

        /// <summary>
        /// This property has no setter, so callers can fill or clear this dictionary but cannot
        /// swap it for another instance.
        /// </summary>
        public static Dictionary<string, int> NodeStartIdDict
        {
            get
            {
                if (nodeStartIdDict == null)
                {
                    nodeStartIdDict = new Dictionary<string, int>();
                }
                return nodeStartIdDict;
            }
        }

        public static Dictionary<string, GhcSkyCivPlugin.NodeCoordinates> AllNodesDict
        {
            get
            {
                if (allNodes == null)
                {
                    allNodes = new Dictionary<string, GhcSkyCivPlugin.NodeCoordinates>();
                }
                return allNodes;
            }

            set
            {
                allNodes = value;
            }
        }

        public static int NodeCounter { get; set; }
    }

    /// <summary>
    /// Plain holder for a start and an end member id; it shares no state with MemberSettings.
    /// </summary>
    public class MemberIdSettings
    {
        public int memberIdStart { get; set; }
        public int memberIdEnd { get; set; }
    }

}
