/*
 * Drives the address space modeler view model through the shell view model, on a session of the
 * OPC UA toolkit's simulation. One Recorder object takes the roles of shell, modeler view and
 * dialog service, so opened view models and warnings can be checked. Each test gets a fresh shell
 * and designer from the constructor. That constructor must call Initialize before
 * PrepareShellForModelDesigner, and must then pick the model namespace. Create calls the server's
 * creation methods directly to set up types and targets, and Browse reads back what the designer
 * made. The imported WaitUntil polls for results that arrive after the commands return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Calrito.Opc.Client.AddressSpaceModeler;
using Calrito.Opc.Client.AddressSpaceModeler.ComponentModel;
using Calrito.Opc.Client.Interfaces.Services.DialogService;
using Calrito.Opc.Client.Interfaces.ViewModel;
using Calrito.Opc.Client.Model;
using Calrito.Opc.Client.Model.Implementations;
using Calrito.Opc.Client.UIModel.MVVM;
using Calrito.Opc.Ua.Toolkit;
using Xunit;
using static Tests.SwcomTests;

namespace Tests
{
    /// <summary>
    /// The model designer (039) as the shell's view model (038) joins it, on the OPC UA toolkit stand-in's simulated
    /// server; the WPF shell, view and message box are replaced by recorders.
    /// </summary>
    public class ModelDesignerTests
    {
        /// <summary>
        /// One object serves as the shell, the modeler view and the dialog service. Navigation
        /// calls are ignored and question boxes are always answered yes. Only opened view models
        /// and warning texts are kept for the asserts.
        /// </summary>
        class Recorder : IShell, IAddressSpaceModelerView, IDialogService
        {
            public readonly List<object> Opened = new List<object>();
            public readonly List<string> Warnings = new List<string>();
            public void Open(IViewModel viewModel, ViewsPaneLocation paneLocation, bool isActive) { Opened.Add(viewModel); }
            public void Close(IViewModel viewModel) { }
            public void ActivateFirstDocument() { }
            public void ActivateAddressSpaceModeler() { }
            public INodeIdPickerViewModel ShowNodeIdPickerForReferenceTarget() { return null; }
            public INodeIdPickerViewModel ShowNodeIdPickerForDataType() { return null; }
            public void SelectNode(NodeId nodeId) { }
            public void SelectNodeSetsParent() { }
            public void NotifySelection(bool value) { }
            public void SelectFirstPanelNode() { }
            public void SelectNamespace(NamespaceUri namespaceUri) { }
            public void ShowMessageBoxWarning(string message) { Warnings.Add(message); }
            public bool ShowMessageBoxQuestion(string message) { return true; }
        }

        /// <summary>
        /// Handed to the shell, the designer's View and its dialog-service field, so every UI call
        /// of one test lands here.
        /// </summary>
        readonly Recorder ui = new Recorder();
        readonly ShellViewModel shell;
        readonly AddressSpaceModelerViewModel designer;
        readonly SessionDisplayItem session;

        public ModelDesignerTests()
        {
            shell = new ShellViewModel { Shell = ui };
            shell.Initialize();
            shell.PrepareShellForModelDesigner();
            // PrepareShellForModelDesigner opens the designer through the shell, so it is taken
            // from the recorded Open calls; Single fails if it was opened twice or not at all.
            designer = ui.Opened.OfType<AddressSpaceModelerViewModel>().Single();
            designer.View = ui;
            // The dialog service is a private field without a setter, so reflection puts the
            // recorder there; without it, warnings would not reach Warnings.
            typeof(AddressSpaceModelerViewModel).GetField("_dialogService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(designer, ui);
            session = shell.ProjectStructure.SelectedSession;
            // Checked before choosing a namespace, since the tests only make sense when the
            // designer is usable on this session.
            Assert.True(designer.IsAvailable);
            // The session offers exactly one namespace here; selecting it is what lets
            // AddNodeCommand create nodes in it.
            designer.SelectedNamespaceUri = designer.AvailableNamespaces.Single();
        }

        /// <summary>A new node of the model namespace, made with the server's method named.</summary>
        NodeId Create(string method, params object[] arguments)
        {
            // A fresh Guid id in namespace index 3, so repeated runs never collide with nodes made
            // earlier on the same server.
            var id = new NodeId(Guid.NewGuid(), 3);
            IList<object> outputs;
            var settings = session.ModelDesignerSettings;
            var list = arguments.ToList();
            // The new id goes after the parent arguments. For example, CreateObjectType(type,
            // name, name) becomes (type, id, name, name), and CreateInstance(parent, type, class,
            // ...) becomes (parent, type, id, class, ...).
            list.Insert(method == "CreateInstance" ? 2 : 1, id);
            // The method id is read by reflection from the settings property named after the
            // method plus "MethodId", for example CreateInstanceMethodId, and called on RootId.
            Assert.True(session.Session.Call(settings.RootId, (NodeId)settings.GetType().GetProperty(method + "MethodId").GetValue(settings), list, out outputs).IsGood());
            // A good call status is not enough: the method's first output must also be 0.
            Assert.Equal(0, outputs[0]);
            return id;
        }

        List<ReferenceDescription> Browse(NodeId id)
        {
            return session.Session.Browse(id, null).ToList();
        }

        static ReferenceDescriptionNode Node(NodeId id, string name, NodeClass nodeClass)
        {
            // Builds a tree node from a bare reference description, so a node can be selected
            // without browsing for it.
            return new ReferenceDescriptionNode { ReferenceDescription = new ReferenceDescription { NodeId = new ExpandedNodeId(id), DisplayName = new LocalizedText(name), NodeClass = nodeClass } };
        }

        [Fact]
        public void ObjectsOfTheToolboxKindsAreCreatedAndTheLastFiveKindsAreOffered()
        {
            // The "Objects" folder is looked for among the children of the fourth top-level entry.
            var objectsFolder = ((ReferenceDescriptionNode)designer.Objects[3]).Children.Single(n => n.DisplayName == "Objects");
            // Six distinct type names, one more than the five recent items the designer keeps.
            var kinds = Enumerable.Range(1, 6).Select(i => "Kind" + Guid.NewGuid().ToString("N").Substring(0, 6)).ToList();
            foreach (var kind in kinds) Create("CreateObjectType", new NodeId(58u), kind, kind);
            designer.RaiseSelectedNodeChanged(objectsFolder, null);

            // The "Object" argument fills PanelItems with object types, whose first entry must be
            // BaseObjectType.
            designer.AddNodeCommand.Execute("Object");
            var baseObjectType = designer.PanelItems.First();
            Assert.Equal("BaseObjectType", baseObjectType.DisplayName);
            // The children are browsed by reference type, so the six new types appear as children
            // of BaseObjectType.
            designer.ExpandNode(new BrowseExpandStrategy(session.Session, baseObjectType, new BrowseOptions { ReferenceTypeId = new NodeId(45u) }));
            WaitUntil(() => kinds.All(k => baseObjectType.Children.Any(c => c.DisplayName == k)));

            foreach (var kind in kinds)
            {
                designer.PanelSelectedItem = baseObjectType.Children.Single(c => c.DisplayName == kind);
                designer.AddNodeCommand.Execute(null);
                // Each instance must exist under the parent before the next add, so RecentItems
                // gets the kinds in creation order.
                WaitUntil(() => Browse(new NodeId(85u)).Any(r => r.DisplayName.Text == kind + "Instance"));
            }

            // After six adds only the last five kinds are offered, oldest first: kinds[1] to
            // kinds[5].
            Assert.Equal(kinds.Skip(1), designer.RecentItems.Select(n => n.DisplayName));
            var instance = Browse(new NodeId(85u)).Single(r => r.DisplayName.Text == kinds[5] + "Instance");
            Assert.Equal(NodeClass.Object, instance.NodeClass);
            Assert.Equal(baseObjectType.Children.Single(c => c.DisplayName == kinds[5]).ExpandedNodeId, instance.TypeDefinition);
            Assert.Empty(ui.Warnings);
        }

        [Fact]
        public void PastTheDemoLimitAnActionIsRefusedWithAWarning()
        {
            var target = Create("CreateInstance", new NodeId(85u), new NodeId(58u), (int)NodeClass.Object, "DemoTarget", "DemoTarget", false);
            designer.RaiseSelectedNodeChanged(Node(target, "DemoTarget", NodeClass.Object), null);
            designer.AddNodeCommand.Execute("Object");
            designer.PanelSelectedItem = designer.PanelItems.First();
            // Set one below the limit so exactly one more action is allowed.
            shell.LicenseManager.DemoCounter = shell.LicenseManager.DemoLimitActions - 1;

            designer.AddNodeCommand.Execute(null);
            WaitUntil(() => Browse(target).Count == 1);
            Assert.Empty(ui.Warnings);

            designer.AddNodeCommand.Execute(null);
            Assert.Single(ui.Warnings);
            // The refused add is given time to show up; the target must still have only the one
            // child.
            Thread.Sleep(500);
            Assert.Single(Browse(target));
            Assert.False(shell.LicenseManager.IsLicensed);
        }
    }
}
