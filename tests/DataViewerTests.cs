/*
 * Drives the data viewer's setup and program-settings classes directly. A selection setup is saved
 * to a file, loaded back, and matched against keys. Program settings are stored and reloaded, with
 * defaults when no file exists. Each test works in its own fresh system directory and deletes it
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Diagramm;
using DataPreparerToolsAndDef;
using FrakonetDataViewer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The files of the data viewer (027): a selection setup and the program settings. Its window
    /// is WPF, so the classes behind them are driven directly.
    /// </summary>
    public class DataViewerTests
    {
        [Fact]
        public void Setup_SavedInANewFolder_IsLoadedBack_AndMatchesWithoutTheLegendFlag()
        {
            string dir = TestSystem.NewSystemDir();
            // The folder below the system directory does not exist yet, so StoreConfig must create
            // it.
            string file = dir + "KONFIGPRGDATA/FrakonetDataViewer/Halle.XML";
            var setup = new DataViewerSetup();
            // A DP_key holds the SysId, interval in seconds, value type, and whether the point is
            // selected in the diagram.
            setup.SelectedDPs.Add(new DP_key(0x01050002, 900, DpValueType.DIFF, false));
            setup.SelectedDPs.Add(new DP_key(0x01050001, 0, DpValueType.ABS, true));
            Assert.Null(DataViewerSetup.StoreConfig(setup, file));

            DataViewerSetup loaded;
            Assert.Null(DataViewerSetup.LoadConfig(out loaded, file));
            // 0x01050002 and 0x01050001 are 17104898 and 17104897 in decimal; order and flags must
            // survive the round trip.
            Assert.Equal(new[] { "17104898 900 DIFF False", "17104897 0 ABS True" },
                loaded.SelectedDPs.Select(k => string.Format("{0} {1} {2} {3}", k.SysId, k.Interval, k.DpValueType, k.IsInDiagramSelected)));
            // Matching ignores the diagram flag (true against a stored false) but not the value
            // type.
            Assert.True(DataViewerSetup.DPisSelected(loaded, new DP_key(0x01050002, 900, DpValueType.DIFF, true)));
            Assert.False(DataViewerSetup.DPisSelected(loaded, new DP_key(0x01050002, 900, DpValueType.ABS, false)));

            // A file that cannot be read gives its error and an empty setup.
            Assert.NotNull(DataViewerSetup.LoadConfig(out loaded, dir + "fehlt.xml"));
            // Even on error, the out parameter is a usable, empty setup rather than null.
            Assert.Empty(loaded.SelectedDPs);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ProgramSettings_AreStoredAndLoaded_DefaultsWithoutAFile()
        {
            string dir = TestSystem.NewSystemDir();
            DataViewer_ProgSetup ps;
            // Without a stored file, LoadConfig reports an error and gives defaults, with an empty
            // LastSetupFilePath.
            Assert.NotNull(DataViewer_ProgSetup.LoadConfig(out ps));
            Assert.Equal(string.Empty, ps.LastSetupFilePath);

            ps.LastSetupFilePath = dir + "Halle.XML";
            ps.CurveStyle = CurveStyle.StairBeforePoint;
            ps.DP_Grouping = DP_Grouping.Device;
            ps.Diff_Calculation = Diff_Calculation.PerHour;
            ps.StartTimeRange = 3600;
            ps.OnlyChannels = true;
            Assert.Null(DataViewer_ProgSetup.StoreConfig(ps));

            DataViewer_ProgSetup copy;
            Assert.Null(DataViewer_ProgSetup.LoadConfig(out copy));
            // StartTimeRange is compared as 3600u, since the tuple comparison needs the property's
            // unsigned type.
            Assert.Equal((dir + "Halle.XML", CurveStyle.StairBeforePoint, DP_Grouping.Device, Diff_Calculation.PerHour, 3600u, true),
                (copy.LastSetupFilePath, copy.CurveStyle, copy.DP_Grouping, copy.Diff_Calculation, copy.StartTimeRange, copy.OnlyChannels));
            Directory.Delete(dir, true);
        }
    }
}
