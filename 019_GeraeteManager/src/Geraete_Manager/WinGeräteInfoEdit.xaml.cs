/*
 * Edits a Gerät_PNET in one modal dialog used both to add and to update a device. ShowModal fills
 * the text boxes from the device and returns true only after bOK_Click has parsed every field and
 * written it back. In update mode the ID box is disabled, so the ID written back is the one shown.
 */
using System;
using System.Windows;
using SWCOM;

namespace Geraete_Manager
{
    public enum DeviceEditMode { Add, Update }

    /// <summary>
    /// Edits a PNET device: OK takes the entries into it; its ID only when it is added, and only an
    /// ID no device of its data collector has.
    /// </summary>
    public partial class WinGeräteInfoEdit : Window
    {
        private Gerät_PNET GR;
        private DeviceEditMode Mode;

        public WinGeräteInfoEdit(Window Owner, SWCOM_Base SWC)
        {
            InitializeComponent();
            this.Owner = Owner;
        }

        public bool ShowModal(string Title, Gerät_PNET GR, DeviceEditMode Mode)
        {
            this.Title = Title;
            this.GR = GR;
            this.Mode = Mode;
            tbID.Text = GR.ID.ToString();
            tbID.IsEnabled = Mode == DeviceEditMode.Add;
            tbName.Text = GR.Name;
            tbTypNr.Text = GR.TypNr.ToString();
            tbBusAdr.Text = GR.BusAdr.ToString();
            tbSerNr.Text = GR.SerienNr.ToString();
            tbBereich.Text = GR.Bereich;
            tbStandort.Text = GR.Standort;
            return ShowDialog() == true;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            ushort ID, TypNr;
            byte BusAdr;
            uint SerNr;
            // Every number must parse into its field's type or the whole entry is refused: ID and
            // TypNr 0 to 65535, BusAdr 0 to 255, SerNr 0 to 4294967295; a bus address of 256 or
            // any negative number fails. Bereich and Standort are taken as typed, even empty.
            if (!ushort.TryParse(tbID.Text, out ID) || !ushort.TryParse(tbTypNr.Text, out TypNr) || !byte.TryParse(tbBusAdr.Text, out BusAdr)
                || !uint.TryParse(tbSerNr.Text, out SerNr) || tbName.Text.Trim() == String.Empty
                || (Mode == DeviceEditMode.Add && GR.BK.DS.GRidInUse(ID)))
            {
                MessageBox.Show(WinGeraeteInfoEditRes.MsgEingabeUngültig, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Nothing is written until all checks pass, so a refused entry leaves the device
            // unchanged.
            GR.ID = ID;
            GR.Name = tbName.Text.Trim();
            GR.TypNr = TypNr;
            GR.BusAdr = BusAdr;
            GR.SerienNr = SerNr;
            GR.Bereich = tbBereich.Text.Trim();
            GR.Standort = tbStandort.Text.Trim();
            DialogResult = true;
        }
    }
}
