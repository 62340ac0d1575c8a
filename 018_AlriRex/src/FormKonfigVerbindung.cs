/*
 * Edits a device connection string in a modal dialog. ShowKonfig parses the incoming
 * open-parameter string into a connection type and a ComParam, or falls back to the first type the
 * allowed devices permit, and loads them into the device and connection combos and the matching
 * settings tab. After OK it rebuilds the string from the controls. Choosing a device fills the
 * list of connection kinds, and choosing a connection kind switches the tab and copies the shared
 * ComParam into it. Input is checked while typing and again when OK closes the dialog, and a
 * failed check keeps the dialog open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CALSAVO;
using CalsaVo;
using SWTOOLS;
using System.Net;
using AlriRex.Properties;

namespace AlriRex
{
    internal partial class FormKonfigVerbindung : Form
    {

        /// <summary>
        /// Connection type shared by ShowKonfig and the load and save helpers. InitKonfigForm
        /// resets it to EM232_RS232, and parsing or DatenAusMaske overwrites it.
        /// </summary>
        private GARNENOConnectionType CT;
        /// <summary>
        /// Parameters that cbVerbindung_SelectedIndexChanged copies into whichever tab becomes
        /// visible. FillVerbindungsart changes its BkId when the device changes, so its value can
        /// differ from what was parsed.
        /// </summary>
        private ComParam CP;
        /// <summary>
        /// Set by tbIPAdresse_Validating when an address box holds bad text, and cleared by
        /// ResetErrorProvider or by a later valid entry. FormClosing refuses OK while it is true,
        /// even if CheckDaten would pass.
        /// </summary>
        private bool Eingabefehler = false;
        private bool OK_Pressed = false;
        /// <summary>
        /// Devices the caller allows. FillGerätetypen lists exactly these in cbGerät, and
        /// DatenInMaske refuses a connection type they do not permit.
        /// </summary>
        private Gerätetyp[] ErlaubteGeräte          = null;

        #region Properties
        /// <summary>
        /// Window caption, passed straight through to the form's Text.
        /// </summary>
        public string Header
        {
            get { return this.Text; }
            set { this.Text = value; }
        }
        #endregion
        #region Init

        public FormKonfigVerbindung()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Clears the selection first so that a type missing from cbGerät leaves nothing selected,
        /// and the connection list is then emptied through Gerätetyp.Undefined.
        /// </summary>
        private void SelectGeräteTyp(Gerätetyp gt)
        {
            cbGerät.SelectedIndex = -1;
            for (int i = 0; i < cbGerät.Items.Count; i++)
            {
                eGerät EG = (eGerät)cbGerät.Items[i];
                if (EG.Typ == gt)
                {
                    cbGerät.SelectedIndex = i;
                    break;
                }
            }
            if (cbGerät.SelectedIndex >= 0)
            {
                FillVerbindungsart(gt);
            }
            else
            {
                FillVerbindungsart(Gerätetyp.Undefined);
            }
        }

        /// <summary>
        /// Selects the cbVerbindung entry of the given kind, so the device's kinds must already be
        /// listed, which SelectGeräteTyp does. Resetting to -1 first means an absent kind leaves
        /// nothing chosen. The selected-index handler returns early for -1, so the visible tab then
        /// stays as it was.
        /// </summary>
        private void SelectVerbindungsart(Verbindungsart va)
        {
            cbVerbindung.SelectedIndex = -1;
            for (int i = 0; i < cbVerbindung.Items.Count; i++)
            {
                eVerbindung EV = (eVerbindung)cbVerbindung.Items[i];
                if (EV.Art == va)
                {
                    cbVerbindung.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Resets the shared connection state and refills the hardware lists. ShowKonfig calls it
        /// before any data is loaded, because DatenInTab finds stored ports, modems and dial-up
        /// names by IndexOf in these combos and would find nothing in empty lists. Modems and
        /// dial-up entries are read again on each call.
        /// </summary>
        private void InitKonfigForm()
        {
            this.CT = GARNENOConnectionType.EM232_RS232;
            this.CP = new ComParam();
            cbTAPIModemname.Items.Clear();
            cbTAPIModemname.Items.AddRange(Modem.GetModems().ToArray());
            cbRASVerbindung.Items.Clear();
            cbRASVerbindung.Items.AddRange(Modem.GetDFÜ_Verbindungen().ToArray());
            FillcbRS232ComPort();
            FillcbCOMSERVERComPort();
        }

        /// <summary>
        /// Asks the device at the Ethernet tab's address for its bus couplers. On success VW holds
        /// one BuskopplerInfo per record and true is returned. A failed connect, a failed request
        /// or an unreadable record shows an error box and returns false. Once the link has opened,
        /// finally closes it on every path.
        /// </summary>
        private bool ReadVerbindungswege(out List<BuskopplerInfo> VW)
        {
            // The meter gateway of the device answers on TCP port 8000.
            PQM_Com Link = new PQM_Com(tbEthernetIPAdresse.Text, 8000);
            VW = new List<BuskopplerInfo>();
            if (Link.Connect())
            {
                try
                {
                    Auftrag_EMIS Auftrag = new Auftrag_EMIS(258);
                    // .Result waits on the calling thread until the request finishes. The outcome
                    // is returned as an exception object, where NoError means success.
                    Exception Ret = Link.Do_Auftrag_Async(Auftrag).Result;
                    // Each record is 63 bytes, matching the offsets below: ID 1, name 40, type
                    // text 12, type number 2, version 2, serial 6. A 189-byte reply gives 3
                    // records; with 200 bytes, integer division also gives 3 and the 11 trailing
                    // bytes are ignored.
                    int Anzahl = Auftrag.ReceiveData.Length / 63;
                    if (Ret is NoError)
                    {
                        for (ushort eintrag = 0; eintrag < Anzahl; eintrag++)
                        {
                            // Record 2 starts at byte 126, so its name is read from 127, its type
                            // number from 179 and its serial from 183.
                            ushort pos = (ushort)(eintrag * 63);
                            try
                            {
                                BuskopplerInfo V = new BuskopplerInfo() {
                                    ID = Auftrag.rByte(pos),
                                    Name = Auftrag.rString((ushort)(pos + 1), 40, false),
                                    TypStr = Auftrag.rString((ushort)(pos + 41), 12, false),
                                    TypNr = Auftrag.rUInt16((ushort)(pos + 53)),
                                    Version = Auftrag.rUInt16((ushort)(pos + 55)),
                                    SerNr = Auftrag.rString((ushort)(pos + 57), 6, false) };
                                VW.Add(V);
                            }
                            catch (Exception ex)
                            {
                                // One bad record aborts the whole read. Records added before it
                                // stay in VW, but the caller ignores the list because false is
                                // returned.
                                MessageBox.Show(string.Format(Resources.FehlermeldungVerbindungswegeKonntenNichtGelesenWerden, ex), Resources.MsgBoxHeaderFehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                        }
                        return true;
                    }
                    else
                    {
                        // The request did not end with NoError; the shown message comes from the
                        // link's last exception, not from Ret.
                        MessageBox.Show(string.Format(Resources.FehlermeldungVerbindungswegeKonntenNichtGelesenWerden, Link.LastEx.Message), Resources.MsgBoxHeaderFehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                finally
                {
                    Link.Close();
                }
            }
            else
            {
                MessageBox.Show(string.Format(Resources.FehlermeldungVerbindungZumBuskopplerNichtZuÖffnen, Link.LastEx.Message), Resources.MsgBoxHeaderFehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        ///   Zeigt den Konfigurationsdialog an und parametriert das FormKonfigVerbindung mit aktuellen Parametern oder wertet die benutzereingaben bei Rückkehr aus
        /// </summary>
        public DialogResult ShowKonfig(Gerätetyp[] erlaubteGeräte, ref string openParam)
        {
            // Must be set before FillGerätetypen and DatenInMaske, which both read it.
            this.ErlaubteGeräte = erlaubteGeräte;
            this.InitKonfigForm();
            // An openParam that cannot be parsed falls back to the first connection type the
            // allowed devices permit. If none is permitted, the dialog is not shown and None is
            // returned.
            if (!ConnectionTools.GetConnectionParamsFromOpenParamStr(openParam, out CT, out CP))
            {
                if (!Init_CT_CP(erlaubteGeräte, out CT, ref CP))
                {
                    return DialogResult.None;
                }
                // An empty string is accepted silently as a new configuration. Only a non-empty
                // but unparsable string asks the user, and Cancel there aborts without showing the
                // dialog.
                if (openParam != string.Empty)
                {
                    if (MessageBox.Show(Resources.FehlermeldungInvalidOpenparam, Resources.FEHLER, MessageBoxButtons.OKCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.Cancel)
                    {
                        return DialogResult.Cancel;
                    }
                }
            }
            // cbGerät must be filled before DatenInMaske, because SelectGeräteTyp searches its
            // items.
            FillGerätetypen();
            // DatenInMaske returns false when the allowed devices do not permit the type or when
            // no settings tab matches the selection; the form is then not shown and None is
            // returned.
            if (DatenInMaske(CT, CP))
            {
                System.Windows.Forms.DialogResult Result = ShowDialog();
                if (Result == DialogResult.OK)
                {
                    // openParam is changed only on OK; a cancelled dialog leaves the caller's
                    // string as it was.
                    DatenAusMaske(out CT, ref CP);
                    openParam = ConnectionTools.GetOpenParamStrFromConnectionParams(CT, CP);
                }
                return Result;
            }
            else
            {
                return DialogResult.None;
            }
        }

        #endregion
        #region Test und Behandlung von Benutzereingaben

        /// <summary>
        /// Tries connection types in a fixed order: EM232 serial, EMG TCP, EMIS TCP, EMP serial,
        /// EML serial. It keeps the first one that the allowed devices permit with a fresh
        /// ComParam. If none matches, CT becomes NONE and false is returned.
        /// </summary>
        private bool Init_CT_CP(Gerätetyp[] erlaubteGeräte, out GARNENOConnectionType CT, ref ComParam CP)
        {
            CP = new ComParam();
            CT = GARNENOConnectionType.EM232_RS232;
            if (ConnectionTools.GARNENOConnectionTypeErlaubt(erlaubteGeräte, CT, CP))
            {
                return true;
            }

            CT = GARNENOConnectionType.EMG_TCP;
            if (ConnectionTools.GARNENOConnectionTypeErlaubt(erlaubteGeräte, CT, CP))
            {
                return true;
            }

            CT = GARNENOConnectionType.EMIS_TCP;
            if (ConnectionTools.GARNENOConnectionTypeErlaubt(erlaubteGeräte, CT, CP))
            {
                // When EMISBK is the only allowed device, the coupler ID starts at 0, which
                // DatenInMaske reads as EMISBK instead of EMIS.
                if ((erlaubteGeräte.Length == 1) && (erlaubteGeräte[0] == Gerätetyp.EMISBK))
                {
                    CP.BkId = 0;
                }
                return true;
            }

            CT = GARNENOConnectionType.EMP_RS232;
            if (ConnectionTools.GARNENOConnectionTypeErlaubt(erlaubteGeräte, CT, CP))
            {
                return true;
            }

            CT = GARNENOConnectionType.EML_RS232;
            if (ConnectionTools.GARNENOConnectionTypeErlaubt(erlaubteGeräte, CT, CP))
            {
                return true;
            }
            CT = GARNENOConnectionType.NONE;
            return false;
        }

        /// <summary>
        /// Copies CP into the controls of the tab that is currently selected, so the tab must be
        /// chosen first. It returns false for tpUNDEFINED or any tab not listed here.
        /// </summary>
        private bool DatenInTab(ComParam CP)
        {
            // Lowered to -1 before Value is set, because NumericUpDown rejects a Value below
            // Minimum and EMIS stores BkId as -1.
            nuEthernetBKID.Minimum = -1;
            nuRASBKID.Minimum = -1;
            if (tcVerbindungseinstellungen.SelectedTab == tpCOMSERVER)
            {
                this.tbCOMSERVERIPAdresse.Text = CP.IPAdr;
                // IndexOf gives -1 when the stored port is not one of the listed COM-server ports.
                // That clears the selection, and CheckCombobox then blocks OK until a port is
                // chosen.
                this.cbCOMSERVERComPort.SelectedIndex = this.cbCOMSERVERComPort.Items.IndexOf(CP.ComPort);
                return true;
            }
            else if (this.tcVerbindungseinstellungen.SelectedTab == this.tpETHER)
            {
                this.tbEthernetIPAdresse.Text = CP.IPAdr;
                this.nuEthernetBKID.Value = CP.BkId;
                // With a real coupler ID (0 up to the designer's Maximum of 16), the minimum is
                // raised to 0 so the spinner cannot be turned back to the EMIS value -1.
                if (CP.BkId >= 0)
                {
                    this.nuEthernetBKID.Minimum = 0;
                }
                return true;
            }
            else if (this.tcVerbindungseinstellungen.SelectedTab == this.tpRAS)
            {
                this.tbRASIPAdresse.Text = CP.IPAdr;
                this.nuRASBKID.Value = CP.BkId;
                if (CP.BkId >= 0)
                {
                    this.nuRASBKID.Minimum = 0;
                }
                // An unknown or empty stored dial-up name falls back to the first listed entry.
                // With no entries, the selection stays as it was.
                int i = this.cbRASVerbindung.Items.IndexOf(CP.ConnectionName);
                if (i >= 0)
                {
                    this.cbRASVerbindung.SelectedIndex = i;
                }
                else if (cbRASVerbindung.Items.Count > 0)
                {
                    this.cbRASVerbindung.SelectedIndex = 0;
                }
                return true;
            }
            else if (this.tcVerbindungseinstellungen.SelectedTab == this.tpRS232)
            {
                this.cbRS232ComPort.SelectedIndex = this.cbRS232ComPort.Items.IndexOf(CP.ComPort);
                return true;
            }
            else if (this.tcVerbindungseinstellungen.SelectedTab == this.tpTAPI)
            {
                // Same fallback for the modem: the first listed modem is used when the stored name
                // is not found.
                int i = this.cbTAPIModemname.Items.IndexOf(CP.ModemName);
                if (i >= 0)
                {
                    this.cbTAPIModemname.SelectedIndex = i;
                }
                else if (cbTAPIModemname.Items.Count > 0)
                {
                    this.cbTAPIModemname.SelectedIndex = 0;
                }
                this.tbTAPITelNr.Text = CP.TelNr;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the selected tab's controls into CP and leaves its other fields untouched, so the
        /// result depends on what CP held before. It returns false for a tab not listed here.
        /// </summary>
        private bool DatenVonTab(ref ComParam CP)
        {
            if (this.tcVerbindungseinstellungen.SelectedTab == this.tpCOMSERVER)
            {
                CP.IPAdr = this.tbCOMSERVERIPAdresse.Text;
                CP.ComPort = (COMPort)cbCOMSERVERComPort.SelectedItem;
                return true;
            }
            if (this.tcVerbindungseinstellungen.SelectedTab == this.tpETHER)
            {
                CP.IPAdr = this.tbEthernetIPAdresse.Text;
                // The bus coupler ID is written only for EMIS (always -1) and EMISBK (taken from the
                // spinner); other device types leave it at the ComParam default.
                if (((eGerät)cbGerät.SelectedItem).Typ == Gerätetyp.EMIS)
                {
                    CP.BkId = -1;
                }
                else if (((eGerät)cbGerät.SelectedItem).Typ == Gerätetyp.EMISBK)
                {
                    CP.BkId = (sbyte)nuEthernetBKID.Value;
                }
                return true;
            }
            else if (this.tcVerbindungseinstellungen.SelectedTab == this.tpRAS)
            {
                CP.IPAdr = this.tbRASIPAdresse.Text;
                if (((eGerät)cbGerät.SelectedItem).Typ == Gerätetyp.EMIS)
                {
                    CP.BkId = -1;
                }
                else if (((eGerät)cbGerät.SelectedItem).Typ == Gerätetyp.EMISBK)
                {
                    CP.BkId = (sbyte)nuRASBKID.Value;
                }
                // The dial-up name comes from the selected entry of the list filled in
                // InitKonfigForm, not from free text.
                CP.ConnectionName = ((string)this.cbRASVerbindung.SelectedItem);
                return true;
            }
            else if (this.tcVerbindungseinstellungen.SelectedTab == this.tpRS232)
            {
                CP.ComPort = (COMPort)cbRS232ComPort.SelectedItem;
                return true;
            }
            else if (this.tcVerbindungseinstellungen.SelectedTab == this.tpTAPI)
            {
                CP.ModemName = (string)this.cbTAPIModemname.SelectedItem;
                CP.TelNr = this.tbTAPITelNr.Text;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses the box as an IP address and, on success, writes the parsed form back into the
        /// box and clears its error mark. A parse exception's message becomes the error text and
        /// false is returned. PlatformNotSupportedException counts as success and leaves the text
        /// unchanged.
        /// </summary>
        private bool CheckIPAdr(TextBox tb)
        {
            try
            {
                IPAddress IPAdr = IPAddress.Parse(tb.Text);
                tb.Text = IPAdr.ToString();
                this.errorProvider1.SetError(tb, string.Empty);
            }
            catch (PlatformNotSupportedException)
            {
                this.errorProvider1.SetError(tb, string.Empty);
                return true;
            }
            catch (Exception e)
            {
                this.errorProvider1.SetError(tb, e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A combo passes only when an item is selected. Its error mark stays until the next check
        /// of that combo clears it.
        /// </summary>
        private bool CheckCombobox(ComboBox cb)
        {
            if (cb.SelectedItem == null)
            {
                this.errorProvider1.SetError(cb, Resources.FehlermeldungNichtsAusgewählt);
                return false;
            }
            this.errorProvider1.SetError(cb, string.Empty);
            return true;
        }

        /// <summary>
        /// Only blank text fails, so "   " is rejected while any other text passes. The key filter
        /// limits which characters can be typed.
        /// </summary>
        private bool CheckTelNr(TextBox tb)
        {
            if (tb.Text.Trim() == string.Empty)
            {
                this.errorProvider1.SetError(tb, Resources.FehlermeldungInvalidTelNr);
                return false;
            }
            this.errorProvider1.SetError(tb, string.Empty);
            return true;
        }

        /// <summary>
        /// Called from FormClosing on OK, it checks only the visible tab's fields; hidden tabs are
        /// not looked at. RS232 always passes, and tpUNDEFINED or any other tab fails, which keeps
        /// the dialog open.
        /// </summary>
        private bool CheckDaten()
        {
            if (this.tcVerbindungseinstellungen.SelectedTab == this.tpCOMSERVER)
            {
                // && short-circuits, so the port combo is checked and marked only after the
                // address is valid.
                return this.CheckIPAdr(this.tbCOMSERVERIPAdresse) && this.CheckCombobox(this.cbCOMSERVERComPort);
            }
            if (this.tcVerbindungseinstellungen.SelectedTab == this.tpETHER)
            {
                // The Ethernet tab checks only the address; the coupler ID is bounded by the
                // spinner's range.
                return this.CheckIPAdr(this.tbEthernetIPAdresse);
            }
            if (this.tcVerbindungseinstellungen.SelectedTab == this.tpRAS)
            {
                if (!this.CheckIPAdr(this.tbRASIPAdresse))
                {
                    return false;
                }
                if (!this.CheckCombobox(this.cbRASVerbindung))
                {
                    return false;
                }
                return true;
            }
            if (this.tcVerbindungseinstellungen.SelectedTab == this.tpRS232)
            {
                return true;
            }
            if (this.tcVerbindungseinstellungen.SelectedTab == this.tpTAPI)
            {
                if (!this.CheckCombobox(this.cbTAPIModemname))
                {
                    return false;
                }
                if (!this.CheckTelNr(this.tbTAPITelNr))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects the device and connection kind that CT stands for. Through the combo handlers
        /// this switches to the matching tab, which is then filled from CP. It returns false and
        /// leaves the controls untouched when the allowed devices do not permit CT with CP.
        /// </summary>
        private bool DatenInMaske(GARNENOConnectionType CT, ComParam CP)
        {
            if (!ConnectionTools.GARNENOConnectionTypeErlaubt(this.ErlaubteGeräte, CT, CP))
            {
                return false;
            }
            switch (CT)
            {
                case GARNENOConnectionType.NONE:
                    // With nothing parsed, a single allowed device is preselected. Otherwise the
                    // device selection is cleared and the connection list emptied.
                    if (cbGerät.Items.Count == 1)
                    {
                        cbGerät.SelectedIndex = 0;
                    }
                    else
                    {
                        SelectGeräteTyp(Gerätetyp.Undefined);
                    }
                    break;

                case GARNENOConnectionType.EMG_TCP:
                    SelectGeräteTyp(Gerätetyp.EMG);
                    SelectVerbindungsart(Verbindungsart.Ethernet);
                    // EMG offers only Ethernet, so the RAS coupler panel is hidden.
                    pRASBKID.Visible = false;
                    break;

                // The sign of BkId decides the device type: negative means EMIS, otherwise EMISBK.
                // This mirrors DatenVonTab and FillVerbindungsart, which store -1 for EMIS.
                case GARNENOConnectionType.EMIS_TCP:
                    if (CP.BkId < 0)
                    {
                        SelectGeräteTyp(Gerätetyp.EMIS);
                    }
                    else
                    {
                        SelectGeräteTyp(Gerätetyp.EMISBK);
                    }
                    SelectVerbindungsart(Verbindungsart.Ethernet);
                    break;

                case GARNENOConnectionType.EMIS_RAS:
                    if (CP.BkId < 0)
                    {
                        SelectGeräteTyp(Gerätetyp.EMIS);
                    }
                    else
                    {
                        SelectGeräteTyp(Gerätetyp.EMISBK);
                    }
                    SelectVerbindungsart(Verbindungsart.RAS);
                    break;

                case GARNENOConnectionType.EM232_RS232:
                    SelectGeräteTyp(Gerätetyp.EM232);
                    SelectVerbindungsart(Verbindungsart.Serial);
                    break;

                case GARNENOConnectionType.EM232_MODEM:
                    SelectGeräteTyp(Gerätetyp.EM232);
                    SelectVerbindungsart(Verbindungsart.TAPI);
                    break;

                case GARNENOConnectionType.EM232_WTCOMSRV:
                    SelectGeräteTyp(Gerätetyp.EM232);
                    SelectVerbindungsart(Verbindungsart.COM);
                    break;

                case GARNENOConnectionType.EMP_RS232:
                    SelectGeräteTyp(Gerätetyp.EMPEMT);
                    SelectVerbindungsart(Verbindungsart.Serial);
                    break;

                case GARNENOConnectionType.EMP_MODEM:
                    SelectGeräteTyp(Gerätetyp.EMPEMT);
                    SelectVerbindungsart(Verbindungsart.TAPI);
                    break;

                case GARNENOConnectionType.EMP_WTCOMSRV:
                    SelectGeräteTyp(Gerätetyp.EMPEMT);
                    SelectVerbindungsart(Verbindungsart.COM);
                    break;

                case GARNENOConnectionType.EML_RS232:
                    SelectGeräteTyp(Gerätetyp.EML);
                    SelectVerbindungsart(Verbindungsart.Serial);
                    break;

                case GARNENOConnectionType.EML_MODEM:
                    SelectGeräteTyp(Gerätetyp.EML);
                    SelectVerbindungsart(Verbindungsart.TAPI);
                    break;

                case GARNENOConnectionType.EML_WTCOMSRV:
                    SelectGeräteTyp(Gerätetyp.EML);
                    SelectVerbindungsart(Verbindungsart.COM);
                    break;

                // A type without its own case leaves no device selected and the connection list
                // empty.
                default:
                    SelectGeräteTyp(Gerätetyp.Undefined);
                    break;

            }
            // The tab filled here is whichever one the selection handlers above switched to.
            return DatenInTab(CP);
        }

        /// <summary>
        /// Maps the chosen device and connection kind to a connection type, then reads the visible
        /// tab into a new ComParam. Example: EML with TAPI gives EML_MODEM. EMISBK with RAS gives
        /// EMIS_RAS, the same type as EMIS, and only BkId tells the two apart. Returns false, with
        /// CT left at EM232_RS232, when no device is chosen or the pair has no mapping here.
        /// </summary>
        private bool DatenAusMaske(out GARNENOConnectionType CT, ref ComParam CP)
        {
            eGerät G = (eGerät)cbGerät.SelectedItem;
            eVerbindung V = (eVerbindung)cbVerbindung.SelectedItem;
            CT = GARNENOConnectionType.EM232_RS232;
            // CP is replaced, so fields that belong to other tabs go back to ComParam defaults
            // instead of keeping their loaded values.
            CP = new ComParam();
            if (G == null)
            {
                return false;
            }
            switch (G.Typ)
            {
                case Gerätetyp.Undefined:
                    return false;

                case Gerätetyp.EMPEMT:
                    switch (V.Art)
                    {
                        case Verbindungsart.TAPI:
                            CT = GARNENOConnectionType.EMP_MODEM;
                            break;
                        case Verbindungsart.COM:
                            CT = GARNENOConnectionType.EMP_WTCOMSRV;
                            break;
                        case Verbindungsart.Serial:
                            CT = GARNENOConnectionType.EMP_RS232;
                            break;
                        default:
                            return false;
                    }
                    break;

                case Gerätetyp.EML:
                    switch (V.Art)
                    {
                        case Verbindungsart.TAPI:
                            CT = GARNENOConnectionType.EML_MODEM;
                            break;
                        case Verbindungsart.COM:
                            CT = GARNENOConnectionType.EML_WTCOMSRV;
                            break;
                        case Verbindungsart.Serial:
                            CT = GARNENOConnectionType.EML_RS232;
                            break;
                        default:
                            return false;
                    }
                    break;

                case Gerätetyp.EM232:
                    switch (V.Art)
                    {
                        case Verbindungsart.TAPI:
                            CT = GARNENOConnectionType.EM232_MODEM;
                            break;
                        case Verbindungsart.COM:
                            CT = GARNENOConnectionType.EM232_WTCOMSRV;
                            break;
                        case Verbindungsart.Serial:
                            CT = GARNENOConnectionType.EM232_RS232;
                            break;
                        default:
                            return false;
                    }
                    break;

                case Gerätetyp.EMIS:
                    switch (V.Art)
                    {
                        case Verbindungsart.RAS:
                            CT = GARNENOConnectionType.EMIS_RAS;
                            break;
                        case Verbindungsart.Ethernet:
                            CT = GARNENOConnectionType.EMIS_TCP;
                            break;
                    }
                    break;

                case Gerätetyp.EMISBK:
                    switch (V.Art)
                    {
                        case Verbindungsart.RAS:
                            CT = GARNENOConnectionType.EMIS_RAS;
                            break;
                        case Verbindungsart.Ethernet:
                            CT = GARNENOConnectionType.EMIS_TCP;
                            break;
                    }
                    break;

                // EMG has only Ethernet, so the connection kind is not examined.
                case Gerätetyp.EMG:
                    CT = GARNENOConnectionType.EMG_TCP;
                    break;

                default:
                    return false;
            }
            return DatenVonTab(ref CP);
        }

        #endregion
        #region Init

        private void FormKonfigVerbindung_Load(object sender, EventArgs e)
        {

        }
        #endregion

        private void bOK_Click(object sender, EventArgs e)
        {
            OK_Pressed = true;
        }

        /// <summary>
        /// Lists the allowed devices in array order, one eGerät per element, so a repeated device
        /// appears twice.
        /// </summary>
        private void FillGerätetypen()
        {
            this.cbGerät.Items.Clear();
            foreach (Gerätetyp gt in ErlaubteGeräte)
            {
                this.cbGerät.Items.Add(new eGerät(gt));
            }
        }

        /// <summary>
        /// Changing the device type also adjusts CP.BkId: EMIS forces -1 and EMISBK raises a negative
        /// ID to 0. This happens before index 0 is selected, whose change handler loads CP into the
        /// tab.
        /// </summary>
        private void FillVerbindungsart(Gerätetyp GT)
        {
            this.cbVerbindung.Items.Clear();
            switch (GT)
            {
                // Undefined and any type without a case return before anything is selected. That
                // leaves the connection list empty and the tab unchanged.
                default:
                    return;
                case Gerätetyp.Undefined:
                    return;
                case Gerätetyp.EMPEMT:
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.Serial));
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.TAPI));
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.COM));
                    break;

                case Gerätetyp.EML:
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.Serial));
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.TAPI));
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.COM));
                    break;

                case Gerätetyp.EM232:
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.Serial));
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.TAPI));
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.COM));
                    break;

                case Gerätetyp.EMIS:
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.Ethernet));
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.RAS));
                    CP.BkId = -1;
                    break;

                case Gerätetyp.EMISBK:
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.Ethernet));
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.RAS));
                    if (CP.BkId < 0)
                    {
                        CP.BkId = 0;
                    }
                    break;

                case Gerätetyp.EMG:
                    this.cbVerbindung.Items.Add(new eVerbindung(Verbindungsart.Ethernet));
                    break;
            }
            // Selecting index 0 runs cbVerbindung_SelectedIndexChanged, which shows the first
            // kind's tab and loads CP. For EM232, EML and EMPEMT, that first kind is serial.
            cbVerbindung.SelectedIndex = 0;
        }

        /// <summary>
        /// Every member of COMPort is offered for a direct serial line, in enum order.
        /// </summary>
        private void FillcbRS232ComPort()
        {
            this.cbRS232ComPort.Items.Clear();
            foreach (COMPort CP in (COMPort[])Enum.GetValues(typeof(COMPort)))
            {
                this.cbRS232ComPort.Items.Add(CP);
            }
        }

        private void FillcbCOMSERVERComPort()
        {
            this.cbCOMSERVERComPort.Items.Clear();
            // The loop steps through the numeric enum values from Com1 to Com4, so the COM server
            // is offered only that range.
            for (COMPort CP = COMPort.Com1; CP <= COMPort.Com4; CP++)
            {
                this.cbCOMSERVERComPort.Items.Add(CP);
            }
        }
        /// <summary>
        /// Each time the dialog appears the coupler list is hidden again, so a list read for an
        /// earlier address is not shown. The read button is enabled only when the Ethernet address
        /// passes swtools.IsValidIPAddr.
        /// </summary>
        private void FormKonfigVerbindung_Shown(object sender, EventArgs e)
        {
            lBuskopplerListe.Visible = false;
            cbBuskopplerListe.Visible = false;
            bReadBuskopplerListe.Enabled = SWTOOLS.swtools.IsValidIPAddr(tbEthernetIPAdresse.Text);
        }

        private void cbVerbindung_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new connection kind clears the address error marks and the input-error flag before
            // the tab changes.
            this.ResetErrorProvider();
            if (this.cbVerbindung.SelectedIndex < 0)
            {
                return;
            }
            // The device is needed to decide whether the bus coupler ID panel applies, because
            // only EMISBK uses an ID on Ethernet and RAS.
            eVerbindung V = (eVerbindung)(this.cbVerbindung.Items[this.cbVerbindung.SelectedIndex]);
            eGerät G = (eGerät)cbGerät.SelectedItem;
            if (V == null)
            {
                return;
            }
            // The tab must be switched before DatenInTab runs, because DatenInTab fills whichever
            // tab is selected. The coupler panels are shown only for EMISBK; EMIS keeps BkId at -1
            // and hides them.
            switch (V.Art)
            {
                case Verbindungsart.undefined:
                    this.tcVerbindungseinstellungen.SelectedTab = this.tpUNDEFINED;
                    break;
                case Verbindungsart.Ethernet:
                    pEthernetBKID.Visible = G.Typ == Gerätetyp.EMISBK;
                    this.tcVerbindungseinstellungen.SelectedTab = this.tpETHER;
                    break;
                case Verbindungsart.RAS:
                    pRASBKID.Visible = G.Typ == Gerätetyp.EMISBK;
                    this.tcVerbindungseinstellungen.SelectedTab = this.tpRAS;
                    break;
                case Verbindungsart.TAPI:
                    this.tcVerbindungseinstellungen.SelectedTab = this.tpTAPI;
                    break;
                case Verbindungsart.COM:
                    this.tcVerbindungseinstellungen.SelectedTab = this.tpCOMSERVER;
                    break;
                case Verbindungsart.Serial:
                    this.tcVerbindungseinstellungen.SelectedTab = this.tpRS232;
                    break;
                default:
                    this.tcVerbindungseinstellungen.SelectedTab = this.tpUNDEFINED;
                    break;
            }
            // Every change of connection kind reloads the tab from CP. Text typed into a tab is
            // replaced when that kind is chosen again, because this CP field is written only after
            // OK.
            this.DatenInTab(this.CP);
        }
        /// <summary>
        /// Clears the input-error flag and the marks of the Ethernet and RAS address boxes only.
        /// Marks on the COM-server address, on combos and on the phone number stay until their own
        /// next check.
        /// </summary>
        private void ResetErrorProvider()
        {
            Eingabefehler = false;
            errorProvider1.SetError(this.tbEthernetIPAdresse, "");
            errorProvider1.SetError(this.tbRASIPAdresse, "");
        }

        private void cbGerät_SelectedIndexChanged(object sender, EventArgs e)
        {
            ResetErrorProvider();
            // Refilling the connection list selects its first kind, which switches the tab. OK is
            // enabled once a device has been chosen.
            eGerät g = (eGerät)(this.cbGerät.Items[this.cbGerät.SelectedIndex]);
            FillVerbindungsart(g.Typ);
            this.bOK.Enabled = true;
        }

        private void InitTab()
        {
            if (this.tcVerbindungseinstellungen.SelectedTab == this.tpCOMSERVER)
            {
                this.tbCOMSERVERIPAdresse.Text = "";
                this.cbCOMSERVERComPort.SelectedIndex = this.cbCOMSERVERComPort.Items.IndexOf(COMPort.Com1);
                return;
            }
            if (this.tcVerbindungseinstellungen.SelectedTab == this.tpETHER)
            {
                this.tbEthernetIPAdresse.Text = "";
                return;
            }
            if (this.tcVerbindungseinstellungen.SelectedTab == this.tpRAS)
            {
                this.tbRASIPAdresse.Text = "";
                if (cbRASVerbindung.Items.Count > 0)
                {
                    this.cbRASVerbindung.SelectedIndex = 0;
                }
                return;
            }
            if (this.tcVerbindungseinstellungen.SelectedTab == this.tpRS232)
            {
                this.cbRS232ComPort.SelectedIndex = this.cbRS232ComPort.Items.IndexOf(COMPort.Com1);
                return;
            }
            if (this.tcVerbindungseinstellungen.SelectedTab == this.tpTAPI)
            {
                if (this.cbTAPIModemname.Items.Count > 0)
                {
                    this.cbTAPIModemname.SelectedIndex = 0;
                }
                this.tbTAPITelNr.Text = "";
                return;
            }
        }
        #region Eingabeprüfung
        /// <summary>
        /// Shared Validating handler of the three address boxes. The text must split into exactly
        /// four parts at dots before it is parsed, so "10.1" (two parts) is rejected at once. A
        /// valid address is written back in parsed form. e.Cancel is never set, so focus can leave
        /// a bad box; FormClosing then blocks OK through Eingabefehler.
        /// </summary>
        private void tbIPAdresse_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            string[] s = tb.Text.Split('.');
            if (s.Length != 4)
            {
                errorProvider1.SetError((TextBox)sender, AlriRex.Properties.Resources.FehlermeldungInvalidIPAddress);
                Eingabefehler = true;
                return;
            }
            try
            {
                IPAddress ip = IPAddress.Parse(tb.Text);
                tb.Text = ip.ToString();
                errorProvider1.SetError(tb, "");
                Eingabefehler = false;
            }
            catch (System.PlatformNotSupportedException)
            {
                errorProvider1.SetError(tb, "");
                Eingabefehler = false;
            }
            catch (Exception)
            {
                errorProvider1.SetError((TextBox)sender, AlriRex.Properties.Resources.FehlermeldungInvalidIPAddress);
                Eingabefehler = true;
            }
        }
        #endregion
        #region Click-Handler
        private void bAbbruch_Click(object sender, EventArgs e)
        {

        }
        #endregion
        #region Eingabebehandlung
        private void tbEthernetIPAdresse_Validated(object sender, EventArgs e)
        {
        }

        private void tcVerbindungseinstellungen_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Checks run only when the close came from bOK; Cancel closes without checks. bOK has set
        /// DialogResult OK by now (Mono raises FormClosing before bOK_Click), and a cancelled close
        /// sets it back to None, so a later Cancel after a rejected OK is not checked.
        /// </summary>
        private void FormKonfigVerbindung_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                OK_Pressed = false;
                // Eingabefehler is tested first, so a bad address from the last validation blocks
                // OK without CheckDaten running.
                if (Eingabefehler || !CheckDaten())
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Key filter shared by the address boxes. A comma is turned into a dot, so typing
        /// "192,168" yields "192.168". Digits, dots and backspace pass, and every other key is
        /// swallowed by setting Handled.
        /// </summary>
        private void tbIPAdresse_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ',')
            {
                e.KeyChar = '.';
            }

            if ((e.KeyChar < '0') || (e.KeyChar > '9'))
            {
                if ((e.KeyChar != '.') && (e.KeyChar != (char)Keys.Back))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Key filter for the phone number. A dot is turned into a comma; digits, comma, '*', '#'
        /// and backspace pass, and every other key is swallowed.
        /// </summary>
        private void tbTAPITelNr_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '.')
            {
                e.KeyChar = ',';
            }

            if ((e.KeyChar < '0') || (e.KeyChar > '9'))
            {
                if ((e.KeyChar != ',') && (e.KeyChar != '*') && (e.KeyChar != '#') && (e.KeyChar != (char)Keys.Back))
                {
                    e.Handled = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Entering either selector clears stale address errors before a new choice is made.
        /// </summary>
        private void cbGerät_Enter(object sender, EventArgs e)
        {
            ResetErrorProvider();
        }

        private void cbVerbindung_Enter(object sender, EventArgs e)
        {
            ResetErrorProvider();
        }

        /// <summary>
        /// Keeps the coupler list in step with the spinner while the list is shown and not empty.
        /// The list's change handler is detached meanwhile, because it would write the ID back into
        /// the spinner and start the exchange again. An ID with no matching coupler clears the
        /// list's selection.
        /// </summary>
        private void nuEthernetBKID_ValueChanged(object sender, EventArgs e)
        {
            if (cbBuskopplerListe.Items.Count > 0 && cbBuskopplerListe.Visible)
            {
                cbBuskopplerListe.SelectedIndexChanged -= cbBuskopplerListe_SelectedIndexChanged;
                cbBuskopplerListe.SelectedItem = GetBusKoppler((byte)nuEthernetBKID.Value);
                cbBuskopplerListe.SelectedIndexChanged += cbBuskopplerListe_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// Linear search by ID: the first matching entry wins, and null means no coupler has that
        /// ID.
        /// </summary>
        private BuskopplerInfo GetBusKoppler(byte ID)
        {
            foreach (BuskopplerInfo vw in cbBuskopplerListe.Items)
            {
                if (vw.ID == ID)
                    return vw;
            }
            return null;
        }

        /// <summary>
        /// On success the list is replaced and the entry matching the spinner's ID is selected. If
        /// there is none, the first entry of the sorted list is selected, and its change handler
        /// copies that ID into the spinner. On failure the list and its label are hidden. The
        /// request blocks the UI thread, so the wait cursor is shown until it returns.
        /// </summary>
        private void bReadBuskopplerListe_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            List<BuskopplerInfo> L;
            if (ReadVerbindungswege(out L))
            {
                cbBuskopplerListe.Items.Clear();
                cbBuskopplerListe.Items.AddRange(L.ToArray());
                if (cbBuskopplerListe.Items.Count > 0)
                {
                    cbBuskopplerListe.SelectedItem = GetBusKoppler((byte)nuEthernetBKID.Value);
                    if (cbBuskopplerListe.SelectedItem == null)
                    {
                        cbBuskopplerListe.SelectedIndex = 0;
                    }
                }
                cbBuskopplerListe.Visible = true;
                lBuskopplerListe.Visible = true;
            }
            else
            {
                cbBuskopplerListe.Visible = false;
                lBuskopplerListe.Visible = false;
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Choosing a coupler copies its ID into the spinner. That raises
        /// nuEthernetBKID_ValueChanged, which reselects the same entry while this handler is
        /// detached.
        /// </summary>
        private void cbBuskopplerListe_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbBuskopplerListe.SelectedItem != null)
            {
                nuEthernetBKID.Value = ((BuskopplerInfo)cbBuskopplerListe.SelectedItem).ID;
            }
        }

        /// <summary>
        /// The read button follows the address text on every change, using the same validity test
        /// as when the dialog is shown.
        /// </summary>
        private void tbEthernetIPAdresse_TextChanged(object sender, EventArgs e)
        {
            this.bReadBuskopplerListe.Enabled = SWTOOLS.swtools.IsValidIPAddr(tbEthernetIPAdresse.Text);
        }
    }
}
