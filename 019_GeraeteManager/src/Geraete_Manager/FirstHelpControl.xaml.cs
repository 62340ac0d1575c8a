using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Geraete_Manager
{
    public enum HelpcontrolHyperlinkAction { AddConnection, AddDevice, FindDevices }

    public delegate void HyperlinkClickedEventHandler(HelpcontrolHyperlinkAction Action);

    /// <summary>
    /// The help panel shown for a data collector or a connection, with links to add a connection
    /// and to add or find devices; each link shown only when asked for.
    /// </summary>
    public partial class FirstHelpControl : UserControl
    {
        public event HyperlinkClickedEventHandler HyperlinkClicked;

        public FirstHelpControl(bool ShowAddConnection, bool ShowDeviceLinks)
        {
            InitializeComponent();
            tbAddConnection.Visibility = ShowAddConnection ? Visibility.Visible : Visibility.Collapsed;
            tbAddDevice.Visibility = tbFindDevices.Visibility = ShowDeviceLinks ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            HyperlinkClicked?.Invoke((HelpcontrolHyperlinkAction)((Hyperlink)sender).Tag);
        }
    }
}
