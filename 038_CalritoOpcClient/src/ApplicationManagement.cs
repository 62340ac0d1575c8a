using System;
using System.IO;

namespace Calrito.Opc.Client
{
    public static class ApplicationManagement
    {
        /// <summary>The dock layout saved on close: Layout.xml in the user's application data, folder CalritoOpcClient.</summary>
        public static string FilePathLayout
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CalritoOpcClient");
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, "Layout.xml");
            }
        }
    }

    /// <summary>The help topic of the active view.</summary>
    public static class HelpProvider
    {
        public static string HelpKeyword { get; set; }
    }
}
