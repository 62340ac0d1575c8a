/*
 * Reads the process command line at startup, takes a culture and a user name from its
 * slash-separated entries, and opens the password-change window with them. CheckCommandLineParams
 * fills the two fields, which Application_Startup hands to the window before showing it modally; a
 * rejected entry instead shows a message box and shuts the application down.
 */
using SWTOOLS;
using System;
using System.Windows;
namespace WpfApplication1
{
    /// <summary>
    /// Carries the user-facing text of a rejected command-line entry; it is returned, not thrown.
    /// </summary>
    public class CommandLineException : ApplicationException
    {

        public CommandLineException(string Message) : base(Message)
        {
        }

    }

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Starts from the registry lookup and is replaced only by a CULTURE entry that begins with
        /// de or en.
        /// </summary>
        private string cml_Culture = TalriTra.FTools.GetSpracheAusRegistry();
        /// <summary>
        /// Stays this placeholder when no USER entry is given, since only an explicit USER entry is
        /// checked below.
        /// </summary>
        private string cml_User = "GARNENO";

        private Exception CheckCommandLineParams()
        {
            string cmlParams = Environment.CommandLine;

            // alle unterschiedlichen Trennzeichen auf / setzen
            swtools.MoveEintrag(ref cmlParams, "/");
            char[] trennzeichen = { '/' };
            // The first piece holds the program path and matches neither prefix, so it is skipped.
            string[] spl = cmlParams.Split(trennzeichen);

            for (int pos = 0; pos < spl.Length; pos++)
            {
                string eintrag = spl[pos];
                string eintragUP = eintrag.Trim().ToUpper();
                if (eintragUP.StartsWith("CULTURE:"))
                {
                    // The value is cut from the upper-cased entry, e.g. CULTURE:DE-DE, hence the
                    // lower-case comparison below.
                    string Culture = swtools.GetEintrag(eintragUP, 0, ":", "/|,| ", false);
                    if (Culture != null && (Culture.ToLower().StartsWith("de") || Culture.ToLower().StartsWith("en")))
                        cml_Culture = Culture;
                    else
                        return new CommandLineException(string.Format("Die Kultur {0} wird nicht unterstützt", Culture));
                }
                if (eintragUP.StartsWith("USER:"))
                {
                    cml_User = swtools.GetEintrag(eintragUP, 0, ":", "/|,| ", false);

                    // Returning here stops the loop at the first refused entry.
                    if (cml_User == "GARNENO" || cml_User == "SYSDBA")
                    {
                        return new CommandLineException(string.Format("Der Benutzer {0} wird nicht unterstützt", cml_User));
                    }
                }
            }

            return null;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {

            Exception ret = CheckCommandLineParams();

            if (ret == null)
            {
                DB_Password.ChangePasswordWin win = new DB_Password.ChangePasswordWin();
                win.Cml_Culture = cml_Culture;
                win.Cml_User = cml_User;
                // Blocks until the window is closed.
                win.ShowDialog();
            }
            else
            {
                MessageBox.Show(ret.Message, "Ungültiger Startparameter", MessageBoxButton.OK);
                // No window was opened, so closing the last one never ends the application.
                Shutdown();
            }

        }
    }
}
