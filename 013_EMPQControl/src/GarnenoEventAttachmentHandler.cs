/*
 * Loading is two-step: StartLoadAttachment starts a device transfer, then a 200 ms timer polls its
 * progress, fetches the bytes and unpacks them into an in-memory file table. ShowData then reads
 * that table, so it has something to show only after AttachmentLoaded has reported Finished.
 * Handle, Name and Dateien are shared between these steps, so starting a new load before the last
 * one ends replaces them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Threading;
using EMPQ_Control.Monitor;
using SWCOM;

namespace EMPQ_Control
{
    /// <summary>
    /// Loads the attachment of an event from the device (a ZIP file,
    /// SWCOM_Base.FTP_EREIGNISANHANG_StartGetData), telling AttachmentLoading the progress (it
    /// answers whether to cancel) and AttachmentLoaded the end; ShowData shows each file of it by
    /// its type: a metering in Messung_Monitor, a waveform in Kurvenform_Monitor (each in a window
    /// of its own), an analysis as the text report of Analysis_50160_61000 (opened in the editor).
    /// </summary>
    public class GarnenoEventAttachmentHandler
    {
        private readonly SWCOM_Base SWC;
        private readonly Gerät_PNET GR;
        private readonly EMPQ_SETTINGS Config;
        private readonly DispatcherTimer Timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
        /// <summary>
        /// Transfer handle set by StartLoadAttachment and read on every timer tick.
        /// </summary>
        private int Handle;
        private string Name;
        /// <summary>
        /// Unpacked files keyed by entry name only. An entry with the same name in another folder
        /// overwrites the earlier one.
        /// </summary>
        private readonly Dictionary<string, byte[]> Dateien = new Dictionary<string, byte[]>();

        public event AttachmentLoadedHandler AttachmentLoaded;
        public event AttachmentLoadingHandler AttachmentLoading;

        public GarnenoEventAttachmentHandler(SWCOM_Base SWC, Gerät_PNET GR, EMPQ_SETTINGS Config)
        {
            this.SWC = SWC;
            this.GR = GR;
            this.Config = Config;
            Timer.Tick += Timer_Tick;
        }

        public void StartLoadAttachment(Garneno_Ereignis E)
        {
            Name = E.Text;
            AuftragsStatus S = SWC.FTP_EREIGNISANHANG_StartGetData(GR.BK.ID, GR.ID, E.ID, out Handle);
            // A negative status means the transfer never started. It is reported at once with null
            // data, and polling is never started.
            if (S < 0)
                AttachmentLoaded?.Invoke(S, Name, null);
            else
                Timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            float P;
            AuftragsStatus S = SWC.FTP_GetProgress(Handle, out P, false);
            // Polling starts with the last argument false. Only when a subscriber returns true is
            // the call repeated with true. With no subscriber, nothing is cancelled.
            bool Abbruch = AttachmentLoading != null && AttachmentLoading(S, Name, P);
            if (Abbruch)
                SWC.FTP_GetProgress(Handle, out P, true);
            // While Busy the timer keeps running, so this method runs again 200 ms later.
            if (S == AuftragsStatus.Busy)
                return;
            Timer.Stop();
            object Daten = null;
            // Daten stays null unless both the transfer and the fetch report Finished.
            // AttachmentLoaded can therefore get null bytes on failure.
            if (S == AuftragsStatus.Finished)
                S = SWC.FTP_GetData(Handle, typeof(byte[]), out Daten);
            if (S == AuftragsStatus.Finished)
                S = Entpacken((byte[])Daten);
            AttachmentLoaded?.Invoke(S, Name, (byte[])Daten);
        }

        /// <summary>
        /// The files of the ZIP file; EventUploadFailedBadData when it is no ZIP file.
        /// </summary>
        internal AuftragsStatus Entpacken(byte[] Zip)
        {
            // The table is cleared first, so bad data leaves it empty rather than holding the
            // previous attachment.
            Dateien.Clear();
            try
            {
                using (ZipArchive Z = new ZipArchive(new MemoryStream(Zip), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry E in Z.Entries)
                    {
                        MemoryStream MS = new MemoryStream();
                        using (Stream S = E.Open())
                            S.CopyTo(MS);
                        Dateien[E.Name] = MS.ToArray();
                    }
                return AuftragsStatus.Finished;
            }
            catch (InvalidDataException)
            {
                return AuftragsStatus.EventUploadFailedBadData;
            }
        }

        public Exception ShowData(List<MPSOURCE> MPSources)
        {
            foreach (KeyValuePair<string, byte[]> D in Dateien)
            {
                // Each file is parsed twice. This generic pass only reads the header to learn its
                // type and title, and the typed handler below parses the full content.
                MeasuringHandler_Base Kopf = new MeasuringHandler_Base();
                Exception Ex = Kopf.GetCurveData(D.Value);
                // The first error stops the loop. Windows already opened for earlier files stay
                // open.
                if (Ex != null)
                    return Ex;
                // The title is the device name and the trigger time in day.month.year
                // hours:minutes:seconds form.
                string Titel = String.Format("{0} {1:dd.MM.yyyy HH:mm:ss}", Kopf.Device_Name, Kopf.Timestamp_TRIGGER);
                if (Kopf.Type == MeasuringType.METERING)
                {
                    MeasuringHandler_METERING ME = new MeasuringHandler_METERING();
                    if ((Ex = ME.GetCurveData(D.Value)) != null)
                        return Ex;
                    Fenster(Titel).Zeige(new Messung_Monitor(ME, MPSources, Config) { GR = GR, SWC = SWC });
                }
                else if (Kopf.Type == MeasuringType.CURVE)
                {
                    MeasuringHandler_CURVE C = new MeasuringHandler_CURVE();
                    if ((Ex = C.GetCurveData(D.Value)) != null)
                        return Ex;
                    WinAnzeige W = Fenster(Titel);
                    Diagramm.Diagram Diag = new Diagramm.Diagram();
                    W.GR_Main.Children.Add(Diag);
                    W.Show();
                    Kurvenform_Monitor.Zeigen(Diag, C, false);
                }
                else
                {
                    // The analysis reader works from files, so the bytes are first written under
                    // the entry's name to the temp folder. The report goes beside them with ".txt"
                    // appended, built from the first entry of FARs.
                    string Datei = Path.Combine(Path.GetTempPath(), D.Key);
                    File.WriteAllBytes(Datei, D.Value);
                    Analysis_50160_61000 A = new Analysis_50160_61000(new List<string> { Datei });
                    if ((Ex = A.ReadFiles()) != null || (Ex = A.WriteToFile(A.FARs[0], Datei + ".txt")) != null)
                        return Ex;
                }
            }
            return null;
        }

        private static WinAnzeige Fenster(string Titel)
        {
            // With no running Application the window gets no owner.
            return new WinAnzeige(null, Titel, 800, 600) { Owner = Application.Current?.MainWindow };
        }
    }

    internal static class WinAnzeigeErweiterung
    {
        public static void Zeige(this WinAnzeige W, Monitor.Messung_Monitor M)
        {
            // The control is placed in the window's grid before the window is shown.
            M.ShowControl(W.GR_Main);
            W.Show();
        }
    }
}
