/*
 * Code-behind for a WPF view that models an OPC UA address space. It forwards tree selections to
 * an AddressSpaceModelerViewModel, browses child nodes on expansion through BrowseExpandStrategy,
 * and wires drag and drop between its trees, grids and panels. When the view loads, it hands
 * itself to the model as Model.View, and its public Select and NotifySelection methods let callers
 * drive the trees. The one piece of shared state is whether
 * ObjectsSelectedNodesCollectionChangedHandler is attached to ObjectsTree, which Loaded, Unloaded
 * and NotifySelection switch on and off. Drag sources are attached to each node control as it
 * loads, and DragStart stores the node's data in the drag arguments for the DragOver and Drop
 * handlers to read.
 */
using Infragistics.Controls.Menus;
using Infragistics.Controls.Primitives;
using Infragistics.DragDrop;
using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;
using Calrito.Opc.Client.AddressSpaceModeler.ComponentModel;
using Calrito.Opc.Client.ControlLibrary.TreeList;
using Calrito.Opc.Client.Model;
using Calrito.Opc.Client.Model.PropertyView;
using Calrito.Opc.Client.Properties.ComponentModel;
using Calrito.Opc.Client.UIModel.MVVM;
using Calrito.Opc.Ua.Toolkit;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calrito.Opc.Client.AddressSpaceModeler
{
    /// <summary>
    /// Interaction logic for AddressSpaceModelerView.xaml
    /// </summary>
    public partial class AddressSpaceModelerView : BaseControlView, IAddressSpaceModelerView
    {
        /// <summary>
        /// InitializeComponent runs in both cases, so the named controls exist even in the
        /// designer. Only outside the designer are Loaded and Unloaded subscribed, so the designer
        /// never assigns Model.View or touches the selection handler.
        /// </summary>
        public AddressSpaceModelerView()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Loaded can fire again after Unloaded when the view is put back into the visual tree.
            // For that reason the selection handler is attached in Loaded rather than here, and
            // Unloaded removes it.
            Loaded += AddressSpaceModelerView_Loaded;
            Unloaded += AddressSpaceModelerView_Unloaded;
        }

        /// <summary>
        /// Detaching on unload stops ObjectsTree selection changes from reaching the model while
        /// the view is off screen. Loaded and NotifySelection(true) attach the handler again.
        /// </summary>
        void AddressSpaceModelerView_Unloaded(object sender, RoutedEventArgs e)
        {
            ObjectsTree.SelectedNodesCollectionChanged -= ObjectsSelectedNodesCollectionChangedHandler;
        }

        /// <summary>
        /// A null ViewModel yields null here, while a ViewModel of any other type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public AddressSpaceModelerViewModel Model
        {
            get
            {
                return (AddressSpaceModelerViewModel)ViewModel;
            }
        }

        /// <summary>
        /// The node at index 2 is taken as the node sets parent; a tree without it is left as it is.
        /// </summary>
        public void SelectNodeSetsParent()
        {
            // The guard ensures that index 2 exists before it is used below.
            if (ObjectsTree.Nodes.Count < 3)
            {
                return;
            }

            ObjectsTree.Nodes[2].IsActive = true;
            ObjectsTree.Nodes[2].IsSelected = true;
        }

        /// <summary>
        /// Searches only the subtree under the top-level node at index 3, depth first. Every node
        /// whose ReferenceDescriptionNode data has a NodeId equal to nodeId is marked active and
        /// selected. Only nodes already present in the tree's Nodes collections are visited and
        /// nothing is browsed, so a node that is not yet in the tree is not found. With fewer than
        /// four top-level nodes the call does nothing.
        /// </summary>
        public void SelectNode(NodeId nodeId)
        {
            if (ObjectsTree.Nodes.Count < 4)
            {
                return;
            }

            this.ExecuteActionOn(this.ObjectsTree.Nodes[3],
                x =>
                {
                    var nodeDescription = x.Data as ReferenceDescriptionNode;
                    // Nodes whose data is not a ReferenceDescriptionNode are skipped by the 'as'
                    // check. object.Equals handles a null on either side before deferring to the
                    // NodeId's own Equals.
                    if (nodeDescription != null && object.Equals(nodeDescription.GetNodeId(), nodeId))
                    {
                        x.IsActive = true;
                        x.IsSelected = true;
                    }
                });
        }

        /// <summary>
        /// Passing false suspends forwarding of ObjectsTree selection changes to the model; passing
        /// true resumes it.
        /// </summary>
        public void NotifySelection(bool value)
        {
            if (value)
            {
                // Removing before adding keeps exactly one subscription even when true is passed
                // several times in a row. Removing a handler that is not attached does nothing.
                ObjectsTree.SelectedNodesCollectionChanged -= ObjectsSelectedNodesCollectionChangedHandler;
                ObjectsTree.SelectedNodesCollectionChanged += ObjectsSelectedNodesCollectionChangedHandler;
            }
            else
            {
                ObjectsTree.SelectedNodesCollectionChanged -= ObjectsSelectedNodesCollectionChangedHandler;
            }
        }

        public void SelectFirstPanelNode()
        {
            // FirstOrDefault returns null for an empty PanelTree, in which case nothing is
            // selected.
            var firstNode = this.PanelTree.Nodes.FirstOrDefault();
            if (firstNode != null)
            {
                firstNode.IsSelected = true;
            }
        }

        /// <summary>
        /// Selects the combo box item whose NamespaceIndex and Uri both equal the argument's. A
        /// null argument or no match falls back to the last item. Example: with four items and no
        /// match, SelectedIndex becomes 3. With no items the index is -1, which leaves nothing
        /// selected.
        /// </summary>
        public void SelectNamespace(NamespaceUri namespaceUri)
        {
            var lastNamespaceItem = this.ComboBoxNamespaces.Items.Count - 1;

            if (namespaceUri != null)
            {
                for (var i = 0; i < this.ComboBoxNamespaces.Items.Count; i++)
                {
                    // The cast assumes every item is a NamespaceUri; an item of any other type
                    // throws InvalidCastException.
                    var nsUri = (NamespaceUri)this.ComboBoxNamespaces.Items[i];
                    if (nsUri.NamespaceIndex == namespaceUri.NamespaceIndex
                        && nsUri.Uri == namespaceUri.Uri)
                    {
                        lastNamespaceItem = i;
                        break;
                    }
                }
            }

            this.ComboBoxNamespaces.SelectedIndex = lastNamespaceItem;
        }

        /// <summary>
        /// Applies the action to node first and then to each descendant in pre-order, recursing
        /// once per tree level. A null node ends that branch, and a null action still walks the
        /// tree but does nothing.
        /// </summary>
        private void ExecuteActionOn(XamDataTreeNode node, Action<XamDataTreeNode> action)
        {
            if (node != null)
            {
                if (action != null)
                {
                    action(node);
                }

                foreach (var childNode in node.Nodes)
                {
                    this.ExecuteActionOn(childNode, action);
                }
            }
        }

        # region Handlers
        /// <summary>
        /// Handle the Loaded event.
        /// Set the viewmodel.
        /// </summary>
        private void AddressSpaceModelerView_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is detached while Model.View is assigned, so any selection change raised
            // during that assignment is not forwarded back to the model. The finally block
            // attaches it again even if the assignment throws. Removing first also keeps a single
            // subscription when Loaded fires more than once.
            try
            {
                ObjectsTree.SelectedNodesCollectionChanged -= ObjectsSelectedNodesCollectionChangedHandler;

                this.Model.View = this;
            }
            finally
            {
                ObjectsTree.SelectedNodesCollectionChanged += ObjectsSelectedNodesCollectionChangedHandler;
            }
        }

        /// <summary>
        /// Handle the NodeExpansionChanged event.
        /// Browses the children of the selected node.
        /// </summary>
        private void AddressSpaceTreeNodeExpansionChangedHandler(object sender, NodeExpansionChangedEventArgs e)
        {
            // Browses the node's children only when the model has a connected session, restricting
            // the browse to the reference type set below. The handler runs for every expansion
            // change and does not check whether the node was opened or closed. Any exception from
            // the browse is caught and discarded, so none escapes this event handler.
            try
            {
                var node = e.Node.Data as ReferenceDescriptionNode;
                if (node != null &&
                    Model != null &&
                    Model.SessionDisplayItem != null &&
                    Model.SessionDisplayItem.IsSessionConnected)
                {
                    var options = new BrowseOptions();
                    // HasSubtype
                    options.ReferenceTypeId = new NodeId((ExpandedNodeId)45u);

                    // The strategy bundles the session, the node to fill and the browse options;
                    // Model.ExpandNode carries out the browse.
                    this.Model.ExpandNode(new BrowseExpandStrategy(Model.SessionDisplayItem.Session, node, options));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handle the InitializeNode event.
        /// Sets selected node.
        /// </summary>
        private void ObjectsTreeInitializeNodeHandler(object sender, InitializeNodeEventArgs e)
        {
            // When the tree initializes a node, the node's selection state is copied from the view
            // model's IsSelected, so items already flagged in the model appear selected. Data of
            // other types keeps the tree's default state.
            var nodeViewModel = e.Node.Data as ReferenceDescriptionNode;
            if (nodeViewModel != null)
            {
                e.Node.IsSelected = nodeViewModel.IsSelected;
            }
        }

        /// <summary>
        /// Handle the NodeExpansionChanged event.
        /// Browses the children of the selected node.
        /// </summary>
        private void ObjectsTreeNodeExpansionChangedHandler(object sender, NodeExpansionChangedEventArgs e)
        {
            // Browses with the strategy's default options, unlike
            // AddressSpaceTreeNodeExpansionChangedHandler, which passes options limiting the
            // reference type. Nodes without a ReferenceDescription are never browsed, and nothing
            // is browsed while the session is disconnected.
            var node = e.Node.Data as ReferenceDescriptionNode;
            if (node != null)
            {
                if (node.ReferenceDescription == null)
                {
                    // no access to child nodes
                    // do not browse
                    return;
                }

                // do not browse when not connected
                if (this.Model.SessionDisplayItem.IsSessionConnected)
                {
                    this.Model.ExpandNode(new BrowseExpandStrategy(this.Model.SessionDisplayItem.Session, node));
                }
            }
        }

        /// <summary>
        /// Handle the MouseDoubleClick Event.
        /// Activate tree node.
        /// </summary>
        private void TypesCofigurationMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            // A double-click toggles expansion of the first selected node only. The count and null
            // checks make a double-click with no selection do nothing.
            if (this.PanelTree.SelectionSettings.SelectedNodes.Count > 0
                && this.PanelTree.SelectionSettings.SelectedNodes[0] != null)
            {
                this.PanelTree.SelectionSettings.SelectedNodes[0].IsExpanded =
                    !this.PanelTree.SelectionSettings.SelectedNodes[0].IsExpanded;
            }
        }

        /// <summary>
        /// Handle the MouseDoubleClick event.
        /// Activate tree node.
        /// </summary>
        private void ObjectsMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            // Applies the same toggle as the panel tree handler, here to ObjectsTree's first
            // selected node.
            if (this.ObjectsTree.SelectionSettings.SelectedNodes.Count > 0
                && this.ObjectsTree.SelectionSettings.SelectedNodes[0] != null)
            {
                this.ObjectsTree.SelectionSettings.SelectedNodes[0].IsExpanded =
                    !this.ObjectsTree.SelectionSettings.SelectedNodes[0].IsExpanded;
            }
        }

        /// <summary>
        /// Handle the Loaded event.
        /// Set drag source.
        /// </summary>
        private void ToolboxLoadedHandler(object sender, RoutedEventArgs e)
        {
            // The sender must be a XamDataTreeNodeControl, or the direct cast throws. The first
            // Grid in its template becomes a drag source judged by NodeDragOver and NodeDrop. No
            // drop target is registered on it here.
            var dataTreeNodeControl = (XamDataTreeNodeControl)sender;
            var gridPanel = (Grid)Utilities.GetDescendantFromType(dataTreeNodeControl, typeof(Grid), false);

            this.SetItemDragSource(gridPanel, this.NodeDragOver, this.NodeDrop);
        }

        /// <summary>
        /// Handle the Loaded event.
        /// Hide expansion indicator.
        /// </summary>
        private void RecentItemsLoadedHandler(object sender, RoutedEventArgs e)
        {
            // Hides the expand and collapse glyph on each recent item's node control. The 'as'
            // cast leaves a template without an ExpansionIndicator unchanged.
            var dataTreeNodeControl = (XamDataTreeNodeControl)sender;
            var expansionIndicator = Utilities.GetDescendantFromType(dataTreeNodeControl, typeof(ExpansionIndicator), false) as ExpansionIndicator;
            if (expansionIndicator != null)
            {
                expansionIndicator.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Handle the Loaded event.
        /// Set drag and drop source.
        /// </summary>
        private void ObjectsLoadedHandler(object sender, RoutedEventArgs e)
        {
            // The same Grid becomes both a drop target and a drag source, so object nodes can be
            // dragged onto one another. The DragOver and Drop handlers belong to the drag source,
            // so the control where a drag starts decides which handlers judge it. A drag started
            // here uses ObjectsNodeDragOver and ObjectsNodeDrop, while a toolbox drag over an
            // object node uses NodeDragOver and NodeDrop.
            var dataTreeNodeControl = (XamDataTreeNodeControl)sender;
            var gridObjects = (Grid)Utilities.GetDescendantFromType(dataTreeNodeControl, typeof(Grid), false);

            this.SetItemDropTarget(gridObjects);
            this.SetItemDragSource(gridObjects, this.ObjectsNodeDragOver, this.ObjectsNodeDrop);
        }

        /// <summary>
        /// Handle the DragOver event.
        /// Check the OperationType.
        /// </summary>
        private void ObjectsNodeDragOver(object sender, DragDropMoveEventArgs e)
        {
            // Starts from DropNotAllowed and switches to Move only for a target Grid inside a tree
            // node whose data is a ReferenceDescriptionNode with a ReferenceDescription. Any other
            // target, including non-Grid ones, stays denied. The dragged data is not inspected
            // here; ObjectsNodeDrop checks the source.
            e.OperationType = OperationType.DropNotAllowed;

            var dropTarget = e.DropTarget as Grid;
            if (dropTarget != null)
            {
                var dataTreeNodeControl = dropTarget.TemplatedParent as XamDataTreeNodeControl;
                if (dataTreeNodeControl != null)
                {
                    var dataContext = dataTreeNodeControl.DataContext as XamDataTreeNodeDataContext;
                    if (dataContext != null)
                    {
                        var targetDescription = dataContext.Data as ReferenceDescriptionNode;
                        if (targetDescription != null)
                        {
                            if (targetDescription.ReferenceDescription == null)
                            {
                                // no access to child nodes
                                // do not accept drop
                                e.OperationType = OperationType.DropNotAllowed;

                                return;
                            }

                            // allow move.
                            e.OperationType = OperationType.Move;
                            // The highlight set here is cleared by NodeDragLeave or when the drop
                            // is handled.
                            this.AddHighlightOnDropTarget(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handle the Drop event.
        /// Moves the dragged node to the target node.
        /// </summary>
        private void ObjectsNodeDrop(object sender, DropEventArgs e)
        {
            // Moves a node only when every check passes: the target is a Grid, and the drag was
            // allowed. The source, its parent and the target must all be
            // ReferenceDescriptionNodes. The target's data must be fully loaded, and source and
            // target must differ. Otherwise the drop is ignored and the model is not called.
            var target = e.DropTarget as Grid;
            if (target == null)
            {
                return;
            }

            if (e.OperationType == OperationType.DropNotAllowed)
            {
                // drop is not allowed
                return;
            }

            // Clears the background that ObjectsNodeDragOver highlighted, before the model changes
            // the tree.
            RemoveHighlightFromDropTarget(e);

            ReferenceDescriptionNode sourceDescription = null;
            ReferenceDescriptionNode sourceParentDescription = null;
            ReferenceDescriptionNode targetDescription = null;

            // The source is read from the dragged Grid's DataContext rather than from e.Data.
            // Drags that reach this handler start from the Grids that ObjectsLoadedHandler
            // registers, so the Grid cast holds for them.
            var sourceDataContext = ((Grid)e.DragSource).DataContext as XamDataTreeNodeDataContext;
            if (sourceDataContext != null)
            {
                sourceDescription = sourceDataContext.Data as ReferenceDescriptionNode;
                if (sourceDescription != null)
                {
                    sourceParentDescription = sourceDescription.Parent;
                }
            }

            var targetDataContext = ((Grid)e.DropTarget).DataContext as XamDataTreeNodeDataContext;
            if (targetDataContext != null)
            {
                targetDescription = targetDataContext.Data as ReferenceDescriptionNode;
            }

            // A source without a Parent is not moved, since MoveNode is passed the current parent
            // along with the source and target.
            if (sourceDescription == null
                || sourceParentDescription == null
                || targetDescription == null)
            {
                return;
            }

            if (targetDescription.NodeClass == NodeClass.Unspecified)
            {
                // lazy loading - node does not have complete data populated
                return;
            }

            // Dropping a node onto itself, judged by ExpandedNodeId, is ignored.
            if (sourceDescription.ExpandedNodeId == targetDescription.ExpandedNodeId)
            {
                // source is target
                return;
            }

            // Passes the source, its current parent and the new parent to the model, which
            // performs the move.
            this.Model.MoveNode(sourceDescription, sourceParentDescription, targetDescription);
        }

        /// <summary>
        /// Handle the SelectedNodesCollectionChanged event.
        /// Selects the node.
        /// </summary>
        private void ObjectsSelectedNodesCollectionChangedHandler(object sender, NodeSelectionEventArgs e)
        {
            // Only the first selected node is considered. NodesetsDescriptionNode data is expanded
            // and then deactivated, and ReferenceDescriptionNode data is reported to the model.
            // The two checks are independent, so data matching both types gets both treatments.
            if (e.CurrentSelectedNodes.Count > 0)
            {
                var col = e.CurrentSelectedNodes[0].Data as NodesetsDescriptionNode;
                if (col != null
                    && e.CurrentSelectedNodes[0].Control != null
                    && e.CurrentSelectedNodes[0].Control.Node != null)
                {
                    e.CurrentSelectedNodes[0].Control.Node.IsExpanded = true;
                    e.CurrentSelectedNodes[0].Control.Node.IsActive = false;
                }

                var description = e.CurrentSelectedNodes[0].Data as ReferenceDescriptionNode;
                if (description != null)
                {
                    // The parent is taken from the tree structure through Manager.ParentNode,
                    // rather than from the description's Parent property as ObjectsNodeDrop does.
                    // A top-level node, or a parent whose data is another type, reports null.
                    ReferenceDescriptionNode parentNode = null;
                    if (e.CurrentSelectedNodes[0].Manager.ParentNode != null)
                    {
                        var parentViewModel = e.CurrentSelectedNodes[0].Manager.ParentNode.Data as ReferenceDescriptionNode;
                        if (parentViewModel != null)
                        {
                            parentNode = parentViewModel;
                        }
                    }

                    Model.RaiseSelectedNodeChanged(description, parentNode);
                }
            }
        }

        /// <summary>
        /// Handle the SelectedNodesCollectionChanged event.
        /// Selects the node.
        /// </summary>
        private void PanelSelectedNodesCollectionChangedHandler(object sender, NodeSelectionEventArgs e)
        {
            // Sets the model's PanelSelectedItem and clears RecentItemsTree's selection, so only
            // one of the two lists shows a selection. If clearing raises the other tree's
            // selection event, its Count check leaves PanelSelectedItem untouched.
            if (e.CurrentSelectedNodes.Count > 0)
            {
                var description = e.CurrentSelectedNodes[0].Data as ReferenceDescriptionNode;
                if (description != null)
                {
                    Model.PanelSelectedItem = description;
                    this.RecentItemsTree.SelectedDataItems = null;
                }
            }
        }

        /// <summary>
        /// Handle the SelectedNodesCollectionChanged event.
        /// Selects the node.
        /// </summary>
        private void RecentItemsSelectedNodesCollectionChangedHandler(object sender, NodeSelectionEventArgs e)
        {
            // Mirrors PanelSelectedNodesCollectionChangedHandler with the roles of the two trees
            // swapped.
            if (e.CurrentSelectedNodes.Count > 0)
            {
                var description = e.CurrentSelectedNodes[0].Data as ReferenceDescriptionNode;
                if (description != null)
                {
                    Model.PanelSelectedItem = description;
                    this.PanelTree.SelectedDataItems = null;
                }
            }
        }

        /// <summary>
        /// Handle the MouseRightButtonDown Event.
        /// Selects the node.
        /// Update the DataContext.
        /// </summary>
        private void ObjBrowserMouseRightButtonDownHandler(object sender, MouseButtonEventArgs e)
        {
            // Selects the right-clicked node and chooses its context menu from the node's data.
            // NodesetsDescriptionNode and NodesetTreeItem are tested first, then a
            // ReferenceDescriptionNode by its NodeClass. Data of none of these types keeps
            // whatever ContextMenu the control already had. A resource that is not a ContextMenu
            // yields null, leaving no menu.
            var ndc = (XamDataTreeNodeControl)sender;
            ndc.Node.IsActive = true;
            ndc.Node.IsSelected = true;

            var node = ndc.DataContext as XamDataTreeNodeDataContext;
            if (node != null)
            {
                if (node.Data is NodesetsDescriptionNode)
                {
                    ndc.ContextMenu = this.Resources["NodeSetsContextMenuKey"] as ContextMenu;
                }
                else if (node.Data is NodesetTreeItem)
                {
                    ndc.ContextMenu = this.Resources["NodeSetContextMenuKey"] as ContextMenu;
                }
                else
                {
                    var description = node.Data as ReferenceDescriptionNode;
                    if (description != null)
                    {
                        switch (description.NodeClass)
                        {
                            case NodeClass.Object:
                                {
                                    ndc.ContextMenu = (this.Resources["ObjectContextMenuKey"] as ContextMenu);
                                    break;
                                }

                            // Methods, variables and data types share one menu; for example, a
                            // DataType node gets the resource under VariableContextMenuKey.
                            case NodeClass.Method:
                            case NodeClass.Variable:
                            case NodeClass.DataType:
                                {
                                    ndc.ContextMenu = (this.Resources["VariableContextMenuKey"] as ContextMenu);
                                    break;
                                }

                            case NodeClass.ObjectType:
                                {
                                    ndc.ContextMenu = (this.Resources["ObjectTypeContextMenuKey"] as ContextMenu);
                                    break;
                                }

                            case NodeClass.ReferenceType:
                                {
                                    ndc.ContextMenu = (this.Resources["ReferenceTypeContextMenuKey"] as ContextMenu);
                                    break;
                                }

                            case NodeClass.VariableType:
                                {
                                    ndc.ContextMenu = (this.Resources["VariableTypeContextMenuKey"] as ContextMenu);
                                    break;
                                }

                            // Any other node class gets no context menu at all.
                            default:
                                {
                                    ndc.ContextMenu = null;
                                    break;
                                }
                        }
                    }
                }
            }

            // Replaces ObjectsTree's selection with the clicked node alone, whatever was selected
            // before.
            ObjectsTree.SelectionSettings.SelectedNodes.Clear();
            ObjectsTree.SelectionSettings.SelectedNodes.Add(ndc.Node);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Set the DragSource for the specified element.
        /// </summary>
        /// <param name="item">the item to ser as DragSource.</param>
        /// <param name="dragOverHandler">the DragOverHandler.</param>
        /// <param name="dropHandler">the DropHandler.</param>
        /// <param name="dragChannels">the allowed Drag Channels.</param>
        private void SetItemDragSource(
            DependencyObject item,
            EventHandler<DragDropMoveEventArgs> dragOverHandler,
            EventHandler<DropEventArgs> dropHandler,
            ObservableCollection<string> dragChannels = null)
        {
            // Each call creates its own DragSource. When no channels are given, each source gets a
            // fresh empty collection, and every call in this view omits them. The drag visual
            // comes from the DragSourceStyle resource, and TopMostMatchedTarget picks the topmost
            // matching element under the pointer as the drop target.
            var dragSource = new DragSource
            {
                IsDraggable = true,
                DragTemplate = (DataTemplate)Resources["DragSourceStyle"],
                DragChannels = dragChannels ?? new ObservableCollection<string>(),
                FindDropTargetMode = FindDropTargetMode.TopMostMatchedTarget
            };

            // DragStart and NodeDragLeave are shared by every source, while the DragOver and Drop
            // handlers differ from caller to caller.
            dragSource.DragStart += this.DragStart;
            dragSource.Drop += dropHandler;
            dragSource.DragOver += dragOverHandler;
            dragSource.DragLeave += this.NodeDragLeave;

            DragDropManager.SetDragSource(item, dragSource);
        }

        /// <summary>
        /// Set the DropTarget for the specified element.
        /// </summary>
        /// <param name="item">the target item.</param>
        /// <param name="dropChannels">The allowed drop channels.</param>
        private void SetItemDropTarget(
            DependencyObject item,
            ObservableCollection<string> dropChannels = null)
        {
            var dropTarget = new DropTarget
            {
                IsDropTarget = true,
                DropChannels = dropChannels ?? new ObservableCollection<string>()
            };

            DragDropManager.SetDropTarget(item, dropTarget);
        }

        /// <summary>
        /// Handle the DragStart event.
        /// Sets the data for the drag operation.
        /// </summary>
        private void DragStart(object sender, DragDropStartEventArgs e)
        {
            // Copies the tree node's data into e.Data, which NodeDragOver and NodeDrop read as the
            // drag source. When the source is not a Grid with a tree-node data context, e.Data is
            // left as it was.
            var grid = e.DragSource as Grid;
            if (grid != null)
            {
                var dataContext = grid.DataContext as XamDataTreeNodeDataContext;
                if (dataContext != null)
                {
                    e.Data = dataContext.Data;
                }
            }
        }

        /// <summary>
        /// Handle the DragOver event.
        /// Check the OperationType.
        /// </summary>
        private void NodeDragOver(object sender, DragDropMoveEventArgs e)
        {
            // Starts from DropNotAllowed, then runs independent sections for each kind of target,
            // and a later section can override an earlier result. On a tree node, a type node is
            // accepted only by a target of the same node class, object and variable types are
            // copied, and methods are copied only as MethodReferenceDescriptionNode. Argument
            // grids accept data types, the References grid accepts reference types, and untagged
            // cell panels accept any drag.
            e.OperationType = OperationType.DropNotAllowed;

            var sourceDescription = e.Data as ReferenceDescriptionNode;

            var dropTarget = e.DropTarget as Grid;
            if (dropTarget != null)
            {
                var dataTreeNodeControl = dropTarget.TemplatedParent as XamDataTreeNodeControl;
                if (dataTreeNodeControl != null)
                {
                    var dataContext = dataTreeNodeControl.DataContext as XamDataTreeNodeDataContext;
                    if (dataContext != null)
                    {
                        var targetDescription = dataContext.Data as ReferenceDescriptionNode;
                        if (targetDescription != null)
                        {
                            if (targetDescription.ReferenceDescription == null)
                            {
                                // no access to child nodes
                                // do not accept drop
                                return;
                            }

                            // object type can be accepted by object type target
                            var isSourceObjectType = sourceDescription as ObjectTypeReferenceDescriptionNode;
                            // The kind checks use the node subclasses. For example, an
                            // ObjectTypeReferenceDescriptionNode dragged over an Object target
                            // returns here with the drop still denied.
                            if (isSourceObjectType != null && targetDescription.NodeClass != NodeClass.ObjectType)
                            {
                                return;
                            }

                            // variable type can be accepted by variable type target
                            var isSourceVariableType = sourceDescription as VariableTypeReferenceDescriptionNode;
                            if (isSourceVariableType != null && targetDescription.NodeClass != NodeClass.VariableType)
                            {
                                return;
                            }

                            // reference type can be accepted by reference type target
                            var isSourceReferenceType = sourceDescription as ReferenceTypeReferenceDescriptionNode;
                            if (isSourceReferenceType != null && targetDescription.NodeClass != NodeClass.ReferenceType)
                            {
                                return;
                            }
                        }
                    }

                    // Reached when the target Grid sits in a tree node control and no check above
                    // returned.
                    if (sourceDescription != null
                        && (sourceDescription.NodeClass == NodeClass.VariableType
                            || sourceDescription.NodeClass == NodeClass.ObjectType))
                    {
                        // allow dropping object types and variable types onto folders and objects
                        e.OperationType = OperationType.Copy;
                        this.AddHighlightOnDropTarget(e);
                    }
                    else if (sourceDescription != null
                        && sourceDescription.NodeClass == NodeClass.Method)
                    {
                        // allow dropping methods onto objects
                        var isSourceMethod = sourceDescription as MethodReferenceDescriptionNode;
                        if (isSourceMethod != null)
                        {
                            e.OperationType = OperationType.Copy;
                            this.AddHighlightOnDropTarget(e);
                        }
                    }
                    else
                    {
                        // do not accept drop
                        e.OperationType = OperationType.DropNotAllowed;
                    }
                }

                // A Grid tagged as an arguments section accepts only data types. Equals(object,
                // object) tolerates a null or non-string Tag. For such a Grid inside a tree node,
                // a DataType source is first denied by the else branch above and then switched to
                // Copy here.
                if (Equals(dropTarget.Tag, "InputArguments")
                    || Equals(dropTarget.Tag, "OutputArguments"))
                {
                    // only data types are allowed to be dragged into the arguments section
                    if (sourceDescription != null
                        && sourceDescription.NodeClass == NodeClass.DataType)
                    {
                        e.OperationType = OperationType.Copy;
                        this.AddHighlightOnDropTarget(e);
                    }
                }
            }

            // Over a XamDataGrid tagged References, a reference type is copied only when it is a
            // ReferenceTypeReferenceDescriptionNode and is denied otherwise. This branch sets no
            // highlight.
            if (sourceDescription != null
                && sourceDescription.NodeClass == NodeClass.ReferenceType)
            {
                var dropGrid = e.DropTarget as XamDataGrid;
                if (dropGrid != null
                     && dropGrid.Tag != null
                     && dropGrid.Tag.ToString() == "References")
                {
                    var isSourceReferenceType = sourceDescription as ReferenceTypeReferenceDescriptionNode;
                    if (isSourceReferenceType == null)
                    {
                        e.OperationType = OperationType.DropNotAllowed;
                    }
                    else
                    {
                        e.OperationType = OperationType.Copy;
                    }
                }
            }

            // A StackPanel templated inside a CellValuePresenter with no Tag accepts any drag as a
            // copy, whatever the source. Separately, a data type over a TreeListViewItem panel
            // whose header name starts with "Data Type" is also copied.
            var dropPanel = e.DropTarget as StackPanel;
            if (dropPanel != null)
            {
                var dropCell = dropPanel.TemplatedParent as CellValuePresenter;
                if (dropCell != null && dropPanel.Tag == null)
                {
                    e.OperationType = OperationType.Copy;
                    AddHighlightOnDropTarget(e);
                }

                if (sourceDescription != null
                    && sourceDescription.NodeClass == NodeClass.DataType)
                {
                    var dropVariableNode = dropPanel.TemplatedParent as TreeListViewItem;
                    if (dropVariableNode != null)
                    {
                        var node = dropVariableNode.Header as NodeDisplayValue;
                        if (node != null && node.Name.StartsWith("Data Type"))
                        {
                            e.OperationType = OperationType.Copy;
                            AddHighlightOnDropTarget(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handle the Drop event.
        /// Executes the move/copy command.
        /// </summary>
        private void NodeDrop(object sender, DropEventArgs e)
        {
            // Every exit, including a denied drop, reaches the finally block. The sections below
            // match those in NodeDragOver, and several can run for one drop, each checking its own
            // target type.
            try
            {
                if (e.OperationType == OperationType.DropNotAllowed)
                {
                    // drop is not allowed
                    return;
                }

                RemoveHighlightFromDropTarget(e);

                var sourceDescription = e.Data as ReferenceDescriptionNode;

                var target = e.DropTarget as Grid;
                if (target != null)
                {
                    var dataContext = target.DataContext as XamDataTreeNodeDataContext;
                    if (dataContext != null)
                    {
                        var targetDescription = dataContext.Data as ReferenceDescriptionNode;
                        // The model receives the target even when the node's data is not a
                        // ReferenceDescriptionNode, in which case targetDescription is null.
                        this.Model.NodeDrop(sourceDescription, targetDescription);
                    }

                    // drop was done on arguments grid
                    if (Equals(target.Tag, "InputArguments")
                        || Equals(target.Tag, "OutputArguments"))
                    {
                        // only data types are allowed to be dragged into the arguments section
                        if (sourceDescription != null
                            && sourceDescription.NodeClass == NodeClass.DataType
                            && target.Children.Count > 0)
                        {
                            var contentControl = target.Children[0] as ContentControl;
                            if (contentControl != null)
                            {
                                var argumentsLabelValue = contentControl.Content as MethodArgumentsLabelValue;
                                if (argumentsLabelValue != null)
                                {
                                    // Reuses an entry in the argument's Types list that has the
                                    // same NodeId, so repeated drops of one data type add it only
                                    // once. Otherwise a new display-name entry is added and
                                    // selected. Either way, Parent.Type is set to that entry's
                                    // display name.
                                    var sourceValue = sourceDescription.GetNodeId();

                                    // find if node was previously found as datatype, just reference it
                                    var arrayValue = argumentsLabelValue.Types.FirstOrDefault(x => object.Equals(x.Value, sourceValue));
                                    if (arrayValue == null)
                                    {
                                        // if not found add a new type and set it as value
                                        var customArrayValue = new ModelDisplayName<NodeId>
                                        {
                                            DisplayName = sourceDescription.DisplayName,
                                            Value = sourceValue
                                        };

                                        argumentsLabelValue.Types.Add(customArrayValue);
                                        argumentsLabelValue.DataType = customArrayValue;

                                        argumentsLabelValue.Parent.Type = sourceDescription.DisplayName;
                                    }
                                    else
                                    {
                                        // if found just keep referencing it as value
                                        argumentsLabelValue.DataType = arrayValue;
                                        argumentsLabelValue.Parent.Type = arrayValue.DisplayName;
                                    }
                                }
                            }
                        }
                    }
                }

                if (sourceDescription != null)
                {
                    // dropped ReferenceType into a grid
                    if (sourceDescription.NodeClass == NodeClass.ReferenceType)
                    {
                        var dropGrid = e.DropTarget as XamDataGrid;
                        if (dropGrid != null
                             && dropGrid.Tag != null
                             && dropGrid.Tag.ToString() == "References")
                        {
                            // A reference type dropped on the References grid is handed to
                            // Model.AddReference.
                            this.Model.AddReference(sourceDescription);
                        }
                    }
                }

                // drop was done on data type panel
                var targetStackPanel = e.DropTarget as StackPanel;
                // For an untagged StackPanel inside a TreeListViewItem, the dropped data type's
                // NodeId, as text, becomes the header's Value.
                if (targetStackPanel != null && targetStackPanel.Tag == null)
                {
                    if (sourceDescription != null
                        && sourceDescription.NodeClass == NodeClass.DataType)
                    {
                        var dropVariableNode = targetStackPanel.TemplatedParent as TreeListViewItem;
                        if (dropVariableNode != null)
                        {
                            var node = dropVariableNode.Header as NodeDisplayValue;
                            if (node != null)
                            {
                                node.Value = sourceDescription.GetNodeId().ToString();
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs after every drop attempt, so the PanelTree node used for the drag does not
                // stay active or selected.
                PanelTree.ActiveDataItem = null;
                PanelTree.SelectionSettings.SelectedNodes.Clear();
            }
        }

        /// <summary>
        /// Handle the DragLeave event.
        /// Sets the operation type to denied.
        /// </summary>
        private void NodeDragLeave(object sender, DragDropEventArgs e)
        {
            // Leaving a target resets the operation to denied and removes that target's highlight.
            e.OperationType = OperationType.DropNotAllowed;
            RemoveHighlightFromDropTarget(e);
        }

        /// <summary>
        /// Highlights the background of the specified drop target.
        /// </summary>
        /// <param name="e">the drag drop args.</param>
        private void AddHighlightOnDropTarget(DragDropMoveEventArgs e)
        {
            // Only Grid and StackPanel targets are colored, using the HighlightBrush resource. If
            // that resource is not a SolidColorBrush, the background becomes null.
            var grid = e.DropTarget as Grid;
            if (grid != null)
            {
                grid.Background = this.Resources["HighlightBrush"] as SolidColorBrush;
            }

            var stackPanel = e.DropTarget as StackPanel;
            if (stackPanel != null)
            {
                stackPanel.Background = this.Resources["HighlightBrush"] as SolidColorBrush;
            }
        }

        /// <summary>
        /// Removes the highlight from the specified drop target.
        /// </summary>
        /// <param name="e">the drag drop args.</param>
        private static void RemoveHighlightFromDropTarget(DragDropEventArgs e)
        {
            // Restores a transparent background rather than null, because a transparent background
            // stays hit-testable in WPF and a null one does not.
            var grid = e.DropTarget as Grid;
            if (grid != null)
            {
                grid.Background = Brushes.Transparent;
            }

            var stackPanel = e.DropTarget as StackPanel;
            if (stackPanel != null)
            {
                stackPanel.Background = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Handle the PreviewMouseRightButtonDown event.
        /// Select the node when the context menu is opened.
        /// </summary>
        private void PanelNode_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the element under the pointer to its enclosing tree node control and
            // selects that node, so the right-clicked node is selected when its menu appears.
            // Clicks outside any node are ignored. As a preview event, it runs before handlers on
            // the inner elements.
            var dataTreeNodeControl = Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(XamDataTreeNodeControl), true) as XamDataTreeNodeControl;
            if (dataTreeNodeControl != null)
            {
                dataTreeNodeControl.Node.IsSelected = true;
            }
        }
        #endregion
    }
}
