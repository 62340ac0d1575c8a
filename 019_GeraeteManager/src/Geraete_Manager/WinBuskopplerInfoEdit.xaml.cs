/*
 * Modal dialog that edits a Buskoppler in place: ShowModal copies name, type and connection string
 * into the controls, and bOK_Click writes the trimmed entries back, so the object changes only
 * when ShowModal returns true.
 */
using System;
using System.Windows;
using SWCOM;

namespace Geraete_Manager
{
    /// <summary>
    /// Edits a connection (bus coupler): its name, type and connection string; OK (with a name)
    /// takes them into it.
    /// </summary>
    public partial class WinBuskopplerInfoEdit : Window
    {
        private Buskoppler BK;

        public WinBuskopplerInfoEdit(Window Owner)
        {
            InitializeComponent();
            this.Owner = Owner;
            // The list holds the enum values themselves, which lets ShowModal select BK.Typ
            // directly and bOK_Click cast SelectedItem back.
            cbTyp.ItemsSource = Enum.GetValues(typeof(BuskopplerTyp));
        }

        public bool ShowModal(string Title, Buskoppler BK)
        {
            this.Title = Title;
            this.BK = BK;
            tbName.Text = BK.Name;
            cbTyp.SelectedItem = BK.Typ;
            tbVerbindung.Text = BK.VerbindungsStr;
            return ShowDialog() == true;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // A blank or whitespace-only name keeps the dialog open; the connection string may
            // stay empty.
            if (tbName.Text.Trim() == String.Empty)
            {
                tbName.Focus();
                return;
            }
            BK.Name = tbName.Text.Trim();
            BK.Typ = (BuskopplerTyp)cbTyp.SelectedItem;
            BK.VerbindungsStr = tbVerbindung.Text.Trim();
            DialogResult = true;
        }
    }
}
