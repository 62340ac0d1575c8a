/*
 * Code-behind of the node picker window: it exposes DataContext as ViewModel and forwards tree
 * expansion and selection to a NodeIdPickerViewModel, which must be set as ViewModel before either
 * handler runs.
 */
using System.Windows;
using System.Windows.Controls;
using Calrito.Opc.Client.UIModel.MVVM;

namespace Calrito.Opc.Client.ConfigurationBrowse
{
    public partial class NodeIdPickerView : Window
    {
        public NodeIdPickerView()
        {
            InitializeComponent();
        }

        public object ViewModel
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Uses OriginalSource rather than sender, so the node comes from the TreeViewItem that was
        /// actually expanded.
        /// </summary>
        private void NodeExpanded(object sender, RoutedEventArgs e)
        {
            ((NodeIdPickerViewModel)ViewModel).Expand((ReferenceDescriptionNode)((TreeViewItem)e.OriginalSource).DataContext);
        }

        /// <summary>
        /// A selected item that is not a ReferenceDescriptionNode clears SelectedNode to null.
        /// </summary>
        private void NodeSelected(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((NodeIdPickerViewModel)ViewModel).SelectedNode = e.NewValue as ReferenceDescriptionNode;
        }
    }
}
