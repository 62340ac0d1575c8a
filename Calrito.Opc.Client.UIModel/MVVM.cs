/*
 * Provides the property-change base, the pane view-model and view base classes, and the nodes of
 * an address-space tree. Tree nodes derive from ReferenceDescriptionNode, which takes its display
 * name, node class and node id from its reference description. Each node starts out holding the
 * shared DummyChild sentinel, so it shows as expandable until that sentinel is removed. The nodes
 * for nodesets and namespaces remove the sentinel and set a fixed name. NamespacesDescriptionNode
 * fills a namespace list from the session's server.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using Calrito.Opc.Client.Interfaces.ViewModel;
using Calrito.Opc.Client.Model.Project;
using Calrito.Opc.Ua.Toolkit;
using Ua = Calrito.Opc.Ua;

namespace Calrito.Opc.Client.UIModel.MVVM
{
    public class NotifyPropertyChangedObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscriber the call does nothing, so a property may be raised before any
            // view binds.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>A view model that the shell shows in a pane: named, titled, told when its window opens, is activated or closes.</summary>
    public class BaseViewModel : NotifyPropertyChangedObject, IViewModel
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string HelpTopicId { get; set; }

        public virtual void Initialize() { }
        /// <summary>
        /// CloseView and WindowActivated only forward to protected virtual hooks, so subclasses
        /// override the hooks; WindowOpened does nothing.
        /// </summary>
        public void CloseView() { OnViewClosed(); }
        public void WindowOpened() { }
        public void WindowActivated() { OnWindowActivated(); }
        protected virtual void OnWindowActivated() { }
        protected virtual void OnViewClosed() { }
    }

    /// <summary>A view whose view model is its DataContext.</summary>
    public class BaseControlView : UserControl
    {
        public object ViewModel
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }

    /// <summary>A node of an address-space tree: its reference description and its children, browsed when it is expanded
    /// (until then it holds DummyChild, so the tree shows it can be expanded).</summary>
    public class ReferenceDescriptionNode : NotifyPropertyChangedObject
    {
        /// <summary>
        /// One static instance is shared by every node's Children. It is built with hasDummyChild
        /// false so it never contains itself.
        /// </summary>
        public static readonly ReferenceDescriptionNode DummyChild = new ReferenceDescriptionNode(false) { DisplayName = "..." };

        private ReferenceDescription referenceDescription;
        private string displayName;
        private bool isSelected, isExpanded;

        /// <summary>
        /// Every node built through this constructor starts with DummyChild. Subclasses that are
        /// never expanded set HasDummyChild to false afterwards.
        /// </summary>
        public ReferenceDescriptionNode() : this(true) { }

        private ReferenceDescriptionNode(bool hasDummyChild)
        {
            Children = new ObservableCollection<ReferenceDescriptionNode>();
            HasDummyChild = hasDummyChild;
        }

        public ObservableCollection<ReferenceDescriptionNode> Children { get; private set; }
        public ReferenceDescriptionNode Parent { get; set; }

        public ReferenceDescription ReferenceDescription
        {
            get { return referenceDescription; }
            set
            {
                referenceDescription = value;
                OnPropertyChanged("ReferenceDescription");
                // DisplayName may come from the reference description, so a new reference raises
                // both names.
                OnPropertyChanged("DisplayName");
            }
        }

        public string DisplayName
        {
            // An explicitly set name wins, then the reference's display text, otherwise null;
            // DummyChild therefore always shows "...".
            get { return displayName ?? (referenceDescription != null && referenceDescription.DisplayName != null ? referenceDescription.DisplayName.Text : null); }
            set { displayName = value; OnPropertyChanged("DisplayName"); }
        }

        public NodeClass NodeClass { get { return referenceDescription == null ? NodeClass.Unspecified : referenceDescription.NodeClass; } }
        public ExpandedNodeId ExpandedNodeId { get { return referenceDescription == null ? null : referenceDescription.NodeId; } }
        public bool IsReferenceType { get { return NodeClass == NodeClass.ReferenceType; } }
        /// <summary>
        /// A node without a reference description is neither a folder nor a property, because Is
        /// returns false for a null id.
        /// </summary>
        public bool IsFolderType { get { return Is(referenceDescription == null ? null : referenceDescription.TypeDefinition, Ua.ObjectTypeIds.FolderType); } }
        public bool IsPropertyType { get { return Is(referenceDescription == null ? null : referenceDescription.TypeDefinition, Ua.VariableTypeIds.PropertyType); } }

        public bool HasDummyChild
        {
            // DummyChild overrides no equality, so this test checks for that very instance.
            get { return Children.Contains(DummyChild); }
            set
            {
                // Setting true twice adds the sentinel only once; setting false removes it if
                // present.
                if (!value) Children.Remove(DummyChild);
                else if (!HasDummyChild) Children.Add(DummyChild);
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { isExpanded = value; OnPropertyChanged("IsExpanded"); }
        }

        /// <summary>The node's id; the null node id for a node without one.</summary>
        public NodeId GetNodeId()
        {
            // NodeId(0) serves as the null node id, so callers get a value instead of null.
            return ExpandedNodeId == null ? new NodeId(0) : new NodeId(ExpandedNodeId);
        }

        private static bool Is(ExpandedNodeId id, uint value)
        {
            // The numeric id is converted to an ExpandedNodeId before the toolkit's == compares
            // the two.
            return id != null && id == (ExpandedNodeId)value;
        }
    }

    /// <summary>The tree node under which the node set files of the project are listed.</summary>
    public class NodesetsDescriptionNode : ReferenceDescriptionNode
    {
        public NodesetsDescriptionNode() { HasDummyChild = false; DisplayName = "Nodesets"; }
    }

    /// <summary>A node set file of the project: what is imported from it or exported to it.</summary>
    public class NodesetTreeItem : ReferenceDescriptionNode
    {
        public NodesetTreeItem()
        {
            HasDummyChild = false;
            DisplayName = "Nodeset";
            NodesetPropertiesItem = new NodesetPropertiesItem();
        }

        public NodesetPropertiesItem NodesetPropertiesItem { get; private set; }

        /// <summary>
        /// An empty property name tells WPF bindings that every property of the item changed.
        /// </summary>
        public void NotifyPropertiesChanges() { OnPropertyChanged(string.Empty); }
    }

    /// <summary>The tree node of the server's namespace table.</summary>
    public class NamespacesDescriptionNode : ReferenceDescriptionNode
    {
        public NamespacesDescriptionNode()
        {
            HasDummyChild = false;
            DisplayName = "Namespaces";
            Namespaces = new ObservableCollection<NamespaceUri>();
        }

        public ObservableCollection<NamespaceUri> Namespaces { get; private set; }

        /// <summary>Adds the entries of the server's NamespaceArray that the list lacks.</summary>
        public void NamespacesCallback(Model.SessionDisplayItem sessionDisplayItem, ObservableCollection<NamespaceUri> namespaces)
        {
            // Reads the Value attribute of the server's NamespaceArray. A status that is not good
            // yields an empty array, so nothing is added.
            var value = sessionDisplayItem.Session.Read(new ReadValueId(new NodeId(Ua.VariableIds.Server_NamespaceArray), AttributeId.Value));
            var uris = value.StatusCode.IsGood() ? (string[])value.Value : new string[0];
            // The array index is the namespace index. An entry is skipped only when both index and
            // URI match, so if the list holds (1, "urn:a") and the server now reports "urn:b" at
            // index 1, (1, "urn:b") is added beside it. The method fills the namespaces argument,
            // not the Namespaces property.
            for (int i = 0; i < uris.Length; i++)
                if (!System.Linq.Enumerable.Any(namespaces, x => x.NamespaceIndex == i && x.Uri == uris[i])) namespaces.Add(new NamespaceUri(i, uris[i]));
        }
    }
}
