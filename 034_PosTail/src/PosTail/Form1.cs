/*
 * Shows the last lines of one text file in a read-only rich text box and rereads them whenever the
 * file is written, like a live log viewer. Form1_Load takes the file from the first command-line
 * argument or from the registry settings, reads the tail and points the FileSystemWatcher at the
 * file. Each change event calls RefreshText, which rereads with retries, counts changes, may beep
 * and marks the search text. A one-second timer clears the view when the file disappears and
 * rereads while the view is empty. Settings go back to the registry when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using String_Tools;

namespace PosTail
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// gibt die Anzahl der Änderungen seit dem Start bzw. seit dem letzten Zurücksetzen an
        /// </summary>
        private int Änderungszähler = 0;
        /// <summary>
        /// anzahl der Zeilen die angezeigt und wenns geht ausgewertet werden
        /// </summary>
        private int AnzZeilen = 1000;
        /// <summary>
        /// gibt den Dateinamen an der zu lesen ist
        /// </summary>
        private string Filename;
        /// <summary>
        /// gibt den letzten Text der Datei an! Und wird benutzt um das AnzeigeFenster bei Änderungen nach unten zu scrollen
        /// </summary>
        private string TextOld;
        /// <summary>
        /// gibt an, dass das Programm keine akustischen Signale bei Änderungen von sich gibt
        /// </summary>
        private bool Silent = false;
        /// <summary>
        /// gibt den Zeitpunkt an mit dem das Programm gestartet wurde
        /// </summary>
        private DateTime ZeitStart;

        protected override void Dispose(bool disposing)
        {
            // components holds the container-created timer1, so disposing it also stops and frees
            // the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.rb = new System.Windows.Forms.RichTextBox();
            this.B_Encoding = new System.Windows.Forms.ToolStrip();
            this.L_Suchtext = new System.Windows.Forms.ToolStripLabel();
            this.E_Suchtext = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.L_Änderungszähler = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.B_Aktiv = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.B_Zeilen = new System.Windows.Forms.ToolStripDropDownButton();
            this.B_10 = new System.Windows.Forms.ToolStripMenuItem();
            this.B_20 = new System.Windows.Forms.ToolStripMenuItem();
            this.B_50 = new System.Windows.Forms.ToolStripMenuItem();
            this.B_100 = new System.Windows.Forms.ToolStripMenuItem();
            this.B_200 = new System.Windows.Forms.ToolStripMenuItem();
            this.B_500 = new System.Windows.Forms.ToolStripMenuItem();
            this.B_1000 = new System.Windows.Forms.ToolStripMenuItem();
            this.B_2000 = new System.Windows.Forms.ToolStripMenuItem();
            this.B_5000 = new System.Windows.Forms.ToolStripMenuItem();
            this.B_10000 = new System.Windows.Forms.ToolStripMenuItem();
            this.B_20000 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.B_Silent = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.cbKodierung = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.L_Version = new System.Windows.Forms.ToolStripLabel();
            this.fileSystemWatcher = new System.IO.FileSystemWatcher();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.B_Encoding.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).BeginInit();
            this.SuspendLayout();
            // 
            // rb
            // 
            this.rb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rb.BackColor = System.Drawing.SystemColors.Window;
            this.rb.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rb.HideSelection = false;
            this.rb.Location = new System.Drawing.Point(0, 28);
            this.rb.Name = "rb";
            this.rb.ReadOnly = true;
            this.rb.Size = new System.Drawing.Size(1181, 338);
            this.rb.TabIndex = 0;
            this.rb.Text = "";
            this.rb.SelectionChanged += new System.EventHandler(this.rb_SelectionChanged);
            this.rb.MouseClick += new System.Windows.Forms.MouseEventHandler(this.rb_MouseClick);
            this.rb.MouseDown += new System.Windows.Forms.MouseEventHandler(this.rb_MouseDown);
            // 
            // B_Encoding
            // 
            this.B_Encoding.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.L_Suchtext,
            this.E_Suchtext,
            this.toolStripSeparator2,
            this.L_Änderungszähler,
            this.toolStripSeparator1,
            this.B_Aktiv,
            this.toolStripSeparator4,
            this.B_Zeilen,
            this.toolStripSeparator3,
            this.B_Silent,
            this.toolStripSeparator6,
            this.cbKodierung,
            this.toolStripSeparator5,
            this.L_Version});
            this.B_Encoding.Location = new System.Drawing.Point(0, 0);
            this.B_Encoding.Name = "B_Encoding";
            this.B_Encoding.Size = new System.Drawing.Size(1181, 25);
            this.B_Encoding.TabIndex = 1;
            this.B_Encoding.Text = "toolStrip1";
            // 
            // L_Suchtext
            // 
            this.L_Suchtext.Name = "L_Suchtext";
            this.L_Suchtext.Size = new System.Drawing.Size(52, 22);
            this.L_Suchtext.Text = "Suchtext";
            // 
            // E_Suchtext
            // 
            this.E_Suchtext.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.E_Suchtext.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.HistoryList;
            this.E_Suchtext.Name = "E_Suchtext";
            this.E_Suchtext.Size = new System.Drawing.Size(400, 25);
            this.E_Suchtext.TextChanged += new System.EventHandler(this.E_Suchtext_TextChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // L_Änderungszähler
            // 
            this.L_Änderungszähler.Name = "L_Änderungszähler";
            this.L_Änderungszähler.Size = new System.Drawing.Size(130, 22);
            this.L_Änderungszähler.Text = "0 Änderungen seit Start";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // B_Aktiv
            // 
            this.B_Aktiv.Checked = true;
            this.B_Aktiv.CheckOnClick = true;
            this.B_Aktiv.CheckState = System.Windows.Forms.CheckState.Checked;
            this.B_Aktiv.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.B_Aktiv.Image = ((System.Drawing.Image)(resources.GetObject("B_Aktiv.Image")));
            this.B_Aktiv.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.B_Aktiv.Name = "B_Aktiv";
            this.B_Aktiv.Size = new System.Drawing.Size(127, 22);
            this.B_Aktiv.Text = "Überwachung ist aktiv!";
            this.B_Aktiv.Click += new System.EventHandler(this.B_Aktiv_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // B_Zeilen
            // 
            this.B_Zeilen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.B_Zeilen.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.B_10,
            this.B_20,
            this.B_50,
            this.B_100,
            this.B_200,
            this.B_500,
            this.B_1000,
            this.B_2000,
            this.B_5000,
            this.B_10000,
            this.B_20000});
            this.B_Zeilen.Image = ((System.Drawing.Image)(resources.GetObject("B_Zeilen.Image")));
            this.B_Zeilen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.B_Zeilen.Name = "B_Zeilen";
            this.B_Zeilen.Size = new System.Drawing.Size(91, 22);
            this.B_Zeilen.Text = "Anzahl Zeilen";
            // 
            // B_10
            // 
            this.B_10.Name = "B_10";
            this.B_10.Size = new System.Drawing.Size(104, 22);
            this.B_10.Tag = "10";
            this.B_10.Text = "10";
            this.B_10.Click += new System.EventHandler(this.B_Zeilen_Click);
            // 
            // B_20
            // 
            this.B_20.Name = "B_20";
            this.B_20.Size = new System.Drawing.Size(104, 22);
            this.B_20.Tag = "20";
            this.B_20.Text = "20";
            this.B_20.Click += new System.EventHandler(this.B_Zeilen_Click);
            // 
            // B_50
            // 
            this.B_50.Name = "B_50";
            this.B_50.Size = new System.Drawing.Size(104, 22);
            this.B_50.Tag = "50";
            this.B_50.Text = "50";
            this.B_50.Click += new System.EventHandler(this.B_Zeilen_Click);
            // 
            // B_100
            // 
            this.B_100.Name = "B_100";
            this.B_100.Size = new System.Drawing.Size(104, 22);
            this.B_100.Tag = "100";
            this.B_100.Text = "100";
            this.B_100.Click += new System.EventHandler(this.B_Zeilen_Click);
            // 
            // B_200
            // 
            this.B_200.Name = "B_200";
            this.B_200.Size = new System.Drawing.Size(104, 22);
            this.B_200.Tag = "200";
            this.B_200.Text = "200";
            this.B_200.Click += new System.EventHandler(this.B_Zeilen_Click);
            // 
            // B_500
            // 
            this.B_500.Name = "B_500";
            this.B_500.Size = new System.Drawing.Size(104, 22);
            this.B_500.Tag = "500";
            this.B_500.Text = "500";
            this.B_500.Click += new System.EventHandler(this.B_Zeilen_Click);
            // 
            // B_1000
            // 
            this.B_1000.Name = "B_1000";
            this.B_1000.Size = new System.Drawing.Size(104, 22);
            this.B_1000.Tag = "1000";
            this.B_1000.Text = "1000";
            this.B_1000.Click += new System.EventHandler(this.B_Zeilen_Click);
            // 
            // B_2000
            // 
            this.B_2000.Name = "B_2000";
            this.B_2000.Size = new System.Drawing.Size(104, 22);
            this.B_2000.Tag = "2000";
            this.B_2000.Text = "2000";
            this.B_2000.Click += new System.EventHandler(this.B_Zeilen_Click);
            // 
            // B_5000
            // 
            this.B_5000.Name = "B_5000";
            this.B_5000.Size = new System.Drawing.Size(104, 22);
            this.B_5000.Tag = "5000";
            this.B_5000.Text = "5000";
            this.B_5000.Click += new System.EventHandler(this.B_Zeilen_Click);
            // 
            // B_10000
            // 
            this.B_10000.Name = "B_10000";
            this.B_10000.Size = new System.Drawing.Size(104, 22);
            this.B_10000.Tag = "10000";
            this.B_10000.Text = "10000";
            this.B_10000.Click += new System.EventHandler(this.B_Zeilen_Click);
            // 
            // B_20000
            // 
            this.B_20000.Name = "B_20000";
            this.B_20000.Size = new System.Drawing.Size(104, 22);
            this.B_20000.Tag = "20000";
            this.B_20000.Text = "20000";
            this.B_20000.Click += new System.EventHandler(this.B_Zeilen_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // B_Silent
            // 
            this.B_Silent.CheckOnClick = true;
            this.B_Silent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.B_Silent.Image = ((System.Drawing.Image)(resources.GetObject("B_Silent.Image")));
            this.B_Silent.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.B_Silent.Name = "B_Silent";
            this.B_Silent.Size = new System.Drawing.Size(45, 22);
            this.B_Silent.Text = "Sound";
            this.B_Silent.Click += new System.EventHandler(this.B_Silent_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // cbKodierung
            // 
            this.cbKodierung.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbKodierung.Items.AddRange(new object[] {
            "ANSI",
            "ASCII",
            "UTF8"});
            this.cbKodierung.Name = "cbKodierung";
            this.cbKodierung.Size = new System.Drawing.Size(121, 25);
            this.cbKodierung.SelectedIndexChanged += new System.EventHandler(this.cbKodierung_SelectedIndexChanged);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // L_Version
            // 
            this.L_Version.Name = "L_Version";
            this.L_Version.Size = new System.Drawing.Size(0, 22);
            // 
            // fileSystemWatcher
            // 
            this.fileSystemWatcher.EnableRaisingEvents = true;
            this.fileSystemWatcher.NotifyFilter = System.IO.NotifyFilters.LastWrite;
            this.fileSystemWatcher.SynchronizingObject = this;
            this.fileSystemWatcher.Changed += new System.IO.FileSystemEventHandler(this.fileSystemWatcher_Changed);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1181, 366);
            this.Controls.Add(this.B_Encoding);
            this.Controls.Add(this.rb);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Textviewer mit automatischer Aktualisierung";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.B_Encoding.ResumeLayout(false);
            this.B_Encoding.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RichTextBox rb;
        private System.Windows.Forms.ToolStrip B_Encoding;
        private System.Windows.Forms.ToolStripLabel L_Suchtext;
        private System.Windows.Forms.ToolStripTextBox E_Suchtext;
        private System.Windows.Forms.ToolStripLabel L_Änderungszähler;
        private System.IO.FileSystemWatcher fileSystemWatcher;
        private System.Windows.Forms.ToolStripButton B_Aktiv;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripDropDownButton B_Zeilen;
        private System.Windows.Forms.ToolStripMenuItem B_10;
        private System.Windows.Forms.ToolStripMenuItem B_20;
        private System.Windows.Forms.ToolStripMenuItem B_50;
        private System.Windows.Forms.ToolStripMenuItem B_100;
        private System.Windows.Forms.ToolStripMenuItem B_200;
        private System.Windows.Forms.ToolStripMenuItem B_500;
        private System.Windows.Forms.ToolStripMenuItem B_1000;
        private System.Windows.Forms.ToolStripMenuItem B_2000;
        private System.Windows.Forms.ToolStripMenuItem B_5000;
        private System.Windows.Forms.ToolStripButton B_Silent;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem B_10000;
        private System.Windows.Forms.ToolStripMenuItem B_20000;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripLabel L_Version;
        private System.Windows.Forms.ToolStripComboBox cbKodierung;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;

        private System.ComponentModel.IContainer components = null;

        public Form1()
        {
            InitializeComponent();
            // Index 0 is "ANSI"; LoadSettings may replace it later with the saved encoding.
            cbKodierung.SelectedIndex = 0;
        }
        /// <summary>
        /// Lädt die letzten AnzZeilen ins Form
        /// </summary>
        private void readLastLines()
        {
            FileInfo FIL = new FileInfo(Filename);
            // The window assumes about 500 bytes per line: with AnzZeilen 1000 the last 500000
            // bytes are read, so longer lines give fewer lines than requested.
            int LenEintrag = AnzZeilen * 500;
            byte[] b = new byte[LenEintrag + 1];
            // Start offset of the window, e.g. a file of 700000 bytes and a 500000 byte window
            // gives readpos 200000.
            int readpos = (int)FIL.Length - LenEintrag;
            if (readpos < 0)
            {
                readpos = 0;
                // For a file shorter than the window the whole file is read.
                LenEintrag = (int)FIL.Length;
            }
            // z counts CR-LF pairs found from the end; CRLFpos stays 0 when fewer than AnzZeilen+1
            // pairs exist, so the whole decoded window is shown.
            int z = 0;  // anz momentan gefundener CR-LF
            int CRLFpos = 0;
            try
            {
                // FileShare.ReadWrite lets the file be opened while another process still holds it
                // open for writing.
                using (FileStream readfs = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, LenEintrag, FileOptions.RandomAccess))
                {
                    readfs.Position = readpos;
                    // A single Read is relied on; only the bytes it read are decoded.
                    int gelesen = readfs.Read(b, 0, LenEintrag);

                    Encoding enc;
                    // 1252 is the Windows Western code page; Encoding.Default is only used when
                    // nothing is selected in the combo box.
                    if ((string)cbKodierung.SelectedItem == "UTF8") enc = Encoding.UTF8;
                    else if ((string)cbKodierung.SelectedItem == "ANSI") enc = Encoding.GetEncoding(1252);
                    else if ((string)cbKodierung.SelectedItem == "ASCII") enc = Encoding.ASCII;
                    else enc = Encoding.Default;

                    char[] c = enc.GetChars(b, 0, gelesen);
                    StringBuilder sb = new StringBuilder(c.Length);
                    // rückwärts die CR-LF suchen
                    for (int i = c.Length - 2; i > 0; i--)
                    {
                        // Each pair of adjacent characters is compared with CR-LF going backward.
                        // Example with AnzZeilen 1 and "a\r\nb\r\nc\r\n": the pair at 7 gives z=1,
                        // the pair at 4 gives z=2, so CRLFpos is 5 and the output is "\nc\r\n"; a
                        // trailing CR-LF counts as one break.
                        string s = Convert.ToString(c[i]) + Convert.ToString(c[i + 1]);
                        if (s == StringTools.CRLF)
                        {
                            z++;
                            if (z > AnzZeilen)
                            {
                                CRLFpos = i + 1;
                                break;
                            }
                        }
                    }
                    // Ausgabestring bauen
                    for (int i = CRLFpos; i < c.Length; i++)
                    {
                        sb.Append(Convert.ToString(c[i]));
                    }
                    // Replacing Text each time means callers set the selection again afterwards,
                    // as Form1_Load and MarkSuchtext do.
                    rb.Text = sb.ToString();
                }
            }
            catch (IOException)
            {
                // Passed on: RefreshText tries again while the writer still holds the file.
                throw;
            }
            catch
            {
                // Any other error while reading shows an empty view instead of throwing.
                rb.Text = string.Empty;
            }
        }


        private void Form1_Load(object sender, EventArgs e)
        {
            // Version des Programms anzeigen
            L_Version.Text = "V" + Application.ProductVersion.ToString();
            // Kommandozeilenparameter prüfen, ob ungültige oder keiner übergeben wurde
            string[] Args = Environment.GetCommandLineArgs();
            // NoEntry marks that no argument was passed, so the file name can only come from the
            // saved settings.
            bool NoEntry = false;

            Filename = "";
            try
            {
                // Args[0] is the program path; Args[1] is the first real argument and any further
                // arguments are ignored.
                Filename = Args[1];
            }
            catch (System.IndexOutOfRangeException)
            {
                // hier muss das Laden der Einstellugen zuerst geschehen, da ansonsten das Zuletzt bearbeitete File überschrieben wird.
                NoEntry = true;
            }

            // Einstellungen laden
            LoadSettings();
            // Three failure cases get their own message: no argument and none saved, no argument
            // and the saved file gone, or the given file missing.
            if (NoEntry && Filename == "")
            {
                MessageBox.Show("Es wurde kein Dateiname übergeben das Programm wird beendet!", "FEHLER!");
                // Closing the main form ends Application.Run and with it the program.
                Close();
            }
            else if (NoEntry && !File.Exists(Filename))
            {
                MessageBox.Show(String.Format("Es wurde kein Dateiname übergeben und die zuletzt geöffnete Datei \"{0}\" wurde nicht gefunden!", Filename), "FEHLER!");
                Close();
            }
            else if (!File.Exists(Filename))
            {
                MessageBox.Show(String.Format("Die Datei \"{0}\" wurde nicht gefunden!", Filename), "FEHLER!");
                Close();
            }
            else
            {
                B_Zeilen.Text = String.Format("letzte {0} Zeilen", AnzZeilen);
                // B_Silent checked means sound on, the inverse of Silent.
                B_Silent.Checked = !Silent;

                // File laden und anzeigen
                try
                {
                    readLastLines();
                    // TextOld is the baseline, so the first load itself is not counted as a
                    // change.
                    TextOld = rb.Text.ToString();
                    this.Text = Filename;

                    // Putting the caret at the end scrolls the view to the newest lines.
                    rb.SelectionStart = rb.Text.Length;
                    rb.SelectionLength = 0;
                    ZeitStart = DateTime.Now;

                    // The watcher gets its path here only; it was enabled in InitializeComponent
                    // before a path was set. A bare file name lies in the current folder.
                    fileSystemWatcher.Path = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Filename));
                    // With only the file name as filter, and LastWrite set in the designer, events
                    // arrive only for writes to this file.
                    fileSystemWatcher.Filter = System.IO.Path.GetFileName(Filename);

                    L_Änderungszähler.Text = String.Format("{0} Änderungen seit {1}", Änderungszähler, ZeitStart.ToString());
                    timer1.Enabled = true;
                    // Reading again right away only counts a change when the file grew between
                    // both reads; it also applies the search marking.
                    RefreshText();
                }
                catch (System.IO.FileNotFoundException)
                {
                    MessageBox.Show(String.Format("Datei {0} wurde nicht gefunden!", Filename));
                    Close();
                }
            }
        }

        /// <summary>
        /// SynchronizingObject is the form, so this handler runs on the UI thread and may touch the
        /// controls.
        /// </summary>
        private void fileSystemWatcher_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            RefreshText();
        }

        private bool RefreshText()
        {
            bool Ergebnis = false;
            // Up to 10 attempts, with no pause between them, while readLastLines passes on
            // IOException such as a file still locked by its writer.
            int Zaehler = 10;
            do
            {
                try
                {
                    readLastLines();
                    Ergebnis = true;
                }
                catch (System.IO.FileNotFoundException)
                {
                    MessageBox.Show(String.Format("Datei {0} wurde nicht gefunden!", Filename));
                    Ergebnis = false;
                    break;
                }
                catch (System.IO.IOException)
                {
                    // After the tenth failure the loop ends and rb keeps its previous text, so no
                    // change is counted.
                    Zaehler--;
                    Ergebnis = false;
                }
            }
            while ((Ergebnis == false) && (Zaehler > 0));
            // Text angefügt? dann nach unten scrollen bzw. SuchText markieren
            if (rb.Text.ToString() != TextOld)
            {
                // The whole shown text is compared, so a write that leaves the displayed tail
                // unchanged is not counted.
                Änderungszähler++;
                if (!Silent) System.Media.SystemSounds.Asterisk.Play();
            }
            TextOld = rb.Text.ToString();
            this.Text = Filename;
            L_Änderungszähler.Text = String.Format("{0} Änderungen seit {1}", Änderungszähler, ZeitStart.ToString());
            Ergebnis = true;
            // Marking comes last because replacing the text reset the selection.
            MarkSuchtext();
            return Ergebnis;
        }

        private void MarkSuchtext()
        {
            // Surrounding spaces are ignored, which also turns a blank search into no search.
            string Suchtext = E_Suchtext.Text.Trim();
            // Searching backwards selects the last hit, which is the newest line; with
            // HideSelection off it stays visible.
            // An empty search text counts as no hit (Mono's Find throws on "").
            int i = Suchtext == "" ? -1 : rb.Find(Suchtext, RichTextBoxFinds.Reverse);
            // A hit selects exactly the search text at the found position.
            if (i >= 0)
            {
                rb.SelectionStart = i;
                rb.SelectionLength = Suchtext.Length;
            }
            else
            {
                // Without a hit the caret goes to the end so the newest lines stay in view.
                rb.SelectionStart = rb.Text.Length;
                rb.SelectionLength = 0;
            }
        }

        private void E_Suchtext_TextChanged(object sender, EventArgs e)
        {
            MarkSuchtext();
        }

        private void B_Aktiv_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already toggled Checked before Click is raised, so Checked is the
            // new state.
            if (B_Aktiv.Checked)
                B_Aktiv.Text = "Überwachung ist aktiv!";
            else
                B_Aktiv.Text = "Überwachung gestoppt!";
            // Stopping only disables the watcher events; timer1 keeps running.
            fileSystemWatcher.EnableRaisingEvents = B_Aktiv.Checked;
            // Switching either way restarts counting from zero at the current time.
            Änderungszähler = 0;
            ZeitStart = DateTime.Now;
            L_Änderungszähler.Text = String.Format("{0} Änderungen seit {1}", Änderungszähler, ZeitStart.ToString());
            MarkSuchtext();
        }

        private void B_Zeilen_Click(object sender, EventArgs e)
        {
            // Every line-count menu item shares this handler and carries its count as a string in
            // Tag.
            AnzZeilen = Convert.ToInt32((sender as ToolStripMenuItem).Tag);
            B_Zeilen.Text = String.Format("letzte {0} Zeilen", AnzZeilen);
            Änderungszähler = 0;
            ZeitStart = DateTime.Now;
            L_Änderungszähler.Text = String.Format("{0} Änderungen seit {1}", Änderungszähler, ZeitStart.ToString());
            // The reread with the new window size usually changes the text, so the counter just
            // reset often shows 1 afterwards.
            RefreshText();
        }

        private void rb_SelectionChanged(object sender, EventArgs e)
        {

        }

        private void rb_MouseClick(object sender, MouseEventArgs e)
        {

        }

        private void rb_MouseDown(object sender, MouseEventArgs e)
        {
            // A right click with a selection copies it into the search box, whose TextChanged
            // handler then marks it.
            if (e.Button == MouseButtons.Right && rb.SelectedText != "")
            {
                E_Suchtext.Text = rb.SelectedText.Trim();
            }
        }

        private void B_Silent_Click(object sender, EventArgs e)
        {
            // Checked was already toggled by CheckOnClick; checked means sound on.
            Silent = !B_Silent.Checked;
        }

        private void LoadSettings()
        {
            // A missing key leaves all field defaults untouched.
            Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\GARNENO\" + Application.ProductName);
            if (RK != null)
            {
                // A file name from the command line takes precedence over the saved one.
                if (Filename == "")
                    Filename = (String)RK.GetValue("Filename", "");
                // SaveSettings writes these values as int, which RegistryKey stores as DWORD, so
                // they return as Int32.
                AnzZeilen = (Int32)RK.GetValue("AnzZeilen", "1000");
                // A bool is stored through its string form, so the saved text is "True" or
                // "False".
                Silent = ((String)RK.GetValue("Silent", "False") == "True");
                E_Suchtext.Text = (String)RK.GetValue("Suchtext", "");
                Width = (Int32)RK.GetValue("Width", "900");
                Height = (Int32)RK.GetValue("Height", "400");
                Left = (Int32)RK.GetValue("Left", "5");
                // Setting SelectedItem picks the combo entry equal to the saved string.
                cbKodierung.SelectedItem = (String)RK.GetValue("Kodierung", "ANSI");
                // A window wholly left of the primary screen or starting beyond its right edge is
                // moved to the screen's left edge; Top below is treated the same way.
                if (Left + Width < Screen.PrimaryScreen.Bounds.Left)
                    Left = Screen.PrimaryScreen.Bounds.Left;
                if (Left > Screen.PrimaryScreen.Bounds.Left + Screen.PrimaryScreen.Bounds.Width)
                    Left = Screen.PrimaryScreen.Bounds.Left;
                Top = (Int32)RK.GetValue("Top", "5");
                if (Top + Height < Screen.PrimaryScreen.Bounds.Top)
                    Top = Screen.PrimaryScreen.Bounds.Top;
                if (Top > Screen.PrimaryScreen.Bounds.Top + Screen.PrimaryScreen.Bounds.Height)
                    Top = Screen.PrimaryScreen.Bounds.Top;
                // Sizes wider than the screen or narrower than 200 fall back to 900; heights
                // outside 100 to screen height fall back to 400.
                if (Width > Screen.PrimaryScreen.Bounds.Width)
                    Width = 900;
                if (Width < 200)
                    Width = 900;
                if (Height > Screen.PrimaryScreen.Bounds.Height)
                    Height = 400;
                if (Height < 100)
                    Height = 400;
            }
        }

        private void SaveSettings()
        {
            // CreateSubKey opens the key or creates it when missing.
            Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\GARNENO\" + Application.ProductName);
            if (RK != null)
            {
                RK.SetValue("Filename", Filename);
                RK.SetValue("AnzZeilen", AnzZeilen);
                RK.SetValue("Silent", Silent);
                RK.SetValue("Suchtext", E_Suchtext.Text);
                RK.SetValue("Width", Width);
                RK.SetValue("Height", Height);
                RK.SetValue("Left", Left);
                RK.SetValue("Top", Top);
                RK.SetValue("Kodierung",cbKodierung.SelectedItem);
            }
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs on every close, including a close during Form1_Load.
            SaveSettings();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Checked once a second; while the file is gone the view is cleared and the title
            // shows the notice.
            if (!File.Exists(Filename))
            {
                rb.Clear();
                this.Text = String.Format("Die Datei {0} existiert nicht mehr!", Filename);
            }
            else if (rb.Lines.Length == 0)
            {
                RefreshText();
            }
        }

        /// <summary>
        /// The encoding is read from the combo box on every readLastLines call, so a new choice
        /// applies at the next read.
        /// </summary>
        private void cbKodierung_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }


    }
}
