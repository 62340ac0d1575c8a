/*
 * Loads a tree node's children from an OPC UA server when the node is expanded. ExpandStrategy
 * holds the session and the node, and browses a NodeId through ServerServices.
 * BrowseExpandStrategy runs that browse on a background worker and skips it when the node already
 * has real children. On success it replaces the children with one new node per distinct child
 * NodeId, links each child back to its parent, and then invokes AfterExpandCompleted.
 * ForceExpandStrategy clears the children first so the browse always runs, and
 * ForceSelectionExpandStrategy uses the SetForceSelection hook to mark the child with a matching
 * NodeId as selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calrito.Opc.Client.AddressSpaceModeler.ComponentModel;
using Calrito.Opc.Client.Services;
using Calrito.Opc.Client.UIModel.MVVM;
using Calrito.Opc.Ua.Toolkit;
using Calrito.Opc.Ua.Toolkit.Client;

namespace Calrito.Opc.Client.AddressSpaceModeler.ComponentModel
{
    public abstract class ExpandStrategy
    {
        private readonly Session _session;
        private readonly ReferenceDescriptionNode _referenceDescriptionNode;

        protected ExpandStrategy(Session session, ReferenceDescriptionNode referenceDescriptionNode)
        {
            _session = session;
            // A null node is replaced by ReferenceDescriptionNode.DummyChild, the same placeholder
            // that Expand compares the first child against.
            _referenceDescriptionNode = referenceDescriptionNode ?? ReferenceDescriptionNode.DummyChild;
        }

        public Session Session
        {
            get { return _session; }
        }

        public ReferenceDescriptionNode ReferenceDescriptionNode
        {
            get { return _referenceDescriptionNode; }
        }

        /// <summary>
        /// Expand calls this with the expanded node only after the worker finishes without error or
        /// cancellation and returns a list. This happens after the new children are attached, so
        /// handlers see the refreshed tree.
        /// </summary>
        public Action<ReferenceDescriptionNode> AfterExpandCompleted { get; set; }

        public abstract void Expand();

        protected IList<ReferenceDescription> BrowseNode(NodeId nodeId, BrowseOptions browseOptions)
        {
            // A NodeId of namespace 0 and identifier 0 gets a new empty list without contacting
            // the server. Expanding such a node therefore clears its children and adds none.
            return
                Equals(nodeId, new NodeId(0, 0))
                    ? new List<ReferenceDescription>()
                    : ServerServices.Instance.Browse(Session, nodeId, browseOptions);
        }
    }

    public class BrowseExpandStrategy : ExpandStrategy
    {
        /// <summary>
        /// The two-argument constructor sets a default BrowseOptions. The three-argument one chains
        /// through it first and then overwrites that default with the caller's options.
        /// </summary>
        public BrowseOptions BrowseOptions { get; private set; }

        public BrowseExpandStrategy(Session session, ReferenceDescriptionNode referenceDescriptionNode,
            BrowseOptions browseOptions)
            : this(session, referenceDescriptionNode)
        {
            BrowseOptions = browseOptions;
        }

        public BrowseExpandStrategy(Session session, ReferenceDescriptionNode referenceDescriptionNode)
            : base(session, referenceDescriptionNode)
        {
            BrowseOptions = new BrowseOptions();
        }


        public override void Expand()
        {
            // someone else already completed expand action
            if (ReferenceDescriptionNode.Children.Count > 0 && ReferenceDescriptionNode.Children.FirstOrDefault() != ReferenceDescriptionNode.DummyChild)
                return;

            // Each Expand uses its own new worker instance, so overlapping expands do not share
            // completion handlers.
            IBackgroundWorkerService service = BackgroundWorkerService.Instance.NewInstance();
            service.Initialize(false, false);
            // The node's NodeId is read inside the work delegate, and the list is passed to the
            // completion handler through Result.
            service.DoWork = w => w.Result = BrowseNode(ReferenceDescriptionNode.GetNodeId(), BrowseOptions);
            service.WorkerCompleted = c =>
            {
                // On error or cancellation the handler returns before touching Children, so the
                // existing children, such as the placeholder, stay as they were.
                if (c.Error != null) return;
                if (c.Cancelled) return;

                var result = c.Result as IList<ReferenceDescription>;
                if (result != null)
                {
                    // Children are cleared only once a list has arrived, so the placeholder stays
                    // visible until the browse result replaces it.
                    ReferenceDescriptionNode.Children.Clear();
                    // Children are deduplicated by the string form of the target NodeId. For
                    // example, if two references point at the same node, only the first one in
                    // result order becomes a child.
                    HashSet<string> nodes = new HashSet<string>();
                    foreach (var childNodeId in result)
                    {
                        if (!nodes.Contains(childNodeId.NodeId.ToString()))
                        {
                            nodes.Add(childNodeId.NodeId.ToString());
                            ReferenceDescriptionNode referenceDescriptionNode = new ReferenceDescriptionNode()
                            {
                                ReferenceDescription = childNodeId
                            };

                            // The hook runs before the child is added, so any selection flag is
                            // already set when the child appears in Children.
                            SetForceSelection(referenceDescriptionNode);

                            ReferenceDescriptionNode.Children.Add(referenceDescriptionNode);
                            referenceDescriptionNode.Parent = ReferenceDescriptionNode;
                        }
                    }
                    if (AfterExpandCompleted != null)
                        AfterExpandCompleted(ReferenceDescriptionNode);
                }
            };
            // The browse starts here and Expand returns before any children change. Code that
            // needs the new children must use AfterExpandCompleted.
            service.DoWorkAsync(null);
        }

        /// <summary>
        /// By default this does nothing. Subclasses override it to adjust each new child before it
        /// is added.
        /// </summary>
        protected virtual void SetForceSelection(ReferenceDescriptionNode referenceDescriptionNode)
        {
            
        }
    }

    /// <summary>
    /// Browses the node again even when it already holds its children, so they show the server's
    /// current state.
    /// </summary>
    public class ForceExpandStrategy : BrowseExpandStrategy
    {
        public ForceExpandStrategy(Session session, ReferenceDescriptionNode referenceDescriptionNode, BrowseOptions browseOptions)
            : base(session, referenceDescriptionNode, browseOptions)
        {
        }

        public ForceExpandStrategy(Session session, ReferenceDescriptionNode referenceDescriptionNode)
            : base(session, referenceDescriptionNode)
        {
        }

        public override void Expand()
        {
            // Without children the browse below is not skipped as already done.
            ReferenceDescriptionNode.Children.Clear();
            // Children are cleared synchronously before the browse starts. If the browse fails or
            // is cancelled, the node is left with no children and AfterExpandCompleted is not
            // called.
            base.Expand();
        }
    }

    [Obsolete("Use AfterExpandCompleted action")]
    public class ForceSelectionExpandStrategy : ForceExpandStrategy
    {
        public NodeId NodeId { get; private set; }

        public ForceSelectionExpandStrategy(Session session, ReferenceDescriptionNode referenceDescriptionNode, NodeId nodeId)
            : base(session, referenceDescriptionNode)
        {
            NodeId = nodeId;
        }

        protected override void SetForceSelection(ReferenceDescriptionNode referenceDescriptionNode)
        {
            // Each new child's NodeId is compared with the target NodeId. A matching child is set
            // as selected, and the others are left as created.
            if (Equals(referenceDescriptionNode.GetNodeId(), NodeId))
                referenceDescriptionNode.IsSelected = true;
        }
    }
}
