using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using AlriRex;
using CALSAVO;
using CalsaVo;
using Xunit;

namespace Tests
{
    /// <summary>
    /// AlriRex's connection dialog (018) through ShowKonfig, worked from its Shown event as a user would
    /// (the form needs a display: test.sh runs the tests under Xvfb).
    /// </summary>
    public class AlriRexTests
    {
        static readonly Gerätetyp[] Alle = { Gerätetyp.EMG, Gerätetyp.EMIS, Gerätetyp.EMISBK, Gerätetyp.EM232, Gerätetyp.EMPEMT, Gerätetyp.EML };
        const BindingFlags Privat = BindingFlags.Instance | BindingFlags.NonPublic;

        static T Feld<T>(FormKonfigVerbindung f, string name) => (T)typeof(FormKonfigVerbindung).GetField(name, Privat).GetValue(f);

        /// <summary>
        /// Shows the dialog on openParam for all device types; user runs once it is shown, then a dialog
        /// still open is cancelled. Returns the dialog's result.
        /// </summary>
        static DialogResult Zeige(ref string openParam, Action<FormKonfigVerbindung> user)
        {
            using (FormKonfigVerbindung f = new FormKonfigVerbindung())
            {
                ExceptionDispatchInfo fehler = null;
                f.Shown += (s, e) =>
                {
                    try { user(f); }
                    catch (Exception ex) { fehler = ExceptionDispatchInfo.Capture(ex); }
                    if (f.DialogResult == DialogResult.None)
                        Feld<Button>(f, "bAbbruch").PerformClick();
                };
                DialogResult r = f.ShowKonfig(Alle, ref openParam);
                fehler?.Throw();
                return r;
            }
        }

        static string Gerät(FormKonfigVerbindung f) => Feld<ComboBox>(f, "cbGerät").SelectedItem.ToString();
        static string Tab(FormKonfigVerbindung f) => Feld<TabControl>(f, "tcVerbindungseinstellungen").SelectedTab.Name;

        [Fact]
        public void Ethernet_StringToFieldsAndBack()
        {
            string s = "EMIS_TCP:IPAdr=10.1.2.3; BkId=5";
            DialogResult r = Zeige(ref s, f =>
            {
                Assert.Equal("EMIS mit Buskoppler", Gerät(f));
                Assert.Equal("tpETHER", Tab(f));
                Assert.Equal("10.1.2.3", Feld<TextBox>(f, "tbEthernetIPAdresse").Text);
                Assert.Equal(5, Feld<NumericUpDown>(f, "nuEthernetBKID").Value);

                Feld<TextBox>(f, "tbEthernetIPAdresse").Text = "10.1.2.4";
                Feld<NumericUpDown>(f, "nuEthernetBKID").Value = 7;
                Feld<Button>(f, "bOK").PerformClick();
            });
            Assert.Equal(DialogResult.OK, r);
            Assert.True(ConnectionTools.GetConnectionParamsFromOpenParamStr(s, out GARNENOConnectionType ct, out ComParam cp));
            Assert.Equal(GARNENOConnectionType.EMIS_TCP, ct);
            Assert.Equal("10.1.2.4", cp.IPAdr);
            Assert.Equal(7, cp.BkId);
        }

        [Fact]
        public void RS232_StringToFieldsAndBack()
        {
            string s = "EM232_RS232: COMPort=3";
            DialogResult r = Zeige(ref s, f =>
            {
                Assert.Equal("EM232", Gerät(f));
                Assert.Equal("tpRS232", Tab(f));
                ComboBox port = Feld<ComboBox>(f, "cbRS232ComPort");
                Assert.Equal(COMPort.Com3, port.SelectedItem);

                port.SelectedItem = COMPort.Com5;
                Feld<Button>(f, "bOK").PerformClick();
            });
            Assert.Equal(DialogResult.OK, r);
            Assert.True(ConnectionTools.GetConnectionParamsFromOpenParamStr(s, out GARNENOConnectionType ct, out ComParam cp));
            Assert.Equal(GARNENOConnectionType.EM232_RS232, ct);
            Assert.Equal(COMPort.Com5, cp.ComPort);
        }

        /// <summary>
        /// Each connection type is shown as its device and connection kind and comes back unchanged on OK.
        /// </summary>
        [Theory]
        [InlineData("EMG_TCP: IPAdr=127.0.0.2", "EMG", "tpETHER")]
        [InlineData("EMIS_TCP: IPAdr=127.0.0.3", "EMIS", "tpETHER")]
        [InlineData("EMP_RS232: COMPort=2", "EMP/EMT", "tpRS232")]
        [InlineData("EML_WTCOMSRV: IPAdr=127.0.0.1; COMPort=4", "EML", "tpCOMSERVER")]
        [InlineData("EM232_WTCOMSRV: IPAdr=127.0.0.5; COMPort=1", "EM232", "tpCOMSERVER")]
        public void Ok_ReturnsTheConnectionAsGiven(string openParam, string gerät, string tab)
        {
            string s = openParam;
            DialogResult r = Zeige(ref s, f =>
            {
                Assert.Equal(gerät, Gerät(f));
                Assert.Equal(tab, Tab(f));
                Feld<Button>(f, "bOK").PerformClick();
            });
            Assert.Equal(DialogResult.OK, r);
            Assert.Equal(openParam, s);
        }

        /// <summary>
        /// An address that is no IPv4 address keeps the dialog open with an error marker: the field's own
        /// check when it is left (four parts, then a parse), OK's check otherwise (the parse). Cancel then
        /// leaves the string as it was.
        /// </summary>
        [Theory]
        [InlineData("1.2.3", true)]
        [InlineData("300.1.2.3", false)]
        public void InvalidIpAddress_IsRefused(string ip, bool feldVerlassen)
        {
            string s = "EMG_TCP: IPAdr=127.0.0.1";
            DialogResult r = Zeige(ref s, f =>
            {
                TextBox tb = Feld<TextBox>(f, "tbEthernetIPAdresse");
                tb.Text = ip;
                if (feldVerlassen)
                    typeof(FormKonfigVerbindung).GetMethod("tbIPAdresse_Validating", Privat).Invoke(f, new object[] { tb, new CancelEventArgs() });
                Feld<Button>(f, "bOK").PerformClick();

                Assert.Equal(DialogResult.None, f.DialogResult);
                Assert.NotEqual("", Feld<ErrorProvider>(f, "errorProvider1").GetError(tb));
            });
            Assert.Equal(DialogResult.Cancel, r);
            Assert.Equal("EMG_TCP: IPAdr=127.0.0.1", s);
        }

        /// <summary>
        /// A stored COM server port outside Com1..Com4 leaves the port list without a selection: OK keeps
        /// the dialog open with an error marker on the list, and Cancel leaves the string as it was.
        /// </summary>
        [Fact]
        public void ComServerPortOutsideTheList_IsRefused()
        {
            string s = "EML_WTCOMSRV: IPAdr=127.0.0.1; COMPort=5";
            DialogResult r = Zeige(ref s, f =>
            {
                ComboBox port = Feld<ComboBox>(f, "cbCOMSERVERComPort");
                Assert.Null(port.SelectedItem);
                Feld<Button>(f, "bOK").PerformClick();

                Assert.Equal(DialogResult.None, f.DialogResult);
                Assert.NotEqual("", Feld<ErrorProvider>(f, "errorProvider1").GetError(port));
            });
            Assert.Equal(DialogResult.Cancel, r);
            Assert.Equal("EML_WTCOMSRV: IPAdr=127.0.0.1; COMPort=5", s);
        }

        [Fact]
        public void BuskopplerListe_IsReadFromTheDevice_AndSetsTheId()
        {
            using (new CalsaVoTests.Pqm("coupler 1 2600 100 000101 MODBUS Halle 1", "coupler 2 2601 100 000102 MODBUS Halle 2",
                                        "coupler 3 1000 100 000103 PNET Schaltschrank"))
            {
                string s = "EMIS_TCP:IPAdr=127.0.0.1; BkId=2";
                DialogResult r = Zeige(ref s, f =>
                {
                    ComboBox liste = Feld<ComboBox>(f, "cbBuskopplerListe");
                    Assert.False(liste.Visible);
                    Feld<Button>(f, "bReadBuskopplerListe").PerformClick();

                    Assert.True(liste.Visible);
                    Assert.Equal(new byte[] { 1, 2, 3 }, liste.Items.Cast<BuskopplerInfo>().Select(b => b.ID));
                    Assert.Equal("Halle 2", ((BuskopplerInfo)liste.SelectedItem).Name.Trim());
                    liste.SelectedIndex = 2;
                    Assert.Equal(3, Feld<NumericUpDown>(f, "nuEthernetBKID").Value);
                    Feld<Button>(f, "bOK").PerformClick();
                });
                Assert.Equal(DialogResult.OK, r);
                Assert.Equal("EMIS_TCP:IPAdr=127.0.0.1; BkId=3", s);
            }
        }
    }
}
