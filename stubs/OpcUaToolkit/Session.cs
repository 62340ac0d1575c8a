// Stand-in for the client session of the commercial OPC UA .NET client toolkit (Calrito.Opc.Ua.Toolkit.Client.Session).
// There is no network: every session of the process works on one simulated server held in memory. Its address space
// has the standard folders and types of namespace 0 (Root, Objects, Types, the base object, variable, data and reference
// types), the Server object with its NamespaceArray, and the object "ModelDesigner" (namespace 2) whose methods change
// the address space for real: CreateInstance, CreateMethod, CreateObjectType, CreateVariableType, CreateReferenceType,
// RemoveNode, MoveNode, ModifyAttributes, ClearValue and AddReference. Nodes of namespace 3 (the model) are the ones these
// methods may remove, move or change. Their input arguments are those 039's AddressSpaceModelerCalls builds; each answers
// [result (0 = done), message, node id concerned, warnings].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ids = Calrito.Opc.Ua;

namespace Calrito.Opc.Ua.Toolkit.Client
{
    public class Session
    {
        public Session() { BrowseOptions = new BrowseOptions(); }

        public string Url { get; private set; }
        public bool IsConnected { get; private set; }
        public BrowseOptions BrowseOptions { get; set; }

        public void Connect(string url) { Url = url; IsConnected = true; }
        public void Disconnect() { IsConnected = false; }

        public IList<ReferenceDescription> Browse(NodeId nodeId, BrowseOptions options)
        {
            // Browsing an unknown node gives an empty list in this stub, while an OPC UA server
            // answers that browse with BadNodeIdUnknown. Every result here is a forward reference,
            // because no inverse direction can be requested.
            return Server(s => s.Browse(nodeId, options ?? BrowseOptions));
        }

        public DataValue Read(ReadValueId readValueId)
        {
            if (!IsConnected) return new DataValue { StatusCode = StatusCodes.BadNotConnected };
            return Server(s => s.Read(readValueId));
        }

        public StatusCode Call(NodeId objectId, NodeId methodId, IList<object> inputArguments, out IList<object> outputArguments)
        {
            IList<object> outputs = null;
            var status = Server(s => s.Call(objectId, methodId, inputArguments, out outputs));
            outputArguments = outputs;
            return status;
        }

        private T Server<T>(Func<SimulatedServer, T> call)
        {
            if (!IsConnected) throw new InvalidOperationException("The session to " + Url + " is not connected.");
            lock (SimulatedServer.Instance) return call(SimulatedServer.Instance);
        }
    }

    internal class SimulatedServer
    {
        private static readonly NodeId Designer = new NodeId("ModelDesigner", 2);
        internal static readonly SimulatedServer Instance = new SimulatedServer();

        private class Node
        {
            public NodeClass NodeClass;
            public QualifiedName BrowseName;
            public LocalizedText DisplayName;
            public string Description;
            public object Value;
            public NodeId DataType;
        }

        private class Reference
        {
            public NodeId Source, Type, Target;
        }

        private readonly Dictionary<NodeId, Node> nodes = new Dictionary<NodeId, Node>();
        private readonly List<Reference> references = new List<Reference>();

        private SimulatedServer()
        {
            // Root gets no type definition here, so browsing it shows none. In the standard
            // address space the Root folder is of FolderType.
            Add(Ids.ObjectIds.RootFolder, NodeClass.Object, "Root", 0, 0);
            Folder(Ids.ObjectIds.ObjectsFolder, "Objects", Ids.ObjectIds.RootFolder);
            Folder(Ids.ObjectIds.TypesFolder, "Types", Ids.ObjectIds.RootFolder);
            Folder(Ids.ObjectIds.ObjectTypesFolder, "ObjectTypes", Ids.ObjectIds.TypesFolder);
            Folder(Ids.ObjectIds.VariableTypesFolder, "VariableTypes", Ids.ObjectIds.TypesFolder);
            Folder(Ids.ObjectIds.DataTypesFolder, "DataTypes", Ids.ObjectIds.TypesFolder);
            Folder(Ids.ObjectIds.ReferenceTypesFolder, "ReferenceTypes", Ids.ObjectIds.TypesFolder);
            Add(Ids.ObjectTypeIds.BaseObjectType, NodeClass.ObjectType, "BaseObjectType", Ids.ObjectIds.ObjectTypesFolder, Ids.ReferenceTypeIds.Organizes);
            Add(Ids.ObjectTypeIds.FolderType, NodeClass.ObjectType, "FolderType", Ids.ObjectTypeIds.BaseObjectType, Ids.ReferenceTypeIds.HasSubtype);
            Add(Ids.ObjectTypeIds.BaseEventType, NodeClass.ObjectType, "BaseEventType", Ids.ObjectTypeIds.BaseObjectType, Ids.ReferenceTypeIds.HasSubtype);
            Add(Ids.VariableTypeIds.BaseVariableType, NodeClass.VariableType, "BaseVariableType", Ids.ObjectIds.VariableTypesFolder, Ids.ReferenceTypeIds.Organizes);
            Add(Ids.VariableTypeIds.BaseDataVariableType, NodeClass.VariableType, "BaseDataVariableType", Ids.VariableTypeIds.BaseVariableType, Ids.ReferenceTypeIds.HasSubtype);
            Add(Ids.VariableTypeIds.PropertyType, NodeClass.VariableType, "PropertyType", Ids.VariableTypeIds.BaseVariableType, Ids.ReferenceTypeIds.HasSubtype);
            Add(Ids.DataTypeIds.BaseDataType, NodeClass.DataType, "BaseDataType", Ids.ObjectIds.DataTypesFolder, Ids.ReferenceTypeIds.Organizes);
            foreach (var t in new[] { Tuple.Create(Ids.DataTypeIds.Boolean, "Boolean"), Tuple.Create(Ids.DataTypeIds.Int32, "Int32"),
                Tuple.Create(Ids.DataTypeIds.Double, "Double"), Tuple.Create(Ids.DataTypeIds.String, "String") })
                Add(t.Item1, NodeClass.DataType, t.Item2, Ids.DataTypeIds.BaseDataType, Ids.ReferenceTypeIds.HasSubtype);
            Add(Ids.ReferenceTypeIds.References, NodeClass.ReferenceType, "References", Ids.ObjectIds.ReferenceTypesFolder, Ids.ReferenceTypeIds.Organizes);
            // Here HasComponent and HasProperty are placed directly under HasChild. The standard
            // puts them under Aggregates, which this tree lacks, so a browse filtered by
            // Aggregates finds nothing here.
            foreach (var t in new[] { Tuple.Create(Ids.ReferenceTypeIds.HierarchicalReferences, "HierarchicalReferences", Ids.ReferenceTypeIds.References),
                Tuple.Create(Ids.ReferenceTypeIds.NonHierarchicalReferences, "NonHierarchicalReferences", Ids.ReferenceTypeIds.References),
                Tuple.Create(Ids.ReferenceTypeIds.HasTypeDefinition, "HasTypeDefinition", Ids.ReferenceTypeIds.NonHierarchicalReferences),
                Tuple.Create(Ids.ReferenceTypeIds.HasChild, "HasChild", Ids.ReferenceTypeIds.HierarchicalReferences),
                Tuple.Create(Ids.ReferenceTypeIds.Organizes, "Organizes", Ids.ReferenceTypeIds.HierarchicalReferences),
                Tuple.Create(Ids.ReferenceTypeIds.HasSubtype, "HasSubtype", Ids.ReferenceTypeIds.HasChild),
                Tuple.Create(Ids.ReferenceTypeIds.HasComponent, "HasComponent", Ids.ReferenceTypeIds.HasChild),
                Tuple.Create(Ids.ReferenceTypeIds.HasProperty, "HasProperty", Ids.ReferenceTypeIds.HasChild) })
                Add(t.Item1, NodeClass.ReferenceType, t.Item2, t.Item3, Ids.ReferenceTypeIds.HasSubtype);
            // The standard Server object is of ServerType and has many more components. Here it is
            // of BaseObjectType and holds only NamespaceArray.
            Add(Ids.ObjectIds.Server, NodeClass.Object, "Server", Ids.ObjectIds.ObjectsFolder, Ids.ReferenceTypeIds.Organizes, Ids.ObjectTypeIds.BaseObjectType);
            Add(Ids.VariableIds.Server_NamespaceArray, NodeClass.Variable, "NamespaceArray", Ids.ObjectIds.Server, Ids.ReferenceTypeIds.HasProperty,
                Ids.VariableTypeIds.PropertyType).Value = new[] { "http://opcfoundation.org/UA/", "urn:localhost:Simulation",
                    "urn:localhost:Simulation:ModelDesigner", "urn:localhost:Simulation:Model" };
            Create(Designer, NodeClass.Object, "ModelDesigner", "ModelDesigner", new NodeId(Ids.ObjectIds.ObjectsFolder), Ids.ReferenceTypeIds.Organizes,
                new NodeId(Ids.ObjectTypeIds.BaseObjectType));
            foreach (var method in new[] { "CreateInstance", "CreateMethod", "CreateObjectType", "CreateVariableType", "CreateReferenceType",
                "RemoveNode", "MoveNode", "ModifyAttributes", "ClearValue", "AddReference" })
                Create(new NodeId("ModelDesigner." + method, 2), NodeClass.Method, method, method, Designer, Ids.ReferenceTypeIds.HasComponent, null);
        }

        private void Folder(uint id, string name, uint parent)
        {
            Add(id, NodeClass.Object, name, parent, Ids.ReferenceTypeIds.Organizes, Ids.ObjectTypeIds.FolderType);
        }

        private Node Add(uint id, NodeClass nodeClass, string name, uint parent, uint referenceType, uint typeDefinition = 0)
        {
            return Create(new NodeId(id), nodeClass, name, name, parent == 0 ? null : new NodeId(parent), referenceType,
                typeDefinition == 0 ? null : new NodeId(typeDefinition));
        }

        private Node Create(NodeId id, NodeClass nodeClass, string browseName, string displayName, NodeId parent, uint referenceType, NodeId typeDefinition)
        {
            var node = new Node { NodeClass = nodeClass, BrowseName = new QualifiedName(browseName, id.NamespaceIndex), DisplayName = new LocalizedText(displayName) };
            // Every variable and variable type reads BaseDataType as its DataType until
            // ModifyAttributes sets another one. So NamespaceArray reports BaseDataType here,
            // while the standard gives it String.
            if (nodeClass == NodeClass.Variable || nodeClass == NodeClass.VariableType) node.DataType = new NodeId(Ids.DataTypeIds.BaseDataType);
            nodes[id] = node;
            if (parent != null) Link(parent, referenceType, id);
            if (typeDefinition != null) Link(id, Ids.ReferenceTypeIds.HasTypeDefinition, typeDefinition);
            return node;
        }

        private void Link(NodeId source, uint type, NodeId target)
        {
            references.Add(new Reference { Source = source, Type = new NodeId(type), Target = target });
        }

        private bool IsSubtype(NodeId type, NodeId baseType)
        {
            for (var t = type; t != null; t = references.Where(r => r.Type.Equals(new NodeId(Ids.ReferenceTypeIds.HasSubtype)) && r.Target.Equals(t)).Select(r => r.Source).FirstOrDefault())
                if (t.Equals(baseType)) return true;
            return false;
        }

        private IEnumerable<Reference> Children(NodeId parent)
        {
            return references.Where(r => r.Source.Equals(parent) && IsSubtype(r.Type, new NodeId(Ids.ReferenceTypeIds.HierarchicalReferences))).ToList();
        }

        private NodeId TypeDefinition(NodeId id)
        {
            return references.Where(r => r.Source.Equals(id) && r.Type.Equals(new NodeId(Ids.ReferenceTypeIds.HasTypeDefinition))).Select(r => r.Target).FirstOrDefault();
        }

        internal IList<ReferenceDescription> Browse(NodeId nodeId, BrowseOptions options)
        {
            return references.Where(r => r.Source.Equals(nodeId) && nodes.ContainsKey(r.Target)
                    && (options.IncludeSubtypes ? IsSubtype(r.Type, options.ReferenceTypeId) : r.Type.Equals(options.ReferenceTypeId)))
                .Select(r =>
                {
                    var node = nodes[r.Target];
                    var type = TypeDefinition(r.Target);
                    return new ReferenceDescription
                    {
                        NodeId = new ExpandedNodeId(r.Target), ReferenceTypeId = r.Type, IsForward = true, BrowseName = node.BrowseName,
                        DisplayName = node.DisplayName, NodeClass = node.NodeClass, TypeDefinition = type == null ? null : new ExpandedNodeId(type)
                    };
                }).ToList();
        }

        internal DataValue Read(ReadValueId id)
        {
            Node node;
            if (!nodes.TryGetValue(id.NodeId, out node)) return new DataValue { StatusCode = StatusCodes.BadNodeIdUnknown };
            var variable = node.NodeClass == NodeClass.Variable || node.NodeClass == NodeClass.VariableType;
            switch (id.AttributeId)
            {
                case AttributeId.NodeId: return Good(id.NodeId);
                case AttributeId.NodeClass: return Good(node.NodeClass);
                case AttributeId.BrowseName: return Good(node.BrowseName);
                case AttributeId.DisplayName: return Good(node.DisplayName);
                case AttributeId.Description: return Good(new LocalizedText(node.Description));
                case AttributeId.Value: if (variable) return Good(node.Value); break;
                case AttributeId.DataType: if (variable) return Good(node.DataType); break;
            }

            return new DataValue { StatusCode = StatusCodes.BadAttributeIdInvalid };
        }

        private static DataValue Good(object value)
        {
            return new DataValue { Value = value, StatusCode = StatusCodes.Good };
        }

        internal StatusCode Call(NodeId objectId, NodeId methodId, IList<object> inputs, out IList<object> outputs)
        {
            outputs = null;
            Node method;
            if (!objectId.Equals(Designer) || methodId == null || !nodes.TryGetValue(methodId, out method) || method.NodeClass != NodeClass.Method
                || !references.Any(r => r.Source.Equals(objectId) && r.Target.Equals(methodId)))
                return StatusCodes.BadMethodInvalid;
            var count = new Dictionary<string, int> { { "CreateInstance", 7 }, { "CreateMethod", 6 }, { "RemoveNode", 1 }, { "MoveNode", 3 },
                { "ModifyAttributes", 4 }, { "ClearValue", 1 }, { "AddReference", 3 } };
            int needed;
            // Only a minimum number of inputs is checked, and their types are not checked. Extra
            // inputs are accepted, unlike the OPC UA Call service, which refuses them with
            // BadTooManyArguments.
            if (inputs == null || inputs.Count < (count.TryGetValue(method.BrowseName.Name, out needed) ? needed : 4)) return StatusCodes.BadArgumentsMissing;
            outputs = Run(method.BrowseName.Name, inputs);
            return StatusCodes.Good;
        }

        private IList<object> Run(string method, IList<object> a)
        {
            var id = a[0] as NodeId;
            Node node;
            switch (method)
            {
                case "CreateInstance":
                    var type = a[1] as NodeId;
                    var nodeClass = (NodeClass)System.Convert.ToInt32(a[3], CultureInfo.InvariantCulture);
                    if (!nodes.ContainsKey(id)) return Done(1, "Parent node " + id + " does not exist.");
                    if (type == null || !nodes.TryGetValue(type, out node) || node.NodeClass != (nodeClass == NodeClass.Object ? NodeClass.ObjectType : NodeClass.VariableType))
                        return Done(1, "Type " + type + " is no type of a " + nodeClass + ".");
                    return New(a[2], nodeClass, a[4], a[5], id, true.Equals(a[6]) && nodeClass == NodeClass.Variable ? Ids.ReferenceTypeIds.HasProperty
                        : Equals(TypeDefinition(id), new NodeId(Ids.ObjectTypeIds.FolderType)) ? Ids.ReferenceTypeIds.Organizes : Ids.ReferenceTypeIds.HasComponent, type);
                case "CreateMethod":
                    if (!nodes.TryGetValue(id, out node) || (node.NodeClass != NodeClass.Object && node.NodeClass != NodeClass.ObjectType))
                        return Done(1, "A method needs an object or object type as parent.");
                    return New(a[1], NodeClass.Method, a[2], a[3], id, Ids.ReferenceTypeIds.HasComponent, null);
                case "CreateObjectType":
                case "CreateVariableType":
                case "CreateReferenceType":
                    var kind = (NodeClass)Enum.Parse(typeof(NodeClass), method.Substring(6));
                    if (!nodes.TryGetValue(id, out node) || node.NodeClass != kind) return Done(1, "The parent of a new " + kind + " must be a " + kind + ".");
                    return New(a[1], kind, a[2], a[3], id, Ids.ReferenceTypeIds.HasSubtype, null);
            }

            if (id == null || !nodes.TryGetValue(id, out node)) return Done(1, "Node " + id + " does not exist.");
            if (id.NamespaceIndex < 3) return Done(1, "Node " + id + " belongs to the server's own namespaces and cannot be changed.");
            switch (method)
            {
                case "RemoveNode":
                    Remove(id);
                    return Done(0, "Node " + id + " removed.", id);
                case "MoveNode":
                    var link = references.FirstOrDefault(r => r.Source.Equals(a[1]) && r.Target.Equals(id) && Children(r.Source).Contains(r));
                    if (link == null || !nodes.ContainsKey((NodeId)a[2])) return Done(1, "Node " + id + " is no child of " + a[1] + " or the target does not exist.");
                    link.Source = (NodeId)a[2];
                    return Done(0, "Node " + id + " moved to " + a[2] + ".", id);
                case "ModifyAttributes":
                    node.BrowseName = new QualifiedName((string)a[1], id.NamespaceIndex);
                    node.DisplayName = new LocalizedText((string)a[2]);
                    node.Description = (string)a[3];
                    var warnings = new List<string>();
                    if (a.Count > 5 && (node.NodeClass == NodeClass.Variable || node.NodeClass == NodeClass.VariableType))
                    {
                        node.DataType = a[5] as NodeId ?? node.DataType;
                        node.Value = ToDataType(a[4], node.DataType, warnings);
                    }

                    return Done(0, "Attributes of " + id + " written.", id, warnings.ToArray());
                case "ClearValue":
                    node.Value = null;
                    return Done(0, "Value of " + id + " cleared.", id);
                default:
                    var target = a[2] as NodeId;
                    if (a[1] == null || target == null || !nodes.ContainsKey((NodeId)a[1]) || !nodes.ContainsKey(target))
                        return Done(1, "Reference type or target does not exist.");
                    references.Add(new Reference { Source = id, Type = (NodeId)a[1], Target = target });
                    return Done(0, "Reference from " + id + " to " + target + " added.", id);
            }
        }

        private IList<object> New(object id, NodeClass nodeClass, object browseName, object displayName, NodeId parent, uint referenceType, NodeId type)
        {
            var newId = id as NodeId;
            if (newId == null || nodes.ContainsKey(newId)) return Done(1, "Node id " + id + " is missing or already in use.");
            Create(newId, nodeClass, (string)browseName, (string)displayName, parent, referenceType, type);
            return Done(0, nodeClass + " " + displayName + " created.", newId);
        }

        private void Remove(NodeId id)
        {
            foreach (var child in Children(id).Where(r => references.Count(x => x.Target.Equals(r.Target)) == 1)) Remove(child.Target);
            nodes.Remove(id);
            references.RemoveAll(r => r.Source.Equals(id) || r.Target.Equals(id));
        }

        private static object ToDataType(object value, NodeId dataType, List<string> warnings)
        {
            var types = new Dictionary<uint, Type> { { Ids.DataTypeIds.Boolean, typeof(bool) }, { Ids.DataTypeIds.Int32, typeof(int) },
                { Ids.DataTypeIds.Double, typeof(double) }, { Ids.DataTypeIds.String, typeof(string) } };
            Type type;
            if (value == null || dataType.NamespaceIndex != 0 || !(dataType.Identifier is uint) || !types.TryGetValue((uint)dataType.Identifier, out type)) return value;
            try
            {
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                warnings.Add("Value '" + value + "' kept as it is: " + ex.Message);
                return value;
            }
        }

        private static IList<object> Done(int result, string message, NodeId nodeId = null, string[] warnings = null)
        {
            return new List<object> { result, message, nodeId, warnings ?? new string[0] };
        }
    }
}
