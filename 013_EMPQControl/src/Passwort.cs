using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using EMPQ_Control;
using GARNENO_Interfaces;
using MelsaLix;
using SWCOM;
using TalriTra;

namespace GARNENO_Passwort
{
    /// <summary>
    /// The device password: a password to check is written to a data point of the device, which
    /// then shows in another whether it was right (1); a new password is taken by the device only
    /// after the old one was checked right.
    /// </summary>
    internal static class Passwort
    {
        public static AuftragsStatus Auftrag(SWCOM_Base SWC, Gerät GR, ushort DP, AuftragsTyp Typ, string Text, out SysAuftrag_Data A)
        {
            A = new SysAuftrag_Data(new SysID(GR.BK.ID, GR.ID, DP), Typ, new TimeSpan(0, 0, 3));
            if (Text != null)
                A.wString(Text);
            float P;
            bool Fertig;
            do
            {
                SWC.DoAuftrag(A, out P, out Fertig);
                WpfApplication.DoEvents();
            }
            while (!Fertig);
            SWC.RemoveAuftrag(A.SysId, A.Typ);
            return A.Status;
        }

        /// <summary>
        /// Asks for the texts named in Felder; null when cancelled.
        /// </summary>
        public static string[] Fragen(string Titel, params string[] Felder)
        {
            Window W = new Window { Title = Titel, Width = 320, SizeToContent = SizeToContent.Height, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current?.MainWindow };
            StackPanel S = new StackPanel { Margin = new Thickness(8) };
            PasswordBox[] Boxen = new PasswordBox[Felder.Length];
            for (int i = 0; i < Felder.Length; i++)
            {
                S.Children.Add(new Label { Content = Felder[i] });
                S.Children.Add(Boxen[i] = new PasswordBox());
            }
            Button OK = new Button { Content = "OK", IsDefault = true, Margin = new Thickness(0, 8, 0, 0) };
            OK.Click += (s, e) => W.DialogResult = true;
            S.Children.Add(OK);
            W.Content = S;
            return W.ShowDialog().GetValueOrDefault() ? Array.ConvertAll(Boxen, B => B.Password) : null;
        }
    }

    public static class PasswordCheck
    {
        /// <summary>
        /// Checks a password of the device: Passwort when OhneDialog, else what the user types
        /// (asked again after a wrong one). DP_Passwort takes it, DP_Ergebnis tells if it is right.
        /// </summary>
        public static bool CheckPasswort(string Titel, string Passwort, SWCOM_Base SWC, Gerät GR, bool OhneDialog, ushort DP_Passwort, ushort DP_Ergebnis)
        {
            while (true)
            {
                if (!OhneDialog)
                {
                    string[] Eingabe = GARNENO_Passwort.Passwort.Fragen(Titel, "Passwort:");
                    if (Eingabe == null)
                        return false;
                    Passwort = Eingabe[0];
                }
                SysAuftrag_Data A;
                AuftragsStatus S = GARNENO_Passwort.Passwort.Auftrag(SWC, GR, DP_Passwort, AuftragsTyp.WriteVerify_Once, Passwort, out A);
                if (S == AuftragsStatus.Finished)
                    S = GARNENO_Passwort.Passwort.Auftrag(SWC, GR, DP_Ergebnis, AuftragsTyp.ReadOnce, null, out A);
                if (S == AuftragsStatus.Finished && A.rByte(0) == 1)
                    return true;
                if (OhneDialog)
                    return false;
                MessageBox.Show(S == AuftragsStatus.Finished ? "Das Passwort ist falsch." : String.Format("Fehler {0} beim Prüfen des Passworts.", S), Titel, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    public static class ChangePassword
    {
        /// <summary>
        /// Asks for the old and the new password (twice), checks the old one (DP_Alt) and writes
        /// the new one (DP_Neu); true when the device has taken it.
        /// </summary>
        public static bool PasswordChange(string Titel, SWCOM_Base SWC, Gerät GR, ushort DP_Neu, ushort DP_Alt)
        {
            string[] E = GARNENO_Passwort.Passwort.Fragen(Titel, "Altes Passwort:", "Neues Passwort:", "Neues Passwort wiederholen:");
            if (E == null)
                return false;
            if (E[1] != E[2])
            {
                MessageBox.Show("Die neuen Passwörter stimmen nicht überein.", Titel, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            SysAuftrag_Data A;
            AuftragsStatus S = GARNENO_Passwort.Passwort.Auftrag(SWC, GR, DP_Alt, AuftragsTyp.WriteVerify_Once, E[0], out A);
            if (S == AuftragsStatus.Finished)
                S = GARNENO_Passwort.Passwort.Auftrag(SWC, GR, DP_Neu, AuftragsTyp.WriteVerify_Once, E[1], out A);
            if (S != AuftragsStatus.Finished)
                MessageBox.Show(String.Format("Das Passwort wurde nicht geändert ({0}).", S), Titel, MessageBoxButton.OK, MessageBoxImage.Error);
            return S == AuftragsStatus.Finished;
        }
    }
}

namespace nsGeraeteInfoControl
{
    /// <summary>
    /// Name (editable), version and serial number of the device as the device tree holds them;
    /// while OnlineUpdateEnabled they are shown anew every 5 s.
    /// </summary>
    public class GeräteInfoControl : UserControl
    {
        private readonly Gerät GR;
        private readonly TextBox tbName = new TextBox { MinWidth = 200 };
        private readonly TextBlock tbInfo = new TextBlock { Margin = new Thickness(8, 0, 0, 0) };
        private readonly DispatcherTimer Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };

        public event StatusMessageRequestEventHandler StatusMessageRequest;

        public string Gerätename { get { return tbName.Text; } }
        public int Version { get { return GR.Version; } }
        public uint SerienNr { get { return GR.SerienNr; } }
        public bool OnlineUpdateEnabled { get { return Timer.IsEnabled; } set { Timer.IsEnabled = value; } }

        public GeräteInfoControl(Gerät GR, SWCOM_Base SWC)
        {
            this.GR = GR;
            StackPanel S = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(4) };
            S.Children.Add(tbName);
            S.Children.Add(tbInfo);
            Content = S;
            tbName.Text = GR.Name;
            Timer.Tick += (s, e) => UpdateGerätInfo();
            UpdateGerätInfo();
        }

        public void UpdateGerätInfo()
        {
            tbInfo.Text = String.Format("Version {0}, Seriennummer {1}", SWTOOLS.swtools.GetStrVersion(GR.Version), GR.SerienNr);
        }
    }
}
