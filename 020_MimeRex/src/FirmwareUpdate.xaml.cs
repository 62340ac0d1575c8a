using System.Windows;
using System.Windows.Controls;


namespace MimeRex
{
    public partial class WinFirmwareUpdate : Window
    {
    }
}
