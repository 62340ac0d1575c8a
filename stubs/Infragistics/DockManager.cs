// Stand-in for the Infragistics WPF dock manager (XamDockManager, XAML namespace http://infragistics.com/DockManager) as the
// OPC UA client shell (038) and its model designer (039) use it. Panes are laid out plainly: the split panes of Panes are
// docked to their InitialLocation around the Content (a DocumentContentHost); a split pane shows its panes one under the
// other, a tab group its content panes as tabs with a close button. There is no dragging or floating of panes.
// SaveLayout writes, and LoadLayout reads, a layout as XML: <layout><pane name="..." location="DockedLeft|...|Document"/>
// ...</layout>; LoadLayout puts a new content pane of that name in a tab group at that place and raises InitializePaneContent.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml.Linq;
using Infragistics.Windows.DockManager.Events;

[assembly: XmlnsDefinition("http://infragistics.com/DockManager", "Infragistics.Windows.DockManager")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Menus")]

namespace Infragistics.Windows.DockManager.Events
{
    public class InitializePaneContentEventArgs : EventArgs
    {
        public InitializePaneContentEventArgs(ContentPane newPane) { NewPane = newPane; }
        public ContentPane NewPane { get; private set; }
    }

    public class PaneClosedEventArgs : EventArgs
    {
    }
}

namespace Infragistics.Windows.DockManager
{
    /// <summary>
    /// This stub has only the docked locations; the library's locations for floating panes are
    /// absent, matching the stub's lack of floating.
    /// </summary>
    public enum InitialPaneLocation { DockedLeft, DockedRight, DockedTop, DockedBottom }

    public enum PaneNavigationOrder { ActivationOrder, VisibleOrder }

    public enum PaneCloseAction { HidePane, RemovePane }

    public static class ContentPaneCommands
    {
        public static readonly RoutedCommand Close = new RoutedCommand("Close", typeof(ContentPaneCommands));
    }

    [ContentProperty("Content")]
    public class XamDockManager : DockPanel
    {
        public static readonly DependencyProperty InitialLocationProperty = DependencyProperty.RegisterAttached("InitialLocation",
            typeof(InitialPaneLocation), typeof(XamDockManager), new PropertyMetadata(InitialPaneLocation.DockedLeft));

        private SplitPaneCollection panes;
        private object content;
        private ContentPane activePane;

        public XamDockManager()
        {
            Panes = new SplitPaneCollection();
        }

        public event EventHandler<InitializePaneContentEventArgs> InitializePaneContent;
        /// <summary>
        /// ActivePaneChanged is a plain event in this stub, raised on the dock manager alone; in
        /// the library it is a routed event that also reaches handlers on ancestor elements.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<ContentPane> ActivePaneChanged;

        public SplitPaneCollection Panes
        {
            get { return panes; }
            set
            {
                panes = value;
                panes.CollectionChanged += (s, e) => Arrange();
                Arrange();
            }
        }

        public object Content
        {
            get { return content; }
            set { content = value; Arrange(); }
        }

        public static InitialPaneLocation GetInitialLocation(DependencyObject d) { return (InitialPaneLocation)d.GetValue(InitialLocationProperty); }
        public static void SetInitialLocation(DependencyObject d, InitialPaneLocation value) { d.SetValue(InitialLocationProperty, value); }

        /// <summary>All content panes, the one activated last first.</summary>
        public IEnumerable<ContentPane> GetPanes(PaneNavigationOrder order)
        {
            var host = content as DocumentContentHost;
            var panes = Panes.Concat(host == null ? Enumerable.Empty<SplitPane>() : host.Panes).SelectMany(p => p.Items.OfType<FrameworkElement>())
                .SelectMany(p => p is TabGroupPane ? ((TabGroupPane)p).Items.OfType<ContentPane>() : p is ContentPane ? new[] { (ContentPane)p } : new ContentPane[0]);
            return order == PaneNavigationOrder.ActivationOrder ? panes.OrderByDescending(p => p.ActivatedAt).ToList() : panes.ToList();
        }

        public void SaveLayout(Stream stream)
        {
            var host = content as DocumentContentHost;
            new XElement("layout", GetPanes(PaneNavigationOrder.VisibleOrder).Where(p => p.Visibility == Visibility.Visible).Select(p => new XElement("pane",
                new XAttribute("name", p.Name), new XAttribute("location", host != null && host.Panes.Any(s => s.Contains(p)) ? "Document"
                    : GetInitialLocation(Panes.First(s => s.Contains(p))).ToString())))).Save(stream);
        }

        public void LoadLayout(Stream stream)
        {
            var layout = XDocument.Load(stream);
            Panes.Clear();
            foreach (var place in layout.Root.Elements("pane").GroupBy(p => (string)p.Attribute("location")))
            {
                var host = content as DocumentContentHost;
                TabGroupPane group = place.Key == "Document" && host != null ? host.Panes.SelectMany(s => s.Items.OfType<TabGroupPane>()).FirstOrDefault() : null;
                if (group == null)
                {
                    var split = new SplitPane();
                    split.Items.Add(group = new TabGroupPane());
                    SetInitialLocation(split, place.Key == "Document" ? InitialPaneLocation.DockedLeft : (InitialPaneLocation)Enum.Parse(typeof(InitialPaneLocation), place.Key));
                    Panes.Add(split);
                }

                foreach (var entry in place)
                {
                    var pane = new ContentPane { Name = (string)entry.Attribute("name") };
                    group.Items.Add(pane);
                    if (InitializePaneContent != null) InitializePaneContent(this, new InitializePaneContentEventArgs(pane));
                }
            }
        }

        internal void SetActivePane(ContentPane pane)
        {
            var old = activePane;
            activePane = pane;
            if (old != pane && ActivePaneChanged != null) ActivePaneChanged(this, new RoutedPropertyChangedEventArgs<ContentPane>(old, pane));
        }

        private void Arrange()
        {
            Children.Clear();
            foreach (var pane in Panes)
            {
                var location = GetInitialLocation(pane);
                SetDock(pane, location == InitialPaneLocation.DockedRight ? Dock.Right : location == InitialPaneLocation.DockedBottom ? Dock.Bottom
                    : location == InitialPaneLocation.DockedTop ? Dock.Top : Dock.Left);
                Children.Add(pane);
            }

            var element = content as UIElement;
            if (element != null) Children.Add(element);
        }
    }

    public class SplitPaneCollection : ObservableCollection<SplitPane>
    {
    }

    /// <summary>Panes (tab groups or content panes) one under the other, each as high as the others.</summary>
    public class SplitPane : ItemsControl
    {
        public SplitPane()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(UniformGrid)));
            MinWidth = 200;
        }

        public ItemCollection Panes { get { return Items; } }

        internal bool Contains(ContentPane pane)
        {
            return Items.Contains(pane) || Items.OfType<TabGroupPane>().Any(g => g.Items.Contains(pane));
        }
    }

    public class DocumentContentHost : ItemsControl
    {
        public DocumentContentHost()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(UniformGrid)));
        }

        public IEnumerable<SplitPane> Panes { get { return Items.OfType<SplitPane>(); } }
    }

    /// <summary>Content panes as tabs; a tab's header holds the pane's header and a close button.</summary>
    public class TabGroupPane : TabControl
    {
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var pane = item as ContentPane;
            if (pane == null) return;
            var close = new Button { Content = "x", Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0) };
            close.Click += (s, e) => pane.ExecuteCommand(ContentPaneCommands.Close);
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(new ContentPresenter { Content = pane.Header });
            header.Children.Add(close);
            ((TabItem)element).Header = header;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var pane = SelectedItem as ContentPane;
            if (pane != null && IsLoaded) pane.Activate();
        }
    }

    public class ContentPane : HeaderedContentControl
    {
        private static long activations;

        public ContentPane()
        {
            CloseAction = PaneCloseAction.HidePane;
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentSourceProperty, "Header");
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            panel.AppendChild(header);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(ContentPane)) { VisualTree = panel };
        }

        public event EventHandler<PaneClosedEventArgs> Closed;

        public PaneCloseAction CloseAction { get; set; }
        internal long ActivatedAt { get; private set; }

        public void Activate()
        {
            var group = LogicalTreeHelper.GetParent(this) as TabGroupPane;
            if (group != null) group.SelectedItem = this;
            ActivatedAt = ++activations;
            var manager = Utilities.GetAncestorFromType(this, typeof(XamDockManager), false) as XamDockManager;
            if (manager != null) manager.SetActivePane(this);
        }

        public void ExecuteCommand(RoutedCommand command)
        {
            // This stub carries out only Close and ignores any other command, unlike the library,
            // whose content panes also act on their other pane commands.
            if (command != ContentPaneCommands.Close) return;
            var owner = LogicalTreeHelper.GetParent(this) as ItemsControl;
            if (CloseAction == PaneCloseAction.RemovePane && owner != null) owner.Items.Remove(this);
            else Visibility = Visibility.Collapsed;
            if (Closed != null) Closed(this, new PaneClosedEventArgs());
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this || IsKeyboardFocusWithin) Activate();
        }
    }
}

namespace Infragistics.Windows
{
    public static class Utilities
    {
        /// <summary>The first element of the type below the element in the visual tree, breadth first.</summary>
        public static DependencyObject GetDescendantFromType(DependencyObject element, Type type, bool includeSelf)
        {
            var queue = new Queue<DependencyObject>(new[] { element });
            while (queue.Count > 0)
            {
                var d = queue.Dequeue();
                if ((d != element || includeSelf) && type.IsInstanceOfType(d)) return d;
                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(d); i++) queue.Enqueue(System.Windows.Media.VisualTreeHelper.GetChild(d, i));
            }

            return null;
        }

        /// <summary>The nearest element of the type above the element, in the visual tree or else the logical tree.</summary>
        public static DependencyObject GetAncestorFromType(DependencyObject element, Type type, bool includeSelf)
        {
            for (var d = includeSelf ? element : Parent(element); d != null; d = Parent(d))
                if (type.IsInstanceOfType(d)) return d;
            return null;
        }

        private static DependencyObject Parent(DependencyObject d)
        {
            return (d is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(d) : null) ?? LogicalTreeHelper.GetParent(d);
        }
    }
}
