/*
 * Builds and parses ids that join a location, a project id and zero or more further ids with '|';
 * nothing is escaped, so a part containing '|' splits into extra parts when read back.
 */
using System.Linq;

namespace Brimeto.TFGateway.API
{
    public static class ConnectCompositeId
    {
        public static string ConnectCompositeIdFromProjectId(string location, string projectId)
        {
            return location + "|" + projectId;
        }

        /// <summary>
        /// For example ("eu", "p1", "L7") gives "eu|p1|L7".
        /// </summary>
        public static string ConnectCompositeIdFromConnectId(string location, string projectId, string connectId)
        {
            return location + "|" + projectId + "|" + connectId;
        }

        /// <summary>
        /// string.Join throws on a null array; an empty array gives "eu|p1|", which splits back
        /// into three parts with an empty last id.
        /// </summary>
        public static string ConnectCompositeIdFromConnectIds(string location, string projectId, string[] connectIds)
        {
            return location + "|" + projectId + "|" + string.Join("|", connectIds);
        }

        /// <summary>
        /// The outs are set only for exactly two or three parts, and the id is returned only for
        /// three: "eu|p1" gives location and project with a null id, while "eu|p1|a|b" gives all
        /// nulls.
        /// </summary>
        public static string ConnectIdFromConnectCompositeId(string connectCompositeId, out string location, out string projectId)
        {
            location = null;
            projectId = null;

            if (connectCompositeId == null) return null;

            var split = connectCompositeId.Split('|');
            if (split.Length == 2 || split.Length == 3)
            {
                location = split[0];
                projectId = split[1];
            }

            return split.Length == 3 ? split[2] : null;
        }

        /// <summary>
        /// Needs at least three parts and returns every id after the project; with fewer parts, all
        /// three results are null.
        /// </summary>
        public static string[] ConnectIdsFromConnectCompositeId(string connectCompositeId, out string location, out string projectId)
        {
            location = null;
            projectId = null;

            if (connectCompositeId == null) return null;

            var split = connectCompositeId.Split('|');
            if (split.Length >= 3)
            {
                location = split[0];
                projectId = split[1];
                return split.Skip(2).ToArray();
            }

            return null;
        }

        /// <summary>
        /// Never returns null for non-null input: "eu" sets only the location and returns an empty
        /// array, and "" sets the location to "".
        /// </summary>
        public static string[] OptionalConnectIdsFromConnectCompositeId(string connectCompositeId, out string location, out string projectId)
        {
            location = null;
            projectId = null;

            if (connectCompositeId == null) return null;

            var split = connectCompositeId.Split('|');
            if (split.Length >= 1) location = split[0];
            if (split.Length >= 2) projectId = split[1];
            if (split.Length >= 3) return split.Skip(2).ToArray();
            return new string[] { };
        }
    }
}
