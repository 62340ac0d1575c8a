/*
 * Lets the user pick one node of the selected session's address space. The caller sets StartNodeId
 * and then calls Initialize, which reads that node's display name and node class and makes it the
 * single root of Nodes. Expand browses the children of a node on demand. OK or Cancel stores the
 * result in SelectedNodeId and raises CloseViewRequested.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Calrito.Opc.Client.AddressSpaceModeler.ComponentModel;
using Calrito.Opc.Client.Interfaces.ViewModel;
using Calrito.Opc.Client.UIModel.MVVM;
using Calrito.Opc.Ua.Toolkit;
using Calrito.Opc.Ua.Toolkit.Client;
using Microsoft.Practices.Prism.Commands;

namespace Calrito.Opc.Client.ConfigurationBrowse
{
    /// <summary>Picks a node of the session's address space below StartNodeId; SelectedNodeId is null when cancelled.</summary>
    public class NodeIdPickerViewModel : INodeIdPickerViewModel
    {
        /// <summary>
        /// Set by Initialize and used by Expand, so Expand must not run before Initialize.
        /// </summary>
        private Session session;

        public NodeIdPickerViewModel()
        {
            Nodes = new ObservableCollection<ReferenceDescriptionNode>();
            // With no node selected, OK closes with a null result, just as Cancel does.
            OkCommand = new DelegateCommand<object>(x => Close(SelectedNode == null ? null : SelectedNode.GetNodeId()));
            CancelCommand = new DelegateCommand<object>(x => Close(null));
        }

        public event EventHandler CloseViewRequested;

        public NodeId StartNodeId { get; set; }
        public BrowseOptions BrowseOptions { get; set; }
        public NodeId SelectedNodeId { get; private set; }
        public ReferenceDescriptionNode SelectedNode { get; set; }
        public ObservableCollection<ReferenceDescriptionNode> Nodes { get; private set; }
        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public void Initialize(IShellViewModel shellViewModel)
        {
            session = shellViewModel.ProjectStructure.SelectedSession.Session;
            // Overwrites any BrowseOptions set before Initialize; only a value set afterwards
            // affects later expansions.
            BrowseOptions = session.BrowseOptions;
            // Each attribute is read from the server; a null node class value becomes
            // NodeClass.Unspecified instead of failing the cast.
            Nodes.Add(new ReferenceDescriptionNode
            {
                ReferenceDescription = new ReferenceDescription
                {
                    NodeId = new ExpandedNodeId(StartNodeId),
                    DisplayName = (LocalizedText)session.Read(new ReadValueId(StartNodeId, AttributeId.DisplayName)).Value,
                    NodeClass = (NodeClass)(session.Read(new ReadValueId(StartNodeId, AttributeId.NodeClass)).Value ?? NodeClass.Unspecified)
                }
            });
        }

        public void Expand(ReferenceDescriptionNode node)
        {
            new BrowseExpandStrategy(session, node, BrowseOptions).Expand();
        }

        private void Close(NodeId selected)
        {
            // The result is stored before the event is raised, so the handler that closes the view
            // can already read it.
            SelectedNodeId = selected;
            if (CloseViewRequested != null) CloseViewRequested(this, EventArgs.Empty);
        }
    }
}
