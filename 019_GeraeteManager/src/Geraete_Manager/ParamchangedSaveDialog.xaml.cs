using System.Collections.ObjectModel;
using System.Windows;
using EMPQ_Control;
using GARNENO_Interfaces;

namespace Geraete_Manager
{
    public enum SaveStatus { Saved, NotSaved, ConfigControlActive }

    public class SaveStatusEntry
    {
        public SaveStatus Status { get; }

        public SaveStatusEntry(SaveStatus Status)
        {
            this.Status = Status;
        }

        public override string ToString()
        {
            return Status == SaveStatus.Saved ? "Gespeichert" : Status == SaveStatus.NotSaved ? "Nicht gespeichert" : "Wird noch bearbeitet";
        }
    }

    /// <summary>
    /// A device's configuration control and whether its configuration is saved.
    /// </summary>
    public class ConfigControlListEntry
    {
        public IConfigControl ConfigControl { get; }
        public SaveStatusEntry Status { get; }
        public string Gerät { get { return (ConfigControl as EMPQ_MainControl)?.Header; } }

        public ConfigControlListEntry(IConfigControl ConfigControl, SaveStatusEntry Status)
        {
            this.ConfigControl = ConfigControl;
            this.Status = Status;
        }
    }

    /// <summary>
    /// Asked on closing while device configurations are not saved: lists them; true (Beenden)
    /// lets the program close.
    /// </summary>
    public partial class ParamchangedSaveDialog : Window
    {
        public ParamchangedSaveDialog(ObservableCollection<ConfigControlListEntry> Liste)
        {
            InitializeComponent();
            DG.ItemsSource = Liste;
        }

        private void bBeenden_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
