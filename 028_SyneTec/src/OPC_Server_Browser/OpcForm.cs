/*
 * Builds a small list dialog in code. Select_OPC_Server asks the toolkit's server browser for
 * server URLs, fills an OpcForm with them, shows it modally and returns the chosen URL; it reads
 * lbServers after ShowDialog but before the using block disposes the form.
 */
using System;
using System.Windows.Forms;
using Calrito.OPCToolbox;
using Calrito.OPCToolbox.Client;

namespace OPC_Server_Browser
{
    /// <summary>
    /// Auswahl eines OPC-Servers aus den OPC-DA-Servern, die der Server-Browser des OPC-Toolkits auf diesem Rechner findet
    /// </summary>
    public class OpcForm : Form
    {
        private ListBox lbServers = new ListBox();

        public OpcForm(string[] ServerUrls)
        {
            Text = "OPC-Server auswählen";
            Width = 450;
            Height = 300;
            Button bOK = new Button() { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button bCancel = new Button() { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            lbServers.Dock = DockStyle.Fill;
            lbServers.Items.AddRange(ServerUrls);
            // Closes with OK only when an item is selected; a double-click on empty space leaves
            // the dialog open.
            lbServers.DoubleClick += (s, e) => { if (lbServers.SelectedItem != null) DialogResult = DialogResult.OK; };
            Controls.Add(lbServers);
            Controls.Add(bOK);
            Controls.Add(bCancel);
            AcceptButton = bOK;
            CancelButton = bCancel;
        }

        /// <summary>
        /// Zeigt die gefundenen OPC-Server zur Auswahl an
        /// </summary>
        /// <returns>URL des ausgewählten OPC-Servers, leer bei Abbruch</returns>
        public static string Select_OPC_Server()
        {
            string[] ServerUrls;
            // A failed browse counts as finding none: the dialog still opens, with an empty list.
            if (!ResultCode.SUCCEEDED(new ServerBrowser().Browse(out ServerUrls)))
                ServerUrls = new string[0];

            using (OpcForm aForm = new OpcForm(ServerUrls))
            {
                // OK with nothing selected also gives an empty string, the same as Cancel.
                if (aForm.ShowDialog() != DialogResult.OK || aForm.lbServers.SelectedItem == null)
                    return string.Empty;
                return (string)aForm.lbServers.SelectedItem;
            }
        }
    }
}
