/*
 * Builds the input argument lists for the methods of the server's ModelDesigner object. The server
 * reads each list by position, so the order within each list must match the method being called.
 */
using System.Collections.Generic;
using Calrito.Opc.Ua.Toolkit;

namespace Calrito.Opc.Client.AddressSpaceModeler
{
    /// <summary>
    /// The input arguments of the server's model-designer methods. A new node gets the id the caller chose and, for a
    /// new type, a default name.
    /// </summary>
    public static class AddressSpaceModelerCalls
    {
        public static IList<object> MoveNodeInputArguments(NodeId sourceId, NodeId sourceParentId, NodeId targetId)
        {
            return new List<object> { sourceId, sourceParentId, targetId };
        }

        public static IList<object> CreateMethodDefaultInputArguments(NodeId parentId, NodeId newNodeId, string browseName, string displayName,
            bool hasInputArguments, bool hasOutputArguments)
        {
            return new List<object> { parentId, newNodeId, browseName, displayName, hasInputArguments, hasOutputArguments };
        }

        public static IList<object> CreateObjectTypeInstanceDefaultInputArguments(NodeId typeId, NodeId parentId, NodeId newNodeId,
            string browseName, string displayName, bool isTypeDefinitionNode)
        {
            // The parent comes before the type although the parameters list the type first. The
            // node class is passed as an int, followed by the names and the flag.
            return new List<object> { parentId, typeId, newNodeId, (int)NodeClass.Object, browseName, displayName, isTypeDefinitionNode };
        }

        public static IList<object> CreateVariableTypeInstanceDefaultInputArguments(NodeId typeId, NodeId parentId, NodeId newNodeId,
            string browseName, string displayName, bool isPropertyType)
        {
            // Same layout as the object instance list, with NodeClass.Variable as the node class
            // and isPropertyType as the last argument.
            return new List<object> { parentId, typeId, newNodeId, (int)NodeClass.Variable, browseName, displayName, isPropertyType };
        }

        public static IList<object> CreateObjectTypeDefaultInputArguments(NodeId parentTypeId, NodeId newNodeId)
        {
            // Only the parent type and the new id come from the caller. Browse name and display
            // name both default to "NewObjectType", and the two methods below do the same with
            // their own names.
            return new List<object> { parentTypeId, newNodeId, "NewObjectType", "NewObjectType" };
        }

        public static IList<object> CreateVariableTypeDefaultInputArguments(NodeId parentTypeId, NodeId newNodeId)
        {
            return new List<object> { parentTypeId, newNodeId, "NewVariableType", "NewVariableType" };
        }

        public static IList<object> CreateReferenceTypeDefaultInputArguments(NodeId parentTypeId, NodeId newNodeId)
        {
            return new List<object> { parentTypeId, newNodeId, "NewReferenceType", "NewReferenceType" };
        }
    }
}
