/*
 * Groups the name, nickname and description text for three component inputs, one nested class per
 * input, so components that take the same input can share its labels.
 */
namespace Constants
{
    /// <summary>
    /// Names, nicknames and descriptions of inputs that several components share.
    /// </summary>
    public class ParameterConstants
    {
        /// <summary>
        /// The nested classes only carry const strings, reached as
        /// ParameterConstants.NodeParam.NAME and so on, so nothing needs an instance of them.
        /// </summary>
        public class NodeParam
        {
            public const string NAME = "NodeId/Node/Point List";
            public const string NICKNAME = "N";
            public const string DESCRIPTION = "List of Node Ids/Nodes/Points for which the moment is to applied.";
        }

        public class MomentVectorParam
        {
            public const string NAME = "Moment Vector";
            public const string NICKNAME = "MV";
            public const string DESCRIPTION = "Moment magnitudes about the X, Y and Z axes as a vector.";
        }

        public class LoadGroupParam
        {
            public const string NAME = "Load Groups";
            public const string NICKNAME = "LG";
            public const string DESCRIPTION = "Load Groups";
        }
    }
}
