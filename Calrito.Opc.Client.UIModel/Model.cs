/*
 * Holds the data behind the project tree. A SessionDisplayItem owns one server session. Its
 * Connect finds the server's ModelDesigner object and fills ModelDesignerSettings with the ids of
 * its methods, which the view models pass to method calls. InitModelDesignerBrowseNodes lists the
 * Root folder's children once per connection under the "Address Space" node. The other classes are
 * plain containers for tree items, node set import and export, property rows and the licence
 * state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Calrito.Opc.Client.Model.Project;
using Calrito.Opc.Client.UIModel.MVVM;
using Calrito.Opc.Ua.Toolkit;
using Calrito.Opc.Ua.Toolkit.Client;
using Ua = Calrito.Opc.Ua;

namespace Calrito.Opc.Client.Model
{
    /// <summary>A session of the project: its server connection and the model designer's view of that server.</summary>
    public class SessionDisplayItem : NotifyPropertyChangedObject
    {
        /// <summary>
        /// The session is created here but not connected; Connect must run before any browse or
        /// read.
        /// </summary>
        public SessionDisplayItem(string url)
        {
            Url = url;
            Session = new Session();
            ModelDesigner = new ModelDesignerItem();
            ModelDesignerBrowseNodes = new List<ReferenceDescriptionNode>();
        }

        public string Url { get; private set; }
        public Session Session { get; private set; }
        public bool IsSessionConnected { get { return Session.IsConnected; } }
        public ModelDesignerItem ModelDesigner { get; private set; }

        /// <summary>The model designer object of the server and its methods; null when the server has none.</summary>
        public ModelDesignerSettings ModelDesignerSettings { get; private set; }

        /// <summary>The nodes under the server's Root, shown under "Address Space".</summary>
        public List<ReferenceDescriptionNode> ModelDesignerBrowseNodes { get; private set; }

        /// <summary>Connects, reads the namespace table and finds the server's ModelDesigner object and methods.</summary>
        public void Connect()
        {
            Session.Connect(Url);
            ModelDesigner.NamespacesDescriptionNode.NamespacesCallback(this, ModelDesigner.NamespacesDescriptionNode.Namespaces);
            // Searches by browse name among the children of the Objects folder, and the first
            // match wins. A server without one leaves ModelDesignerSettings unchanged, which is
            // null until some connect has found one.
            var root = Session.Browse(new NodeId(Ua.ObjectIds.ObjectsFolder), null).FirstOrDefault(x => x.BrowseName.Name == "ModelDesigner");
            if (root != null)
            {
                ModelDesignerSettings = new ModelDesignerSettings { RootId = new NodeId(root.NodeId) };
                foreach (var method in Session.Browse(ModelDesignerSettings.RootId, null).Where(x => x.NodeClass == NodeClass.Method))
                {
                    // Maps each method by name: a method browsed as "MoveNode" fills
                    // MoveNodeMethodId. Methods without a matching property are ignored, and
                    // properties without a method stay null.
                    var property = typeof(ModelDesignerSettings).GetProperty(method.BrowseName.Name + "MethodId");
                    if (property != null) property.SetValue(ModelDesignerSettings, new NodeId(method.NodeId));
                }
            }

            // Raised only after the settings are filled in, so a handler of this notification
            // already finds them.
            OnPropertyChanged("IsSessionConnected");
        }

        public void Disconnect()
        {
            Session.Disconnect();
            // Emptying the list lets InitModelDesignerBrowseNodes browse again after the next
            // Connect.
            ModelDesignerBrowseNodes.Clear();
            OnPropertyChanged("IsSessionConnected");
        }

        public void InitModelDesignerBrowseNodes()
        {
            // A filled list is kept as it is, so the Root folder is browsed only once per
            // connection.
            if (ModelDesignerBrowseNodes.Count > 0) return;
            // Each child of the Root folder gets the "Address Space" node as its parent.
            foreach (var reference in Session.Browse(new NodeId(Ua.ObjectIds.RootFolder), null))
                ModelDesignerBrowseNodes.Add(new ReferenceDescriptionNode { ReferenceDescription = reference, Parent = ModelDesigner.AddressSpaceReferenceDescriptionNode });
        }
    }

    public class ModelDesignerSettings
    {
        /// <summary>
        /// The id of the ModelDesigner object, passed as the object of method calls. Connect fills
        /// a method id below only when the property's name is the method's browse name plus
        /// "MethodId", so renaming a property breaks that match.
        /// </summary>
        public NodeId RootId { get; set; }
        public NodeId CreateInstanceMethodId { get; set; }
        public NodeId CreateMethodMethodId { get; set; }
        public NodeId CreateObjectTypeMethodId { get; set; }
        public NodeId CreateVariableTypeMethodId { get; set; }
        public NodeId CreateReferenceTypeMethodId { get; set; }
        public NodeId RemoveNodeMethodId { get; set; }
        public NodeId MoveNodeMethodId { get; set; }
        public NodeId ModifyAttributesMethodId { get; set; }
        public NodeId ClearValueMethodId { get; set; }
        public NodeId AddReferenceMethodId { get; set; }
    }

    public class ReferenceDescriptionDisplayItem
    {
        public ReferenceDescriptionDisplayItem(ReferenceDescriptionDisplayItem parent, ReferenceDescription referenceDescription, SessionDisplayItem sessionDisplayItem)
        {
            Parent = parent;
            ReferenceDescription = referenceDescription;
            SessionDisplayItem = sessionDisplayItem;
        }

        public ReferenceDescriptionDisplayItem Parent { get; private set; }
        public ReferenceDescription ReferenceDescription { get; private set; }
        public SessionDisplayItem SessionDisplayItem { get; private set; }
    }

    /// <summary>
    /// Pairs a text to show with the value it stands for, as in the Types list of
    /// MethodArgumentsLabelValue.
    /// </summary>
    public class ModelDisplayName<T>
    {
        public string DisplayName { get; set; }
        public T Value { get; set; }
    }

    /// <summary>The licence state. No licence can be registered in this program, so it stays unlicensed: the model
    /// designer counts its actions in DemoCounter and refuses them from DemoLimitActions on.</summary>
    public class LicenseManager
    {
        public bool IsInitialized { get; private set; }
        public bool IsLicensed { get { return false; } }
        public int DemoCounter { get; set; }
        public int DemoLimitActions { get { return 100; } }

        /// <summary>
        /// Only marks the manager as initialized; IsLicensed stays false regardless.
        /// </summary>
        public void Initialize() { IsInitialized = true; }
    }
}

namespace Calrito.Opc.Client.Model.Project
{
    public class ProjectItem
    {
        /// <summary>
        /// Children starts empty and is never replaced, so bindings to the collection stay valid.
        /// </summary>
        public ProjectItem() { Children = new ObservableCollection<ProjectItem>(); }
        public object Value { get; set; }
        public ObservableCollection<ProjectItem> Children { get; private set; }
    }

    /// <summary>The model designer part of a session: the roots of its tree; its children are the project's node set items.</summary>
    public class ModelDesignerItem : ProjectItem
    {
        public ModelDesignerItem()
        {
            // The four fixed roots exist from construction on; the Address Space node later
            // becomes the parent of the browsed root nodes.
            SettingsDescriptionNode = new ReferenceDescriptionNode { HasDummyChild = false, DisplayName = "Settings" };
            NamespacesDescriptionNode = new NamespacesDescriptionNode();
            NodesetsDescriptionNode = new NodesetsDescriptionNode();
            AddressSpaceReferenceDescriptionNode = new ReferenceDescriptionNode { HasDummyChild = false, DisplayName = "Address Space" };
        }

        public ReferenceDescriptionNode SettingsDescriptionNode { get; private set; }
        public NamespacesDescriptionNode NamespacesDescriptionNode { get; private set; }
        public NodesetsDescriptionNode NodesetsDescriptionNode { get; private set; }
        public ReferenceDescriptionNode AddressSpaceReferenceDescriptionNode { get; private set; }
    }

    public class NodesetPropertiesItem
    {
        /// <summary>
        /// Import and export each get their own file item, so each can refer to a different
        /// session.
        /// </summary>
        public NodesetPropertiesItem()
        {
            ImportItem = new NodesetFileItem();
            ExportItem = new NodesetFileItem();
        }

        public NodesetFileItem ImportItem { get; private set; }
        public NodesetFileItem ExportItem { get; private set; }
    }

    public class NodesetFileItem
    {
        public Model.SessionDisplayItem SessionDisplayItem { get; set; }
    }
}

namespace Calrito.Opc.Client.Model.PropertyView
{
    /// <summary>A name and value row of a node's property tree.</summary>
    public class NodeDisplayValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class MethodArgumentValue
    {
        public string Type { get; set; }
    }

    /// <summary>The data type of a method argument, picked from Types.</summary>
    public class MethodArgumentsLabelValue
    {
        /// <summary>
        /// Types starts empty and is never replaced.
        /// </summary>
        public MethodArgumentsLabelValue() { Types = new ObservableCollection<ModelDisplayName<Ua.Toolkit.NodeId>>(); }
        public ObservableCollection<ModelDisplayName<Ua.Toolkit.NodeId>> Types { get; private set; }
        public ModelDisplayName<Ua.Toolkit.NodeId> DataType { get; set; }
        public MethodArgumentValue Parent { get; set; }
    }
}
