/*
 * Holds the data the harmonics monitor binds to. HarmMonitorData carries the four summary values
 * with their labels, units and states. Harmonics is a fixed list of Harmonic entries for orders 1
 * to 50, each with a mean and a maximum. HarmonicsSettings describes one selectable view: its
 * labels, unit and the two data point IDs its blocks come from. THD_AquireModeEntry wraps an
 * acquisition mode so it can be listed by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EMPQ_Control.Monitor
{
    /// <summary>
    /// What the harmonics monitor shows besides the bars: the values 1..4 (RMS, THD, and the
    /// selected harmonic's mean and maximum) with their names, units and states.
    /// </summary>
    public class HarmMonitorData : Notifyable
    {
        /// <summary>
        /// Backing fields for the properties below; each is changed only through its property's
        /// setter.
        /// </summary>
        private THD_AquireMode anzeigeArt;
        private VoltageHarmonics_Source quelleHarmonische;
        private bool allowChangeAnzeigeArt, status1, status2, status3, status4;
        private string header, legend1, legend2, bez1, bez2, bez3, bez4, einheit1, einheit2, einheit3, einheit4;
        private float wert1, wert2, wert3, wert4;

        /// <summary>
        /// Every setter passes its backing field to Set, so all changes to this object go through
        /// the same path in Notifyable.
        /// </summary>
        public THD_AquireMode AnzeigeArt { get { return anzeigeArt; } set { Set(ref anzeigeArt, value); } }
        public VoltageHarmonics_Source QuelleHarmonische { get { return quelleHarmonische; } set { Set(ref quelleHarmonische, value); } }
        public bool AllowChangeAnzeigeArt { get { return allowChangeAnzeigeArt; } set { Set(ref allowChangeAnzeigeArt, value); } }
        public string Header { get { return header; } set { Set(ref header, value); } }
        public string Legend1 { get { return legend1; } set { Set(ref legend1, value); } }
        public string Legend2 { get { return legend2; } set { Set(ref legend2, value); } }
        public string Bez1 { get { return bez1; } set { Set(ref bez1, value); } }
        public string Bez2 { get { return bez2; } set { Set(ref bez2, value); } }
        public string Bez3 { get { return bez3; } set { Set(ref bez3, value); } }
        public string Bez4 { get { return bez4; } set { Set(ref bez4, value); } }
        public string Einheit1 { get { return einheit1; } set { Set(ref einheit1, value); } }
        public string Einheit2 { get { return einheit2; } set { Set(ref einheit2, value); } }
        public string Einheit3 { get { return einheit3; } set { Set(ref einheit3, value); } }
        public string Einheit4 { get { return einheit4; } set { Set(ref einheit4, value); } }
        /// <summary>
        /// Wert1..Wert4 go with Bez1..Bez4, Einheit1..Einheit4 and Status1..Status4 by number, so
        /// the four values stay four parallel sets.
        /// </summary>
        public float Wert1 { get { return wert1; } set { Set(ref wert1, value); } }
        public float Wert2 { get { return wert2; } set { Set(ref wert2, value); } }
        public float Wert3 { get { return wert3; } set { Set(ref wert3, value); } }
        public float Wert4 { get { return wert4; } set { Set(ref wert4, value); } }
        public bool Status1 { get { return status1; } set { Set(ref status1, value); } }
        public bool Status2 { get { return status2; } set { Set(ref status2, value); } }
        public bool Status3 { get { return status3; } set { Set(ref status3, value); } }
        public bool Status4 { get { return status4; } set { Set(ref status4, value); } }
    }

    /// <summary>
    /// One harmonic (Nr 1: the fundamental): mean (or instantaneous) and maximum value.
    /// </summary>
    public class Harmonic : Notifyable
    {
        private float wertAvg, wertMax;

        /// <summary>
        /// Get-only and set only by the constructor, so an entry's order never changes after it is
        /// created.
        /// </summary>
        public int Nr { get; }
        /// <summary>
        /// Built on each read from Nr, e.g. Nr 7 gives "H7"; it has no setter and never changes, so
        /// it needs no change notification.
        /// </summary>
        public string sNr { get { return "H" + Nr; } }
        /// <summary>
        /// Set by the caller per entry; the class itself never computes these values.
        /// </summary>
        public float WertAvg { get { return wertAvg; } set { Set(ref wertAvg, value); } }
        public float WertMax { get { return wertMax; } set { Set(ref wertMax, value); } }

        /// <summary>
        /// Any int is accepted here; Harmonics only ever passes 1 to 50.
        /// </summary>
        public Harmonic(int Nr) { this.Nr = Nr; }
    }

    /// <summary>
    /// The harmonics 1 to 50 the device sends (floats from offset 12 of its block on).
    /// </summary>
    public class Harmonics : ObservableCollection<Harmonic>
    {
        public Harmonics()
        {
            // Index i holds order i + 1, e.g. this[0] is order 1 and this[49] is order 50, so a
            // caller can reach an order by index without searching.
            for (int Nr = 1; Nr <= 50; Nr++)
                Add(new Harmonic(Nr));
        }
    }

    /// <summary>
    /// A choice of the harmonics monitor: its name and group, the labels of values 1 and 2, the
    /// unit of absolute values, the data points of the mean (or instantaneous) and maximum block.
    /// </summary>
    public class HarmonicsSettings
    {
        public string Bezeichnung { get; }
        public string Gruppe { get; }
        public string Label1 { get; }
        public string Label2 { get; }
        public string Einheit_Abs { get; }
        /// <summary>
        /// The data point IDs of the mean (or instantaneous) block and of the maximum block for
        /// this choice.
        /// </summary>
        public ushort ID_Harmonics_Base1 { get; }
        public ushort ID_Harmonics_Base2 { get; }
        public string Legend1 { get; }
        public string Legend2 { get; }
        /// <summary>
        /// Copied to HarmMonitorData.AllowChangeAnzeigeArt, whose name marks whether the
        /// acquisition mode may be changed for this choice.
        /// </summary>
        public bool AllowChangeAnzeigeArt { get; }

        /// <summary>
        /// Every property is get-only and set here, so a settings object cannot change once it is
        /// built.
        /// </summary>
        public HarmonicsSettings(string Bezeichnung, string Gruppe, string Label1, string Label2, string Einheit_Abs, ushort ID_Harmonics_Base1,
            ushort ID_Harmonics_Base2, string Legend1, string Legend2, bool AllowChangeAnzeigeArt)
        {
            this.Bezeichnung = Bezeichnung;
            this.Gruppe = Gruppe;
            this.Label1 = Label1;
            this.Label2 = Label2;
            this.Einheit_Abs = Einheit_Abs;
            this.ID_Harmonics_Base1 = ID_Harmonics_Base1;
            this.ID_Harmonics_Base2 = ID_Harmonics_Base2;
            this.Legend1 = Legend1;
            this.Legend2 = Legend2;
            this.AllowChangeAnzeigeArt = AllowChangeAnzeigeArt;
        }
    }

    /// <summary>
    /// A ComboEntry for one THD_AquireMode value, so the mode can be offered in a list with a
    /// display name.
    /// </summary>
    public class THD_AquireModeEntry : ComboEntry
    {
        public THD_AquireMode THD_AquireMode { get; set; }
        /// <summary>
        /// Name is taken from GetText once, here; setting THD_AquireMode later leaves Name as it
        /// was.
        /// </summary>
        public THD_AquireModeEntry(THD_AquireMode Mode) { THD_AquireMode = Mode; Name = GetText(Mode); }
    }
}
