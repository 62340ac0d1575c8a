// Stand-in for Infralution.Localization.Wpf.CultureManager: the UI culture of the application. Setting it
// sets the UI culture of the calling thread and of threads started later, so resource lookups
// (ResourceManager.GetString) then answer in that language.
using System.Globalization;
using System.Threading;

namespace Infralution.Localization.Wpf
{
    public static class CultureManager
    {
        public static CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
            }
        }
    }
}
