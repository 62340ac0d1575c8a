// Stand-in for the Infragistics WPF data tree (XamDataTree, XAML namespace http://schemas.infragistics.com/xaml), its
// drag and drop manager and the data presenter types that the model designer (039) uses. The tree keeps its own nodes:
// one XamDataTreeNode for each item of ItemsSource and, below it, for each item of the item's collection named by
// ChildrenMemberPath, kept up to date as those collections change. It shows the nodes of expanded parents as one flat,
// indented list of node controls (XamDataTreeNodeControl, styled by NodeStyle, its template a Grid holding the expansion
// indicator and the node shown with NodeTemplate); a node control has its node as DataContext. One node at a time is
// selected, by a click or by code. Drag and drop runs on WPF's own DragDrop: the events go to the DragSource of the
// dragged element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Menus
{
    public class XamDataTree : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(XamDataTree),
            new PropertyMetadata(null, (d, e) => ((XamDataTree)d).Watch(((XamDataTree)d).Nodes, e.NewValue as IEnumerable, null)));

        private readonly ObservableCollection<XamDataTreeNode> visible = new ObservableCollection<XamDataTreeNode>();
        private XamDataTreeNode[] shownSelection = new XamDataTreeNode[0];

        public XamDataTree()
        {
            Nodes = new ObservableCollection<XamDataTreeNode>();
            SelectionSettings = new TreeSelectionSettings();
            SelectionSettings.SelectedNodes.CollectionChanged += SelectionChanged;
            Content = new ScrollViewer { Content = new NodeList { ItemsSource = visible } };
        }

        public event EventHandler<InitializeNodeEventArgs> InitializeNode;
        public event EventHandler<NodeExpansionChangedEventArgs> NodeExpansionChanged;
        public event EventHandler<NodeSelectionEventArgs> SelectedNodesCollectionChanged;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string ChildrenMemberPath { get; set; }
        public DataTemplate NodeTemplate { get; set; }
        public Style NodeStyle { get; set; }
        public ObservableCollection<XamDataTreeNode> Nodes { get; private set; }
        public TreeSelectionSettings SelectionSettings { get; private set; }
        /// <summary>
        /// ActiveDataItem is a plain stored property in this stub: setting it from outside makes no
        /// node active, unlike the library, where setting it activates the node of that item.
        /// </summary>
        public object ActiveDataItem { get; set; }

        public object[] SelectedDataItems
        {
            get { return SelectionSettings.SelectedNodes.Select(n => n.Data).ToArray(); }
            set
            {
                SelectionSettings.SelectedNodes.Clear();
                foreach (var node in (value ?? new object[0]).SelectMany(d => Nodes.Where(n => n.Data == d))) SelectionSettings.SelectedNodes.Add(node);
            }
        }

        /// <summary>Keeps the nodes in line with the items (and with later changes of them): a node stays as long as its item does.</summary>
        internal void Watch(ObservableCollection<XamDataTreeNode> nodes, IEnumerable items, XamDataTreeNode parent)
        {
            Fill(nodes, items, parent);
            var observable = items as INotifyCollectionChanged;
            if (observable != null) observable.CollectionChanged += (s, e) => { if (parent != null || items == ItemsSource) Fill(nodes, items, parent); };
        }

        /// <summary>Lists the nodes whose parents are all expanded, each after its parent.</summary>
        internal void ShowNodes()
        {
            visible.Clear();
            Show(Nodes);
        }

        private void Show(IEnumerable<XamDataTreeNode> nodes)
        {
            foreach (var node in nodes)
            {
                visible.Add(node);
                if (node.IsExpanded) Show(node.Nodes);
            }
        }

        private void Fill(ObservableCollection<XamDataTreeNode> nodes, IEnumerable items, XamDataTreeNode parent)
        {
            var list = items == null ? new object[0] : items.Cast<object>().ToArray();
            foreach (var gone in nodes.Where(n => !list.Contains(n.Data)).ToList()) nodes.Remove(gone);
            for (int i = 0; i < list.Length; i++)
            {
                var node = nodes.FirstOrDefault(n => n.Data == list[i]);
                if (node == null)
                {
                    nodes.Insert(i, node = new XamDataTreeNode(this, list[i], parent));
                    if (InitializeNode != null) InitializeNode(this, new InitializeNodeEventArgs { Node = node });
                }
                else if (nodes.IndexOf(node) != i) nodes.Move(nodes.IndexOf(node), i);
            }

            ShowNodes();
        }

        internal void OnExpansionChanged(XamDataTreeNode node)
        {
            if (NodeExpansionChanged != null) NodeExpansionChanged(this, new NodeExpansionChangedEventArgs { Node = node });
        }

        private void SelectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var node in shownSelection.Except(SelectionSettings.SelectedNodes)) node.Show(false);
            foreach (var node in SelectionSettings.SelectedNodes) node.Show(true);
            shownSelection = SelectionSettings.SelectedNodes.ToArray();
            if (SelectedNodesCollectionChanged != null)
                SelectedNodesCollectionChanged(this, new NodeSelectionEventArgs { CurrentSelectedNodes = SelectionSettings.SelectedNodes });
        }

        private class NodeList : ItemsControl
        {
            protected override DependencyObject GetContainerForItemOverride() { return new XamDataTreeNodeControl(); }
            protected override bool IsItemItsOwnContainerOverride(object item) { return item is XamDataTreeNodeControl; }

            protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
            {
                base.PrepareContainerForItemOverride(element, item);
                ((XamDataTreeNodeControl)element).Attach((XamDataTreeNode)item);
            }
        }
    }

    /// <summary>
    /// TreeSelectionSettings holds only SelectedNodes in this stub and has no selection modes, so
    /// setting IsSelected always leaves a single node selected; the library's settings can also
    /// allow several nodes to be selected at once.
    /// </summary>
    public class TreeSelectionSettings
    {
        public TreeSelectionSettings() { SelectedNodes = new ObservableCollection<XamDataTreeNode>(); }
        public ObservableCollection<XamDataTreeNode> SelectedNodes { get; private set; }
    }

    public class XamDataTreeNodeDataContext
    {
        public object Data { get; protected set; }
    }

    public class NodesManager
    {
        public XamDataTreeNode ParentNode { get; internal set; }
    }

    public class XamDataTreeNode : XamDataTreeNodeDataContext, INotifyPropertyChanged
    {
        private bool isExpanded, isSelected, isActive;

        internal XamDataTreeNode(XamDataTree tree, object data, XamDataTreeNode parent)
        {
            Tree = tree;
            Data = data;
            Manager = new NodesManager { ParentNode = parent };
            Nodes = new ObservableCollection<XamDataTreeNode>();
            var children = tree.ChildrenMemberPath == null || data == null ? null : data.GetType().GetProperty(tree.ChildrenMemberPath);
            if (children != null) tree.Watch(Nodes, children.GetValue(data) as IEnumerable, this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public XamDataTree Tree { get; private set; }
        public NodesManager Manager { get; private set; }
        public ObservableCollection<XamDataTreeNode> Nodes { get; private set; }
        public XamDataTreeNodeControl Control { get; internal set; }
        public int Level { get { return Manager.ParentNode == null ? 0 : Manager.ParentNode.Level + 1; } }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded == value) return;
                isExpanded = value;
                Changed("IsExpanded");
                Tree.ShowNodes();
                Tree.OnExpansionChanged(this);
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) return;
                var selected = Tree.SelectionSettings.SelectedNodes;
                if (!value) selected.Remove(this);
                else
                {
                    selected.Clear();
                    selected.Add(this);
                }
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                if (!value) return;
                Tree.ActiveDataItem = Data;
                if (Control != null) Control.BringIntoView();
            }
        }

        internal void Show(bool selected)
        {
            isSelected = selected;
            Changed("IsSelected");
        }

        private void Changed(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public class XamDataTreeNodeControl : ContentControl
    {
        public XamDataTreeNodeControl()
        {
            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
            var panel = new FrameworkElementFactory(typeof(StackPanel), "panel");
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.SetBinding(MarginProperty, new Binding("Level") { Converter = new Indent() });
            var indicator = new FrameworkElementFactory(typeof(ExpansionIndicator));
            indicator.SetValue(ContentProperty, "+");
            indicator.SetValue(WidthProperty, 16.0);
            indicator.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay });
            indicator.SetBinding(VisibilityProperty, new Binding("Nodes.Count") { Converter = new Indent() });
            panel.AppendChild(indicator);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            grid.AppendChild(panel);
            var selected = new DataTrigger { Binding = new Binding("IsSelected"), Value = true };
            selected.Setters.Add(new Setter(Panel.BackgroundProperty, SystemColors.HighlightBrush, "panel"));
            Template = new ControlTemplate(typeof(XamDataTreeNodeControl)) { VisualTree = grid, Triggers = { selected } };
        }

        public XamDataTreeNode Node { get; private set; }

        internal void Attach(XamDataTreeNode node)
        {
            Node = node;
            node.Control = this;
            if (node.Tree.NodeStyle != null) Style = node.Tree.NodeStyle;
            Content = node;
            ContentTemplate = node.Tree.NodeTemplate;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Node.IsSelected = true;
        }

        /// <summary>A node's indentation by its level, and the indicator shown only for a node with children.</summary>
        private class Indent : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return targetType == typeof(Thickness) ? new Thickness(16 * (int)value, 0, 0, 0) : (object)((int)value > 0 ? Visibility.Visible : Visibility.Hidden);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { return value; }
        }
    }

    public class InitializeNodeEventArgs : EventArgs
    {
        public XamDataTreeNode Node { get; internal set; }
    }

    public class NodeExpansionChangedEventArgs : EventArgs
    {
        public XamDataTreeNode Node { get; internal set; }
    }

    public class NodeSelectionEventArgs : EventArgs
    {
        public ObservableCollection<XamDataTreeNode> CurrentSelectedNodes { get; internal set; }
    }
}

namespace Infragistics.Controls.Primitives
{
    public class ExpansionIndicator : ToggleButton
    {
    }
}

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>
    /// In this stub XamDataGrid derives from WPF's own DataGrid, while the library's XamDataGrid is
    /// a data presenter with its own fields, records and templates, so none of those are available
    /// here.
    /// </summary>
    public class XamDataGrid : DataGrid
    {
    }

    public class CellValuePresenter : ContentControl
    {
    }
}

namespace Infragistics.DragDrop
{
    public enum OperationType { DropNotAllowed, Copy, Move }

    public enum FindDropTargetMode { TopMostMatchedTarget, TopMostTarget }

    public class DragDropEventArgs : EventArgs
    {
        public UIElement DragSource { get; internal set; }
        public UIElement DropTarget { get; internal set; }
        public object Data { get; set; }
        public OperationType OperationType { get; set; }
    }

    public class DragDropStartEventArgs : DragDropEventArgs
    {
    }

    public class DragDropMoveEventArgs : DragDropEventArgs
    {
    }

    public class DropEventArgs : DragDropEventArgs
    {
    }

    /// <summary>
    /// DragChannels, DragTemplate and FindDropTargetMode are stored but never read in this stub:
    /// every drop target accepts every drag, no drag template is shown, and the target is the
    /// element WPF's DragDrop reports. In the library, channels decide which sources may drop on
    /// which targets.
    /// </summary>
    public class DragSource
    {
        public bool IsDraggable { get; set; }
        public DataTemplate DragTemplate { get; set; }
        public ObservableCollection<string> DragChannels { get; set; }
        public FindDropTargetMode FindDropTargetMode { get; set; }

        public event EventHandler<DragDropStartEventArgs> DragStart;
        public event EventHandler<DropEventArgs> Drop;
        public event EventHandler<DragDropMoveEventArgs> DragOver;
        public event EventHandler<DragDropEventArgs> DragLeave;

        internal void Raise(DragDropEventArgs e)
        {
            var handler = e is DragDropStartEventArgs ? (Delegate)DragStart : e is DropEventArgs ? (Delegate)Drop : e is DragDropMoveEventArgs ? (Delegate)DragOver : DragLeave;
            if (handler != null) handler.DynamicInvoke(this, e);
        }
    }

    public class DropTarget
    {
        public bool IsDropTarget { get; set; }
        /// <summary>
        /// DropChannels is never read in this stub; with IsDropTarget set, the element accepts a
        /// drag from any source, whatever its channels.
        /// </summary>
        public ObservableCollection<string> DropChannels { get; set; }
    }

    /// <summary>Joins elements to WPF's DragDrop: a drag started on a source element carries its DragSource and data.</summary>
    public static class DragDropManager
    {
        private static readonly DependencyProperty DragSourceProperty = DependencyProperty.RegisterAttached("DragSource", typeof(DragSource), typeof(DragDropManager));
        private static readonly DependencyProperty DropTargetProperty = DependencyProperty.RegisterAttached("DropTarget", typeof(DropTarget), typeof(DragDropManager));

        private class Drag
        {
            public DragSource Source;
            public UIElement Element;
            public object Data;
            public OperationType Operation;
        }

        public static void SetDragSource(DependencyObject element, DragSource source)
        {
            var e = (UIElement)element;
            if (e.GetValue(DragSourceProperty) == null)
            {
                Point start = new Point();
                e.PreviewMouseLeftButtonDown += (s, a) => start = a.GetPosition(e);
                e.PreviewMouseMove += (s, a) =>
                {
                    var drag = (DragSource)e.GetValue(DragSourceProperty);
                    var moved = a.GetPosition(e) - start;
                    if (a.LeftButton != MouseButtonState.Pressed || !drag.IsDraggable
                        || (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)) return;
                    var args = new DragDropStartEventArgs { DragSource = e };
                    drag.Raise(args);
                    System.Windows.DragDrop.DoDragDrop(e, new DataObject(typeof(Drag), new Drag { Source = drag, Element = e, Data = args.Data }), DragDropEffects.Copy | DragDropEffects.Move);
                };
            }

            e.SetValue(DragSourceProperty, source);
        }

        public static void SetDropTarget(DependencyObject element, DropTarget target)
        {
            var e = (UIElement)element;
            if (e.GetValue(DropTargetProperty) == null)
            {
                e.DragOver += (s, a) =>
                {
                    var drag = Start(e, a, new DragDropMoveEventArgs());
                    a.Effects = drag == null || drag.Operation == OperationType.DropNotAllowed ? DragDropEffects.None
                        : drag.Operation == OperationType.Move ? DragDropEffects.Move : DragDropEffects.Copy;
                };
                e.DragLeave += (s, a) => Start(e, a, new DragDropEventArgs());
                e.Drop += (s, a) => Start(e, a, new DropEventArgs());
            }

            e.SetValue(DropTargetProperty, target);
            e.AllowDrop = target.IsDropTarget;
        }

        private static Drag Start(UIElement target, DragEventArgs e, DragDropEventArgs args)
        {
            var drag = e.Data.GetData(typeof(Drag)) as Drag;
            if (drag == null) return null;
            args.DragSource = drag.Element;
            args.DropTarget = target;
            args.Data = drag.Data;
            args.OperationType = drag.Operation;
            drag.Source.Raise(args);
            drag.Operation = args.OperationType;
            e.Handled = true;
            return drag;
        }
    }
}
