/*
 * Hosts the main window, which shows view models as docked panes in a dock manager, keeps the pane
 * layout between runs and reports pane open, close and activation back to the shell view model.
 * The constructor creates and initializes a ShellViewModel, makes it the data context, and hooks
 * Loaded and Closing. On load, the saved layout file or an embedded default layout is restored,
 * and then the view model prepares the model designer; on closing, the layout is written back to
 * the file. Open wraps a view model in a ContentPane named after the view model and places it in
 * one of four tab groups, replacing any pane with the same name. Panes rebuilt from a layout are
 * matched by name to the view model's tools and documents, and closed panes are reported through
 * NotifyCloseViewFor.
 */
namespace Calrito.Opc.Client
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Infragistics.Windows.DockManager;
    using Infragistics.Windows.DockManager.Events;
    using Interfaces.ViewModel;
    using Model;
    using Model.Implementations;
    using Project;
    using UIModel.MVVM;
    using Ua = Opc.Ua.Toolkit;

    /// <summary>
    /// Shell Window
    /// </summary>
    public partial class Shell : Window, IShell
    {
        // Private members
        /// <summary>
        /// Shell ViewModel instance
        /// </summary>
        private ShellViewModel _shellViewModel;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the Shell class.
        /// </summary>
        public Shell()
        {
            // InitializeComponent must run first, so the named dock manager and tab groups exist
            // before any later step uses them.
            this.InitializeComponent();
            this.ShellViewModel = new ShellViewModel();
            // Shell is assigned before Initialize is called, so the view model already holds this
            // window while it initializes.
            this.ShellViewModel.Shell = this;

            this.ShellViewModel.Initialize();

            this.DataContext = this.ShellViewModel;
            // Layout loading is deferred to Loaded; by then the view model has been created,
            // initialized and set as data context.
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
            // The Closing handler can cancel the close, depending on whether the project closes.
            Closing += new CancelEventHandler(this.CancelEventHandler);
        }        
        #endregion

        #region IShell Implementation
        #region Public Methods
        /// <summary>
        /// Activate first document
        /// </summary>
        public void ActivateFirstDocument()
        {
            // Nothing happens unless the dock manager's content is a DocumentContentHost.
            var documentContentHost = this.dockManager.Content as DocumentContentHost;
            if (documentContentHost != null)
            {
                // Split panes are flattened to their tab groups and then to content panes, in
                // order. The first pane of the first tab group is activated, and nothing is
                // activated when there are no panes.
                var splitPanes = documentContentHost.Panes.ToList();
                var tabPanes   = splitPanes.SelectMany(x => x.Panes.OfType<TabGroupPane>()).ToList();
                var panes      = tabPanes.SelectMany(x => x.Items.OfType<ContentPane>()).ToList();

                if (panes.Count > 0)
                {
                    panes[0].Activate();
                }
            }
        }
        
        /// <summary>
        /// Activate address space modeler
        /// </summary>
        public void ActivateAddressSpaceModeler()
        {
            // Panes are searched across the whole dock manager in activation order.
            var allPanes = this.dockManager.GetPanes(PaneNavigationOrder.ActivationOrder);
            if (allPanes == null)
            {
                return;
            }

            // A pane matches if either its Content or its DataContext is an
            // AddressSpaceModelerViewModel, because the panes built here set both. Only the first
            // match in activation order is activated.
            var paneToActivate = allPanes.FirstOrDefault(x => x.Content as AddressSpaceModeler.AddressSpaceModelerViewModel != null || x.DataContext as AddressSpaceModeler.AddressSpaceModelerViewModel != null);

            if (paneToActivate != null)
            {
                paneToActivate.Activate();
            }
        }

        /// <summary>
        /// Add a content pane
        /// </summary>
        /// <param name="viewModel">view model parameter</param>
        /// <param name="paneLocation">pane location parameter</param>
        /// <param name="isActive">was been active parameter</param>
        public void Open(IViewModel viewModel, ViewsPaneLocation paneLocation, bool isActive)
        {
            // A fresh pane is always built, named, titled and bound from the view model.
            var container = this.PrepareContainerForItem(viewModel);

            switch (paneLocation)
            {
                case ViewsPaneLocation.Center:
                    // Panes are identified by Name, taken from the view model's Name. If the group
                    // already holds a pane named X, it is removed before the new X pane is added,
                    // so the group keeps one pane X, now at its end.
                    var centeredPane = this.tabGroup1.Items.OfType<ContentPane>().FirstOrDefault(x => x.Name == container.Name);

                    if (centeredPane != null)
                    {
                        this.tabGroup1.Items.Remove(centeredPane);
                    }

                    this.tabGroup1.Items.Add(container);
                    break;
                case ViewsPaneLocation.Left:
                    // LoadLayout and RestoreLayoutToDefault clear dockManager.Panes, which can
                    // drop a side split pane. So the split pane is re-added before its tab group
                    // gets the new pane.
                    if (!this.dockManager.Panes.Contains(this.leftSplitPane))
                    {
                        this.dockManager.Panes.Add(this.leftSplitPane);
                    }
                    
                    var leftPane = this.LefTabGroupPane.Items.OfType<ContentPane>().FirstOrDefault(x => x.Name == container.Name);

                    if (leftPane != null)
                    {
                        this.LefTabGroupPane.Items.Remove(leftPane);
                    }

                    this.LefTabGroupPane.Items.Add(container);
                    break;
                case ViewsPaneLocation.Right:
                    if (!this.dockManager.Panes.Contains(this.rightSplitPane))
                    {
                        this.dockManager.Panes.Add(this.rightSplitPane);
                    }

                    var rightPane = this.RightTabGroupPane.Items.OfType<ContentPane>().FirstOrDefault(x => x.Name == container.Name);

                    if (rightPane != null)
                    {
                        this.RightTabGroupPane.Items.Remove(rightPane);
                    }

                    this.RightTabGroupPane.Items.Add(container);
                    break;
                case ViewsPaneLocation.Bottom:
                    if (!this.dockManager.Panes.Contains(this.bottomSplitPane))
                    {
                        this.dockManager.Panes.Add(this.bottomSplitPane);
                    }

                    var bottomPane = this.BottomTabGroupPane.Items.OfType<ContentPane>().FirstOrDefault(x => x.Name == container.Name);

                    if (bottomPane != null)
                    {
                        this.BottomTabGroupPane.Items.Remove(bottomPane);
                    }

                    this.BottomTabGroupPane.Items.Add(container);
                    break;
            }

            // The pane is activated only after it has been added to its tab group.
            if (isActive)
            {
                container.Activate();
            }
        }

        /// <summary>
        /// Close a content pane
        /// </summary>
        /// <param name="viewModel">view model parameter</param> 
        public void Close(IViewModel viewModel)
        {
            // Both checks compare by reference with the given view model, and only the first
            // matching pane in activation order is closed.
            var allPanes = this.dockManager.GetPanes(PaneNavigationOrder.ActivationOrder);

            if (allPanes == null)
            {
                return;
            }

            var paneToClose = allPanes.FirstOrDefault(x => x.Content == viewModel || x.DataContext == viewModel);

            if (paneToClose != null)
            {
                // RemovePane makes the close take the pane out of the dock manager. The Close
                // command raises Closed, so for panes wired in this window Container_Closed runs
                // and the view model is notified.
                paneToClose.CloseAction = PaneCloseAction.RemovePane;
                paneToClose.ExecuteCommand(ContentPaneCommands.Close);
            }
        }

        /// <summary>
        /// NodeId picker request for reference target
        /// </summary>
        /// <returns>returns NodeId view model</returns>
        public INodeIdPickerViewModel ShowNodeIdPickerForReferenceTarget()
        {
            // Each picker passes a dialog title and a fixed numeric NodeId as the node where
            // browsing starts.
            return this.ShowNodeIdPicker("Select Reference Target", new Ua.NodeId(84u, 0));
        }

        /// <summary>
        /// NodeId picker request for data type
        /// </summary>
        /// <returns>returns NodeId view model</returns>
        public INodeIdPickerViewModel ShowNodeIdPickerForDataType()
        {
            return this.ShowNodeIdPicker("Select Data Type", new Ua.NodeId(24u, 0));
        }

        /// <summary>
        /// Shows NodeId picker
        /// </summary>
        /// <param name="title">the title</param>
        /// <param name="startNodeId">browse start node</param>
        /// <returns>returns NodeId view model</returns>
        private INodeIdPickerViewModel ShowNodeIdPicker(string title, Ua.NodeId startNodeId)
        {
            // A new picker window and view model are created on every call.
            var nodeIdPickerView = new ConfigurationBrowse.NodeIdPickerView();
            nodeIdPickerView.Title = title;

            var nodeIdPickerViewModel = new ConfigurationBrowse.NodeIdPickerViewModel { StartNodeId = startNodeId };

            // When the picker asks to close, its browse options are stored on the selected
            // session. This happens only if every link from ShellViewModel down to Session is
            // non-null. The window closes either way.
            nodeIdPickerViewModel.CloseViewRequested += new EventHandler(
                (s, e) =>
                {
                    if (this.ShellViewModel != null
                        && this.ShellViewModel.ProjectStructure != null
                        && this.ShellViewModel.ProjectStructure.SelectedSession != null
                        && this.ShellViewModel.ProjectStructure.SelectedSession.Session != null)
                    {
                        this.ShellViewModel.ProjectStructure.SelectedSession.Session.BrowseOptions = nodeIdPickerViewModel.BrowseOptions;
                    }

                    nodeIdPickerView.Close();
                });

            // The view model is attached and initialized before ShowDialog, which blocks until the
            // picker window is closed.
            nodeIdPickerView.ViewModel = nodeIdPickerViewModel;
            nodeIdPickerViewModel.Initialize(this.ShellViewModel);
            nodeIdPickerView.ShowDialog();

            // The view model is read back after the dialog closes, so the caller gets the picker's
            // state at close time. The cast throws if the view holds a view model of another type.
            return (INodeIdPickerViewModel)nodeIdPickerView.ViewModel;
        }

        /// <summary>
        /// Gets or sets ShellViewModel
        /// </summary>
        public IShellViewModel ShellViewModel
        {
            get
            {
                return this._shellViewModel;
            }

            internal set
            { 
                // The setter casts to the concrete ShellViewModel, so any other IShellViewModel
                // implementation throws InvalidCastException. The concrete field is what
                // DockActivePaneChangedHandler uses.
                this._shellViewModel = (ShellViewModel)value; 
            }
        }
        #endregion
        #endregion

        #region Event Handlers
        /// <summary>
        /// Shell loaded event handler
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">event args</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The layout is restored before the view model prepares the model designer.
            this.LoadLayout();
            this.ShellViewModel.PrepareShellForModelDesigner();
        }

        /// <summary>
        /// Shell closing event
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">event's arguments</param>
        private void CancelEventHandler(object sender, EventArgs e)
        {
            ((CancelEventArgs)e).Cancel = !this.ShellViewModel.CloseProject();
            // The result of CloseProject decides the close: false cancels it. The layout is saved
            // whether or not the close was cancelled.
            this.SaveLayout();
        }

        /// <summary>
        /// Restore to default perspective event handler
        /// </summary>
        /// <param name="sender">parameter</param>
        /// <param name="e">parameter</param>
        private void RestoreToDefault_Click(object sender, RoutedEventArgs e)
        {
            // The view model's documents and tools are restored first. Then the dock layout is
            // rebuilt from the embedded default.
            this.ShellViewModel.RestoreDocumentsAndTools();
            this.RestoreLayoutToDefault();
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Load layout
        /// </summary>
        private void LoadLayout()
        {
            try
            {
                string path = ApplicationManagement.FilePathLayout;

                // When no saved layout file exists, the embedded default is used.
                if (System.IO.File.Exists(path))
                {
                    // Existing panes and the center tab group are cleared, so the loaded layout
                    // replaces them instead of adding to them.
                    this.dockManager.Panes.Clear();
                    this.tabGroup1.Items.Clear();
                    byte[] layoutBuffer = System.IO.File.ReadAllBytes(path);
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream(layoutBuffer))
                    {
                        ms.Position = 0;
                        try
                        {
                            // If the saved layout cannot be loaded, the inner catch falls back to
                            // the default layout instead of leaving the dock manager empty.
                            this.dockManager.LoadLayout(ms);
                        }
                        catch
                        {
                            this.RestoreLayoutToDefault();
                        }
                    }
                }
                else
                {
                    this.RestoreLayoutToDefault();
                }

                // This runs after either the saved or the default layout is in place. If reading
                // the file throws, the outer catch logs the error and this call is skipped.
                this.ShellViewModel.ViewsAreOpenPropertiesChanges();
            }
            catch (Exception ex)
            {
                Ua.Application.Log(
                   Ua.TraceLevels.Error,
                   Ua.TraceMasks.ClientAPIError,
                   "ShellViewModel.LoadLayout",
                   "Load layout error: " + ex.Message,
                   ex);
            }
        }

        /// <summary>
        /// Restore layout to default
        /// </summary>
        private void RestoreLayoutToDefault()
        {
            try
            {
                // Deleting the saved file means a later LoadLayout cannot bring back the discarded
                // layout before the next SaveLayout writes a new one.
                if (System.IO.File.Exists(ApplicationManagement.FilePathLayout))
                {
                    System.IO.File.Delete(ApplicationManagement.FilePathLayout);
                }

                this.dockManager.Panes.Clear();
                this.tabGroup1.Items.Clear();
                // Any panes the dock manager still reports after clearing are closed with
                // RemovePane, so none survive into the default layout.
                var allPanes = this.dockManager.GetPanes(PaneNavigationOrder.ActivationOrder);
                foreach (var pane in allPanes)
                {
                    pane.CloseAction = PaneCloseAction.RemovePane;
                    pane.ExecuteCommand(ContentPaneCommands.Close);
                }

                string resourceUri = @"Calrito.Opc.Client.IG.DefaultLayout.xml";
                // The default layout is read from a resource embedded in this assembly. Any
                // failure is logged and the dock manager stays as cleared.
                using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceUri))
                {
                    this.dockManager.LoadLayout(stream);
                }
            }
            catch (Exception ex)
            {
                Ua.Application.Log(
                     Ua.TraceLevels.Error,
                     Ua.TraceMasks.ClientAPIError,
                     "Shell.SaveLayout",
                     "Restore layout error: " + ex.Message,
                     ex);
            }
        }

        /// <summary>
        /// Save layout
        /// </summary>
        private void SaveLayout()
        {
            try
            {
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    // The layout is serialized into memory and written to disk only after that
                    // succeeds. An error during serialization therefore leaves the existing file
                    // untouched.
                    this.dockManager.SaveLayout(ms);
                    System.IO.File.WriteAllBytes(ApplicationManagement.FilePathLayout, ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                Ua.Application.Log(
                        Ua.TraceLevels.Error,
                        Ua.TraceMasks.ClientAPIError,
                        "Shell.SaveLayout",
                        "Save layout error: " + ex.Message,
                        ex);
            }
        }

        /// <summary>
        /// Wraps an item in a TabControl with ContentPanes as the items
        /// </summary>
        /// <param name="item">The item to be wrapped</param>
        /// <returns>The ContentPane wrapping the item</returns>
        private ContentPane PrepareContainerForItem(object item)
        {
            // If the item is not an IViewModel, the pane has no name, header or content.
            // Name-based lookups in Open then compare against an empty name.
            ContentPane container = new ContentPane();

            IViewModel view = item as IViewModel;

            if (view != null)
            {
                container.Name = view.Name;
                container.Header = view.Title;
                container.Content = view;
                container.DataContext = view;
            }

            // Every pane built here is removed rather than hidden on close, and it reports its
            // closing through Container_Closed.
            container.CloseAction = PaneCloseAction.RemovePane;
            container.Closed += new EventHandler<PaneClosedEventArgs>(this.Container_Closed);
            return container;
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Closed event handler
        /// </summary>
        /// <param name="sender">sender parameter</param>
        /// <param name="e">event args parameter</param>
        private void Container_Closed(object sender, PaneClosedEventArgs e)
        {
            var tab = sender as ContentPane;

            if (tab != null)
            {
                // The handler detaches itself, so a closed pane no longer holds a delegate back to
                // this window.
                tab.Closed -= new EventHandler<PaneClosedEventArgs>(this.Container_Closed);
                object element = tab.Content;
                IViewModel viewModel = element as IViewModel;
                if (!object.ReferenceEquals(null, viewModel))
                {
                    // The view model first closes its view, and then the shell view model is told
                    // that this view is no longer open.
                    viewModel.CloseView();
                    this.ShellViewModel.NotifyCloseViewFor(viewModel);
                }
            }
        }
        #endregion
        #region datagrid control
        /// <summary>
        /// Initialize pane content event handler
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">event arguments</param>
        private void InitializePaneContentHandler(object sender, InitializePaneContentEventArgs e)
        {
            // A pane recreated by the dock manager is matched by Name to a tool, then bound,
            // titled and wired the same way as panes built by PrepareContainerForItem.
            IEnumerable<IViewModel> tools = this.ShellViewModel.Tools.OfType<IViewModel>();
            IViewModel tool = tools.FirstOrDefault(x => x.Name == e.NewPane.Name);

            if (tool != null)
            {
                e.NewPane.Content = tool;
                e.NewPane.DataContext = tool;
                e.NewPane.Header = tool.Title;

                e.NewPane.Closed += new EventHandler<PaneClosedEventArgs>(this.Container_Closed);
                e.NewPane.Loaded += new RoutedEventHandler(this.NewPane_Loaded);
            }

            // Documents are bound only when the dock content is a DocumentContentHost. If a name
            // matches both a tool and a document, the document's content and title overwrite the
            // tool's.
            IViewModel document = this.ShellViewModel.Documents.OfType<IViewModel>().FirstOrDefault(x => x.Name == e.NewPane.Name);
            if (document != null)
            {
                var documentContentHost = this.dockManager.Content as DocumentContentHost;
                if (documentContentHost != null)
                {
                    e.NewPane.Content = document;
                    e.NewPane.DataContext = document;
                    e.NewPane.Header = document.Title;

                    e.NewPane.Closed += new EventHandler<PaneClosedEventArgs>(this.Container_Closed);
                    e.NewPane.Loaded += new RoutedEventHandler(this.NewPane_Loaded);
                }
            }
        }

        /// <summary>
        /// New pane loaded event handler
        /// </summary>
        /// <param name="sender">sender parameter</param>
        /// <param name="e">event args parameter</param>
        private void NewPane_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast holds because this handler is attached only to ContentPanes.
            ContentPane contentPane = (ContentPane)sender;

            // Visibility is resolved before WindowOpened, so any close notifications are sent
            // first.
            this.ResolveVisibilityAfterLoadingLayout(contentPane);

            IViewModel viewModel = contentPane.Content as IViewModel;
            if (viewModel != null)
            {
                viewModel.WindowOpened();
            }
        }

        /// <summary>
        /// Resolve visibility after loading layout
        /// </summary>
        /// <param name="contentPane">content pane parameter</param>
        private void ResolveVisibilityAfterLoadingLayout(ContentPane contentPane)
        {
            // A collapsed pane restored from a layout counts as closed. Its view model is reported
            // and the wider check below is skipped.
            if (contentPane.Visibility == Visibility.Collapsed)
            {
                IViewModel viewModel = contentPane.Content as IViewModel;
                if (viewModel != null) 
                {
                    this.ShellViewModel.NotifyCloseViewFor(viewModel);
                    return;
                }
            }

            // This lazy query is evaluated again on every Contains call below, so it always
            // reflects the current panes.
            IEnumerable<IViewModel> viewModelsInLayout = this.dockManager.GetPanes(PaneNavigationOrder.ActivationOrder)
                .Select(x => x.Content as IViewModel).Where(x => x != null);
            // Each tool or document that no pane shows is reported as closed. For example, with
            // tools A and B and only A in the layout, B is reported. This runs for every pane that
            // loads, so the same view model can be reported more than once.
            var allContainments = this.ShellViewModel.Tools.Union(this.ShellViewModel.Documents).Select(x => x as IViewModel).Where(x => x != null).ToList();

            foreach (var viewModel in allContainments)
            {
                if (!viewModelsInLayout.Contains(viewModel))
                {
                    this.ShellViewModel.NotifyCloseViewFor(viewModel);
                }
            }
        }

        /// <summary>
        /// Active panel changed event handler
        /// </summary>
        /// <param name="sender">sender parameter</param>
        /// <param name="e">event args parameter</param>
        private void DockActivePaneChangedHandler(object sender, RoutedPropertyChangedEventArgs<ContentPane> e)
        {
            // NewValue is null when no pane is active, and then nothing changes.
            if (e.NewValue != null)
            {
                var viewModel = e.NewValue.Content as IViewModel;

                if (viewModel != null)
                {
                    if (this._shellViewModel != null)
                    {
                        // The flag is set to true for any activated view model and then set back
                        // to false for a project view model. It ends false only when a project
                        // view is active.
                        this._shellViewModel.ToggleModelDesignerSelectedNodeChanged(true);
                        if (viewModel as IProjectViewModel != null)
                        {
                            this._shellViewModel.ToggleModelDesignerSelectedNodeChanged(false);
                        }
                    }

                    // The help keyword, the view model's activation and the project's active
                    // window title all follow the newly active pane.
                    HelpProvider.HelpKeyword = viewModel.HelpTopicId;
                    viewModel.WindowActivated();
                    this.ShellViewModel.ProjectStructure.ActiveWindowTitle = viewModel.Title;
                }
            }
        }
        #endregion
    }
}
