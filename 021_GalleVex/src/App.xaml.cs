using System.Windows;

namespace GalleVex
{
    public partial class App : Application
    {
    }
}
