/*
 * Provides the plain WPF views of configuration pages and two small dialogs. Ansicht builds every
 * view: content above a right-aligned button row, forms bound to an object's properties, and deep
 * copies through XML. ConfigSeite swaps itself into a host panel in place of the panel's first
 * child and shows copies made by the derived page's Kopieren. On OK, Übernehmen writes those
 * copies into the configuration, which is then marked changed, and the earlier child is restored.
 * ListAuswahl picks one entry modally, the counter-reset window sends a reset to the device, and
 * WinAnzeige hosts a monitor in a window of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Serialization;
using DrameNo;
using GARNENO_Interfaces;
using SWCOM;

namespace EMPQ_Control
{
    /// <summary>
    /// UC is the first user control in the window's grid, or null when there is none.
    /// </summary>
    public delegate void WinClosingHandler(WinAnzeige W, UserControl UC);

    /// <summary>
    /// A window of its own for a monitor (Ctrl+click on its link): the monitor shows itself in
    /// GR_Main; WinClosing tells which monitor the window held.
    /// </summary>
    public class WinAnzeige : Window
    {
        public Grid GR_Main { get; } = new Grid();
        public event WinClosingHandler WinClosing;

        public WinAnzeige(object Aufrufer, string Title, double Width, double Height)
        {
            this.Title = Title;
            this.Width = Width;
            this.Height = Height;
            // Gives GR_Main a first child that is a Panel, as ConfigSeite.ShowControl expects of
            // its host; ShowControl takes it out and HideControl puts it back.
            GR_Main.Children.Add(new Grid());
            Content = GR_Main;
            // Raised from Closing, so the handler runs before the window is gone.
            Closing += (s, e) => WinClosing?.Invoke(this, GR_Main.Children.OfType<UserControl>().FirstOrDefault());
        }
    }

    /// <summary>
    /// Builds the plain views of the screens below: a column of elements with OK/Cancel buttons.
    /// </summary>
    internal static class Ansicht
    {
        public static Button Knopf(string Text, RoutedEventHandler Click)
        {
            Button B = new Button { Content = Text, MinWidth = 80, Margin = new Thickness(4) };
            B.Click += Click;
            return B;
        }

        public static DockPanel Seite(UIElement Inhalt, params Button[] Knöpfe)
        {
            DockPanel D = new DockPanel { Margin = new Thickness(4) };
            StackPanel Unten = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (Button B in Knöpfe)
                Unten.Children.Add(B);
            // The button row is docked to the bottom first. The content, added last, fills the
            // rest because a DockPanel fills with its last child by default.
            DockPanel.SetDock(Unten, Dock.Bottom);
            D.Children.Add(Unten);
            D.Children.Add(Inhalt);
            return D;
        }

        /// <summary>
        /// A field per public property of O (text box; check box for bool; list for enums).
        /// </summary>
        public static UIElement Formular(string Titel, object O)
        {
            StackPanel S = new StackPanel { DataContext = O };
            S.Children.Add(new TextBlock { Text = Titel, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 4, 0, 2) });
            // Only settable properties without XmlIgnore get a field, the same public state Kopie
            // carries over.
            foreach (var P in O.GetType().GetProperties().Where(P => P.CanWrite && !P.IsDefined(typeof(XmlIgnoreAttribute), true)))
            {
                FrameworkElement E;
                if (P.PropertyType == typeof(bool))
                    E = new CheckBox();
                else if (P.PropertyType.IsEnum)
                    E = new ComboBox { ItemsSource = Enum.GetValues(P.PropertyType) };
                else
                    E = new TextBox();
                // Each field binds to the property of that name on the DataContext set above.
                // These three WPF properties bind two-way by default, so edits go straight into O;
                // a text box writes back when it loses focus.
                E.SetBinding(E is CheckBox ? CheckBox.IsCheckedProperty : E is ComboBox ? ComboBox.SelectedItemProperty : TextBox.TextProperty, new Binding(P.Name));
                DockPanel Zeile = new DockPanel { Margin = new Thickness(0, 1, 0, 1) };
                Zeile.Children.Add(new Label { Content = P.Name, Width = 180 });
                Zeile.Children.Add(E);
                S.Children.Add(Zeile);
            }
            return S;
        }

        public static T Kopie<T>(T O)
        {
            // Uses the runtime type, so a subclass is copied as itself. Only what XmlSerializer
            // writes survives, and the type needs a public parameterless constructor.
            XmlSerializer X = new XmlSerializer(O.GetType());
            MemoryStream MS = new MemoryStream();
            X.Serialize(MS, O);
            // Rewinds the stream, since Serialize leaves it at the end.
            MS.Position = 0;
            return (T)X.Deserialize(MS);
        }
    }

    /// <summary>
    /// A configuration page: shows copies of its part of the configuration; OK writes them back
    /// and marks the configuration changed, Cancel drops them.
    /// </summary>
    public abstract class ConfigSeite : UserControl, IPartialConfigControl
    {
        protected EMPQ_SETTINGS Config;
        /// <summary>
        /// ContainerToGoBack is the host's former first child, which HideControl puts back.
        /// </summary>
        private Panel ParentContainer, ContainerToGoBack;

        public event UserControlClosedEventHandler UserControlClosed;
        public Gerät GR { get; set; }
        public bool ParameterGeändert { get; private set; }
        public bool IsConfigControl { get; private set; }
        public bool IsConfigControlActive { get; private set; }

        protected abstract UIElement Kopieren();
        protected abstract void Übernehmen();

        public UserControl ShowControl(Panel ParentContainer, bool IsConfigControl, DRAMENO_BASE Config_Base)
        {
            this.ParentContainer = ParentContainer;
            // IsConfigControl is always set true here; the argument only decides
            // IsConfigControlActive.
            this.IsConfigControl = true;
            IsConfigControlActive = IsConfigControl;
            Config = Config_Base as EMPQ_SETTINGS;
            // Taken before Clear. The host's first child must be a Panel: a host without children,
            // or with another kind of first child, makes this line throw.
            ContainerToGoBack = (Panel)ParentContainer.Children[0];
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(this);
            ParameterGeändert = false;
            // Kopieren runs after Config is set, because the copies are made from it. OK applies
            // the copies, marks the configuration changed and sets ParameterGeändert before
            // HideControl raises UserControlClosed, so handlers already see the flag. Cancel only
            // hides, leaving Config untouched.
            Content = Ansicht.Seite(new ScrollViewer { Content = Kopieren() },
                Ansicht.Knopf("OK", (s, e) => { Übernehmen(); Config.MarkChanged(); ParameterGeändert = true; HideControl(); }),
                Ansicht.Knopf("Abbrechen", (s, e) => HideControl()));
            return this;
        }

        public void HideControl()
        {
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(ContainerToGoBack);
            IsConfigControlActive = false;
            UserControlClosed?.Invoke(this);
        }
    }

    /// <summary>
    /// Page of the e-mail account and the SMS settings.
    /// </summary>
    public class ConfigEmailSms : ConfigSeite
    {
        private SMS_SETTINGS SMS;
        private EMAIL_SETTINGS EMail;

        public ConfigEmailSms(Gerät GR) { this.GR = GR; }

        protected override UIElement Kopieren()
        {
            StackPanel S = new StackPanel();
            // The copies are kept in fields so that Übernehmen hands exactly the edited objects to
            // Config.
            S.Children.Add(Ansicht.Formular("E-Mail", EMail = Ansicht.Kopie(Config.EMAIL_Settings)));
            S.Children.Add(Ansicht.Formular("SMS", SMS = Ansicht.Kopie(Config.SMS_Settings)));
            return S;
        }

        protected override void Übernehmen()
        {
            Config.EMAIL_Settings = EMail;
            Config.SMS_Settings = SMS;
        }
    }

    /// <summary>
    /// Page of the data recording: the data recordings (measuring point, time event, record type)
    /// and the measurement stores (name, description, size, age).
    /// </summary>
    public class ConfigMessung : ConfigSeite
    {
        private ObservableCollection<DATARECORDING> DRs;
        private ObservableCollection<MWS> MWSs;

        public SWCOM_Base SWC { get; set; }

        public ConfigMessung(Gerät GR, SWCOM_Base SWC) { this.GR = GR; this.SWC = SWC; }

        protected override UIElement Kopieren()
        {
            StackPanel S = new StackPanel();
            // Each entry is copied on its own, so edits, added rows and removed rows in the grids
            // touch only these collections until Übernehmen.
            S.Children.Add(new DataGrid { ItemsSource = DRs = new ObservableCollection<DATARECORDING>(Config.DataRecordingSettings.Select(Ansicht.Kopie)) });
            S.Children.Add(new DataGrid { ItemsSource = MWSs = new ObservableCollection<MWS>(Config.MWSSettings.Select(Ansicht.Kopie)) });
            return S;
        }

        protected override void Übernehmen()
        {
            Config.DataRecordingSettings = DRs.ToList();
            Config.MWSSettings = MWSs.ToList();
        }
    }

    /// <summary>
    /// Picks one entry of a list (the configuration backups on the server).
    /// </summary>
    public class ListAuswahl : Window
    {
        private readonly ListBox Liste = new ListBox { Height = 200 };

        public ListAuswahl(string Titel, string Beschriftung, string Info)
        {
            Title = Titel;
            Width = 400;
            SizeToContent = SizeToContent.Height;
            StackPanel S = new StackPanel();
            S.Children.Add(new Label { Content = Beschriftung });
            S.Children.Add(Liste);
            // An empty Info adds no text.
            if (Info != String.Empty)
                S.Children.Add(new TextBlock { Text = Info, TextWrapping = TextWrapping.Wrap });
            // OK sets DialogResult to whether an entry is selected. Setting it closes the window
            // either way, so OK without a selection ends like Cancel.
            Content = Ansicht.Seite(S, Ansicht.Knopf("OK", (s, e) => DialogResult = Liste.SelectedItem != null), Ansicht.Knopf("Abbrechen", (s, e) => DialogResult = false));
        }

        public bool ShowModal(IEnumerable Einträge, object Vorauswahl, out object Auswahl)
        {
            Liste.ItemsSource = Einträge;
            // A preselection not in Einträge leaves nothing selected.
            Liste.SelectedItem = Vorauswahl;
            Owner = Application.Current?.MainWindow;
            // A window closed without a button gives false.
            bool OK = ShowDialog().GetValueOrDefault();
            Auswahl = OK ? Liste.SelectedItem : null;
            return OK;
        }
    }

    /// <summary>
    /// Resets a work counter of the device (EMPQ_ReadWrite.Reset, data point 560, the counter's number).
    /// </summary>
    public class ArbeitszählerReset_Window : Window
    {
        public ArbeitszählerReset_Window(Gerät_PNET GR, SWCOM_Base SWC)
        {
            Title = GR.Name;
            Width = 350;
            SizeToContent = SizeToContent.Height;
            // Lists every Counter value through CounterEntry and preselects the first, so the
            // reset has a selection to read.
            ComboBox Zähler = new ComboBox { ItemsSource = Enum.GetValues(typeof(Counter)).Cast<Counter>().Select(C => new CounterEntry(C)).ToList(), SelectedIndex = 0 };
            TextBlock Status = new TextBlock();
            StackPanel S = new StackPanel();
            S.Children.Add(Zähler);
            S.Children.Add(Status);
            // Each click builds a new EMPQ_ReadWrite and passes the selected counter's enum value
            // as a byte; the text of the result goes into Status.
            Content = Ansicht.Seite(S,
                Ansicht.Knopf("Zurücksetzen", (s, e) => Status.Text = new EMPQ_ReadWrite(GR, SWC, null).Reset(ResetType.Workingcounter, (byte)((CounterEntry)Zähler.SelectedItem).Counter).ToString()),
                Ansicht.Knopf("Schließen", (s, e) => Close()));
        }
    }
}
