// Stand-in for Xceed.Wpf.Toolkit.CheckComboBox of the Xceed Extended WPF Toolkit: a drop-down (a button showing the
// selected items, separated by ",") whose list picks items one by one (multiple selection); every item picked or
// dropped raises ItemSelectionChanged; a selection that a new ItemsSource drops raises none.
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class CheckComboBox : ListBox
    {
        public static readonly RoutedEvent ItemSelectionChangedEvent = EventManager.RegisterRoutedEvent("ItemSelectionChanged", RoutingStrategy.Bubble,
            typeof(ItemSelectionChangedEventHandler), typeof(CheckComboBox));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CheckComboBox));

        private const string DropDownTemplate =
            "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='ListBox'>" +
            "<Grid><ToggleButton x:Name='Toggle' HorizontalContentAlignment='Left' Content='{Binding Text, RelativeSource={RelativeSource TemplatedParent}}'/>" +
            "<Popup x:Name='Pop' StaysOpen='False' IsOpen='{Binding IsChecked, ElementName=Toggle, Mode=TwoWay}'>" +
            "<Border Background='White' BorderBrush='Gray' BorderThickness='1' MinWidth='{Binding ActualWidth, ElementName=Toggle}'>" +
            "<ScrollViewer MaxHeight='400'><ItemsPresenter/></ScrollViewer></Border></Popup></Grid>" +
            "<ControlTemplate.Triggers><Trigger SourceName='Pop' Property='IsOpen' Value='True'>" +
            "<Setter TargetName='Toggle' Property='IsHitTestVisible' Value='False'/></Trigger></ControlTemplate.Triggers></ControlTemplate>";

        private bool itemsChanging;

        public CheckComboBox()
        {
            SelectionMode = SelectionMode.Multiple;
            Template = (ControlTemplate)XamlReader.Parse(DropDownTemplate);
        }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public event ItemSelectionChangedEventHandler ItemSelectionChanged
        {
            add { AddHandler(ItemSelectionChangedEvent, value); }
            remove { RemoveHandler(ItemSelectionChangedEvent, value); }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            itemsChanging = true;
            base.OnItemsChanged(e);
            itemsChanging = false;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // The comma is fixed here, while the Xceed control joins the items with its Delimiter
            // property, whose default is a comma.
            Text = string.Join(",", SelectedItems.Cast<object>());
            if (itemsChanging) return;
            foreach (object item in e.RemovedItems)
                RaiseEvent(new ItemSelectionChangedEventArgs(ItemSelectionChangedEvent, this, item, false));
            foreach (object item in e.AddedItems)
                RaiseEvent(new ItemSelectionChangedEventArgs(ItemSelectionChangedEvent, this, item, true));
        }
    }
}

namespace Xceed.Wpf.Toolkit.Primitives
{
    public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);

    public class ItemSelectionChangedEventArgs : RoutedEventArgs
    {
        public ItemSelectionChangedEventArgs(RoutedEvent routedEvent, object source, object item, bool isSelected)
            : base(routedEvent, source)
        {
            Item = item;
            IsSelected = isSelected;
        }

        public object Item { get; private set; }
        public bool IsSelected { get; private set; }
    }
}
