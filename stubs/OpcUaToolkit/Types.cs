// Stand-in for the value types of the commercial OPC UA .NET client toolkit (Calrito.Opc.Ua.Toolkit) that the OPC UA
// client shell (038) and its model designer (039) use: node ids, names, texts, status codes, browse results, the
// trace log and the ids of the standard nodes (namespace Calrito.Opc.Ua). Only the members the project calls.
using System;
using System.Globalization;

namespace Calrito.Opc.Ua
{
    public static class ObjectIds
    {
        public const uint RootFolder = 84, ObjectsFolder = 85, TypesFolder = 86, ObjectTypesFolder = 88, VariableTypesFolder = 89,
            DataTypesFolder = 90, ReferenceTypesFolder = 91, Server = 2253;
    }

    public static class ObjectTypeIds
    {
        public const uint BaseObjectType = 58, FolderType = 61, BaseEventType = 2041;
    }

    public static class VariableTypeIds
    {
        public const uint BaseVariableType = 62, BaseDataVariableType = 63, PropertyType = 68;
    }

    public static class ReferenceTypeIds
    {
        public const uint References = 31, NonHierarchicalReferences = 32, HierarchicalReferences = 33, HasChild = 34, Organizes = 35,
            HasTypeDefinition = 40, HasSubtype = 45, HasProperty = 46, HasComponent = 47;
    }

    public static class DataTypeIds
    {
        public const uint Boolean = 1, Int32 = 6, Double = 11, String = 12, BaseDataType = 24;
    }

    public static class VariableIds
    {
        public const uint Server_NamespaceArray = 2255;
    }
}

namespace Calrito.Opc.Ua.Toolkit
{
    /// <summary>A node id: namespace index and a numeric, string or Guid identifier; "ns=N;i=.." as text.</summary>
    public class NodeId
    {
        public NodeId(uint value) : this(value, 0) { }
        public NodeId(uint value, ushort namespaceIndex) { Identifier = value; NamespaceIndex = namespaceIndex; }
        public NodeId(string value, ushort namespaceIndex) { Identifier = value; NamespaceIndex = namespaceIndex; }
        public NodeId(Guid value, ushort namespaceIndex) { Identifier = value; NamespaceIndex = namespaceIndex; }
        public NodeId(ExpandedNodeId value) { Identifier = value.Identifier; NamespaceIndex = value.NamespaceIndex; }

        public object Identifier { get; private set; }
        public ushort NamespaceIndex { get; private set; }
        /// <summary>
        /// Only a numeric 0 in namespace 0 counts as null here. In OPC UA, a string, Guid or opaque
        /// identifier holding its type's null value in namespace 0 is a null node id too.
        /// </summary>
        public bool IsNullNodeId { get { return NamespaceIndex == 0 && Equals(Identifier, 0u); } }

        public override bool Equals(object obj)
        {
            var other = obj as NodeId;
            return other != null && other.NamespaceIndex == NamespaceIndex && Equals(other.Identifier, Identifier);
        }

        public override int GetHashCode() { return Identifier.GetHashCode() ^ NamespaceIndex; }

        public override string ToString()
        {
            var kind = Identifier is uint ? "i" : Identifier is Guid ? "g" : "s";
            return (NamespaceIndex == 0 ? "" : "ns=" + NamespaceIndex + ";") + kind + "=" + Identifier;
        }
    }

    /// <summary>A node id as a browse result carries it; equal when namespace and identifier are.</summary>
    public class ExpandedNodeId
    {
        /// <summary>
        /// Only the namespace index and the identifier are kept. An OPC UA ExpandedNodeId can also
        /// carry a namespace URI and a server index, which this stub has no place for.
        /// </summary>
        public ExpandedNodeId(NodeId nodeId) { Identifier = nodeId.Identifier; NamespaceIndex = nodeId.NamespaceIndex; }
        public object Identifier { get; private set; }
        public ushort NamespaceIndex { get; private set; }
        public static explicit operator ExpandedNodeId(uint value) { return new ExpandedNodeId(new NodeId(value)); }
        public static bool operator ==(ExpandedNodeId a, ExpandedNodeId b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(ExpandedNodeId a, ExpandedNodeId b) { return !(a == b); }
        public override bool Equals(object obj) { var o = obj as ExpandedNodeId; return !ReferenceEquals(o, null) && new NodeId(this).Equals(new NodeId(o)); }
        public override int GetHashCode() { return new NodeId(this).GetHashCode(); }
        public override string ToString() { return new NodeId(this).ToString(); }
    }

    public class QualifiedName
    {
        public QualifiedName(string name) : this(name, 0) { }
        public QualifiedName(string name, ushort namespaceIndex) { Name = name; NamespaceIndex = namespaceIndex; }
        public string Name { get; private set; }
        public ushort NamespaceIndex { get; private set; }
        public override string ToString() { return NamespaceIndex == 0 ? Name : NamespaceIndex + ":" + Name; }
    }

    public class LocalizedText
    {
        public LocalizedText(string text) { Text = text; }
        public string Text { get; set; }
        public override string ToString() { return Text; }
    }

    public enum NodeClass
    {
        Unspecified = 0, Object = 1, Variable = 2, Method = 4, ObjectType = 8, VariableType = 16, ReferenceType = 32, DataType = 64, View = 128
    }

    public enum AttributeId : uint
    {
        NodeId = 1, NodeClass = 2, BrowseName = 3, DisplayName = 4, Description = 5, Value = 13, DataType = 14
    }

    public struct StatusCode
    {
        public StatusCode(uint code, string name) { Code = code; Name = name; }
        public uint Code { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// Only code 0 counts as good here. In OPC UA, any code whose two top severity bits are
        /// zero is good, so good codes with other bits set would be reported as not good by this
        /// stub.
        /// </summary>
        public bool IsGood() { return Code == 0; }
        public override string ToString() { return Name ?? Code.ToString("X8", CultureInfo.InvariantCulture); }
    }

    public static class StatusCodes
    {
        public static readonly StatusCode Good = new StatusCode(0, "Good");
        public static readonly StatusCode BadNodeIdUnknown = new StatusCode(0x80340000, "BadNodeIdUnknown");
        public static readonly StatusCode BadAttributeIdInvalid = new StatusCode(0x80350000, "BadAttributeIdInvalid");
        public static readonly StatusCode BadMethodInvalid = new StatusCode(0x80750000, "BadMethodInvalid");
        public static readonly StatusCode BadArgumentsMissing = new StatusCode(0x80760000, "BadArgumentsMissing");
        public static readonly StatusCode BadNotConnected = new StatusCode(0x808A0000, "BadNotConnected");
    }

    public class DataValue
    {
        public object Value { get; set; }
        public StatusCode StatusCode { get; set; }
    }

    public class ReadValueId
    {
        public ReadValueId(NodeId nodeId, AttributeId attributeId) { NodeId = nodeId; AttributeId = attributeId; }
        public NodeId NodeId { get; private set; }
        public AttributeId AttributeId { get; private set; }
    }

    /// <summary>One reference of a browse result, described by its target node.</summary>
    public class ReferenceDescription
    {
        public ExpandedNodeId NodeId { get; set; }
        public NodeId ReferenceTypeId { get; set; }
        public bool IsForward { get; set; }
        public QualifiedName BrowseName { get; set; }
        public LocalizedText DisplayName { get; set; }
        public NodeClass NodeClass { get; set; }
        public ExpandedNodeId TypeDefinition { get; set; }
    }

    /// <summary>What a browse follows: forward references of ReferenceTypeId (hierarchical by default) and its subtypes.</summary>
    public class BrowseOptions
    {
        public BrowseOptions() { ReferenceTypeId = new NodeId(Ua.ReferenceTypeIds.HierarchicalReferences); IncludeSubtypes = true; }
        public NodeId ReferenceTypeId { get; set; }
        public bool IncludeSubtypes { get; set; }
    }

    /// <summary>An entry of the server's namespace table.</summary>
    public class NamespaceUri
    {
        public NamespaceUri(int namespaceIndex, string uri) { NamespaceIndex = namespaceIndex; Uri = uri; }
        public int NamespaceIndex { get; private set; }
        public string Uri { get; private set; }
        public override string ToString() { return Uri; }
    }

    public enum TraceLevels { None, Error, Warning, Info }

    [Flags]
    public enum TraceMasks { ClientAPIError = 1, Onextensionobjects = 2 }

    /// <summary>The toolkit's trace log: here each entry is a line on the standard error output.</summary>
    public static class Application
    {
        public static void Log(TraceLevels level, TraceMasks mask, string source, string message, Exception exception)
        {
            Console.Error.WriteLine("{0:HH:mm:ss} {1} {2}: {3}", DateTime.Now, level, source, message);
        }
    }
}
