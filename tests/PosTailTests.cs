/*
 * Drives PosTail's Form1 without showing it, calling its private handlers and reading its fields
 * by reflection. The tests check tailing of a growing file, search on right-click, the encoding
 * choice and the settings kept in the registry. Öffne sets the file, switches sound off and picks
 * a line count through the form's own handlers, which also load the text. Each test then calls
 * further handlers as the form's events would, on its own temporary file that it deletes at the
 * end.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using PosTail;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PosTail's Form1 through its own handlers (the form needs a display: test.sh runs the tests under Xvfb).
    /// Form1_Load is left out because it takes the file from the test host's command line.
    /// </summary>
    public class PosTailTests
    {
        /// <summary>
        /// Form1's handlers, fields and controls are private instance members.
        /// </summary>
        const BindingFlags Privat = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Feld reads, Setze writes and Rufe invokes a private member by name; a name that does not
        /// exist fails with a NullReferenceException.
        /// </summary>
        static T Feld<T>(Form1 f, string name) => (T)typeof(Form1).GetField(name, Privat).GetValue(f);
        static void Setze(Form1 f, string name, object wert) => typeof(Form1).GetField(name, Privat).SetValue(f, wert);
        static void Rufe(Form1 f, string name, params object[] args) => typeof(Form1).GetMethod(name, Privat).Invoke(f, args);

        /// <summary>
        /// Zeilen(21, 30) is ten lines, "Zeile 21" to "Zeile 30", each ending in CR LF as the file
        /// is written.
        /// </summary>
        static string Zeilen(int von, int bis) => string.Concat(Enumerable.Range(von, bis - von + 1).Select(i => "Zeile " + i + "\r\n"));

        /// <summary>A form on the file, silenced with its Sound button, showing the last n lines chosen in its menu.</summary>
        static Form1 Öffne(string file, string menu)
        {
            Form1 f = new Form1();
            Setze(f, "Filename", file);
            // Checked is set to false before the click, so the click starts from a known state;
            // the settings test later finds Silent true.
            Feld<ToolStripButton>(f, "B_Silent").Checked = false;
            Rufe(f, "B_Silent_Click", null, EventArgs.Empty);
            // The menu item is passed as sender, as its Click event would pass it, so the handler
            // can tell which line count was chosen.
            Rufe(f, "B_Zeilen_Click", Feld<ToolStripMenuItem>(f, menu), EventArgs.Empty);
            return f;
        }

        [Fact]
        public void Follow_ShowsTheLastLinesOfTheGrowingFileWithoutNul()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, Zeilen(1, 30));
                using (Form1 f = Öffne(file, "B_10"))
                {
                    RichTextBox rb = Feld<RichTextBox>(f, "rb");
                    // The view may begin with newlines, which are trimmed before the comparison.
                    Assert.Equal(Zeilen(21, 30), rb.Text.TrimStart('\n'));
                    // This is the change counter before the append; the refresh after it must add
                    // exactly one.
                    int zähler = Feld<int>(f, "Änderungszähler");

                    File.AppendAllText(file, Zeilen(31, 33));
                    // The handler is called directly, so no watcher event is needed.
                    Rufe(f, "fileSystemWatcher_Changed", null, null);

                    Assert.Equal(Zeilen(24, 33), rb.Text.TrimStart('\n'));
                    Assert.DoesNotContain('\0', rb.Text);
                    Assert.Equal(zähler + 1, Feld<int>(f, "Änderungszähler"));

                    // While the writer holds the file, the view stays as it was and counts no change.
                    using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                        Rufe(f, "fileSystemWatcher_Changed", null, null);
                    // The call made under the exclusive lock left both the text and the counter
                    // unchanged.
                    Assert.Equal(Zeilen(24, 33), rb.Text.TrimStart('\n'));
                    Assert.Equal(zähler + 1, Feld<int>(f, "Änderungszähler"));
                }
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void RightClickOnASelection_SearchesItAndMarksTheLastHit()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "Fehler 1\r\nok\r\nFehler 2\r\nok\r\n");
                using (Form1 f = Öffne(file, "B_10"))
                {
                    RichTextBox rb = Feld<RichTextBox>(f, "rb");
                    // Selects the first "Fehler"; the right-click then copies it into the search
                    // box and searches for it.
                    rb.Select(rb.Text.IndexOf("Fehler"), 6);
                    Rufe(f, "rb_MouseDown", null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));

                    Assert.Equal("Fehler", Feld<ToolStripTextBox>(f, "E_Suchtext").Text);
                    // The search ends on the last of the two hits, in the third line.
                    Assert.Equal(rb.Text.LastIndexOf("Fehler"), rb.SelectionStart);
                    Assert.Equal(6, rb.SelectionLength);
                }
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void Kodierung_TakesEffectAtTheNextRefresh()
        {
            string file = Path.GetTempFileName();
            try
            {
                // Written as UTF-8 without a byte order mark, since GetBytes adds none.
                File.WriteAllBytes(file, System.Text.Encoding.UTF8.GetBytes("Zähler\r\n"));
                using (Form1 f = Öffne(file, "B_10"))
                {
                    RichTextBox rb = Feld<RichTextBox>(f, "rb");
                    // Before an encoding is chosen, the two UTF-8 bytes of ä show as two
                    // characters, Ã¤.
                    Assert.Equal("ZÃ¤hler\r\n", rb.Text);
                    Feld<ToolStripComboBox>(f, "cbKodierung").SelectedItem = "UTF8";
                    // The new encoding is used only once RefreshText reads the file again.
                    Rufe(f, "RefreshText");
                    Assert.Equal("Zähler\r\n", rb.Text);
                }
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void Settings_AreKeptForTheNextRun()
        {
            // The form's Application.ProductName resolves to PosTail's product here; a user's own
            // settings under that key are put back afterwards.
            string key = @"Software\GARNENO\" + typeof(Form1).Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
            // The user's current values under the key are copied first, if the key exists, so they
            // can be put back afterwards.
            RegistryKey vorher = Registry.CurrentUser.OpenSubKey(key);
            var gesichert = vorher?.GetValueNames().ToDictionary(n => n, n => vorher.GetValue(n));
            vorher?.Close();
            string file = Path.GetTempFileName();
            try
            {
                // B_50 sets the line count that the second form must read back.
                using (Form1 f = Öffne(file, "B_50"))
                {
                    Feld<ToolStripTextBox>(f, "E_Suchtext").Text = "Fehler";
                    Feld<ToolStripComboBox>(f, "cbKodierung").SelectedItem = "UTF8";
                    // The bounds are set, and then the close handler is called directly to write
                    // the settings.
                    f.SetBounds(40, 30, 500, 300);
                    Rufe(f, "Form1_FormClosed", null, null);
                }
                using (Form1 f = new Form1())
                {
                    // Filename starts empty, so the asserted file can only come from LoadSettings.
                    Setze(f, "Filename", "");
                    Rufe(f, "LoadSettings");
                    Assert.Equal(file, Feld<string>(f, "Filename"));
                    Assert.Equal(50, Feld<int>(f, "AnzZeilen"));
                    Assert.True(Feld<bool>(f, "Silent"));
                    Assert.Equal("Fehler", Feld<ToolStripTextBox>(f, "E_Suchtext").Text);
                    Assert.Equal("UTF8", Feld<ToolStripComboBox>(f, "cbKodierung").SelectedItem);
                    Assert.Equal(new[] { 40, 30, 500, 300 }, new[] { f.Left, f.Top, f.Width, f.Height });
                }
            }
            finally
            {
                // The test's values are removed whether or not the key exists; then any saved
                // values are written back.
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
                if (gesichert != null)
                    using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(key))
                        foreach (var w in gesichert) rk.SetValue(w.Key, w.Value);
                File.Delete(file);
            }
        }
    }
}
