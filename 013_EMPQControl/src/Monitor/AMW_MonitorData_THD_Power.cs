/*
 * Holds one set of measurement values as change-notifying properties on the partial
 * AMW_MonitorData class: harmonic-distortion (THD) figures for voltage and current, the P, Q and S
 * power groups and the LF group, plus DateTime stamps for extreme values. Each property is a plain
 * pass-through to a same-named backing field with a lowercase first letter. Each setter first
 * stores the value and then calls Changed with the property's own name as a string, so whatever
 * listens through INotifyPropertyChanged can re-read the property. No property here validates,
 * clamps, converts or compares the incoming value. Writers can therefore assign properties in any
 * order, but a value and its timestamp are two separate assignments.
 */
using GARNENO_Interfaces;
using CALSAVO;
using GM_Tools;
using System;
using System.ComponentModel;
using System.Windows.Controls;


namespace EMPQ_Control.Monitor
{
    public partial class AMW_MonitorData : INotifyPropertyChanged
    {   //Messwerte die über Extremwerteabfrage kommen
        /// <summary>
        /// These seven DateTime properties are the timestamps that arrive with the extreme-value
        /// query noted above. In this group the L3, N and PE current entries have only an ExtMax
        /// stamp, while Asym and Diff have both ExtMin and ExtMax stamps.
        /// </summary>
        public DateTime TS_I_L3_ExtMax
        {
            // The getter returns the stored field as is, so a stamp that has never been assigned
            // reads as whatever the field holds.
            get { return tS_I_L3_ExtMax; }
            // The field is assigned before Changed is called, so a handler that reads
            // TS_I_L3_ExtMax while handling the notification already gets the new value. Swapping
            // the two statements would let listeners read the previous timestamp.
            set { tS_I_L3_ExtMax = value;  Changed("TS_I_L3_ExtMax"); }
        }

        public DateTime TS_I_N_ExtMax
        {
            get { return tS_I_N_ExtMax; }
            // The Changed argument must match the property name exactly, character for character.
            // Renaming the property without also changing this string would keep raising
            // notifications under the old name, and bindings to the new name would stop
            // refreshing.
            set { tS_I_N_ExtMax = value;  Changed("TS_I_N_ExtMax"); }
        }

        public DateTime TS_I_PE_ExtMax
        {
            get { return tS_I_PE_ExtMax; }
            // Changed is called even when the new DateTime equals the stored one, so repeating the
            // same extreme-value result still produces a notification for each assignment.
            set { tS_I_PE_ExtMax = value;  Changed("TS_I_PE_ExtMax"); }
        }

        /// <summary>
        /// Asym is the first entry in this group with an ExtMin stamp as well as an ExtMax stamp.
        /// The two stamps are independent fields, so setting one leaves the other untouched.
        /// </summary>
        public DateTime TS_I_Asym_ExtMin
        {
            get { return tS_I_Asym_ExtMin; }
            set { tS_I_Asym_ExtMin = value;  Changed("TS_I_Asym_ExtMin"); }
        }

        public DateTime TS_I_Asym_ExtMax
        {
            get { return tS_I_Asym_ExtMax; }
            // As with every setter here, the value is not checked against TS_I_Asym_ExtMin. A
            // maximum stamp older than the minimum stamp is stored without complaint.
            set { tS_I_Asym_ExtMax = value;  Changed("TS_I_Asym_ExtMax"); }
        }

        /// <summary>
        /// Diff uses the same ExtMin and ExtMax pairing as Asym, with the two timestamps kept in
        /// separate fields.
        /// </summary>
        public DateTime TS_I_Diff_ExtMin
        {
            get { return tS_I_Diff_ExtMin; }
            set { tS_I_Diff_ExtMin = value;  Changed("TS_I_Diff_ExtMin"); }
        }

        public DateTime TS_I_Diff_ExtMax
        {
            get { return tS_I_Diff_ExtMax; }
            set { tS_I_Diff_ExtMax = value;  Changed("TS_I_Diff_ExtMax"); }
        }
        //
        //Spannung THD
        //
        public float THD_U_L1_N
        {
            // The voltage THD block uses six channels in a fixed order: three phase-to-neutral
            // (L1_N, L2_N, L3_N) and then three phase-to-phase pairs in the rotation L1_L2, L2_L3,
            // L3_L1. Each later suffix block (_Mittel, _Max, _ExtMin, _ExtMax and the TS_ stamps)
            // repeats these six channels in the same order.
            get { return tHD_U_L1_N; }
            // The float is stored exactly as given. NaN, infinity and negative numbers pass
            // through unchanged to anything bound to THD_U_L1_N.
            set { tHD_U_L1_N = value;  Changed("THD_U_L1_N"); }
        }

        public float THD_U_L2_N
        {
            get { return tHD_U_L2_N; }
            set { tHD_U_L2_N = value;  Changed("THD_U_L2_N"); }
        }

        public float THD_U_L3_N
        {
            get { return tHD_U_L3_N; }
            set { tHD_U_L3_N = value;  Changed("THD_U_L3_N"); }
        }

        public float THD_U_L1_L2
        {
            get { return tHD_U_L1_L2; }
            // L1_L2 names the phase pair directly. It is a separate field from the L1_N and L2_N
            // values and is not derived from them here.
            set { tHD_U_L1_L2 = value;  Changed("THD_U_L1_L2"); }
        }

        public float THD_U_L2_L3
        {
            get { return tHD_U_L2_L3; }
            set { tHD_U_L2_L3 = value;  Changed("THD_U_L2_L3"); }
        }

        public float THD_U_L3_L1
        {
            get { return tHD_U_L3_L1; }
            // L3_L1 closes the L1→L2→L3→L1 rotation. Code that loops over these channels by name
            // must keep this order and must not use L1_L3.
            set { tHD_U_L3_L1 = value;  Changed("THD_U_L3_L1"); }
        }

        /// <summary>
        /// The _Mittel block holds one stored value for each of the six voltage THD channels.
        /// Nothing here computes it from THD_U_L1_N, so it changes only when a caller assigns it.
        /// </summary>
        public float THD_U_L1_N_Mittel
        {
            get { return tHD_U_L1_N_Mittel; }
            // Assigning the _Mittel value does not touch THD_U_L1_N, and assigning THD_U_L1_N does
            // not touch this one. Each raises only its own notification.
            set { tHD_U_L1_N_Mittel = value;  Changed("THD_U_L1_N_Mittel"); }
        }

        public float THD_U_L2_N_Mittel
        {
            get { return tHD_U_L2_N_Mittel; }
            set { tHD_U_L2_N_Mittel = value;  Changed("THD_U_L2_N_Mittel"); }
        }

        public float THD_U_L3_N_Mittel
        {
            get { return tHD_U_L3_N_Mittel; }
            set { tHD_U_L3_N_Mittel = value;  Changed("THD_U_L3_N_Mittel"); }
        }

        public float THD_U_L1_L2_Mittel
        {
            get { return tHD_U_L1_L2_Mittel; }
            set { tHD_U_L1_L2_Mittel = value;  Changed("THD_U_L1_L2_Mittel"); }
        }

        public float THD_U_L2_L3_Mittel
        {
            get { return tHD_U_L2_L3_Mittel; }
            set { tHD_U_L2_L3_Mittel = value;  Changed("THD_U_L2_L3_Mittel"); }
        }

        public float THD_U_L3_L1_Mittel
        {
            get { return tHD_U_L3_L1_Mittel; }
            set { tHD_U_L3_L1_Mittel = value;  Changed("THD_U_L3_L1_Mittel"); }
        }

        /// <summary>
        /// The voltage THD block goes straight from _Mittel to _Max and has no _Min properties.
        /// This is unlike the P, Q, S and LF groups further down, which each carry a _Min block.
        /// </summary>
        public float THD_U_L1_N_Max
        {
            get { return tHD_U_L1_N_Max; }
            // No comparison with THD_U_L1_N_Mittel or THD_U_L1_N is made. For example, assigning
            // 2.5 here while the mean holds 3.0 is stored as is.
            set { tHD_U_L1_N_Max = value;  Changed("THD_U_L1_N_Max"); }
        }

        public float THD_U_L2_N_Max
        {
            get { return tHD_U_L2_N_Max; }
            set { tHD_U_L2_N_Max = value;  Changed("THD_U_L2_N_Max"); }
        }

        public float THD_U_L3_N_Max
        {
            get { return tHD_U_L3_N_Max; }
            set { tHD_U_L3_N_Max = value;  Changed("THD_U_L3_N_Max"); }
        }

        public float THD_U_L1_L2_Max
        {
            get { return tHD_U_L1_L2_Max; }
            set { tHD_U_L1_L2_Max = value;  Changed("THD_U_L1_L2_Max"); }
        }

        public float THD_U_L2_L3_Max
        {
            get { return tHD_U_L2_L3_Max; }
            set { tHD_U_L2_L3_Max = value;  Changed("THD_U_L2_L3_Max"); }
        }

        public float THD_U_L3_L1_Max
        {
            get { return tHD_U_L3_L1_Max; }
            set { tHD_U_L3_L1_Max = value;  Changed("THD_U_L3_L1_Max"); }
        }

        /// <summary>
        /// The _ExtMin block stores the six voltage THD extreme minima. Each one pairs by name with
        /// a TS_THD_U_..._ExtMin timestamp further down that records when it occurred.
        /// </summary>
        public float THD_U_L1_N_ExtMin
        {
            get { return tHD_U_L1_N_ExtMin; }
            // Setting an extreme value and setting its timestamp are separate calls with separate
            // notifications. A listener that reacts to the first call can see the new value next
            // to the previous timestamp until the second call runs.
            set { tHD_U_L1_N_ExtMin = value;  Changed("THD_U_L1_N_ExtMin"); }
        }

        public float THD_U_L2_N_ExtMin
        {
            get { return tHD_U_L2_N_ExtMin; }
            set { tHD_U_L2_N_ExtMin = value;  Changed("THD_U_L2_N_ExtMin"); }
        }

        public float THD_U_L3_N_ExtMin
        {
            get { return tHD_U_L3_N_ExtMin; }
            set { tHD_U_L3_N_ExtMin = value;  Changed("THD_U_L3_N_ExtMin"); }
        }

        public float THD_U_L1_L2_ExtMin
        {
            get { return tHD_U_L1_L2_ExtMin; }
            set { tHD_U_L1_L2_ExtMin = value;  Changed("THD_U_L1_L2_ExtMin"); }
        }

        public float THD_U_L2_L3_ExtMin
        {
            get { return tHD_U_L2_L3_ExtMin; }
            set { tHD_U_L2_L3_ExtMin = value;  Changed("THD_U_L2_L3_ExtMin"); }
        }

        public float THD_U_L3_L1_ExtMin
        {
            get { return tHD_U_L3_L1_ExtMin; }
            set { tHD_U_L3_L1_ExtMin = value;  Changed("THD_U_L3_L1_ExtMin"); }
        }

        /// <summary>
        /// The _ExtMax block mirrors _ExtMin for the same six channels, in the same order, and
        /// pairs with the TS_THD_U_..._ExtMax stamps.
        /// </summary>
        public float THD_U_L1_N_ExtMax
        {
            get { return tHD_U_L1_N_ExtMax; }
            // The field is stored first and then announced, the same as in every other setter in
            // this class. The value is not checked against THD_U_L1_N_ExtMin.
            set { tHD_U_L1_N_ExtMax = value;  Changed("THD_U_L1_N_ExtMax"); }
        }

        public float THD_U_L2_N_ExtMax
        {
            get { return tHD_U_L2_N_ExtMax; }
            set { tHD_U_L2_N_ExtMax = value;  Changed("THD_U_L2_N_ExtMax"); }
        }

        public float THD_U_L3_N_ExtMax
        {
            get { return tHD_U_L3_N_ExtMax; }
            set { tHD_U_L3_N_ExtMax = value;  Changed("THD_U_L3_N_ExtMax"); }
        }

        public float THD_U_L1_L2_ExtMax
        {
            get { return tHD_U_L1_L2_ExtMax; }
            set { tHD_U_L1_L2_ExtMax = value;  Changed("THD_U_L1_L2_ExtMax"); }
        }

        public float THD_U_L2_L3_ExtMax
        {
            get { return tHD_U_L2_L3_ExtMax; }
            set { tHD_U_L2_L3_ExtMax = value;  Changed("THD_U_L2_L3_ExtMax"); }
        }

        public float THD_U_L3_L1_ExtMax
        {
            get { return tHD_U_L3_L1_ExtMax; }
            set { tHD_U_L3_L1_ExtMax = value;  Changed("THD_U_L3_L1_ExtMax"); }
        }

        /// <summary>
        /// These six stamps belong to the _ExtMin voltage THD values above. To keep a displayed
        /// value and its time consistent, callers should assign each value and its stamp one right
        /// after the other.
        /// </summary>
        public DateTime TS_THD_U_L1_N_ExtMin
        {
            get { return tS_THD_U_L1_N_ExtMin; }
            // The string passed to Changed includes the TS_ prefix, which keeps this stamp's
            // notification separate from the one for the matching float THD_U_L1_N_ExtMin.
            set { tS_THD_U_L1_N_ExtMin = value;  Changed("TS_THD_U_L1_N_ExtMin"); }
        }

        public DateTime TS_THD_U_L2_N_ExtMin
        {
            get { return tS_THD_U_L2_N_ExtMin; }
            set { tS_THD_U_L2_N_ExtMin = value;  Changed("TS_THD_U_L2_N_ExtMin"); }
        }

        public DateTime TS_THD_U_L3_N_ExtMin
        {
            get { return tS_THD_U_L3_N_ExtMin; }
            set { tS_THD_U_L3_N_ExtMin = value;  Changed("TS_THD_U_L3_N_ExtMin"); }
        }

        public DateTime TS_THD_U_L1_L2_ExtMin
        {
            get { return tS_THD_U_L1_L2_ExtMin; }
            set { tS_THD_U_L1_L2_ExtMin = value;  Changed("TS_THD_U_L1_L2_ExtMin"); }
        }

        public DateTime TS_THD_U_L2_L3_ExtMin
        {
            get { return tS_THD_U_L2_L3_ExtMin; }
            set { tS_THD_U_L2_L3_ExtMin = value;  Changed("TS_THD_U_L2_L3_ExtMin"); }
        }

        public DateTime TS_THD_U_L3_L1_ExtMin
        {
            get { return tS_THD_U_L3_L1_ExtMin; }
            set { tS_THD_U_L3_L1_ExtMin = value;  Changed("TS_THD_U_L3_L1_ExtMin"); }
        }

        /// <summary>
        /// These six stamps belong to the _ExtMax voltage THD values and follow the same channel
        /// order as the other voltage blocks.
        /// </summary>
        public DateTime TS_THD_U_L1_N_ExtMax
        {
            get { return tS_THD_U_L1_N_ExtMax; }
            // There is no check that this stamp is later or earlier than any other stamp. It is
            // stored and announced as given.
            set { tS_THD_U_L1_N_ExtMax = value;  Changed("TS_THD_U_L1_N_ExtMax"); }
        }

        public DateTime TS_THD_U_L2_N_ExtMax
        {
            get { return tS_THD_U_L2_N_ExtMax; }
            set { tS_THD_U_L2_N_ExtMax = value;  Changed("TS_THD_U_L2_N_ExtMax"); }
        }

        public DateTime TS_THD_U_L3_N_ExtMax
        {
            get { return tS_THD_U_L3_N_ExtMax; }
            set { tS_THD_U_L3_N_ExtMax = value;  Changed("TS_THD_U_L3_N_ExtMax"); }
        }

        public DateTime TS_THD_U_L1_L2_ExtMax
        {
            get { return tS_THD_U_L1_L2_ExtMax; }
            set { tS_THD_U_L1_L2_ExtMax = value;  Changed("TS_THD_U_L1_L2_ExtMax"); }
        }

        public DateTime TS_THD_U_L2_L3_ExtMax
        {
            get { return tS_THD_U_L2_L3_ExtMax; }
            set { tS_THD_U_L2_L3_ExtMax = value;  Changed("TS_THD_U_L2_L3_ExtMax"); }
        }

        public DateTime TS_THD_U_L3_L1_ExtMax
        {
            get { return tS_THD_U_L3_L1_ExtMax; }
            set { tS_THD_U_L3_L1_ExtMax = value;  Changed("TS_THD_U_L3_L1_ExtMax"); }
        }

        //Strom THD
        public float THD_I_L1
        {
            // The current THD group uses four channels, L1, L2, L3 and N, with no phase-to-phase
            // pairs. Its suffix blocks follow the same pattern as the voltage group: live,
            // _Mittel, _Max, _ExtMin, _ExtMax, then TS_ stamps, also without a _Min block.
            get { return tHD_I_L1; }
            set { tHD_I_L1 = value;  Changed("THD_I_L1"); }
        }

        public float THD_I_L2
        {
            get { return tHD_I_L2; }
            set { tHD_I_L2 = value;  Changed("THD_I_L2"); }
        }

        public float THD_I_L3
        {
            get { return tHD_I_L3; }
            set { tHD_I_L3 = value;  Changed("THD_I_L3"); }
        }

        public float THD_I_N
        {
            get { return tHD_I_N; }
            // N is the fourth channel in every current THD block. Code that indexes these
            // properties by position must count four channels here, not the six used for voltage
            // THD.
            set { tHD_I_N = value;  Changed("THD_I_N"); }
        }

        /// <summary>
        /// The _Mittel values for the four current channels are stored independently of the live
        /// THD_I_ values and are updated only by direct assignment.
        /// </summary>
        public float THD_I_L1_Mittel
        {
            get { return tHD_I_L1_Mittel; }
            set { tHD_I_L1_Mittel = value;  Changed("THD_I_L1_Mittel"); }
        }

        public float THD_I_L2_Mittel
        {
            get { return tHD_I_L2_Mittel; }
            set { tHD_I_L2_Mittel = value;  Changed("THD_I_L2_Mittel"); }
        }

        public float THD_I_L3_Mittel
        {
            get { return tHD_I_L3_Mittel; }
            set { tHD_I_L3_Mittel = value;  Changed("THD_I_L3_Mittel"); }
        }

        public float THD_I_N_Mittel
        {
            get { return tHD_I_N_Mittel; }
            set { tHD_I_N_Mittel = value;  Changed("THD_I_N_Mittel"); }
        }

        /// <summary>
        /// The _Max block for current THD uses the same four channels, and no minimum counterpart
        /// exists before it.
        /// </summary>
        public float THD_I_L1_Max
        {
            get { return tHD_I_L1_Max; }
            set { tHD_I_L1_Max = value;  Changed("THD_I_L1_Max"); }
        }

        public float THD_I_L2_Max
        {
            get { return tHD_I_L2_Max; }
            set { tHD_I_L2_Max = value;  Changed("THD_I_L2_Max"); }
        }

        public float THD_I_L3_Max
        {
            get { return tHD_I_L3_Max; }
            set { tHD_I_L3_Max = value;  Changed("THD_I_L3_Max"); }
        }

        public float THD_I_N_Max
        {
            get { return tHD_I_N_Max; }
            set { tHD_I_N_Max = value;  Changed("THD_I_N_Max"); }
        }

        /// <summary>
        /// The current THD extreme minima pair by name with the TS_THD_I_..._ExtMin stamps below. A
        /// value and its stamp still need two separate assignments.
        /// </summary>
        public float THD_I_L1_ExtMin
        {
            get { return tHD_I_L1_ExtMin; }
            set { tHD_I_L1_ExtMin = value;  Changed("THD_I_L1_ExtMin"); }
        }

        public float THD_I_L2_ExtMin
        {
            get { return tHD_I_L2_ExtMin; }
            set { tHD_I_L2_ExtMin = value;  Changed("THD_I_L2_ExtMin"); }
        }

        public float THD_I_L3_ExtMin
        {
            get { return tHD_I_L3_ExtMin; }
            set { tHD_I_L3_ExtMin = value;  Changed("THD_I_L3_ExtMin"); }
        }

        public float THD_I_N_ExtMin
        {
            get { return tHD_I_N_ExtMin; }
            set { tHD_I_N_ExtMin = value;  Changed("THD_I_N_ExtMin"); }
        }

        /// <summary>
        /// The extreme maxima for current THD follow the same L1, L2, L3, N order as the extreme
        /// minima.
        /// </summary>
        public float THD_I_L1_ExtMax
        {
            get { return tHD_I_L1_ExtMax; }
            set { tHD_I_L1_ExtMax = value;  Changed("THD_I_L1_ExtMax"); }
        }

        public float THD_I_L2_ExtMax
        {
            get { return tHD_I_L2_ExtMax; }
            set { tHD_I_L2_ExtMax = value;  Changed("THD_I_L2_ExtMax"); }
        }

        public float THD_I_L3_ExtMax
        {
            get { return tHD_I_L3_ExtMax; }
            set { tHD_I_L3_ExtMax = value;  Changed("THD_I_L3_ExtMax"); }
        }
        public float THD_I_N_ExtMax
        {
            // THD_I_N_ExtMax follows the previous property with no blank line in between, but it
            // belongs to the same _ExtMax block and behaves like the other properties.
            get { return tHD_I_N_ExtMax; }
            set { tHD_I_N_ExtMax = value;  Changed("THD_I_N_ExtMax"); }
        }

        /// <summary>
        /// The timestamps for the four current THD extreme minima are DateTime values, each
        /// announced under its own TS_ name.
        /// </summary>
        public DateTime TS_THD_I_L1_ExtMin
        {
            get { return tS_THD_I_L1_ExtMin; }
            set { tS_THD_I_L1_ExtMin = value;  Changed("TS_THD_I_L1_ExtMin"); }
        }

        public DateTime TS_THD_I_L2_ExtMin
        {
            get { return tS_THD_I_L2_ExtMin; }
            set { tS_THD_I_L2_ExtMin = value;  Changed("TS_THD_I_L2_ExtMin"); }
        }

        public DateTime TS_THD_I_L3_ExtMin
        {
            get { return tS_THD_I_L3_ExtMin; }
            set { tS_THD_I_L3_ExtMin = value;  Changed("TS_THD_I_L3_ExtMin"); }
        }

        public DateTime TS_THD_I_N_ExtMin
        {
            get { return tS_THD_I_N_ExtMin; }
            set { tS_THD_I_N_ExtMin = value;  Changed("TS_THD_I_N_ExtMin"); }
        }

        /// <summary>
        /// The timestamps for the four current THD extreme maxima complete the current THD group.
        /// Each one is set independently of its float value.
        /// </summary>
        public DateTime TS_THD_I_L1_ExtMax
        {
            get { return tS_THD_I_L1_ExtMax; }
            set { tS_THD_I_L1_ExtMax = value;  Changed("TS_THD_I_L1_ExtMax"); }
        }

        public DateTime TS_THD_I_L2_ExtMax
        {
            get { return tS_THD_I_L2_ExtMax; }
            set { tS_THD_I_L2_ExtMax = value;  Changed("TS_THD_I_L2_ExtMax"); }
        }

        public DateTime TS_THD_I_L3_ExtMax
        {
            get { return tS_THD_I_L3_ExtMax; }
            set { tS_THD_I_L3_ExtMax = value;  Changed("TS_THD_I_L3_ExtMax"); }
        }

        public DateTime TS_THD_I_N_ExtMax
        {
            get { return tS_THD_I_N_ExtMax; }
            set { tS_THD_I_N_ExtMax = value;  Changed("TS_THD_I_N_ExtMax"); }
        }

        //Wirkleistung
        public float P_L1
        {
            // The P group (Wirkleistung) has three per-phase values and a gesamt value. Unlike the
            // THD groups, it has a _Min block, and only the gesamt entry has extreme values and
            // timestamps.
            get { return p_L1; }
            set { p_L1 = value;  Changed("P_L1"); }
        }

        public float P_L2
        {
            get { return p_L2; }
            set { p_L2 = value;  Changed("P_L2"); }
        }

        public float P_L3
        {
            get { return p_L3; }
            set { p_L3 = value;  Changed("P_L3"); }
        }

        /// <summary>
        /// P_gesamt is stored separately. Assigning P_L1, P_L2 or P_L3 does not recompute it, so it
        /// changes only when a caller sets it.
        /// </summary>
        public float P_gesamt
        {
            get { return p_gesamt; }
            set { p_gesamt = value;  Changed("P_gesamt"); }
        }

        /// <summary>
        /// P is the first group in this class with _Min properties. Each one is a stored value that
        /// has no link to P_L1_Max or the live P_L1.
        /// </summary>
        public float P_L1_Min
        {
            get { return p_L1_Min; }
            set { p_L1_Min = value;  Changed("P_L1_Min"); }
        }

        public float P_L2_Min
        {
            get { return p_L2_Min; }
            set { p_L2_Min = value;  Changed("P_L2_Min"); }
        }

        public float P_L3_Min
        {
            get { return p_L3_Min; }
            set { p_L3_Min = value;  Changed("P_L3_Min"); }
        }

        public float P_gesamt_Min
        {
            get { return p_gesamt_Min; }
            set { p_gesamt_Min = value;  Changed("P_gesamt_Min"); }
        }

        /// <summary>
        /// The _Mittel block of the P group uses the same four channels in the same order as the
        /// live values: L1, L2, L3, gesamt.
        /// </summary>
        public float P_L1_Mittel
        {
            get { return p_L1_Mittel; }
            set { p_L1_Mittel = value;  Changed("P_L1_Mittel"); }
        }

        public float P_L2_Mittel
        {
            get { return p_L2_Mittel; }
            set { p_L2_Mittel = value;  Changed("P_L2_Mittel"); }
        }

        public float P_L3_Mittel
        {
            get { return p_L3_Mittel; }
            set { p_L3_Mittel = value;  Changed("P_L3_Mittel"); }
        }

        public float P_gesamt_Mittel
        {
            get { return p_gesamt_Mittel; }
            set { p_gesamt_Mittel = value;  Changed("P_gesamt_Mittel"); }
        }

        /// <summary>
        /// The _Max values are stored without comparison to the matching _Min values, so a maximum
        /// smaller than its minimum is accepted.
        /// </summary>
        public float P_L1_Max
        {
            get { return p_L1_Max; }
            set { p_L1_Max = value;  Changed("P_L1_Max"); }
        }

        public float P_L2_Max
        {
            get { return p_L2_Max; }
            set { p_L2_Max = value;  Changed("P_L2_Max"); }
        }

        public float P_L3_Max
        {
            get { return p_L3_Max; }
            set { p_L3_Max = value;  Changed("P_L3_Max"); }
        }

        public float P_gesamt_Max
        {
            get { return p_gesamt_Max; }
            set { p_gesamt_Max = value;  Changed("P_gesamt_Max"); }
        }

        /// <summary>
        /// Only the gesamt channel of the P group has extreme values. No per-phase P_L1_ExtMin or
        /// similar property exists in this group.
        /// </summary>
        public float P_gesamt_ExtMin
        {
            get { return p_gesamt_ExtMin; }
            set { p_gesamt_ExtMin = value;  Changed("P_gesamt_ExtMin"); }
        }

        public float P_gesamt_ExtMax
        {
            get { return p_gesamt_ExtMax; }
            set { p_gesamt_ExtMax = value;  Changed("P_gesamt_ExtMax"); }
        }

        /// <summary>
        /// These two stamps record when P_gesamt_ExtMin and P_gesamt_ExtMax occurred. Each is
        /// announced separately from its float value.
        /// </summary>
        public DateTime TS_P_gesamt_ExtMin
        {
            get { return tS_P_gesamt_ExtMin; }
            set { tS_P_gesamt_ExtMin = value;  Changed("TS_P_gesamt_ExtMin"); }
        }

        public DateTime TS_P_gesamt_ExtMax
        {
            get { return tS_P_gesamt_ExtMax; }
            set { tS_P_gesamt_ExtMax = value;  Changed("TS_P_gesamt_ExtMax"); }
        }

        //Blindleistung

        public float Q_L1
        {
            // The Q group (Blindleistung) uses the same layout as P: four live values, then _Min,
            // _Mittel and _Max blocks, then gesamt-only extreme values and stamps. It adds the Q50
            // values at the end.
            get { return q_L1; }
            set { q_L1 = value;  Changed("Q_L1"); }
        }

        public float Q_L2
        {
            get { return q_L2; }
            set { q_L2 = value;  Changed("Q_L2"); }
        }

        public float Q_L3
        {
            get { return q_L3; }
            set { q_L3 = value;  Changed("Q_L3"); }
        }

        /// <summary>
        /// Q_gesamt is a separately stored value. Nothing here derives it from Q_L1 to Q_L3.
        /// </summary>
        public float Q_gesamt
        {
            get { return q_gesamt; }
            set { q_gesamt = value;  Changed("Q_gesamt"); }
        }

        /// <summary>
        /// The Q minima follow the same four-channel order as the P minima.
        /// </summary>
        public float Q_L1_Min
        {
            get { return q_L1_Min; }
            set { q_L1_Min = value;  Changed("Q_L1_Min"); }
        }

        public float Q_L2_Min
        {
            get { return q_L2_Min; }
            set { q_L2_Min = value;  Changed("Q_L2_Min"); }
        }

        public float Q_L3_Min
        {
            get { return q_L3_Min; }
            set { q_L3_Min = value;  Changed("Q_L3_Min"); }
        }

        public float Q_gesamt_Min
        {
            get { return q_gesamt_Min; }
            set { q_gesamt_Min = value;  Changed("Q_gesamt_Min"); }
        }

        /// <summary>
        /// The Q _Mittel block stores four independent values, each with its own notification name.
        /// </summary>
        public float Q_L1_Mittel
        {
            get { return q_L1_Mittel; }
            set { q_L1_Mittel = value;  Changed("Q_L1_Mittel"); }
        }

        public float Q_L2_Mittel
        {
            get { return q_L2_Mittel; }
            set { q_L2_Mittel = value;  Changed("Q_L2_Mittel"); }
        }

        public float Q_L3_Mittel
        {
            get { return q_L3_Mittel; }
            set { q_L3_Mittel = value;  Changed("Q_L3_Mittel"); }
        }

        public float Q_gesamt_Mittel
        {
            get { return q_gesamt_Mittel; }
            set { q_gesamt_Mittel = value;  Changed("Q_gesamt_Mittel"); }
        }

        /// <summary>
        /// The Q maxima are stored as given, with no check against the minima or the live values.
        /// </summary>
        public float Q_L1_Max
        {
            get { return q_L1_Max; }
            set { q_L1_Max = value;  Changed("Q_L1_Max"); }
        }

        public float Q_L2_Max
        {
            get { return q_L2_Max; }
            set { q_L2_Max = value;  Changed("Q_L2_Max"); }
        }

        public float Q_L3_Max
        {
            get { return q_L3_Max; }
            set { q_L3_Max = value;  Changed("Q_L3_Max"); }
        }

        public float Q_gesamt_Max
        {
            get { return q_gesamt_Max; }
            set { q_gesamt_Max = value;  Changed("Q_gesamt_Max"); }
        }

        /// <summary>
        /// As in the P group, only Q_gesamt has extreme values, and each one pairs with a
        /// TS_Q_gesamt_ stamp below.
        /// </summary>
        public float Q_gesamt_ExtMin
        {
            get { return q_gesamt_ExtMin; }
            set { q_gesamt_ExtMin = value;  Changed("Q_gesamt_ExtMin"); }
        }

        public float Q_gesamt_ExtMax
        {
            get { return q_gesamt_ExtMax; }
            set { q_gesamt_ExtMax = value;  Changed("Q_gesamt_ExtMax"); }
        }

        /// <summary>
        /// The two Q extreme-value stamps must be assigned separately from Q_gesamt_ExtMin and
        /// Q_gesamt_ExtMax. Listeners can see the two updates in between.
        /// </summary>
        public DateTime TS_Q_gesamt_ExtMin
        {
            get { return tS_Q_gesamt_ExtMin; }
            set { tS_Q_gesamt_ExtMin = value;  Changed("TS_Q_gesamt_ExtMin"); }
        }

        public DateTime TS_Q_gesamt_ExtMax
        {
            get { return tS_Q_gesamt_ExtMax; }
            set { tS_Q_gesamt_ExtMax = value;  Changed("TS_Q_gesamt_ExtMax"); }
        }

        /// <summary>
        /// Q50_L1 through Q50_gesamt are four extra Q values with no _Min, _Mittel, _Max or extreme
        /// variants. Their notification names carry the Q50 prefix, so they never mix with the
        /// plain Q_ names.
        /// </summary>
        public float Q50_L1
        {
            get { return q50_L1; }
            set { q50_L1 = value;  Changed("Q50_L1"); }
        }

        public float Q50_L2
        {
            get { return q50_L2; }
            set { q50_L2 = value;  Changed("Q50_L2"); }
        }

        public float Q50_L3
        {
            get { return q50_L3; }
            set { q50_L3 = value;  Changed("Q50_L3"); }
        }

        /// <summary>
        /// Q50_gesamt is stored on its own, just like Q_gesamt. Assigning the per-phase Q50 values
        /// does not update it.
        /// </summary>
        public float Q50_gesamt
        {
            get { return q50_gesamt; }
            set { q50_gesamt = value;  Changed("Q50_gesamt"); }
        }

        //Scheinleistung

        public float S_L1
        {
            // The S group (Scheinleistung) repeats the P layout exactly: four live values, _Min,
            // _Mittel and _Max blocks, and gesamt-only extreme values with timestamps.
            get { return s_L1; }
            set { s_L1 = value;  Changed("S_L1"); }
        }

        public float S_L2
        {
            get { return s_L2; }
            set { s_L2 = value;  Changed("S_L2"); }
        }

        public float S_L3
        {
            get { return s_L3; }
            set { s_L3 = value;  Changed("S_L3"); }
        }

        /// <summary>
        /// S_gesamt is not computed from the phase values or from P and Q. It holds only what a
        /// caller assigns.
        /// </summary>
        public float S_gesamt
        {
            get { return s_gesamt; }
            set { s_gesamt = value;  Changed("S_gesamt"); }
        }

        /// <summary>
        /// The S minima use the same L1, L2, L3, gesamt order as the other power groups.
        /// </summary>
        public float S_L1_Min
        {
            get { return s_L1_Min; }
            set { s_L1_Min = value;  Changed("S_L1_Min"); }
        }

        public float S_L2_Min
        {
            get { return s_L2_Min; }
            set { s_L2_Min = value;  Changed("S_L2_Min"); }
        }

        public float S_L3_Min
        {
            get { return s_L3_Min; }
            set { s_L3_Min = value;  Changed("S_L3_Min"); }
        }

        public float S_gesamt_Min
        {
            get { return s_gesamt_Min; }
            set { s_gesamt_Min = value;  Changed("S_gesamt_Min"); }
        }

        /// <summary>
        /// The S _Mittel values are independent fields, and each one raises its own change
        /// notification.
        /// </summary>
        public float S_L1_Mittel
        {
            get { return s_L1_Mittel; }
            set { s_L1_Mittel = value;  Changed("S_L1_Mittel"); }
        }

        public float S_L2_Mittel
        {
            get { return s_L2_Mittel; }
            set { s_L2_Mittel = value;  Changed("S_L2_Mittel"); }
        }

        public float S_L3_Mittel
        {
            get { return s_L3_Mittel; }
            set { s_L3_Mittel = value;  Changed("S_L3_Mittel"); }
        }

        public float S_gesamt_Mittel
        {
            get { return s_gesamt_Mittel; }
            set { s_gesamt_Mittel = value;  Changed("S_gesamt_Mittel"); }
        }

        /// <summary>
        /// The S maxima are accepted without range checks. A float value of any sign is stored and
        /// passed on as is.
        /// </summary>
        public float S_L1_Max
        {
            get { return s_L1_Max; }
            set { s_L1_Max = value;  Changed("S_L1_Max"); }
        }

        public float S_L2_Max
        {
            get { return s_L2_Max; }
            set { s_L2_Max = value;  Changed("S_L2_Max"); }
        }

        public float S_L3_Max
        {
            get { return s_L3_Max; }
            set { s_L3_Max = value;  Changed("S_L3_Max"); }
        }

        public float S_gesamt_Max
        {
            get { return s_gesamt_Max; }
            set { s_gesamt_Max = value;  Changed("S_gesamt_Max"); }
        }

        /// <summary>
        /// S_gesamt_ExtMin and S_gesamt_ExtMax are the only S extreme values, matching the
        /// gesamt-only pattern of the P and Q groups.
        /// </summary>
        public float S_gesamt_ExtMin
        {
            get { return s_gesamt_ExtMin; }
            set { s_gesamt_ExtMin = value;  Changed("S_gesamt_ExtMin"); }
        }

        public float S_gesamt_ExtMax
        {
            get { return s_gesamt_ExtMax; }
            set { s_gesamt_ExtMax = value;  Changed("S_gesamt_ExtMax"); }
        }

        /// <summary>
        /// These two stamps record the times of the S gesamt extreme values. They are set and
        /// announced independently of those values.
        /// </summary>
        public DateTime TS_S_gesamt_ExtMin
        {
            get { return tS_S_gesamt_ExtMin; }
            set { tS_S_gesamt_ExtMin = value;  Changed("TS_S_gesamt_ExtMin"); }
        }

        public DateTime TS_S_gesamt_ExtMax
        {
            get { return tS_S_gesamt_ExtMax; }
            set { tS_S_gesamt_ExtMax = value;  Changed("TS_S_gesamt_ExtMax"); }
        }

        //Leistungsfaktor

        public float LF_L1
        {
            // The LF group (Leistungsfaktor) has live, _Min, _Mittel and _Max blocks for L1, L2,
            // L3 and gesamt, but unlike P, Q and S it has no extreme values or timestamps.
            get { return lF_L1; }
            set { lF_L1 = value;  Changed("LF_L1"); }
        }

        public float LF_L2
        {
            get { return lF_L2; }
            set { lF_L2 = value;  Changed("LF_L2"); }
        }

        public float LF_L3
        {
            get { return lF_L3; }
            set { lF_L3 = value;  Changed("LF_L3"); }
        }

        /// <summary>
        /// LF_gesamt is stored as given. Nothing here relates it to the P, Q or S values, so
        /// keeping them consistent is up to the caller.
        /// </summary>
        public float LF_gesamt
        {
            get { return lF_gesamt; }
            set { lF_gesamt = value;  Changed("LF_gesamt"); }
        }

        /// <summary>
        /// The LF minima are not limited to any interval. Any float, including values outside what
        /// a displayed factor might use, is stored unchanged.
        /// </summary>
        public float LF_L1_Min
        {
            get { return lF_L1_Min; }
            set { lF_L1_Min = value;  Changed("LF_L1_Min"); }
        }

        public float LF_L2_Min
        {
            get { return lF_L2_Min; }
            set { lF_L2_Min = value;  Changed("LF_L2_Min"); }
        }

        public float LF_L3_Min
        {
            get { return lF_L3_Min; }
            set { lF_L3_Min = value;  Changed("LF_L3_Min"); }
        }

        public float LF_gesamt_Min
        {
            get { return lF_gesamt_Min; }
            set { lF_gesamt_Min = value;  Changed("LF_gesamt_Min"); }
        }

        /// <summary>
        /// The LF _Mittel block follows the same four-channel order as the rest of the power
        /// groups.
        /// </summary>
        public float LF_L1_Mittel
        {
            get { return lF_L1_Mittel; }
            set { lF_L1_Mittel = value;  Changed("LF_L1_Mittel"); }
        }

        public float LF_L2_Mittel
        {
            get { return lF_L2_Mittel; }
            set { lF_L2_Mittel = value;  Changed("LF_L2_Mittel"); }
        }

        public float LF_L3_Mittel
        {
            get { return lF_L3_Mittel; }
            set { lF_L3_Mittel = value;  Changed("LF_L3_Mittel"); }
        }

        public float LF_gesamt_Mittel
        {
            get { return lF_gesamt_Mittel; }
            set { lF_gesamt_Mittel = value;  Changed("LF_gesamt_Mittel"); }
        }

        /// <summary>
        /// The LF maxima close the class's property list. A new measurement needs its own backing
        /// field and a property whose Changed string matches its name exactly.
        /// </summary>
        public float LF_L1_Max
        {
            get { return lF_L1_Max; }
            set { lF_L1_Max = value;  Changed("LF_L1_Max"); }
        }

        public float LF_L2_Max
        {
            get { return lF_L2_Max; }
            set { lF_L2_Max = value;  Changed("LF_L2_Max"); }
        }

        public float LF_L3_Max
        {
            get { return lF_L3_Max; }
            set { lF_L3_Max = value;  Changed("LF_L3_Max"); }
        }

        public float LF_gesamt_Max
        {
            get { return lF_gesamt_Max; }
            // This is the last setter and follows the same assign-then-notify order as every other
            // setter. Any property added later should keep that order so handlers read the new
            // value.
            set { lF_gesamt_Max = value;  Changed("LF_gesamt_Max"); }
        }
    }
}
