/*
 * Backs the model designer view, which shows a tree of settings, namespaces, node sets and the
 * server's address space, a side panel of template nodes to add, and commands that edit the
 * server's address space through method calls. Each edit (create instance, method or type, move,
 * remove, modify attributes, clear value) runs on a BackgroundWorkerService worker. Its DoWork
 * calls a server method on the ModelDesignerSettings.RootId object and stores the pair [status,
 * outputArguments] in Result. Its WorkerCompleted unpacks that pair, checks it with
 * MethodService.HandleOutputArguments and rebrowses the affected tree node through an
 * ExpandStrategy. SelectedItem, SelectedParentItem and PanelSelectedItem decide which call is
 * made. The tree roots live in a static collection that every instance shares, and
 * UpdateModelDesigner resets it together with the panel, recents and namespace caches when
 * IsSessionConnected changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Calrito.Opc.Client.AddressSpaceModeler.ComponentModel;
using Calrito.Opc.Client.ControlLibrary.Validation;
using Calrito.Opc.Client.Interfaces.ViewModel;
using Calrito.Opc.Client.Model;
using Calrito.Opc.Client.Model.Project;
using Calrito.Opc.Client.Model.Interfaces;
using Calrito.Opc.Client.Properties.ComponentModel;
using Calrito.Opc.Client.Services;
using Calrito.Opc.Client.UIModel.MVVM;
using Calrito.Opc.Ua.Toolkit;
using StatusCode = Calrito.Opc.Ua.Toolkit.StatusCode;
using Application = Calrito.Opc.Ua.Toolkit.Application;
using Application2 = System.Windows.Application;
using Calrito.Opc.Client.Interfaces.Services.DialogService;

namespace Calrito.Opc.Client.AddressSpaceModeler
{
    /// <summary>
    /// Server calls depend on SessionDisplayItem.ModelDesignerSettings holding RootId and the
    /// per-operation method ids. When RootId is null, each worker leaves Result unset, and the
    /// completion handler then does nothing because its result list is null.
    /// </summary>
    public class AddressSpaceModelerViewModel : BaseViewModel
    {
        #region Constants

        /// <summary>
        /// Placed in AddReferenceInfo.Value by AddReference, so a newly added reference row shows
        /// this text until a target node is chosen.
        /// </summary>
        public static readonly string ReferenceTargetWaterMark = "Select target";
        /// <summary>
        /// Serves as both the view Title and the HelpTopicId. Initialize sets Title from it again.
        /// </summary>
        private const string _helpTopic = "Model Designer";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Static, so every instance of this view model reads and clears the same root list.
        /// Objects fills it only while it is empty. UpdateModelDesigner and OnViewClosed clear it,
        /// which makes the next Objects read rebuild it from the current session.
        /// </summary>
        private static ObservableCollection<object> _objects = new ObservableCollection<object>();
        /// <summary>
        /// Cache of user namespaces behind AvailableNamespaces. It is filled on first read, grown
        /// by Namespaces_CollectionChanged and emptied by ExecuteRefreshCommand and
        /// UpdateModelDesigner so the next read rebuilds it.
        /// </summary>
        private ObservableCollection<NamespaceUri> m_AvailableNamespaces = new ObservableCollection<NamespaceUri>();
        /// <summary>
        /// Gate for IsAvailable. While false, IsAvailable returns false without touching the
        /// session. SetIsAvailableStatus writes it.
        /// </summary>
        private bool m_IsAvailable;
        /// <summary>
        /// Raised by RaiseNodeChanged with the selected node, its parent and the current session
        /// each time the view reports a new tree selection through RaiseSelectedNodeChanged.
        /// </summary>
        public event Action<ReferenceDescriptionNode, ReferenceDescriptionNode, SessionDisplayItem> SelectedNodeChanged;

        #region Commands

        /// <summary>
        /// Session whose address space, settings and model designer tree this view model works on.
        /// Most commands dereference it without a null check.
        /// </summary>
        private SessionDisplayItem _sessionDisplayItem;
        private ICommand _nodesetCommand;
        private ICommand _addNodeCommand;
        private ICommand _refreshCommand;
        private ICommand _rebrowseCommand;
        private ICommand _removeNodeCommand;
        private ICommand _rebrowseAddressSpaceCommand;
        private ICommand _closePanelCommand;
        private ModelDisplayName<ValidationResultType> _toolbarValidationResult = null;

        #endregion Commands

        #region ModelDesigner browsing panel

        /// <summary>
        /// Tree node the user has selected. Its NodeClass drives every CanAdd... flag, and it is
        /// the default target for add, rebrowse and remove.
        /// </summary>
        private ReferenceDescriptionNode _selectedItem;
        private bool m_IsPanelVisible;
        /// <summary>
        /// Template nodes shown in the side panel. ExecuteAddNodeCommand rebuilds the list for each
        /// category it is opened with.
        /// </summary>
        private ObservableCollection<ReferenceDescriptionNode> m_PanelItems;
        /// <summary>
        /// Recently used templates shown under the panel. Each refill copies one of the three
        /// SlidingBuffer lists, chosen by category.
        /// </summary>
        private ObservableCollection<ReferenceDescriptionNode> m_RecentItems;
        /// <summary>
        /// Template picked in the panel. When it is set and the add command runs without a
        /// parameter, it is the source node that gets added to SelectedItem.
        /// </summary>
        private ReferenceDescriptionNode m_PanelSelectedItem;
        /// <summary>
        /// The three recent lists are created lazily with capacity 5 and are set back to null by
        /// UpdateModelDesigner, so a reconnect starts them empty.
        /// </summary>
        private SlidingBuffer<ReferenceDescriptionNode> m_LastUsedVariables;
        private SlidingBuffer<ReferenceDescriptionNode> m_LastUsedObjects;
        private SlidingBuffer<ReferenceDescriptionNode> m_LastUsedReferences;

        #endregion ModelDesigner browsing panel

        #region Namespaces

        private IDialogService _dialogService;
        /// <summary>
        /// Current namespace for new nodes. HandleNodeAction refuses to create anything while it is
        /// null, and its NamespaceIndex becomes the index of every generated node id.
        /// </summary>
        private NamespaceUri m_SelectedNamespaceUri;
        /// <summary>
        /// Last non-null namespace selection. The view is asked to restore it after the namespace
        /// list is reloaded or the panel is shown again, because those actions can push a null
        /// selection into SelectedNamespaceUri.
        /// </summary>
        private NamespaceUri m_PreviousSelectedNamespace;

        #endregion Namespaces

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AddressSpaceModelerViewModel"/> class.
        /// </summary>
        public AddressSpaceModelerViewModel()
        {
            // Name identifies this view, and the title and help topic share the single _helpTopic
            // string.
            Name = "ModelDesigner";
            Title = _helpTopic;
            HelpTopicId = _helpTopic;
        }

        #endregion Constructors

        #region Bindable properties

        #region Commands canExecute

        /// <summary>
        /// Checks if properties should be added on selected item.
        /// </summary>
        public bool CanAddProperty
        {
            get
            {
                if (SelectedItem == null)
                {
                    return false;
                }

                // Allowed for the same six node classes as CanAddVariable: DataType, ObjectType,
                // Method, Object, Variable and VariableType. Any other class, including
                // ReferenceType, gives false, and so does no selection.
                return SelectedItem.NodeClass == NodeClass.DataType ||
                     SelectedItem.NodeClass == NodeClass.ObjectType ||
                     SelectedItem.NodeClass == NodeClass.Method ||
                     SelectedItem.NodeClass == NodeClass.Object ||
                     SelectedItem.NodeClass == NodeClass.Variable ||
                     SelectedItem.NodeClass == NodeClass.VariableType;
            }
        }

        /// <summary>
        /// Checks if variables can be added on selected item.
        /// </summary>
        public bool CanAddVariable
        {
            get
            {
                if (SelectedItem == null)
                {
                    return false;
                }

                return SelectedItem.NodeClass == NodeClass.DataType ||
                    SelectedItem.NodeClass == NodeClass.ObjectType ||
                    SelectedItem.NodeClass == NodeClass.Method ||
                    SelectedItem.NodeClass == NodeClass.Object ||
                    SelectedItem.NodeClass == NodeClass.Variable ||
                    SelectedItem.NodeClass == NodeClass.VariableType;
            }
        }

        /// <summary>
        /// Checks if methods can be added on selected item.
        /// </summary>
        public bool CanAddMethod
        {
            get
            {
                if (SelectedItem == null)
                {
                    return false;
                }

                // Only Object and ObjectType nodes can take a new method. For example, a selected
                // Variable node gives false.
                return SelectedItem.NodeClass == NodeClass.Object ||
                    SelectedItem.NodeClass == NodeClass.ObjectType;
            }
        }

        /// <summary>
        /// Checks if objects can be added on selected item
        /// </summary>
        public bool CanAddObject
        {
            get
            {
                if (SelectedItem == null)
                {
                    return false;
                }

                // Same six node classes as CanAddProperty, listed in another order. A selected
                // ReferenceType node therefore gives false.
                return SelectedItem.NodeClass == NodeClass.Method ||
                    SelectedItem.NodeClass == NodeClass.DataType ||
                    SelectedItem.NodeClass == NodeClass.ObjectType ||
                    SelectedItem.NodeClass == NodeClass.Variable ||
                    SelectedItem.NodeClass == NodeClass.VariableType ||
                    SelectedItem.NodeClass == NodeClass.Object;
            }
        }

        /// <summary>
        /// Checks if object type can be added on selected item
        /// </summary>
        public bool CanAddObjectType
        {
            get
            {
                if (SelectedItem == null)
                {
                    return false;
                }

                // A new object type can only be added under an existing ObjectType, and
                // HandleNodeAction creates it as a subtype only when the target's NodeClass is
                // ObjectType.
                return SelectedItem.NodeClass == NodeClass.ObjectType;
            }
        }

        /// <summary>
        /// Checks if variable type can be added on selected item
        /// </summary>
        public bool CanAddVariableType
        {
            get
            {
                if (SelectedItem == null)
                {
                    return false;
                }

                // A new variable type needs a VariableType parent, which matches the CreateType
                // branch in HandleNodeAction.
                return SelectedItem.NodeClass == NodeClass.VariableType;
            }
        }

        /// <summary>
        /// Checks if reference type can be added on selected item
        /// </summary>
        public bool CanAddReferenceType
        {
            get
            {
                if (SelectedItem == null)
                {
                    return false;
                }

                // A new reference type needs a ReferenceType parent, which matches the CreateType
                // branch in HandleNodeAction.
                return SelectedItem.NodeClass == NodeClass.ReferenceType;
            }
        }

        /// <summary>
        /// Checks if references can be added on selected item
        /// </summary>
        public bool CanAddReference
        {
            get
            {
                if (SelectedItem == null)
                {
                    return false;
                }

                // Covers the six classes of CanAddObject plus ReferenceType, so every NodeClass
                // tested in this class allows references.
                return SelectedItem.NodeClass == NodeClass.DataType ||
                    SelectedItem.NodeClass == NodeClass.ObjectType ||
                    SelectedItem.NodeClass == NodeClass.Method ||
                    SelectedItem.NodeClass == NodeClass.ReferenceType ||
                    SelectedItem.NodeClass == NodeClass.Variable ||
                    SelectedItem.NodeClass == NodeClass.VariableType ||
                    SelectedItem.NodeClass == NodeClass.Object;
            }
        }

        /// <summary>
        /// Checks if a node can be rebrowsed on selected item
        /// </summary>
        public bool CanRebrowse
        {
            get
            {
                if (SelectedItem == null)
                {
                    return false;
                }

                // True for any selected node whose NodeClass is not Unspecified.
                return !(SelectedItem.NodeClass == NodeClass.Unspecified);
            }
        }

        /// <summary>
        /// Determines if Add node set option should be allowed.
        /// </summary>
        public bool CanAddNodeset
        {
            get
            {
                // Decided by the node's runtime type, not its NodeClass. Only the node-sets root
                // of the tree accepts a new node set entry.
                return SelectedItem is NodesetsDescriptionNode;
            }
        }

        /// <summary>
        /// Determines if Remove node set option should be allowed.
        /// </summary>
        public bool CanRemoveNodeset
        {
            get
            {
                // True only when a single node set entry is selected, which is the case
                // ExecuteNodesetCommand's "Remove" branch unlinks from the project.
                return SelectedItem is NodesetTreeItem;
            }
        }
        #endregion Commands canExecute

        #region ModelDesigner browsing panel

        /// <summary>
        /// Gets the panel items.
        /// </summary>
        /// <value>
        /// The model designer panel items.
        /// </value>
        public ObservableCollection<ReferenceDescriptionNode> PanelItems
        {
            get
            {
                // Created on first read. Callers outside this getter (UpdateModelDesigner) use the
                // backing field directly, so they depend on this getter having run first.
                if (m_PanelItems == null)
                {
                    m_PanelItems = new ObservableCollection<ReferenceDescriptionNode>();
                }

                return m_PanelItems;
            }
        }

        /// <summary>
        /// Gets the recent Items.
        /// </summary>
        /// <value>
        /// The model designer panel items.
        /// </value>
        public ObservableCollection<ReferenceDescriptionNode> RecentItems
        {
            get
            {
                if (m_RecentItems == null)
                {
                    m_RecentItems = new ObservableCollection<ReferenceDescriptionNode>();
                }

                return m_RecentItems;
            }
        }

        /// <summary>
        /// Gets or sets the panel selected item.
        /// </summary>
        /// <value>
        /// The panel selected item.
        /// </value>
        public ReferenceDescriptionNode PanelSelectedItem
        {
            get { return m_PanelSelectedItem; }

            set
            {
                // No equality check, so assigning the same item still raises PropertyChanged.
                m_PanelSelectedItem = value;
                OnPropertyChanged("PanelSelectedItem");
            }
        }

        /// <summary>
        /// Gets the last object.
        /// </summary>
        /// <value>
        /// The last object.
        /// </value>
        public SlidingBuffer<ReferenceDescriptionNode> LastUsedObjects
        {
            get
            {
                if (m_LastUsedObjects == null)
                {
                    // Holds at most the 5 object or event types last used by HandleNodeAction.
                    // RecentItems shows this list while the panel is open for "Object".
                    m_LastUsedObjects = new SlidingBuffer<ReferenceDescriptionNode>(5);
                }

                return m_LastUsedObjects;
            }
        }

        /// <summary>
        /// Gets the last variables.
        /// </summary>
        /// <value>
        /// The last variables.
        /// </value>
        public SlidingBuffer<ReferenceDescriptionNode> LastUsedVariables
        {
            get
            {
                if (m_LastUsedVariables == null)
                {
                    // Shared by the "Property" and "Variable" panels. Both refill RecentItems from
                    // this buffer, so a type used as a property also appears under variables.
                    m_LastUsedVariables = new SlidingBuffer<ReferenceDescriptionNode>(5);
                }

                return m_LastUsedVariables;
            }
        }

        /// <summary>
        /// Gets the last references.
        /// </summary>
        /// <value>
        /// The last references.
        /// </value>
        public SlidingBuffer<ReferenceDescriptionNode> LastUsedReferences
        {
            get
            {
                if (m_LastUsedReferences == null)
                {
                    // Filled from two places, HandleNodeAction for new reference types and
                    // AddReference for existing reference types, and shown when the panel is
                    // opened for "Reference".
                    m_LastUsedReferences = new SlidingBuffer<ReferenceDescriptionNode>(5);
                }

                return m_LastUsedReferences;
            }
        }

        #endregion ModelDesigner browsing panel

        #region Namespaces

        public ObservableCollection<NamespaceUri> AvailableNamespaces
        {
            get
            {
                // Builds the cache only when it is empty. A non-empty cache is returned as is, so
                // callers wanting a fresh list clear m_AvailableNamespaces first and then raise a
                // change for this property.
                if (!m_AvailableNamespaces.Any())
                {
                    if (SessionDisplayItem == null ||
                        SessionDisplayItem.ModelDesigner == null ||
                        SessionDisplayItem.ModelDesigner.NamespacesDescriptionNode == null)
                    {
                        // Returns a throwaway empty collection instead of the cache, so the next
                        // read tries again once the session and its namespaces node exist.
                        return new ObservableCollection<NamespaceUri>();
                    }
                    //Namespaces list can be updated after the initial get
                    SessionDisplayItem.ModelDesigner.NamespacesDescriptionNode.Namespaces.CollectionChanged
                        -= Namespaces_CollectionChanged;
                    // Removing the handler just before adding it keeps exactly one subscription,
                    // even though this branch runs again each time the cache has been emptied and
                    // rebuilt.
                    SessionDisplayItem.ModelDesigner.NamespacesDescriptionNode.Namespaces.CollectionChanged
                        += Namespaces_CollectionChanged;

                    // Only namespaces with an index greater than 2 are offered. For example, a
                    // server namespace list with indexes 0 to 4 yields the entries for 3 and 4.
                    var namespacesList = SessionDisplayItem.ModelDesigner.NamespacesDescriptionNode.Namespaces.Where(x => x.NamespaceIndex > 2);
                    foreach (var item in namespacesList)
                    {
                        m_AvailableNamespaces.Add(item);
                    }
                }

                return m_AvailableNamespaces;
            }
        }

        private void Namespaces_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are mirrored. Removals, replacements and resets on the source list
            // leave the cache as it is until it is cleared and rebuilt.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (NamespaceUri newItem in e.NewItems)
                {
                    // Skips a namespace whose Uri is already cached and any namespace with index 2
                    // or lower, so the same filter as the initial build applies to late additions.
                    var foundNamespace = m_AvailableNamespaces.FirstOrDefault(x => x.Uri == newItem.Uri);

                    if (foundNamespace == null && newItem.NamespaceIndex > 2)
                    {
                        m_AvailableNamespaces.Add(newItem);
                    }
                }

                OnPropertyChanged("AvailableNamespaces");
            }
        }

        /// <summary>
        /// Gets or sets the selected namespace URI.
        /// </summary>
        /// <value>
        /// The selected namespace URI.
        /// </value>
        public NamespaceUri SelectedNamespaceUri
        {
            get { return m_SelectedNamespaceUri; }

            set
            {
                // A null value clears the current selection but leaves m_PreviousSelectedNamespace
                // untouched, which lets IsPanelVisible and ExecuteRefreshCommand restore the last
                // real choice.
                m_SelectedNamespaceUri = value;

                if (value != null)
                {
                    m_PreviousSelectedNamespace = value;
                }

                OnPropertyChanged("SelectedNamespaceUri");
            }
        }

        private IDialogService DialogService
        {
            get
            {
                // Created on first use and then reused for every later message box.
                return _dialogService ?? (_dialogService = new Services.DialogService());
            }
        }
        #endregion Namespaces

        #endregion Bindable properties

        #region Properties

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        /// <value>
        /// The view.
        /// </value>
        public IAddressSpaceModelerView View { get; set; }

        /// <summary>
        /// Gives access to the project structure (node set project items, modified flag) and to the
        /// license manager used by the demo counter.
        /// </summary>
        public IShellViewModel ShellViewModel { get; set; }

        /// <summary>
        /// Gets or sets the session display item.
        /// </summary>
        /// <value>
        /// The session display item.
        /// </value>
        public SessionDisplayItem SessionDisplayItem
        {
            get
            {
                return _sessionDisplayItem;
            }

            set
            {
                // A reference-equal assignment returns early, so no change notification is raised.
                if (_sessionDisplayItem == value)
                {
                    return;
                }

                _sessionDisplayItem = value;
                OnPropertyChanged("SessionDisplayItem");
            }
        }

        /// <summary>
        /// Gets the model designer property grid.
        /// </summary>
        public ModelDesignerPropertyGrid ModelDesignerPropertyGrid
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the tree view root items collection.
        /// </summary>
        /// <value>
        /// The tree view root items collection.
        /// </value>
        public ObservableCollection<object> Objects
        {
            get
            {
                // Null is returned when no session or no model designer exists, rather than an
                // empty list, so bindings see no tree at all.
                if (SessionDisplayItem == null)
                {
                    return null;
                }

                if (SessionDisplayItem.ModelDesigner == null)
                {
                    return null;
                }

                // Fills the shared roots once, in a fixed order. RebrowseObjectsRoot relies on the
                // address space node being at index 3.
                if (!_objects.Any())
                {
                    _objects.Add(SessionDisplayItem.ModelDesigner.SettingsDescriptionNode);
                    _objects.Add(SessionDisplayItem.ModelDesigner.NamespacesDescriptionNode);
                    _objects.Add(SessionDisplayItem.ModelDesigner.NodesetsDescriptionNode);
                    _objects.Add(SessionDisplayItem.ModelDesigner.AddressSpaceReferenceDescriptionNode);

                    // When the session already holds browsed nodes, they replace the address space
                    // root's children, so a rebuilt tree shows them without browsing again.
                    if (SessionDisplayItem.ModelDesignerBrowseNodes != null &&
                        SessionDisplayItem.ModelDesignerBrowseNodes.Count > 0)
                    {
                        SessionDisplayItem.ModelDesigner.AddressSpaceReferenceDescriptionNode.Children.Clear();
                        SessionDisplayItem.ModelDesigner.AddressSpaceReferenceDescriptionNode.Children.AddRange(SessionDisplayItem.ModelDesignerBrowseNodes);
                    }
                }

                return _objects;
            }
        }

        /// <summary>
        /// Borws the nodeset.
        /// </summary>
        public ICommand NodesetCommand
        {
            get
            {
                if (_nodesetCommand == null)
                {
                    _nodesetCommand = new DelegateCommand<object>(ExecuteNodesetCommand);
                }

                return _nodesetCommand;
            }
        }

        /// <summary>
        /// Handles the node set toolbar parameter, which is "Add" or "Remove". Any other value only
        /// marks the project as modified. A null parameter throws on ToString.
        /// </summary>
        private void ExecuteNodesetCommand(object obj)
        {
            if (obj.ToString() == "Add")
            {
                var nodesetrefedescription = SelectedItem as NodesetsDescriptionNode;

                if (nodesetrefedescription != null)
                {
                    // The new entry is created selected and attached under the node-sets root
                    // before it is linked into the project, so it appears in the tree even when
                    // the session has no ModelDesigner.
                    var nodesetTreeItem = new NodesetTreeItem();
                    nodesetTreeItem.NotifyPropertiesChanges();
                    nodesetTreeItem.IsSelected = true;
                    nodesetrefedescription.Children.Add(nodesetTreeItem);

                    if (ShellViewModel.ProjectStructure.SelectedSession.ModelDesigner != null)
                    {
                        // Import and export both act on the shell's selected session, which may
                        // differ from SessionDisplayItem.
                        nodesetTreeItem.NodesetPropertiesItem.ImportItem.SessionDisplayItem = ShellViewModel.ProjectStructure.SelectedSession;
                        nodesetTreeItem.NodesetPropertiesItem.ExportItem.SessionDisplayItem = ShellViewModel.ProjectStructure.SelectedSession;

                        // Wraps the entry's properties in a ProjectItem. The "Remove" branch finds
                        // this same project item again by comparing Value with
                        // NodesetPropertiesItem.
                        var projItem = new ProjectItem();
                        projItem.Value = nodesetTreeItem.NodesetPropertiesItem;
                        ShellViewModel.ProjectStructure.SelectedSession.ModelDesigner.Children.Add(projItem);
                    }

                    UpdateStatusBar(TraceLevels.Info, "Added successfully a new node set file.");
                }
            }
            else if (obj.ToString() == "Remove")
            {
                // The project item is removed only when a NodesetTreeItem is selected, but the
                // tree removal below runs for any selection under SelectedParentItem.
                var nodeSetTreeItem = SelectedItem as NodesetTreeItem;
                if (nodeSetTreeItem != null)
                {
                    var foundProjectItem = ShellViewModel.ProjectStructure.SelectedSession.ModelDesigner.Children.FirstOrDefault(x => x.Value == nodeSetTreeItem.NodesetPropertiesItem);
                    if (foundProjectItem != null)
                    {
                        ShellViewModel.ProjectStructure.SelectedSession.ModelDesigner.Children.Remove(foundProjectItem);
                    }
                }

                SelectedParentItem.Children.Remove(SelectedItem);

                // Moves the selection back to the node-sets root, both in this view model and in
                // the view, so the CanAdd... flags and the tree agree.
                SelectedItem = SessionDisplayItem.ModelDesigner.NodesetsDescriptionNode;
                View.SelectNodeSetsParent();

                UpdateStatusBar(TraceLevels.Info, "Removed successfully the node set file.");
            }

            // Runs for "Add", "Remove" and any other parameter value alike.
            ShellViewModel.ProjectStructure.ProjectIsModified = true;
        }

        /// <summary>
        /// Rebrowse the node command.
        /// </summary>
        public ICommand RebrowseCommand
        {
            get
            {
                if (_rebrowseCommand == null)
                {
                    _rebrowseCommand = new DelegateCommand<object>(ExecuteRebrowseCommand);
                }

                return _rebrowseCommand;
            }
        }

        /// <summary>
        /// Reloads a branch of the tree. The node to expand comes from the parameter or, when that
        /// is null, from SelectedItem.
        /// </summary>
        private void ExecuteRebrowseCommand(object obj)
        {
            if (SelectedItem == null)
            {
                return;
            }

            if (obj == null)
            {
                obj = SelectedItem;
            }

            // The node id always comes from SelectedItem, even when another node is passed.
            // RebrowseCommand.Execute(SelectedParentItem) therefore expands the parent while
            // passing the id of the child still selected at that moment.
            var nodeId = SelectedItem.GetNodeId();

            // A selection without a usable node id (a null node id) stops the rebrowse before any
            // browse is started.
            if (nodeId.IsNullNodeId)
            {
                return;
            }

            ExpandNode(new ForceSelectionExpandStrategy(SessionDisplayItem.Session, obj as ReferenceDescriptionNode, nodeId));
            UpdateStatusBar(TraceLevels.Info, string.Format("Rebrowse operation completed for NodeId {0}", nodeId));
        }

        /// <summary>
        /// Rebrowse all the address space using subtype references.
        /// </summary>
        public ICommand RebrowseAddressSpaceCommand
        {
            get
            {
                if (_rebrowseAddressSpaceCommand == null)
                {
                    _rebrowseAddressSpaceCommand = new DelegateCommand<object>(ExecuteRebrowseAddressSpaceCommand);
                }

                return _rebrowseAddressSpaceCommand;
            }
        }

        /// <summary>
        /// Reloads the tree below the passed node, following only HasSubtype references, so the
        /// type hierarchy is rebuilt rather than every reference. It does nothing without a
        /// connected session object.
        /// </summary>
        private void ExecuteRebrowseAddressSpaceCommand(object obj)
        {
            if (SessionDisplayItem == null ||
                SessionDisplayItem.Session == null)
            {
                return;
            }

            var browseOptions = new BrowseOptions
            {
                ReferenceTypeId = new NodeId(Ua.ReferenceTypeIds.HasSubtype)
            };

            ExpandNode(new ForceExpandStrategy(SessionDisplayItem.Session, obj as ReferenceDescriptionNode, browseOptions));
            // Clears the status bar by passing TraceLevels.None with an empty message.
            UpdateStatusBar(TraceLevels.None, string.Empty);
        }

        /// <summary>
        /// Removes the node command.
        /// </summary>
        public ICommand RemoveNodeCommand
        {
            get
            {
                if (_removeNodeCommand == null)
                {
                    _removeNodeCommand = new DelegateCommand<object>(ExecuteRemoveNodeCommand);
                }

                return _removeNodeCommand;
            }
        }

        /// <summary>
        /// Deletes the selected node on the server through the RemoveNode method, then rebrowses
        /// the parent so the tree drops it.
        /// </summary>
        private void ExecuteRemoveNodeCommand(object arg)
        {
            // A node without a ReferenceDescription is one of the local tree roots (settings,
            // namespaces, node sets), which has nothing on the server to delete.
            if (SelectedItem == null || SelectedItem.ReferenceDescription == null)
            {
                return;
            }

            var worker = BackgroundWorkerService.Instance.NewInstance();
            worker.Initialize(false, false);

            worker.DoWork = w =>
            {
                // When the settings, RootId or RemoveNode method id are missing, DoWork returns
                // without setting Result. WorkerCompleted then finds no result list and does
                // nothing after a possible error check.
                if (SessionDisplayItem.ModelDesignerSettings != null &&
                    SessionDisplayItem.ModelDesignerSettings.RootId != null)
                {
                    if (SessionDisplayItem.ModelDesignerSettings.RemoveNodeMethodId == null)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Warning, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ExecuteRemoveNodeCommand",
                            "RemoveNode method does not exist on server.", null);
                        return; // We should exit if the call can't be made.
                    }

                    var rootId = SessionDisplayItem.ModelDesignerSettings.RootId;
                    var methodId = SessionDisplayItem.ModelDesignerSettings.RemoveNodeMethodId;

                    IList<object> outputArguments;
                    var selection = SelectedItem.GetNodeId();
                    // The server method gets one input argument, the selected node's id, and its
                    // output arguments come back through the out parameter.
                    var status = MethodService.Instance.CallMethod(SessionDisplayItem.Session, rootId, methodId, new List<object> { selection }, out outputArguments);
                    Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Info, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ExecuteRemoveNodeCommand",
                        string.Format("RemoveNode method call for {0} with result {1}", SelectedItem.DisplayName, status), null);
                    UpdateStatusBar(TraceLevels.Info, string.Format("Delete succeeded for '{0}'.", SelectedItem.DisplayName));
                    // Packs status and outputs as a two-item list. WorkerCompleted casts item 0 to
                    // StatusCode and item 1 to IList<object>, so the order must match.
                    w.Result = new List<object> { status, outputArguments };
                }
            };

            worker.WorkerCompleted = x =>
            {
                if (x.Error != null)
                {
                    // An exception thrown inside DoWork arrives here as x.Error. It is logged and
                    // reported, and the tree is left unchanged.
                    Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ExecuteRemoveNodeCommand", "RemoveNode error: " + x.Error.Message, x.Error);
                    UpdateStatusBar(TraceLevels.Error, string.Format("Delete failed for '{0}'. Reason: {1}", SelectedItem.DisplayName, x.Error.Message));
                    return;
                }

                var resultObj = x.Result as List<object>;

                if (resultObj != null)
                {
                    var status = (StatusCode)resultObj[0];
                    var outputArguments = (IList<object>)resultObj[1];

                    // Turns the call status and output arguments into a context whose HasError,
                    // Error, HasInfo and Info decide whether the tree is refreshed and what is
                    // logged.
                    var outputArgumentsContext = MethodService.Instance.HandleOutputArguments(status, outputArguments);

                    if (outputArgumentsContext.HasError)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ExecuteRemoveNodeCommand", outputArgumentsContext.Error, null);
                        UpdateStatusBar(TraceLevels.Error, string.Format("Delete failed for '{0}'. Reason: {1}", SelectedItem.DisplayName, outputArgumentsContext.Error));
                        return;
                    }

                    // The name is read before SelectedItem is cleared, because the success message
                    // below is written after the selection is gone.
                    var deletedNodeDisplayName = SelectedItem.DisplayName;

                    // force expand of the parentnode
                    if (SelectedParentItem != null)
                    {
                        // Rebrowses the parent while SelectedItem still points at the deleted
                        // node, since ExecuteRebrowseCommand reads the node id from SelectedItem.
                        // Only then is the selection cleared and the parent selected in the view.
                        RebrowseCommand.Execute(SelectedParentItem);

                        SelectedItem = null;
                        View.SelectNode(SelectedParentItem.GetNodeId());
                    }

                    // The success message is written only when the context reports info. A call
                    // without info and without error updates the tree silently.
                    if (outputArgumentsContext.HasInfo)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Info, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ExecuteRemoveNodeCommand", outputArgumentsContext.Info, null);
                        UpdateStatusBar(TraceLevels.Info, string.Format("Delete succeeded for '{0}'.", deletedNodeDisplayName));
                    }
                }
            };

            worker.DoWorkAsync(null);
        }

        /// <summary>
        /// Adds the sub node command.
        /// </summary>
        public ICommand AddNodeCommand
        {
            get
            {
                if (_addNodeCommand == null)
                {
                    _addNodeCommand = new DelegateCommand<object>(ExecuteAddNodeCommand);
                }

                return _addNodeCommand;
            }
        }

        /// <summary>
        /// Executes the AddNode call. 
        /// </summary>
        /// <param name="obj">The target parameter. If null it will use the selected item.</param>
        private void ExecuteAddNodeCommand(object obj)
        {
            // Works in two modes. With a null parameter it applies the panel selection to the tree
            // selection. With a category string it rebuilds the panel for that category and shows
            // it.
            if (obj == null)
            {
                if (PanelSelectedItem != null &&
                    SelectedItem != null)
                {
                    //client verify that target can accept the type of node being added based on the NodeClass from the server types
                    if (SelectedItem.NodeClass == NodeClass.Unspecified)
                    {
                        // A tree node with NodeClass Unspecified (such as the local roots) cannot
                        // take new nodes, so the panel choice is rejected before any license or
                        // namespace check.
                        UpdateStatusBar(TraceLevels.Error, string.Format("The address space selection is not valid. Can't add a node of type '{0}' on the '{1}' node.", PanelSelectedItem.NodeClass, SelectedItem.DisplayName));
                        return;
                    }

                    //if adding a reference, must handle the behavior for establishing reference
                    if (PanelSelectedItem.NodeClass == NodeClass.ReferenceType
                        && !"0".Equals(PanelSelectedItem.ExpandedNodeId.Identifier.ToString()))
                    {
                        // This branch runs for existing reference types only. The "ReferenceType"
                        // panel template has identifier 0 and goes on to HandleNodeAction to
                        // create a new type. The demo check here increments the demo counter on
                        // each unlicensed call.
                        if (IsDemoExpired())
                        {
                            return;
                        }

                        AddReference(PanelSelectedItem);
                        return;
                    }

                    // All other panel choices, including the node-id-0 templates for Method,
                    // ObjectType, VariableType and ReferenceType, are created on SelectedItem by
                    // HandleNodeAction.
                    HandleNodeAction(PanelSelectedItem, SelectedItem);
                }

                return;
            }

            // The panel is emptied and its selection cleared before the switch, so an unknown
            // category leaves an empty panel that is still made visible at the end.
            string eventParameter = obj.ToString();
            PanelItems.Clear();
            PanelSelectedItem = null;
            RecentItems.Clear();

            switch (eventParameter)
            {
                case "Property":
                    // The only template is the standard PropertyType variable type.
                    // HandleNodeAction recognises it by this node id and passes isPropertyType as
                    // true when an instance is created.
                    var referenceDescription = new ReferenceDescription
                    {
                        NodeId = new ExpandedNodeId(new NodeId(Ua.VariableTypeIds.PropertyType)),
                        DisplayName = new LocalizedText("PropertyType"),
                        BrowseName = new QualifiedName("PropertyType"),
                        NodeClass = NodeClass.VariableType,
                        IsForward = true
                    };

                    var displayItem = new ReferenceDescriptionDisplayItem(null, referenceDescription, SessionDisplayItem);
                    var newPropertyEntry = new ReferenceDescriptionNode { ReferenceDescription = displayItem.ReferenceDescription, IsExpanded = true };
                    PanelItems.Add(newPropertyEntry);

                    //// Refresh recent variables
                    RecentItems.AddRange(LastUsedVariables);

                    View.SelectFirstPanelNode();
                    break;

                case "Variable":
                    // Same shape as the "Property" case but rooted at BaseVariableType, and the
                    // view is not asked to select the first panel node.
                    var referenceDescriptionVariable = new ReferenceDescription
                    {
                        NodeId = new ExpandedNodeId(new NodeId(Ua.VariableTypeIds.BaseVariableType)),
                        DisplayName = new LocalizedText("BaseVariableType"),
                        BrowseName = new QualifiedName("BaseVariableType"),
                        NodeClass = NodeClass.VariableType,
                        IsForward = true
                    };

                    var displayItemVariable = new ReferenceDescriptionDisplayItem(null, referenceDescriptionVariable, SessionDisplayItem);
                    var newVariableEntry = new ReferenceDescriptionNode { ReferenceDescription = displayItemVariable.ReferenceDescription, IsExpanded = true };
                    PanelItems.Add(newVariableEntry);

                    //// Refresh recent variables
                    RecentItems.AddRange(LastUsedVariables);
                    break;

                case "Object":
                    // Offers two roots, BaseObjectType and BaseEventType, and both are ObjectType
                    // nodes, so either one creates an object instance through HandleNodeAction.
                    var referenceDescriptionObject = new ReferenceDescription
                    {
                        NodeId = new ExpandedNodeId(new NodeId(Ua.ObjectTypeIds.BaseObjectType)),
                        DisplayName = new LocalizedText("BaseObjectType"),
                        BrowseName = new QualifiedName("BaseObjectType"),
                        NodeClass = NodeClass.ObjectType,
                        IsForward = true
                    };

                    var displayItemObject = new ReferenceDescriptionDisplayItem(null, referenceDescriptionObject, SessionDisplayItem);
                    var newObjectEntry = new ReferenceDescriptionNode { ReferenceDescription = displayItemObject.ReferenceDescription, IsExpanded = true };
                    PanelItems.Add(newObjectEntry);

                    var referenceDescription2 = new ReferenceDescription
                    {
                        NodeId = new ExpandedNodeId(new NodeId(Ua.ObjectTypeIds.BaseEventType)),
                        DisplayName = new LocalizedText("BaseEventType"),
                        BrowseName = new QualifiedName("BaseEventType"),
                        NodeClass = NodeClass.ObjectType,
                        IsForward = true
                    };

                    var displayItem2 = new ReferenceDescriptionDisplayItem(null, referenceDescription2, SessionDisplayItem);
                    var newPropertyEntry2 = new ReferenceDescriptionNode { ReferenceDescription = displayItem2.ReferenceDescription, IsExpanded = true };
                    PanelItems.Add(newPropertyEntry2);

                    //// Refresh recent variables
                    RecentItems.AddRange(LastUsedObjects);
                    break;

                case "Reference":
                    // Rooted at the References type. Picking a subtype in the panel and running
                    // the add command adds a reference row through AddReference instead of calling
                    // the server.
                    var referenceDescriptionReference = new ReferenceDescription
                    {
                        NodeId = new ExpandedNodeId(new NodeId(Ua.ReferenceTypeIds.References)),
                        DisplayName = new LocalizedText("References"),
                        BrowseName = new QualifiedName("References"),
                        NodeClass = NodeClass.ReferenceType,
                        IsForward = true
                    };

                    var displayItemReference = new ReferenceDescriptionDisplayItem(null, referenceDescriptionReference, SessionDisplayItem);
                    var newReferenceEntry = new ReferenceDescriptionNode { ReferenceDescription = displayItemReference.ReferenceDescription, IsExpanded = true };
                    PanelItems.Add(newReferenceEntry);

                    //// Refresh recent variables
                    RecentItems.AddRange(LastUsedReferences);
                    break;

                case "Method":

                    // The node id 0 marks this entry as a "create new" template rather than a
                    // server node. The MethodReferenceDescriptionNode subtype is what
                    // HandleNodeAction casts to in order to read its argument flags.
                    var referenceDescriptionMethod = new ReferenceDescription
                    {
                        NodeId = new ExpandedNodeId(new NodeId(0)),
                        BrowseName = new QualifiedName("Method"),
                        DisplayName = new LocalizedText("Method"),
                        NodeClass = NodeClass.Method
                    };

                    var displayItemMethod = new ReferenceDescriptionDisplayItem(null, referenceDescriptionMethod, SessionDisplayItem);
                    var newMethodEntry = new MethodReferenceDescriptionNode { ReferenceDescription = displayItemMethod.ReferenceDescription, IsExpanded = true };
                    PanelItems.Add(newMethodEntry);

                    View.SelectFirstPanelNode();
                    break;

                case "ObjectType":
                    var referenceDescriptionObjectType = new ReferenceDescription
                    {
                        NodeId = new ExpandedNodeId(new NodeId(0)),
                        BrowseName = new QualifiedName("ObjectType"),
                        DisplayName = new LocalizedText("ObjectType"),
                        NodeClass = NodeClass.ObjectType
                    };

                    var displayItemObjectType = new ReferenceDescriptionDisplayItem(null, referenceDescriptionObjectType, SessionDisplayItem);
                    // The ObjectTypeReferenceDescriptionNode subtype makes HandleNodeAction create
                    // a new subtype of the target when the target is an ObjectType. A plain
                    // ReferenceDescriptionNode of class ObjectType creates an instance instead.
                    var newObjectTypeEntry = new ObjectTypeReferenceDescriptionNode { ReferenceDescription = displayItemObjectType.ReferenceDescription, IsExpanded = true };
                    PanelItems.Add(newObjectTypeEntry);

                    View.SelectFirstPanelNode();
                    break;

                case "VariableType":
                    var refDescriptionVariableType = new ReferenceDescription
                    {
                        NodeId = new ExpandedNodeId(new NodeId(0)),
                        BrowseName = new QualifiedName("VariableType"),
                        DisplayName = new LocalizedText("VariableType"),
                        NodeClass = NodeClass.VariableType
                    };

                    var displayItemVariableType = new ReferenceDescriptionDisplayItem(null, refDescriptionVariableType, SessionDisplayItem);
                    // Same template pattern as ObjectType. The
                    // VariableTypeReferenceDescriptionNode subtype selects the CreateType path
                    // when the target is a VariableType.
                    var newVariableTypeEntry = new VariableTypeReferenceDescriptionNode { ReferenceDescription = displayItemVariableType.ReferenceDescription, IsExpanded = true };
                    PanelItems.Add(newVariableTypeEntry);

                    View.SelectFirstPanelNode();
                    break;

                case "ReferenceType":
                    var refDescriptionReferenceType = new ReferenceDescription
                    {
                        NodeId = new ExpandedNodeId(new NodeId(0)),
                        BrowseName = new QualifiedName("ReferenceType"),
                        DisplayName = new LocalizedText("ReferenceType"),
                        NodeClass = NodeClass.ReferenceType
                    };

                    var displayItemReferenceType = new ReferenceDescriptionDisplayItem(null, refDescriptionReferenceType, SessionDisplayItem);
                    // Same template pattern, and the identifier 0 keeps this entry out of
                    // ExecuteAddNodeCommand's AddReference branch.
                    var newReferenceTypeEntry = new ReferenceTypeReferenceDescriptionNode { ReferenceDescription = displayItemReferenceType.ReferenceDescription, IsExpanded = true };
                    PanelItems.Add(newReferenceTypeEntry);

                    View.SelectFirstPanelNode();
                    break;
            }

            // Setting the panel visible also re-raises AvailableNamespaces and asks the view to
            // restore the previous namespace.
            IsPanelVisible = true;
        }

        /// <summary>
        /// Executes the command for closing the model designer panel.
        /// </summary>
        public ICommand ClosePanelCommand
        {
            get
            {
                if (_closePanelCommand == null)
                {
                    _closePanelCommand = new DelegateCommand<object>(ExecuteClosePanelCommand);
                }

                return _closePanelCommand;
            }
        }

        /// <summary>
        /// Executes the close panel command.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void ExecuteClosePanelCommand(object obj)
        {
            // The panel selection is cleared first, so a later parameterless add command finds no
            // PanelSelectedItem and does nothing.
            PanelSelectedItem = null;
            IsPanelVisible = false;
        }

        /// <summary>
        /// Refreshes the namespace list
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                {
                    _refreshCommand = new DelegateCommand<object>(ExecuteRefreshCommand);
                }

                return _refreshCommand;
            }
        }

        /// <summary>
        /// Reloads the namespace list from the server through the namespaces node, then clears the
        /// local cache and raises AvailableNamespaces so the binding rebuilds it.
        /// </summary>
        private void ExecuteRefreshCommand(object obj)
        {
            // The current choice is saved before the reload, because rebinding the list can set
            // SelectedNamespaceUri to null. The view restores the choice at the end.
            m_PreviousSelectedNamespace = SelectedNamespaceUri;
            SessionDisplayItem.ModelDesigner.NamespacesDescriptionNode.NamespacesCallback(SessionDisplayItem, SessionDisplayItem.ModelDesigner.NamespacesDescriptionNode.Namespaces);
            m_AvailableNamespaces.Clear();
            OnPropertyChanged("AvailableNamespaces");
            View.SelectNamespace(m_PreviousSelectedNamespace);
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Initializes this instance and start browsing the root nodes.
        /// </summary>
        public override void Initialize()
        {
            // A new property grid is created on each call, with this view model as its parent.
            ModelDesignerPropertyGrid = new ModelDesignerPropertyGrid { Parent = this };
            Title = _helpTopic;
            SelectedItem = null;

            if (SessionDisplayItem != null)
            {
                // Reacts to connection changes only when a session is already assigned at this
                // point. A session assigned later is not watched.
                SessionDisplayItem.PropertyChanged += SessionDisplayItem_PropertyChanged;
            }
        }

        private void SessionDisplayItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSessionConnected")
            {
                // Any change of IsSessionConnected, connect or disconnect, resets the cached tree,
                // panel and namespaces.
                UpdateModelDesigner();
            }
        }

        /// <summary>
        /// Turns the Model Designer availability on and off.
        /// </summary>
        public bool IsAvailable
        {
            // Reading this property has side effects. For a connected session it initialises the
            // browse nodes and raises a change for Objects, so the tree is rebuilt from the
            // now-loaded nodes.
            get
            {
                if (!m_IsAvailable)
                {
                    return false;
                }

                if (SessionDisplayItem == null || SessionDisplayItem.ModelDesignerSettings == null)
                {
                    return false;
                }

                if (SessionDisplayItem.IsSessionConnected)
                {
                    SessionDisplayItem.InitModelDesignerBrowseNodes();
                }

                OnPropertyChanged("Objects");
                // With the gate open and settings present, availability equals the current
                // connection state.
                return SessionDisplayItem.IsSessionConnected;
            }
        }

        /// <summary>
        /// Raises IsAvailable while the flag holds the passed value, then leaves the flag true.
        /// Later reads of IsAvailable depend only on the session checks.
        /// </summary>
        public void SetIsAvailableStatus(bool value)
        {
            m_IsAvailable = value;
            OnPropertyChanged("IsAvailable");

            m_IsAvailable = true;
        }

        /// <summary>
        /// Clears the shared roots, panel items, recents and namespace cache on the UI dispatcher,
        /// because those collections are bound to the view.
        /// </summary>
        public void UpdateModelDesigner()
        {
            if (Application2.Current != null)
            {
                if (Application2.Current.Dispatcher.CheckAccess())
                {
                    _objects.Clear();
                    m_PanelItems.Clear();
                    m_RecentItems.Clear();
                    m_AvailableNamespaces.Clear();
                }
                else
                {
                    // Off the UI thread, the clearing is queued at Background priority and runs
                    // later. The buffer reset and the IsAvailable notification below happen before
                    // it.
                    Application2.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            _objects.Clear();
                            m_PanelItems.Clear();
                            m_RecentItems.Clear();
                            m_AvailableNamespaces.Clear();
                        }));
                }
            }

            // Nulling the buffers lets the lazy getters create fresh empty ones on next use.
            m_LastUsedObjects = null;
            m_LastUsedReferences = null;
            m_LastUsedVariables = null;
            IsPanelVisible = false;
            OnPropertyChanged("IsAvailable");
        }

        /// <summary>
        /// Adds an existing reference type as a new reference row in the property grid, with the
        /// selected tree node as source. The recents bookkeeping uses PanelSelectedItem, while the
        /// reference type comes from the parameter.
        /// </summary>
        public void AddReference(ReferenceDescriptionNode referenceDescriptionNode)
        {
            // Add the selected node in 'Last Used Nodes' if not there already.
            if (LastUsedReferences.All(x => x.DisplayName != PanelSelectedItem.DisplayName))
            {
                var lastUsedNode = new ReferenceDescriptionNode { HasDummyChild = false, DisplayName = PanelSelectedItem.DisplayName, ReferenceDescription = PanelSelectedItem.ReferenceDescription };
                LastUsedReferences.Add(lastUsedNode);

                if (IsPanelVisible)
                {
                    RecentItems.Clear();
                    RecentItems.AddRange(LastUsedReferences);
                }
            }

            // The target is left as the watermark text. Only the reference type, source node and
            // session are known at this point.
            var item = new AddReferenceInfo
            {
                ReferenceTypeId = referenceDescriptionNode.GetNodeId(),
                DisplayName = referenceDescriptionNode.DisplayName,
                SourceId = new NodeId(SelectedItem.ReferenceDescription.NodeId),
                Session = this.SessionDisplayItem.Session,
                Value = ReferenceTargetWaterMark
            };

            ModelDesignerPropertyGrid.Properties.AddReferenceType(item);
        }

        /// <summary>
        /// Calls the server method that modifies the attributes of a node, or the one that clears its value.
        /// </summary>
        internal void RequestModifyAttributeshandler(PropertiesModelBase obj, Action<List<KeyValuePair<string, string>>> notifications, Action<ValidationResultType, string> propertyNotification, string propertyName)
        {
            // Selection in the view is turned off while the write runs and turned back on in the
            // completion handler's finally block, whatever the outcome.
            View.NotifySelection(false);

            var worker = BackgroundWorkerService.Instance.NewInstance();
            worker.Initialize(false, false);

            worker.DoWork = w =>
            {
                if (SessionDisplayItem.ModelDesignerSettings != null &&
                    SessionDisplayItem.ModelDesignerSettings.RootId != null)
                {
                    // Writing a null Value on a variable or variable type node calls ClearValue
                    // instead of ModifyAttributes. Any other property, or a non-null value, goes
                    // to ModifyAttributes.
                    if (propertyName == "Value" &&
                        ((obj is VariablePropertiesModel && ((VariablePropertiesModel)obj).Value == null) ||
                        obj is VariableTypePropertiesModel && ((VariableTypePropertiesModel)obj).Value == null))
                    {
                        if (SessionDisplayItem.ModelDesignerSettings.ClearValueMethodId == null)
                        {
                            Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Warning, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ModifyAttributes", "ClearValue method does not exist on server.", null);
                            UpdateStatusBar(TraceLevels.Warning, "ClearValue method does not exist on server.");
                            return; // We should exit if the call can't be made.
                        }

                        var rootId = SessionDisplayItem.ModelDesignerSettings.RootId;
                        var methodId = SessionDisplayItem.ModelDesignerSettings.ClearValueMethodId;
                        IList<object> outputArguments;

                        var clearValueInpArgs = new List<object>();
                        // ClearValue gets one input argument, the node id of the edited properties
                        // model.
                        clearValueInpArgs.Add(obj.NodeId);

                        var result = MethodService.Instance.CallMethod(SessionDisplayItem.Session, rootId, methodId, clearValueInpArgs, out outputArguments);
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Info, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ModifyAttributes",
                            string.Format("ClearValue method call for {0} with result {1}", obj.DisplayName.Text, result), null);
                        w.Result = new List<object> { result, outputArguments };
                    }
                    else
                    {
                        if (SessionDisplayItem.ModelDesignerSettings.ModifyAttributesMethodId == null)
                        {
                            Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Warning, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ModifyAttributes", "ModifyAttributes method does not exist on server.", null);
                            UpdateStatusBar(TraceLevels.Warning, "ModifyAttributes method does not exist on server.");
                            return; // We should exit if the call can't be made.
                        }

                        var rootId = SessionDisplayItem.ModelDesignerSettings.RootId;
                        var methodId = SessionDisplayItem.ModelDesignerSettings.ModifyAttributesMethodId;
                        IList<object> outputArguments;

                        // ModifyAttributes receives whatever argument list the properties model
                        // builds for itself.
                        var result = MethodService.Instance.CallMethod(SessionDisplayItem.Session, rootId, methodId, obj.GetInputArguments(), out outputArguments);
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Info, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ModifyAttributes",
                            string.Format("ModifyAttributes method call for {0} with result {1}", obj.DisplayName.Text, result), null);
                        w.Result = new List<object> { result, outputArguments };
                    }
                }
            };

            // Unlike the other completion handlers, this one wraps everything in try/finally, so
            // NotifySelection(true) runs even on early returns.
            worker.WorkerCompleted = x =>
            {
                try
                {
                    if (x.Error != null)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ModifyAttributes", "Modify attributes error: " + x.Error.Message, x.Error);
                        UpdateStatusBar(TraceLevels.Error, string.Format("Write failed for '{0}'. Reason: {1}", propertyName, x.Error.Message));

                        //Notify the CB.Button used to modify the UI
                        //(In NodeAttributes - the UI currently cannot receive status/error messages after
                        //RequestModifyShowPropertiesContent handler finishes; so we need different way to pass errors)
                        if (propertyNotification != null)
                        {
                            // The per-property callback is the only way this handler passes the
                            // error back to the editing control, and it is optional.
                            propertyNotification(ValidationResultType.Error, x.Error.Message);
                        }

                        return;
                    }

                    var resultObj = x.Result as List<object>;

                    if (resultObj != null)
                    {
                        var status = (StatusCode)resultObj[0];
                        var outputArguments = (IList<object>)resultObj[1];

                        var outputArgumentsContext = MethodService.Instance.HandleOutputArguments(status, outputArguments);

                        if (outputArgumentsContext.HasError)
                        {
                            Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ModifyAttributes", outputArgumentsContext.Error, null);
                            UpdateStatusBar(TraceLevels.Error, string.Format("Write failed for '{0}'. Reason: {1}", propertyName, outputArgumentsContext.Error));

                            //Notify the CB.Button used to modify the UI
                            //(In NodeAttributes - the UI currently cannot receive status/error messages after
                            //RequestModifyShowPropertiesContent handler finishes; so we need different way to pass errors)
                            if (propertyNotification != null)
                            {
                                propertyNotification(ValidationResultType.Error, outputArgumentsContext.Error);
                            }

                            //Notify the property grid
                            List<KeyValuePair<string, string>> errors = new List<KeyValuePair<string, string>>();
                            // The error is keyed by the node's display name, or by "Attributes"
                            // when there is no selection or no name text. For example, a failed
                            // write on a node named Pump gives ("Pump", error).
                            if (SelectedItem == null || SelectedItem.DisplayName == null
                                || string.IsNullOrEmpty(SelectedItem.ReferenceDescription.DisplayName.Text))
                            {
                                errors.Add(new KeyValuePair<string, string>("Attributes", outputArgumentsContext.Error));
                            }
                            else
                            {
                                errors.Add(new KeyValuePair<string, string>(SelectedItem.ReferenceDescription.DisplayName.Text, outputArgumentsContext.Error));
                            }

                            notifications(errors);

                            return;
                        }

                        // After a change that the model flags as needing a refresh, the selected
                        // node takes the model's node id and the parent is rebrowsed so the tree
                        // shows the updated node.
                        if (obj.ShouldRefreshForPropertiesChanged && SelectedItem != null)
                        {
                            SelectedItem.ReferenceDescription.NodeId = new ExpandedNodeId(obj.NodeId);

                            if (SelectedParentItem != null)
                            {
                                RebrowseCommand.Execute(SelectedParentItem);
                            }
                        }

                        if (outputArgumentsContext.HasInfo)
                        {
                            // When info is present together with warnings, each warning is logged
                            // and reported as a failed write, and the success message is
                            // suppressed.
                            if (outputArgumentsContext.HasWarnings)
                            {
                                foreach (var warning in outputArgumentsContext.Warnings)
                                {
                                    Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Warning, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ModifyAttributes", warning, null);
                                    UpdateStatusBar(TraceLevels.Warning, string.Format("Write failed for '{0}'. Reason: {1}", propertyName, warning));
                                }
                            }
                            else
                            {
                                Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Info, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.ModifyAttributes", outputArgumentsContext.Info, null);
                                UpdateStatusBar(TraceLevels.Info, string.Format("Write succeeded for '{0}'.", propertyName));
                            }
                        }
                    }
                }
                finally
                {
                    View.NotifySelection(true);
                }
            };

            worker.DoWorkAsync(null);
        }

        /// <summary>
        /// Creates an object or variable instance under target through the CreateInstance method,
        /// then rebrowses target using the node id returned by the server.
        /// </summary>
        private void CreateInstance(IList<object> inputArguments, ReferenceDescriptionNode target)
        {
            var worker = BackgroundWorkerService.Instance.NewInstance();
            worker.Initialize(false, false);

            worker.DoWork = w =>
            {
                if (SessionDisplayItem.ModelDesignerSettings != null &&
                    SessionDisplayItem.ModelDesignerSettings.RootId != null)
                {
                    if (SessionDisplayItem.ModelDesignerSettings.CreateInstanceMethodId == null)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Warning, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.CreateInstance",
                            "CreateInstance method does not exist on server.", null);
                        return; // We should exit if the call can't be made.
                    }

                    var rootId = SessionDisplayItem.ModelDesignerSettings.RootId;
                    var methodId = SessionDisplayItem.ModelDesignerSettings.CreateInstanceMethodId;
                    IList<object> outputArguments;

                    var result = MethodService.Instance.CallMethod(SessionDisplayItem.Session, rootId, methodId, inputArguments, out outputArguments);
                    // The demo counter is incremented after the call returns, whatever status the
                    // server reports.
                    ShellViewModel.LicenseManager.DemoCounter += 1;

                    Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Info, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.CreateInstance",
                        string.Format("CreateInstance method call for {0} with result {1}", inputArguments[5], result), null);
                    w.Result = new List<object> { result, outputArguments };
                }
            };

            worker.WorkerCompleted = x =>
            {
                if (x.Error != null)
                {
                    Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.CreateInstance", "Create instance error: " + x.Error.Message, x.Error);
                    UpdateStatusBar(TraceLevels.Error, string.Format("Create instance error: {0}", x.Error.Message));
                    return;
                }

                var resultObj = x.Result as List<object>;

                if (resultObj != null)
                {
                    var status = (StatusCode)resultObj[0];
                    var outputArguments = (IList<object>)resultObj[1];

                    var outputArgumentsContext = MethodService.Instance.HandleOutputArguments(status, outputArguments);

                    if (outputArgumentsContext.HasError)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.CreateInstance", "Create instance error: " + outputArgumentsContext.Error, null);
                        UpdateStatusBar(TraceLevels.Error, string.Format("Create instance error: {0}", outputArgumentsContext.Error));
                        return;
                    }

                    // Rebrowses target only after the error check has passed. The info message
                    // below is optional and does not affect the refresh.
                    ForceExpandOnWorkCompleted(target, outputArguments);

                    if (outputArgumentsContext.HasInfo)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Info, TraceMasks.Onextensionobjects, "CreateInstance", outputArgumentsContext.Info, null);
                        UpdateStatusBar(TraceLevels.Info, "Successfully created a new 'Node'");
                    }
                }
            };

            worker.DoWorkAsync(null);
        }

        /// <summary>
        /// Adds a method node under target. The arguments are built by HandleNodeAction, and this
        /// method runs the demo check again before any server call.
        /// </summary>
        private void CreateMethod(ReferenceDescriptionNode target, IList<object> arguments)
        {
            if (IsDemoExpired())
            {
                return;
            }

            var worker = BackgroundWorkerService.Instance.NewInstance();
            worker.Initialize(false, false);

            worker.DoWork = w =>
            {
                if (SessionDisplayItem.ModelDesignerSettings != null &&
                    SessionDisplayItem.ModelDesignerSettings.RootId != null)
                {
                    if (SessionDisplayItem.ModelDesignerSettings.CreateMethodMethodId == null)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Warning, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.CreateMethod",
                            "CreateMethod method does not exist on server.", null);
                        return; // We should exit if the call can't be made.
                    }

                    var rootId = SessionDisplayItem.ModelDesignerSettings.RootId;
                    var methodId = SessionDisplayItem.ModelDesignerSettings.CreateMethodMethodId;
                    IList<object> outputArguments;

                    var result = MethodService.Instance.CallMethod(SessionDisplayItem.Session, rootId, methodId, arguments, out outputArguments);
                    ShellViewModel.LicenseManager.DemoCounter += 1;

                    Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Info, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.CreateMethod",
                        string.Format("CreateMethod method call for {0} with result {1}", arguments[3], result), null);
                    w.Result = new List<object> { result, outputArguments };
                }
            };

            worker.WorkerCompleted = x =>
            {
                if (x.Error != null)
                {
                    Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.CreateMethod", "Create method error: " + x.Error.Message, x.Error);
                    UpdateStatusBar(TraceLevels.Error, string.Format("Create method error: {0}", x.Error.Message));
                    return;
                }

                var resultObj = x.Result as List<object>;

                if (resultObj != null)
                {
                    var status = (StatusCode)resultObj[0];
                    var outputArguments = (IList<object>)resultObj[1];

                    var outputArgumentsContext = MethodService.Instance.HandleOutputArguments(status, outputArguments);

                    if (outputArgumentsContext.HasError)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.CreateMethod", "Create method error: " + outputArgumentsContext.Error, null);
                        UpdateStatusBar(TraceLevels.Error, string.Format("Create method error: {0}", outputArgumentsContext.Error));
                        return;
                    }

                    ForceExpandOnWorkCompleted(target, outputArguments);

                    if (outputArgumentsContext.HasInfo)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Info, TraceMasks.Onextensionobjects, "CreateMethod", outputArgumentsContext.Info, null);
                        UpdateStatusBar(TraceLevels.Info, "Created successfully a new 'Method'");
                    }
                }
            };

            worker.DoWorkAsync(null);
        }

        /// <summary>
        /// Shared by object, variable and reference type creation. The caller supplies the server
        /// method id, and methodName is used only for log text.
        /// </summary>
        private void CreateType(IList<object> inputArguments, string methodName, NodeId methodNodeId, ReferenceDescriptionNode target)
        {
            var worker = BackgroundWorkerService.Instance.NewInstance();
            worker.Initialize(false, false);

            worker.DoWork = w =>
            {
                if (SessionDisplayItem.ModelDesignerSettings != null &&
                    SessionDisplayItem.ModelDesignerSettings.RootId != null)
                {
                    // The method id comes from settings through the caller. When it is missing,
                    // the worker returns without a result, so nothing further happens.
                    if (methodNodeId == null)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Warning, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.CreateType",
                            string.Format("{0} method does not exist on server.", methodName), null);
                        return; // We should exit if the call can't be made.
                    }

                    var rootId = SessionDisplayItem.ModelDesignerSettings.RootId;
                    IList<object> outputArguments;

                    var result = MethodService.Instance.CallMethod(SessionDisplayItem.Session, rootId, methodNodeId, inputArguments, out outputArguments);
                    ShellViewModel.LicenseManager.DemoCounter += 1;
                    w.Result = new List<object> { result, outputArguments };
                }
            };

            worker.WorkerCompleted = x =>
            {
                if (x.Error != null)
                {
                    Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.CreateType", "Create type error: " + x.Error.Message, x.Error);
                    UpdateStatusBar(TraceLevels.Error, string.Format("Create type error: {0}", x.Error.Message));
                    return;
                }

                var resultObj = x.Result as List<object>;

                if (resultObj != null)
                {
                    var status = (StatusCode)resultObj[0];
                    var outputArguments = (IList<object>)resultObj[1];

                    var outputArgumentsContext = MethodService.Instance.HandleOutputArguments(status, outputArguments);

                    if (outputArgumentsContext.HasError)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.CreateType", "Create type error: " + outputArgumentsContext.Error, null);
                        UpdateStatusBar(TraceLevels.Error, string.Format("Create type error: {0}", outputArgumentsContext.Error));
                        return;
                    }

                    ForceExpandOnWorkCompleted(target, outputArguments);

                    if (outputArgumentsContext.HasInfo)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Info, TraceMasks.Onextensionobjects, methodName, outputArgumentsContext.Info, null);
                        UpdateStatusBar(TraceLevels.Info, "Created successfully a new 'Type'");
                    }
                }
            };

            worker.DoWorkAsync(null);
        }

        /// <summary>
        /// Only the output argument at index 2 is used. When it is a NodeId, target is expanded
        /// with that id. With fewer than three outputs, or a non-NodeId at index 2, nothing is
        /// expanded.
        /// </summary>
        private void ForceExpandOnWorkCompleted(ReferenceDescriptionNode target, IList<object> outArgs)
        {
            // Rebrowse the address space to get the new added node.
            for (int i = 0; i < outArgs.Count; i++)
            {
                var arg = outArgs[i];

                if (i == 2)
                {
                    // Rebrowse the address space to get the new added node.
                    var nodeId = arg as NodeId;
                    if (nodeId != null)
                    {
                        ExpandNode(new ForceSelectionExpandStrategy(SessionDisplayItem.Session, target, nodeId));
                    }
                }
            }
        }

        /// <summary>
        /// Expands the selected node with the newly added nodes.
        /// </summary>
        /// <param name="expandStrategy">The expand mode.</param>
        public void ExpandNode(ExpandStrategy expandStrategy)
        {
            // The expand behaviour lives entirely in the strategy object, so callers choose
            // forced, selected or filtered expansion by the strategy type they pass.
            expandStrategy.Expand();
        }

        /// <summary>
        /// Executes the drop node action. Executes the AddNode command with the source and target parameters.
        /// </summary>
        /// <param name="source"> The source reference description node.</param>
        /// <param name="target"> The target reference description node.</param>
        public void NodeDrop(ReferenceDescriptionNode source, ReferenceDescriptionNode target)
        {
            // A drag and drop is handled exactly like an add from the panel, with the dragged node
            // as source and the drop node as target.
            HandleNodeAction(source, target);
        }

        /// <summary>
        /// Moves the node to the specified target.
        /// </summary>
        /// <param name="source"> The source node.</param>
        /// <param name="sourceParent"> The source node parent.</param>
        /// <param name="target"> The target node.</param>
        public void MoveNode(ReferenceDescriptionNode source, ReferenceDescriptionNode sourceParent, ReferenceDescriptionNode target)
        {
            // Moves source from sourceParent to target through the MoveNode server method, then
            // rebrowses both parents and reselects the moved node under target.
            if (IsDemoExpired())
            {
                return;
            }

            var sourceId = source.GetNodeId();
            var sourceParentId = sourceParent.GetNodeId();
            var targetId = target.GetNodeId();

            // The input arguments are built on the calling thread, from node ids read before the
            // worker starts.
            IList<object> inputArguments = AddressSpaceModelerCalls.MoveNodeInputArguments(sourceId, sourceParentId, targetId);

            var worker = BackgroundWorkerService.Instance.NewInstance();
            worker.Initialize(false, false);

            worker.DoWork = (w =>
            {
                if (SessionDisplayItem.ModelDesignerSettings != null &&
                    SessionDisplayItem.ModelDesignerSettings.RootId != null)
                {
                    if (SessionDisplayItem.ModelDesignerSettings.MoveNodeMethodId == null)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Warning, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.MoveNode",
                            "MoveNode method does not exist on server.", null);
                        return; // We should exit if the call can't be made.
                    }

                    var rootId = SessionDisplayItem.ModelDesignerSettings.RootId;
                    var methodId = SessionDisplayItem.ModelDesignerSettings.MoveNodeMethodId;
                    IList<object> outputArguments;

                    var result = MethodService.Instance.CallMethod(SessionDisplayItem.Session, rootId, methodId, inputArguments, out outputArguments);

                    Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Info, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.MoveNode",
                        string.Format("MoveNode method call for {0} with result {1}", inputArguments[0], result), null);
                    w.Result = new List<object> { result, outputArguments };
                }
            });

            worker.WorkerCompleted = (x =>
            {
                if (x.Error != null)
                {
                    Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.MoveNode", "MoveNode method error: " + x.Error.Message, x.Error);
                    UpdateStatusBar(TraceLevels.Error, string.Format("MoveNode failed. Reason: {0}", x.Error.Message));
                    return;
                }

                var resultObj = x.Result as List<object>;

                if (resultObj != null)
                {
                    var status = (StatusCode)resultObj[0];
                    var outputArguments = (IList<object>)resultObj[1];

                    var outputArgumentsContext = MethodService.Instance.HandleOutputArguments(status, outputArguments);

                    if (outputArgumentsContext.HasError)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.MoveNode", "MoveNode method error: " + outputArgumentsContext.Error, null);
                        UpdateStatusBar(TraceLevels.Error, string.Format("MoveNode failed. Reason: {0}", outputArgumentsContext.Error));
                        return;
                    }

                    ForceExpandOnWorkCompleted(target, outputArguments);

                    if (outputArgumentsContext.HasInfo)
                    {
                        Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Info, TraceMasks.Onextensionobjects, "MoveNode", outputArgumentsContext.Info, null);
                        UpdateStatusBar(TraceLevels.Info, string.Format("Node '{0}' successfully moved from '{1}' to '{2}'.", source.DisplayName, sourceParent.DisplayName, target.DisplayName));

                        // The old parent is refreshed first so the node disappears there. The new
                        // parent is then refreshed and the moved node, matched by node id, is
                        // selected once its children arrive.
                        ExpandNode(new ForceExpandStrategy(SessionDisplayItem.Session, sourceParent));

                        var expandStrategy = new ForceExpandStrategy(SessionDisplayItem.Session, target);
                        expandStrategy.AfterExpandCompleted = expandedNode =>
                        {
                            // Equality on node ids finds the moved node among the refreshed
                            // children. If it is not found, nothing is selected.
                            var nodeToSelect = expandedNode.Children.FirstOrDefault(y => object.Equals(y.GetNodeId(), source.GetNodeId()));

                            if (nodeToSelect != null)
                            {
                                nodeToSelect.IsSelected = true;
                            }
                        };

                        ExpandNode(expandStrategy);
                    }
                }
            });

            worker.DoWorkAsync(null);
        }

        /// <summary>
        /// Handles source action on target.
        /// </summary>
        /// <param name="source"> The source node.</param>
        /// <param name="target"> The target node.</param>
        public void HandleNodeAction(ReferenceDescriptionNode source, ReferenceDescriptionNode target)
        {
            // The checks run in this order: namespace, then demo limit, then null source or
            // target. A missing namespace therefore never touches the demo counter, while null
            // nodes still do.
            if (SelectedNamespaceUri == null)
            {
                UpdateStatusBar(TraceLevels.Error, "Please select a namespace for the node to be created.");
                return;
            }

            if (IsDemoExpired())
            {
                return;
            }

            if (source == null || target == null)
            {
                return;
            }

            // The recents are updated only for panel-driven adds. Drag and drop without a panel
            // selection skips this, and each buffer drops duplicates by display name.
            if (PanelSelectedItem != null)
            {
                switch (source.NodeClass)
                {
                    case NodeClass.VariableType:
                        // Add the selected node in 'Last Used Nodes' if not there already.
                        if (LastUsedVariables.All(x => x.DisplayName != PanelSelectedItem.DisplayName))
                        {
                            var lastUsedNode = new ReferenceDescriptionNode { HasDummyChild = false, DisplayName = PanelSelectedItem.DisplayName, ReferenceDescription = PanelSelectedItem.ReferenceDescription };
                            LastUsedVariables.Add(lastUsedNode);

                            if (IsPanelVisible)
                            {
                                RecentItems.Clear();
                                RecentItems.AddRange(LastUsedVariables);
                            }
                        }

                        break;

                    case NodeClass.ObjectType:
                        // Add the selected node in 'Last Used Nodes' if not there already.
                        if (LastUsedObjects.All(x => x.DisplayName != PanelSelectedItem.DisplayName))
                        {
                            var lastUsedNode = new ReferenceDescriptionNode { HasDummyChild = false, DisplayName = PanelSelectedItem.DisplayName, ReferenceDescription = PanelSelectedItem.ReferenceDescription };
                            LastUsedObjects.Add(lastUsedNode);

                            if (IsPanelVisible)
                            {
                                RecentItems.Clear();
                                RecentItems.AddRange(LastUsedObjects);
                            }
                        }

                        break;

                    case NodeClass.ReferenceType:
                        // Add the selected node in 'Last Used Nodes' if not there already.
                        if (LastUsedReferences.All(x => x.DisplayName != PanelSelectedItem.DisplayName))
                        {
                            var lastUsedNode = new ReferenceDescriptionNode { HasDummyChild = false, DisplayName = PanelSelectedItem.DisplayName, ReferenceDescription = PanelSelectedItem.ReferenceDescription };
                            LastUsedReferences.Add(lastUsedNode);

                            if (IsPanelVisible)
                            {
                                RecentItems.Clear();
                                RecentItems.AddRange(LastUsedReferences);
                            }
                        }

                        break;

                    default:
                        break;
                }
            }

            try
            {
                switch (source.NodeClass)
                {
                    // A Method source must be the panel's MethodReferenceDescriptionNode template.
                    // Any other Method node returns without a call.
                    case NodeClass.Method:
                        var methodReferenceDescription = source as MethodReferenceDescriptionNode;

                        if (methodReferenceDescription == null)
                        {
                            return;
                        }

                        var methodName = "MethodInstance";
                        // Builds arguments for a method named "MethodInstance" under target, with
                        // a fresh GUID node id in the selected namespace and the template's input
                        // and output argument flags.
                        var createMethodArguments = AddressSpaceModelerCalls.CreateMethodDefaultInputArguments(new NodeId(target.ReferenceDescription.NodeId),
                                GenerateGuidNodeId((ushort)SelectedNamespaceUri.NamespaceIndex), methodName, methodName,
                                methodReferenceDescription.HasInputArguments, methodReferenceDescription.HasOutputArguments);

                        CreateMethod(target, createMethodArguments);
                        break;

                    case NodeClass.ObjectType:
                        var objectType = source as ObjectTypeReferenceDescriptionNode;

                        // The ObjectType template dropped on an ObjectType creates a subtype. Any
                        // other ObjectType source, or any other target, creates an instance named
                        // after the source, for example "BaseObjectTypeInstance".
                        if (objectType != null && target.ReferenceDescription.NodeClass == NodeClass.ObjectType)
                        {
                            var arguments = AddressSpaceModelerCalls.CreateObjectTypeDefaultInputArguments(
                                new NodeId(target.ReferenceDescription.NodeId),
                                GenerateGuidNodeId((ushort)SelectedNamespaceUri.NamespaceIndex));

                            CreateType(arguments, "CreateObjecType", SessionDisplayItem.ModelDesignerSettings.CreateObjectTypeMethodId, target);
                        }
                        else
                        {
                            // Tells the server whether the instance is being placed under a type
                            // definition (an ObjectType target) rather than under an object.
                            var isTypeDefinitionNode = target.NodeClass == NodeClass.ObjectType;
                            string instanceName = string.Format("{0}Instance", source.DisplayName);

                            var arguments = AddressSpaceModelerCalls.CreateObjectTypeInstanceDefaultInputArguments(
                                source.GetNodeId(),
                                new NodeId(target.ReferenceDescription.NodeId),
                                GenerateGuidNodeId((ushort)SelectedNamespaceUri.NamespaceIndex),
                                instanceName, instanceName, isTypeDefinitionNode);

                            CreateInstance(arguments, target);
                        }

                        break;

                    case NodeClass.VariableType:
                        var variableType = source as VariableTypeReferenceDescriptionNode;

                        // The VariableType template on a VariableType target creates a subtype.
                        // Every other VariableType source creates an instance named
                        // "<source>Instance".
                        if (variableType != null && target.ReferenceDescription.NodeClass == NodeClass.VariableType)
                        {
                            var arguments = AddressSpaceModelerCalls.CreateVariableTypeDefaultInputArguments(
                                new NodeId(target.ReferenceDescription.NodeId),
                                GenerateGuidNodeId((ushort)SelectedNamespaceUri.NamespaceIndex));

                            CreateType(arguments, "CreateVariableType", SessionDisplayItem.ModelDesignerSettings.CreateVariableTypeMethodId, target);
                        }
                        else
                        {
                            // Flags the instance as a property when the source is the standard
                            // PropertyType that the "Property" panel offers.
                            var isPropertyType = source.ExpandedNodeId.Equals(new ExpandedNodeId(new NodeId(Ua.VariableTypeIds.PropertyType)));
                            string instanceName = string.Format("{0}Instance", source.DisplayName);

                            var arguments = AddressSpaceModelerCalls.CreateVariableTypeInstanceDefaultInputArguments(
                                source.GetNodeId(),
                                new NodeId(target.ReferenceDescription.NodeId),
                                GenerateGuidNodeId((ushort)SelectedNamespaceUri.NamespaceIndex),
                                instanceName, instanceName, isPropertyType);

                            CreateInstance(arguments, target);
                        }

                        break;

                    case NodeClass.ReferenceType:
                        var referenceType = source as ReferenceTypeReferenceDescriptionNode;

                        // Only the ReferenceType template on a ReferenceType target does anything
                        // here. Existing reference types go through AddReference instead.
                        if (referenceType != null && target.ReferenceDescription.NodeClass == NodeClass.ReferenceType)
                        {
                            var arguments = AddressSpaceModelerCalls.CreateReferenceTypeDefaultInputArguments(
                                new NodeId(target.ReferenceDescription.NodeId),
                                GenerateGuidNodeId((ushort)SelectedNamespaceUri.NamespaceIndex));

                            CreateType(arguments, "CreateReferenceType", SessionDisplayItem.ModelDesignerSettings.CreateReferenceTypeMethodId, target);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown while building arguments or generating node ids are logged and
                // otherwise swallowed. Failures inside the workers are reported by their
                // completion handlers.
                Calrito.Opc.Ua.Toolkit.Application.Log(TraceLevels.Error, TraceMasks.Onextensionobjects, "AddressSpaceModelerViewModel.HandleNodeAction", "Node Action error: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Makes a GUID node id in the given namespace and reads its NodeClass attribute from the
        /// server to see whether the id is taken. It tries at most 3 times and returns the last
        /// candidate even if that one also exists.
        /// </summary>
        private NodeId GenerateGuidNodeId(ushort namespaceIndex)
        {
            const int Limit = 3;
            int count = 0;
            var exists = false;
            NodeId generated = null;

            do
            {
                generated = new NodeId(Guid.NewGuid(), namespaceIndex);

                // check if nodeid already exists
                var dataValue = SessionDisplayItem.Session.Read(new ReadValueId(generated, AttributeId.NodeClass));
                // A Good read status means a node with this id already exists, so another GUID is
                // tried.
                exists = dataValue.StatusCode.IsGood();
                ++count;
            }
            while (exists && count < Limit);

            return generated;
        }

        /// <summary>
        /// Called by the view when the tree selection changes. It stores the selection and its
        /// parent, which re-raises the CanAdd flags, then notifies SelectedNodeChanged subscribers.
        /// </summary>
        public void RaiseSelectedNodeChanged(ReferenceDescriptionNode selectedRefDesc,
            ReferenceDescriptionNode parentOfSelectedRefDesc)
        {
            SelectedItem = selectedRefDesc;
            SelectedParentItem = parentOfSelectedRefDesc;
            RaiseNodeChanged(selectedRefDesc, parentOfSelectedRefDesc != null ? parentOfSelectedRefDesc : null, SessionDisplayItem);
        }

        /// <summary>
        /// Every assignment raises change notifications for SelectedItem and all eleven
        /// CanAdd/CanRebrowse/nodeset flags, since they are computed from this value and hold no
        /// state of their own.
        /// </summary>
        public ReferenceDescriptionNode SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                AddNodeCommand.CanExecute(null);

                OnPropertyChanged("SelectedItem");
                OnPropertyChanged("CanAddObjectType");
                OnPropertyChanged("CanAddVariableType");
                OnPropertyChanged("CanAddReferenceType");
                OnPropertyChanged("CanRebrowse");
                OnPropertyChanged("CanAddProperty");
                OnPropertyChanged("CanAddVariable");
                OnPropertyChanged("CanAddMethod");
                OnPropertyChanged("CanAddObject");
                OnPropertyChanged("CanAddReference");
                OnPropertyChanged("CanAddNodeset");
                OnPropertyChanged("CanRemoveNodeset");
            }
        }

        /// <summary>
        /// The tree parent of SelectedItem. Remove, rebrowse-after-write and nodeset removal all
        /// act through it.
        /// </summary>
        public ReferenceDescriptionNode SelectedParentItem { get; set; }

        public bool IsPanelVisible
        {
            get
            {
                return m_IsPanelVisible;
            }

            set
            {
                m_IsPanelVisible = value;
                OnPropertyChanged("IsPanelVisible");
                // Re-raising AvailableNamespaces makes the recreated panel combobox read the
                // cached namespace list again.
                OnPropertyChanged("AvailableNamespaces");

                //after being recreated, the combobox propagates source change for the selected namespace.
                //make sure it is restored to previous value
                if (value)
                {
                    View.SelectNamespace(m_PreviousSelectedNamespace);
                }
            }
        }

        /// <summary>
        /// Rebrowses the first child of the address space root for sessionDisplayItem by pointing
        /// this view model at that session for the call and then switching back.
        /// </summary>
        public void RebrowseObjectsRoot(SessionDisplayItem sessionDisplayItem, ReadOnlyObservableCollection<SessionDisplayItem> sessions)
        {
            SelectedItem = null;

            if (Objects.Count > 0)
            {
                // Saves the current session only if it is still in sessions. Otherwise null is
                // restored afterwards.
                var bkpSessionDisplayItem = sessions.FirstOrDefault(x => x == SessionDisplayItem);
                SessionDisplayItem = sessionDisplayItem;

                // Index 3 is the address space root added last by Objects. The cast fails quietly
                // if the roots are ordered differently.
                var objectsRoot = Objects[3] as ReferenceDescriptionNode;
                if (objectsRoot != null)
                {
                    var rootToExpand = objectsRoot.Children.First();
                    ExpandNode(new ForceSelectionExpandStrategy(SessionDisplayItem.Session, rootToExpand, new NodeId(rootToExpand.ExpandedNodeId)));
                }
                SessionDisplayItem = bkpSessionDisplayItem;
            }
        }

        #region Overriden methods

        /// <summary>
        /// Handles event when window gets focus.
        /// </summary>
        protected override void OnWindowActivated()
        {
            // Hides the property grid when nothing is selected or the session lacks model designer
            // settings. Otherwise it marks the grid as showing a model designer item, which
            // matters when switching between sessions.
            if (SelectedItem == null
                || SessionDisplayItem == null
                || SessionDisplayItem.ModelDesignerSettings == null
                || SessionDisplayItem != null
                && SessionDisplayItem.ModelDesignerSettings == null
                )
            {
                if (ModelDesignerPropertyGrid == null || ModelDesignerPropertyGrid.Properties == null)
                {
                    return;
                }

                ModelDesignerPropertyGrid.Properties.ShowPropertiesVisible = Model.Interfaces.ShowProperties.None;
                return;
            }

            //Update and activate prop view for this view (needed when moving between multiple sessions)
            ModelDesignerPropertyGrid.Properties.IsModelDesignerItem = true;
        }
        #endregion Overriden methods

        /// <summary>
        /// Hides the Model Designer from active windows and clears the Objects collection
        /// </summary>
        protected override void OnViewClosed()
        {
            // Clears the shared roots so the next Objects read rebuilds them, unchecks the shell's
            // model designer button and hides the property grid.
            base.OnViewClosed();
            _objects.Clear();
            ShellViewModel.IsModelDesignerButtonChecked = false;
            ModelDesignerPropertyGrid.Properties.ShowPropertiesVisible = Model.Interfaces.ShowProperties.None;
        }

        /// <summary>
        /// Invokes SelectedNodeChanged only when at least one handler is attached.
        /// </summary>
        private void RaiseNodeChanged(ReferenceDescriptionNode selectedRefDesc,
            ReferenceDescriptionNode parentOfSelectedRefDesc, SessionDisplayItem sessionDisplayItem)
        {
            if (SelectedNodeChanged != null)
            {
                SelectedNodeChanged(selectedRefDesc, parentOfSelectedRefDesc, sessionDisplayItem);
            }
        }

        /// <summary>
        /// Returns true once an unlicensed or uninitialised license manager has used up its demo
        /// actions. Each unlicensed check adds 1 to the counter, while a licensed check resets it
        /// to 0, and a missing license manager never blocks.
        /// </summary>
        private bool IsDemoExpired()
        {
            if (ShellViewModel.LicenseManager == null)
            {
                return false;
            }

            if (!ShellViewModel.LicenseManager.IsInitialized || !ShellViewModel.LicenseManager.IsLicensed)
            {
                // Compares the value from before the increment. With DemoLimitActions 10, a
                // counter of 9 passes and becomes 10, and the next check sees 10 and returns true.
                var previousDemoCounter = ShellViewModel.LicenseManager.DemoCounter++;

                if(previousDemoCounter >= ShellViewModel.LicenseManager.DemoLimitActions)
                {
                    DialogService.ShowMessageBoxWarning("The Model Designer is in demo mode. To remove the demo mode restrictions you have to activate the program from Register Product available in the Help menu. After activation the program must be restarted.");
                    return true;
                }
            }
            else
            {
                ShellViewModel.LicenseManager.DemoCounter = 0;
            }

            return false;
        }

        public void UpdateStatusBar(TraceLevels tracelevel, string message)
        {
        }
        #endregion
    }
}
