/*
 * A WPF user control for editing the TCP and RS485 interface settings of an EMPQ_SETTINGS
 * configuration, working on private copies rather than on the configuration itself. ShowControl
 * puts the control in place of the parent panel's first child. It then removes old bindings,
 * copies every settings object and binds the controls to those copies. The per-protocol bindings
 * follow whichever RS485 protocol is selected. Every edit sets ParameterGeändert, which together
 * with the IP field validation decides whether OK is enabled and whether cancel asks for
 * confirmation. OK writes the copies back into Config, and both OK and cancel end in HideControl,
 * which restores the previous panel and raises UserControlClosed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using GARNENO_Interfaces;
using DrameNo;
using SWTOOLS;
using TalriTra;
using MelsaLix;
using SWCOM;

namespace EMPQ_Control
{
    /// <summary>
    /// Interaction logic for ConfigInterfaces.xaml
    /// </summary>
    public partial class ConfigInterfaces : System.Windows.Controls.UserControl, IPartialConfigControl
    {
        /// <summary>
        /// Static, so a single command object is shared by every instance of the control.
        /// </summary>
        public static RoutedCommand OK_Zurück = new RoutedCommand();
        public static RoutedCommand Abbruch_Zurück = new RoutedCommand();

        /// <summary>
        /// Working copies filled by GetCopiesOfParams. Edits go only to these objects, and they
        /// reach Config only when AcceptChangedParams assigns them there.
        /// </summary>
        private TCP_SETTINGS tCP_Settings;
        private RS485_BASE rS485_Settings;
        private RS485_PNET rS485_Pnet_Settings;
        private RS485_MODBUS rS485_Modbus_Settings;
        private RS485_EM232 rS485_Em232_Settings;
        private RS485_MODEM rS485_Modem_Settings;
        /// <summary>
        /// Unlike the settings fields, this object is not copied: SetBinding binds the caller's
        /// object itself, and AcceptChangedParams never writes it anywhere.
        /// </summary>
        private Jumpers Jumpers;

        /// <summary>
        /// While true, cbPNETMaxMaster_SelectionChanged returns at once. SetBinding sets it during
        /// the refill of the lists so that filling them neither rebuilds the master-number list a
        /// second time nor marks the parameters as changed.
        /// </summary>
        private bool No_cbMaxMaster_SelectionChange;

        /// <summary>
        /// GetCopiesOfParams assigns through this setter and then copies into the backing field by
        /// ref, because a property cannot be passed as a ref argument; both refer to the same
        /// storage.
        /// </summary>
        public TCP_SETTINGS TCP_Settings
        {
            get { return this.tCP_Settings; }
            set { this.tCP_Settings = value; }
        }
        /// <summary>
        /// Copy of the active protocol's settings. SetBinding binds cbRS485_Protokoll's selection
        /// to it, so choosing another entry in that list replaces this value.
        /// </summary>
        public RS485_BASE RS485_Settings
        {
            get { return this.rS485_Settings; }
            set { this.rS485_Settings = value; }
        }
        public RS485_PNET RS485_Pnet_Settings
        {
            get { return this.rS485_Pnet_Settings; }
            set { this.rS485_Pnet_Settings = value; }
        }
        public RS485_MODBUS RS485_Modbus_Settings
        {
            get { return this.rS485_Modbus_Settings; }
            set { this.rS485_Modbus_Settings = value; }
        }
        public RS485_EM232 RS485_Em232_Settings
        {
            get { return this.rS485_Em232_Settings; }
            set { this.rS485_Em232_Settings = value; }
        }
        public RS485_MODEM RS485_Modem_Settings
        {
            get { return this.rS485_Modem_Settings; }
            set { this.rS485_Modem_Settings = value; }
        }
        public System.Windows.Controls.Panel ParentContainer { get; set; }
        public System.Windows.Controls.Panel ContainerToGoBack { get; set; }
        public Gerät GR { get; set; }
        
        /// <summary>
        /// Jumpers stays null when only this constructor is used, and SetBinding binds the jumper
        /// check boxes to whatever that field holds.
        /// </summary>
        public ConfigInterfaces()
            : base()
        {
            InitializeComponent();
        }
        public ConfigInterfaces(Gerät_PNET GR, Jumpers Jumpers)
            : this()
        {
            this.GR = GR;
            this.Jumpers = Jumpers;
        }
        /// <summary>
        /// Writes the message and colours the text and the bar in one brush: red for ERROR, lime
        /// for INFO, and light gray for WARNING and for any other mode.
        /// </summary>
        private void SetStatus(string Msg, AnzeigeMode Mode, int Level)
        {
            Brush HColor;

            StatusText.Text = Msg;
            switch (Mode)
            {
                case AnzeigeMode.ERROR:
                    HColor = System.Windows.Media.Brushes.Red;
                    break;
                case AnzeigeMode.WARNING:
                    HColor = System.Windows.Media.Brushes.LightGray;
                    break;
                case AnzeigeMode.INFO:
                    HColor = System.Windows.Media.Brushes.Lime;
                    break;
                default:
                    HColor = System.Windows.Media.Brushes.LightGray;
                    break;

            }
            StatusText.Background = HColor;
            Statusbar.Background = HColor;
            MelsaLix.WpfApplication.DoEvents();
        }

        /// <summary>
        /// Creates a new instance of the same concrete protocol class and copies the values into it
        /// through the base type. Any other type yields null, and so does a null argument, because
        /// every "is" test is false for null.
        /// </summary>
        private RS485_BASE GetCopyOf_RS485Settings(RS485_BASE RS485)
        {
            if (RS485 is RS485_PNET)
            {
                RS485_BASE HElement = new RS485_PNET();
                CopyableObject.CopyObject<RS485_BASE>(RS485, ref HElement);
                return HElement;
            }
            if (RS485 is RS485_MODBUS)
            {
                RS485_BASE HElement = new RS485_MODBUS();
                CopyableObject.CopyObject<RS485_BASE>(RS485, ref HElement);
                return HElement;
            }
            if (RS485 is RS485_EM232)
            {
                RS485_BASE HElement = new RS485_EM232();
                CopyableObject.CopyObject<RS485_BASE>(RS485, ref HElement);
                return HElement;
            }
            if (RS485 is RS485_MODEM)
            {
                RS485_BASE HElement = new RS485_MODEM();
                CopyableObject.CopyObject<RS485_BASE>(RS485, ref HElement);
                return HElement;
            }
            return null;
        }
        private void GetCopiesOfParams()
        {
        // Erzeuge Kopien aller aktuellen Parameter
            // TCP-Settings
            TCP_Settings = new TCP_SETTINGS();
            // The ref target is the field that the setter just filled, so the copy lands in the
            // new object rather than in Config's.
            CopyableObject.CopyObject<TCP_SETTINGS>(Config.TCP_Settings, ref tCP_Settings);
        // RS485-Settings
            Type HType = Config.RS485_Settings.GetType();
            // CreateInstance with no arguments runs the public parameterless constructor of the
            // runtime type. The copy therefore keeps Config's concrete protocol class, e.g. a new
            // RS485_MODBUS when Config holds one.
            RS485_Settings = (RS485_BASE)HType.InvokeMember(null, System.Reflection.BindingFlags.CreateInstance, null, null, null);
            CopyableObject.CopyObject<RS485_BASE>(Config.RS485_Settings, ref rS485_Settings);
        // RS485-Settings PNET
            RS485_Pnet_Settings = new RS485_PNET();
            CopyableObject.CopyObject<RS485_PNET>(Config.RS485_Pnet_Settings, ref rS485_Pnet_Settings);
        // RS485-Settings Modbus
            RS485_Modbus_Settings = new RS485_MODBUS();
            CopyableObject.CopyObject<RS485_MODBUS>(Config.RS485_Modbus_Settings, ref rS485_Modbus_Settings);
        // RS485-Settings EM232
            RS485_Em232_Settings = new RS485_EM232();
            CopyableObject.CopyObject<RS485_EM232>(Config.RS485_Em232_Settings, ref rS485_Em232_Settings);
        // RS485-Settings Modem
            RS485_Modem_Settings = new RS485_MODEM();
            CopyableObject.CopyObject<RS485_MODEM>(Config.RS485_Modem_Settings, ref rS485_Modem_Settings);
            // The per-protocol copy that matches the active protocol is then overwritten from the
            // active settings. For example, with Config.RS485_Settings being RS485_MODBUS,
            // rS485_Modbus_Settings ends up with the active values and not with
            // Config.RS485_Modbus_Settings. It stays a separate object from RS485_Settings.
            if (RS485_Settings is RS485_PNET)
                CopyableObject.CopyObject<RS485_PNET>(RS485_Settings, ref rS485_Pnet_Settings);
            else if (RS485_Settings is RS485_MODBUS)
                CopyableObject.CopyObject<RS485_MODBUS>(RS485_Settings, ref rS485_Modbus_Settings);
            else if (RS485_Settings is RS485_EM232)
                CopyableObject.CopyObject<RS485_EM232>(RS485_Settings, ref rS485_Em232_Settings);
            else if (RS485_Settings is RS485_MODEM)
                CopyableObject.CopyObject<RS485_MODEM>(RS485_Settings, ref rS485_Modem_Settings);
        }
        /// <summary>
        /// Hands the copy objects themselves to Config. The active RS485 setting is chosen by the
        /// type of the selected list entry, so Config.RS485_Settings and the matching per-protocol
        /// property end up as the same object. With no matching selection, Config keeps its
        /// previous active setting. MarkChanged runs after all assignments.
        /// </summary>
        private void AcceptChangedParams()
        {
            Config.RS485_Pnet_Settings = rS485_Pnet_Settings;
            Config.RS485_Modbus_Settings = rS485_Modbus_Settings;
            Config.RS485_Em232_Settings = rS485_Em232_Settings;
            Config.RS485_Modem_Settings = rS485_Modem_Settings;
            if (cbRS485_Protokoll.SelectedItem is RS485_PNET)
                Config.RS485_Settings = rS485_Pnet_Settings;
            else if (cbRS485_Protokoll.SelectedItem is RS485_MODBUS)
                Config.RS485_Settings = rS485_Modbus_Settings;
            else if (cbRS485_Protokoll.SelectedItem is RS485_EM232)
                Config.RS485_Settings = rS485_Em232_Settings;
            else if (cbRS485_Protokoll.SelectedItem is RS485_MODEM)
                Config.RS485_Settings = rS485_Modem_Settings;
            Config.TCP_Settings = tCP_Settings;
            Config.MarkChanged();
        }
        #region OK/Zurück - Button ist gedrückt
        /// <summary>
        /// Applies the copies and only then leaves the control, so Config is updated before
        /// UserControlClosed is raised.
        /// </summary>
        private void cbOK_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AcceptChangedParams();
            HideControl();
        }
        private void cbOK_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Validation runs on every CanExecute query, which also repaints the IP fields in or
            // out of error style. OK is enabled only when no field fails and something was edited.
            e.CanExecute = (FindControlsWithError().Count == 0) && ParameterGeändert;
        }
        #endregion
        #region Abbruch/Zurück - Button ist gedrückt
        /// <summary>
        /// Nothing is written back, so the copies are simply dropped. A confirmation is asked only
        /// after edits, and Cancel is the default button of that prompt.
        /// </summary>
        private void cbAbbruch_Zurück_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Rückgabe ohne OK
            if ((ParameterGeändert == false) ||
                (MessageBox.Show(ConfigInterfaces_Res.MsgAbbruchConfirmation, ConfigInterfaces_Res.MsgHeaderWarning,
                                 MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                                 MessageBoxResult.Cancel) == MessageBoxResult.OK))
            {
                HideControl();
            }
        }
        private void cbAbbruch_Zurück_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Leaving without saving is always possible.
            e.CanExecute = true;
        }
        #endregion
        #region verschiedene private Routinen
        /// <summary>
        /// Shows the tab for the runtime type of RS485_Settings and binds that tab's controls to
        /// the matching per-protocol copy, not to RS485_Settings. The EM232 tab gets no bindings.
        /// Any other type changes neither the tab nor the bindings.
        /// </summary>
        private void SetRS485ConfigTabsAndBinding()
        {
            if (RS485_Settings is RS485_PNET)
            {
                tcRS485_Settings.SelectedItem = tiRS485_PNET;

                FWTools.BindCheckBox(cbIsPnetGateway, RS485_Pnet_Settings, "IsPNetGateway");
                FWTools.BindComboBox(cbPNETMaxMaster, RS485_Pnet_Settings, "MaxMaster", "BusAdr", null);
                FWTools.BindComboBox(cbPNETMasterNo, RS485_Pnet_Settings, "BusAddr", "BusAdr", null);
                return;
            }

            if (RS485_Settings is RS485_MODBUS)
            {
                tcRS485_Settings.SelectedItem = tiRS485_MODBUS;

                FWTools.BindComboBox(cbModbusBaudrate, RS485_Modbus_Settings, "Baudrate", null);
                FWTools.BindComboBox(cbModbusAdr, RS485_Modbus_Settings, "BusAddr", "BusAdr", null);
                return;
            }
            if (RS485_Settings is RS485_EM232)
            {
                tcRS485_Settings.SelectedItem = tiRS485_EM232;
                return;
            }
            if (RS485_Settings is RS485_MODEM)
            {
                tcRS485_Settings.SelectedItem = tiRS485_MODEM;

                FWTools.BindTextBox(tbModemInitStr, RS485_Modem_Settings, "InitStr", null);
                return;
            }
        }
        /// <summary>
        /// The list holds the active setting plus the PNET copy when the active protocol is not
        /// PNET, so it has one or two entries, sorted by their Name property. For example, an
        /// active MODBUS setting gives the MODBUS copy and the PNET copy.
        /// </summary>
        private void FillcbRS485_Protokoll()
        {
            cbRS485_Protokoll.Items.Clear();
            cbRS485_Protokoll.Items.Add(RS485_Settings);

            if (!(RS485_Settings is RS485_PNET))
                cbRS485_Protokoll.Items.Add(rS485_Pnet_Settings);
            cbRS485_Protokoll.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }
        /// <summary>
        /// Offers 1 to 12 masters. Index 7 preselects the entry for 8 until a binding sets another
        /// value.
        /// </summary>
        private void FillCbPNETMaxMaster()
        {
            cbPNETMaxMaster.Items.Clear();
            for (byte i = 1; i <= 12; i++)
            {
                cbPNETMaxMaster.Items.Add(new BusAdrEntry(i));
            }
            cbPNETMaxMaster.SelectedIndex = 7;
        }
        /// <summary>
        /// The current selection is captured before the list is cleared, because Clear drops it.
        /// </summary>
        private void FillCbPNETMasterNr()
        {
            BusAdrEntry HAdr = cbPNETMasterNo.SelectedItem as BusAdrEntry;
            
            if (cbIsPnetGateway.IsChecked == true)
            {
                // Gateway mode lists addresses 1 to the chosen maximum and keeps the old position
                // if it still fits. For example, with a maximum of 8, index 3 stays on address 4,
                // while index 10 falls back to index 0 (address 1). This reads
                // cbPNETMaxMaster.SelectedItem and needs it to be non-null. That list tops out at
                // 12, so the byte counter cannot wrap.
                int HIndex = cbPNETMasterNo.SelectedIndex;
                if (HIndex < 0)
                    HIndex = 0;
                cbPNETMasterNo.Items.Clear();
                for (byte i = 1; i <= ((BusAdrEntry)cbPNETMaxMaster.SelectedItem).BusAdr; i++)
                {
                    cbPNETMasterNo.Items.Add(new BusAdrEntry(i));
                }
                if (HIndex < cbPNETMasterNo.Items.Count)
                    cbPNETMasterNo.SelectedIndex = HIndex;
                else
                    cbPNETMasterNo.SelectedIndex = 0;
            }
            else
            {
                // Without the gateway option, addresses 9 to 124 are offered (116 entries). The
                // old entry is reselected only if it lies in that range. Whether the assignment
                // selects anything depends on how BusAdrEntry compares, and if nothing ends up
                // selected the first entry, address 9, is taken.
                cbPNETMasterNo.Items.Clear();
                #pragma warning disable 1717
                for (byte i = 9; i <= 124; i++)
                {
                    cbPNETMasterNo.Items.Add(new BusAdrEntry(i));
                    if (HAdr != null)
                        if (HAdr.BusAdr >= 9)
                            if (HAdr.BusAdr <= 124)
                                cbPNETMasterNo.SelectedItem = HAdr;
                    if (cbPNETMasterNo.SelectedItem == null)
                        cbPNETMasterNo.SelectedIndex = 0;
                }
                #pragma warning restore 1717
            }

        }
        /// <summary>
        /// Modbus addresses 1 to 250, with address 1 preselected. The byte counter stops at 251,
        /// well below its limit.
        /// </summary>
        private void FillcbModbusAdr()
        {
            cbModbusAdr.Items.Clear();

            for (byte i = 1; i <= 250; i++)
            {
                cbModbusAdr.Items.Add(new BusAdrEntry(i));
            }
            cbModbusAdr.SelectedIndex = 0;
        }
        /// <summary>
        /// Fixed baud rates stored as boxed uint values. Index 2 preselects 9600.
        /// </summary>
        private void FillCBModbusBaudrate()
        {
            cbModbusBaudrate.Items.Clear();
            cbModbusBaudrate.Items.Add((uint)2400);
        	cbModbusBaudrate.Items.Add((uint)4800);
        	cbModbusBaudrate.Items.Add((uint)9600);
        	cbModbusBaudrate.Items.Add((uint)19200);
        	cbModbusBaudrate.Items.Add((uint)38400);
        	cbModbusBaudrate.Items.Add((uint)57600);
        	cbModbusBaudrate.Items.Add((uint)76800);
        	cbModbusBaudrate.Items.Add((uint)115200);
            cbModbusBaudrate.SelectedIndex = 2;		
        }
        /// <summary>
        /// Ignored during SetBinding's refill and when nothing is selected (index -1, e.g. after
        /// the list was cleared). Otherwise a new maximum rebuilds the master-number list, since in
        /// gateway mode its range depends on it.
        /// </summary>
        private void cbPNETMaxMaster_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (No_cbMaxMaster_SelectionChange)
                return;

            if (cbPNETMaxMaster.SelectedIndex < 0)
                return;

            FillCbPNETMasterNr();
            ParameterGeändert = true;
        }
        /// <summary>
        /// Moves tabs and protocol bindings to the newly selected protocol.
        /// </summary>
        private void cbRS485_Protokoll_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetRS485ConfigTabsAndBinding();
            ParameterGeändert = true;
        }
        #endregion

        #region IConfigControl - Members

        public event UserControlClosedEventHandler UserControlClosed;
        public EMPQ_SETTINGS Config { get; set; }
        /// <summary>
        /// The parameter IsConfigControl only sets IsConfigControlActive; the property of the same
        /// name is always set to true. Children[0] must exist and be a Panel, or the lookup or the
        /// cast throws. If Config_Base is not an EMPQ_SETTINGS, Config is null and
        /// GetCopiesOfParams fails on it.
        /// </summary>
        public UserControl ShowControl(
                        Panel ParentContainer, 
                        bool IsConfigControl, 
                        DRAMENO_BASE Config_Base)
        {
            this.ParentContainer = ParentContainer;
            
            this.IsConfigControl = true;
            Config = Config_Base as EMPQ_SETTINGS;
            
            ContainerToGoBack = (Panel)ParentContainer.Children[0];
            if (IsConfigControl)
                IsConfigControlActive = true;
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(this);
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            // The steps run in a fixed order. Old bindings go first, so controls stop writing into
            // the previous copies. New copies are made before they are bound. The change flag is
            // reset last, because filling and binding fire the change handlers.
            RemoveBindings();
            // Kopien der Parameter anfertigen
            GetCopiesOfParams();
            SetBinding();
            ParameterGeändert = false;
            return this;
        }
        /// <summary>
        /// Undoes the bindings of an earlier ShowControl call, so the control can be shown again
        /// with fresh copies.
        /// </summary>
        private void RemoveBindings()
        {
            FWTools.Remove_ComboxSelectedItemBinding(cbRS485_Protokoll);
            FWTools.Remove_TextBoxBinding(tbIPAddr);
            FWTools.Remove_TextBoxBinding(tbName);
            FWTools.Remove_CheckBoxBinding(cbDHCP);
            FWTools.Remove_CheckBoxBinding(cbJumpersUserDefined);
            FWTools.Remove_CheckBoxBinding(cbJumpersFixAddr);
            FWTools.Remove_CheckBoxBinding(cbJumpersFixDHCP);
            FWTools.Remove_TextBoxBinding(tbSubnetMask);
            FWTools.Remove_TextBoxBinding(tbGateway);
            FWTools.Remove_TextBoxBinding(tbDNS1);
            FWTools.Remove_TextBoxBinding(tbDNS2);

            // PNET-Settings
            FWTools.Remove_ComboxSelectedValueBinding(cbPNETMasterNo);
            FWTools.Remove_ComboxSelectedValueBinding(cbPNETMaxMaster);
            // MODBUS-Settings
            FWTools.Remove_ComboxSelectedValueBinding(cbModbusAdr);
            FWTools.Remove_ComboxSelectedItemBinding(cbModbusBaudrate);
            // MODEM-Settings
            FWTools.Remove_TextBoxBinding(tbModemInitStr);
        }
        /// <summary>
        /// The item lists are filled before the bindings are made, so the bound values have entries
        /// to select.
        /// </summary>
        private void SetBinding()
        {
            No_cbMaxMaster_SelectionChange = true;
            FillcbRS485_Protokoll();
            // PNET-Settings DataSource
            FillCbPNETMaxMaster();
            FillCbPNETMasterNr();

            // Modbus-Settings DataSource
            FillCBModbusBaudrate();
            FillcbModbusAdr();

            FWTools.BindComboBox(cbRS485_Protokoll, this, "RS485_Settings", null);
            FWTools.BindTextBox(tbIPAddr, TCP_Settings, "IPAddr", null);
            FWTools.BindTextBox(tbName, TCP_Settings, "Name", null);
            FWTools.BindCheckBox(cbJumpersUserDefined, Jumpers, "IsUserDefined");
            FWTools.BindCheckBox(cbJumpersFixAddr, Jumpers, "IsFixDefault");
            FWTools.BindCheckBox(cbJumpersFixDHCP, Jumpers, "IsFixDHCP");
            FWTools.BindCheckBox(cbDHCP, TCP_Settings, "DHCP");
            FWTools.BindTextBox(tbSubnetMask, TCP_Settings, "Subnetmask", null);
            FWTools.BindTextBox(tbGateway, TCP_Settings, "Gateway", null);
            FWTools.BindTextBox(tbDNS1, TCP_Settings, "DNS1", null);
            FWTools.BindTextBox(tbDNS2, TCP_Settings, "DNS2", null);

            No_cbMaxMaster_SelectionChange = false;
        }

        /// <summary>
        /// Restores the panel that ShowControl replaced. The event is raised after the swap and
        /// only when a handler is attached.
        /// </summary>
        public void HideControl()
        {
            ParentContainer.Children.Clear();
            ParentContainer.Children.Add(ContainerToGoBack);
            IsConfigControlActive = false;
            if (UserControlClosed != null)
                UserControlClosed(this);
        }

        /// <summary>
        /// Set by every change handler and reset at the end of ShowControl. It controls both
        /// whether OK is enabled and whether cancel asks for confirmation.
        /// </summary>
        public bool ParameterGeändert { get; set; }
        public bool IsConfigControl { get; set; }
        public bool IsConfigControlActive { get; set; }

        #endregion

        #region helper routines

        /// <summary>
        /// Checks the five address fields in a fixed order. A field that is empty or only spaces
        /// counts as valid, e.g. "  " trims to empty and is not added. Otherwise
        /// IPAddrValidationRule.Check must return ValidResult. Each field is restyled pink or back
        /// to white on every call, so the method both reports errors and displays them.
        /// </summary>
        private List<Control> FindControlsWithError()
        {
            List<Control> HList = new List<Control>();
            bool HError = false;

            //IP-Addr
            HError = (tbIPAddr.Text.Trim() != string.Empty) &&
                     (IPAddrValidationRule.Check(tbIPAddr.Text, null) != System.Windows.Controls.ValidationResult.ValidResult);
            FWTools.ShowControlInErrorStyle(tbIPAddr, HError, Colors.Pink,
                ConfigInterfaces_Res.ErrTxtUngültigeIPAdresse, Colors.White, null);
            if (HError)
                HList.Add(tbIPAddr);

            //SubnetMask
            HError = (tbSubnetMask.Text.Trim() != string.Empty) &&
                     (IPAddrValidationRule.Check(tbSubnetMask.Text, ConfigInterfaces_Res.ErrTxtUngültigeSubnetmaske) != System.Windows.Controls.ValidationResult.ValidResult);
            FWTools.ShowControlInErrorStyle(tbSubnetMask, HError, Colors.Pink,
                ConfigInterfaces_Res.ErrTxtUngültigeIPAdresse, Colors.White, null);
            if (HError)
                HList.Add(tbSubnetMask);

            //Gateway
            HError = (tbGateway.Text.Trim() != string.Empty) &&
                     (IPAddrValidationRule.Check(tbGateway.Text, ConfigInterfaces_Res.ErrTxtUngültigeGatewayAdresse) != System.Windows.Controls.ValidationResult.ValidResult);
            FWTools.ShowControlInErrorStyle(tbGateway, HError, Colors.Pink,
                ConfigInterfaces_Res.ErrTxtUngültigeIPAdresse, Colors.White, null);
            if (HError)
                HList.Add(tbGateway);

            //DNS1
            HError = (tbDNS1.Text.Trim() != string.Empty) &&
                     (IPAddrValidationRule.Check(tbDNS1.Text, ConfigInterfaces_Res.ErrTxtUngültigeDNSAdresse) != System.Windows.Controls.ValidationResult.ValidResult);
            FWTools.ShowControlInErrorStyle(tbDNS1, HError, Colors.Pink,
                ConfigInterfaces_Res.ErrTxtUngültigeDNSAdresse, Colors.White, null);
            if (HError)
                HList.Add(tbDNS1);

            //DNS2
            HError = (tbDNS2.Text.Trim() != string.Empty) &&
                     (IPAddrValidationRule.Check(tbDNS2.Text, ConfigInterfaces_Res.ErrTxtUngültigeDNSAdresse) != System.Windows.Controls.ValidationResult.ValidResult);
            FWTools.ShowControlInErrorStyle(tbDNS2, HError, Colors.Pink,
                ConfigInterfaces_Res.ErrTxtUngültigeDNSAdresse, Colors.White, null);
            if (HError)
                HList.Add(tbDNS2);

            // An empty list means every address field is either blank or valid.
            return HList;
        }

        #endregion

        /// <summary>
        /// Like the other change handlers below, it only marks the dialog as modified.
        /// </summary>
        private void cbPNETMasterNo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ParameterGeändert = true;
        }

        private void cbModbusBaudrate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ParameterGeändert = true;
        }

        private void tbModemInitStr_TextChanged(object sender, TextChangedEventArgs e)
        {
            ParameterGeändert = true;
        }

        /// <summary>
        /// Rejects typed text that is not contained in the allowed set, e.g. "a" gives -1 and is
        /// swallowed, while "5" or "." passes.
        /// </summary>
        private void tbIPAddr_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string allowedChars = "0123456789.";
            if (allowedChars.IndexOf(e.Text) < 0) e.Handled = true;
        }

        private void tbIPAddr_TextChanged(object sender, TextChangedEventArgs e)
        {
            ParameterGeändert = true;
        }

        /// <summary>
        /// Selects the whole content on focus so typing replaces it. The cast result is used
        /// without a null check, so the event source must be a TextBox.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (e.Source as TextBox).SelectAll();
        }

        /// <summary>
        /// Blocks any input that contains characters which Path.GetInvalidFileNameChars reports as
        /// invalid in file names.
        /// </summary>
        private void tbName_TextInput(object sender, TextCompositionEventArgs e)
        {
            if (new string(Path.GetInvalidFileNameChars()).Contains(e.Text)) e.Handled = true;

        }

        private void tbName_TextChanged(object sender, TextChangedEventArgs e)
        {
            ParameterGeändert = true;
        }

        private void cbModbusAdr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ParameterGeändert = true;
        }

        private void cbDHCP_Checked(object sender, RoutedEventArgs e)
        {
            ParameterGeändert = true;
        }

        /// <summary>
        /// Toggling the gateway option switches the master-number range between 1 to the maximum
        /// and 9 to 124.
        /// </summary>
        private void cbIsPnetGateway_Checked(object sender, RoutedEventArgs e)
        {
            FillCbPNETMasterNr();
            ParameterGeändert = true;
        }


    }
}
