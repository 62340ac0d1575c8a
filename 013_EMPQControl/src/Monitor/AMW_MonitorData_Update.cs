/*
 * Refreshes the monitor view model in one pass. It polls the EMPQ device with a series of requests
 * and copies the decoded reply fields into bound properties. Each request goes through
 * SWC.DoAuftrag and counts as successful only when no error comes back and check is true; then its
 * Status_ flag is set and fields are read at fixed offsets, otherwise only the Status_ flag is
 * cleared and the earlier values stay. Core readings are polled on every call, while interval and
 * extreme values of a group are requested only while that group's Exp..._IsExpanded flag is set.
 * Config.BasicSettings and the S0 input and output settings supply labels, units, digit counts and
 * full-scale ranges during the same pass.
 */
using System;

namespace EMPQ_Control.Monitor
{
    public partial class AMW_MonitorData : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Runs one full refresh and reports problems through its return value instead of throwing,
        /// for everything inside the try block. The value returned is err1 from the last request in
        /// that block, the SA_S0_Zustand query, which runs on every pass, so null means that
        /// request succeeded. Failures of earlier requests show only in their Status_ flags.
        /// Exceptions raised before the try, for example by the time-event lookup or the digit
        /// helpers, are not caught here and reach the caller.
        /// </summary>
        public Exception Update()
        {
            //Aktuelle Zeit
            Jetzt = DateTime.Now;

            //Intervalllänge als Text
            TIMEEVENT timeEvent = TIMEEVENT.Find(Config.BasicSettings.Averaging_TimeEvent_ID);
            // The averaging interval text comes from the TIMEEVENT found for the configured ID.
            // When Find returns null, the text becomes an empty string rather than keeping the
            // previous one.
            if (timeEvent != null) Intervalldauer = timeEvent.ToString(); else Intervalldauer = string.Empty;

            // secTimeOut and check are out-parameters shared by every DoAuftrag call in this
            // method, so after each call they describe only that most recent request.
            float secTimeOut;
            bool check;


            // Achtung: "Config.BasicSettings.THD_AquireMode" darf hier beim ersten Aufruf von SA_THDAquireMode.Read() ggf. noch den Default
            // haben, daher im Folgenden prüfen und ggf. auf den danach korrekten Wert ändern.

            THD_AquireMode tmp_THD_AquireMode = Config.BasicSettings.THD_AquireMode;
            // err receives the results of the acquire-mode and clock queries only; neither of them
            // becomes the returned value, which is taken from err1.
            Exception err = null;
            // The acquire mode is queried on every refresh. Byte 0 of the reply is cast to
            // THD_AquireMode and stored only in the local copy, so Config.BasicSettings itself is
            // left unchanged. If the request fails or check is false, the configured value is used
            // for the whole pass.
            err = SWC.DoAuftrag(SA_THDAquireMode, out secTimeOut, out check);
            if ((err == null) && check)
                tmp_THD_AquireMode = (THD_AquireMode)SA_THDAquireMode.rByte(0);
            // iOffset is where the THD block starts inside every mode-dependent THD reply read
            // below: 0 in Fundamental mode, 40 in Effective and Absolute mode. Per-channel offsets
            // are added to it; for example, THD of L2-N in Effective mode is read at 40 + 4 = 44,
            // in Fundamental mode at 0 + 4 = 4.
            ushort iOffset = (ushort)((tmp_THD_AquireMode == THD_AquireMode.Fundamental) ? 0 : 40);

            // Chooses the THD labels and units for the mode. A byte value that matches none of the
            // three cases leaves labels and units as an earlier refresh set them.
            switch (tmp_THD_AquireMode)
            {
                // Fundamental and Effective differ only in their label texts; both show THD and
                // harmonics in percent.
                case THD_AquireMode.Fundamental:
                    LabelTHD_U = AktuelleMesswerte_Monitor_Res.THD_Uf;
                    LabelTHD_I = AktuelleMesswerte_Monitor_Res.THD_If;
                    Einheit_THDundHarmU = "%";
                    Einheit_THDundHarmI = "%";
                    break;
                case THD_AquireMode.Effective:
                    LabelTHD_U = AktuelleMesswerte_Monitor_Res.THD_Ue;
                    LabelTHD_I = AktuelleMesswerte_Monitor_Res.THD_Ie;
                    Einheit_THDundHarmU = "%";
                    Einheit_THDundHarmI = "%";
                    break;
                // Absolute mode shows volts and amperes, because further down the percentage
                // readings are multiplied by the RMS values of this pass.
                case THD_AquireMode.Absolute:
                    LabelTHD_U = AktuelleMesswerte_Monitor_Res.THD_Uabs;
                    LabelTHD_I = AktuelleMesswerte_Monitor_Res.THD_Iabs;
                    Einheit_THDundHarmU = "V";
                    Einheit_THDundHarmI = "A";
                    break;
            }
            // Channel names for Ux and Ix are copied from configuration on every pass, so changes
            // there appear on the next refresh.
            LabelUx = Config.BasicSettings.Ux_Name;
            LabelIx = Config.BasicSettings.Ix_Name;

            // Display precision is derived per channel from the configured transformer factors.
            // The power digits use the product of the phase CT and VT factors; for example CT_PH
            // 100 and VT_PH 1 pass 100 to Get_Digits_Leistung.
            Digits_Strom_PH = Get_Digits_Strom(Config.BasicSettings.CT_PH);
            Digits_Strom_N = Get_Digits_Strom(Config.BasicSettings.CT_N);
            Digits_Strom_PE = Get_Digits_Strom(Config.BasicSettings.CT_PE);
            Digits_Spannung_PH = Get_Digits_Spannung(Config.BasicSettings.VT_PH);
            Digits_Spannung_NPE = Get_Digits_Spannung(Config.BasicSettings.VT_NPE);
            Digits_Leistung = Get_Digits_Leistung(Config.BasicSettings.CT_PH * Config.BasicSettings.VT_PH);

            // Bestimmen der aktuell am EMPQ eingestellten Zeit
            err = SWC.DoAuftrag(SA_Uhrzeit, out secTimeOut, out check);
            // On success the device clock is decoded from the UInt32 at offset 0 with the SWTOOLS
            // Time1980ToTime helper and turned into local time. On failure only
            // Status_SA_EMPQ_Zeit is cleared; EMPQ_Zeit keeps its earlier value, and the deviation
            // check below is computed from that value.
            if ((err == null) && check)
            {
                Status_SA_EMPQ_Zeit = true;
                // Every device timestamp in this method goes through the same two steps,
                // Time1980ToTime on the raw UInt32 and then ToLocalTime, so all displayed times
                // share one time zone.
                EMPQ_Zeit = SWTOOLS.swtools.Time1980ToTime(SA_Uhrzeit.rUInt32(0)).ToLocalTime();
            }
            else Status_SA_EMPQ_Zeit = false;
            // Full-scale values are the configured factors times fixed multipliers: 8 for the
            // currents and 690 for the voltages. For example CT_PH 50 gives I_ph_Vollausschlag
            // 400, and VT_PH 2 gives U_ph_Vollausschlag 1380.
            I_ph_Vollausschlag = Config.BasicSettings.CT_PH * 8;
            I_n_Vollausschlag = Config.BasicSettings.CT_N * 8;
            I_pe_Vollausschlag = Config.BasicSettings.CT_PE * 8;
            U_ph_Vollausschlag = Config.BasicSettings.VT_PH * 690;
            // U_Lx_Vollausschlag is computed from VT_PH with the same multiplier as the phase
            // voltage, so both end up equal.
            U_Lx_Vollausschlag = Config.BasicSettings.VT_PH * 690;

            // The tooltip is cleared before the check and then set again from its result, so no
            // text from the previous refresh survives this block.
            Tooltip_TimeError = null;
            // Abweichung is device time minus PC time in seconds. A device clock at 12:00:15
            // against a PC at 12:00:00 gives +15, whose magnitude exceeds 10, so the clock
            // indicator becomes a warning. A result of −8 stays normal.
            double Abweichung = EMPQ_Zeit.Subtract(DateTime.Now).TotalSeconds;
            if (Math.Abs(Abweichung) > 10) //Abweichung mehr als 10 Sekunden?
                St_TimeError = MesswertAnzeige.ValueDisplayMode.warning;
            else
                St_TimeError = MesswertAnzeige.ValueDisplayMode.normal;
            // In warning state the signed deviation is formatted into the localized resource text;
            // in normal state the tooltip stays null.
            if (St_TimeError == MesswertAnzeige.ValueDisplayMode.warning)
                Tooltip_TimeError = string.Format(AktuelleMesswerte_Monitor_Res.ErrTxtAbweichungZuPCZeit, Abweichung);
            else
                Tooltip_TimeError = null;

            // Zustand des EMPQ (Alarmmeldungen und Zeitserverfehler)
            Exception err1 = SWC.DoAuftrag(SA_Alarmflags, out secTimeOut, out check);
            if ((err1 == null) && check)
            {
                // A successful alarm query sets only this Status_ flag. The indicators below then
                // decode individual bytes of the reply.
                Status_SA_Alarmflags = true;
                // Byte 1 of the alarm flags marks a time-server fault; any nonzero value sets
                // Fehler_Zeitserver to error, zero sets it to normal.
                Fehler_Zeitserver = (SA_Alarmflags.rByte(1) > 0) ?
                        MesswertAnzeige.ValueDisplayMode.error : MesswertAnzeige.ValueDisplayMode.normal;
                // nur wenn definiert wert aus unten  ...
                if ((Fehler_Zeitserver == MesswertAnzeige.ValueDisplayMode.error) && (Config.BasicSettings.TimeServer.Trim() != string.Empty))
                {
                    // ... 'Rote Ampel' nur prüfen ob Zeitserver eine Rolle spielt
                    if (Fehler_Zeitserver == MesswertAnzeige.ValueDisplayMode.error)
                    {
                        // A time-server fault overrides the deviation result only when a time
                        // server is configured, that is when the setting is non-blank after Trim.
                        // It then raises St_TimeError to error and replaces the tooltip with the
                        // time-server text, which still receives the deviation as format argument.
                        St_TimeError = Fehler_Zeitserver;
                        Tooltip_TimeError = string.Format(AktuelleMesswerte_Monitor_Res.ErrTxtTimerServerError, Abweichung);
                    }
                }
                // Byte 5 flags a temperature-sensor fault. Nonzero marks the sensor as error and
                // collapses the temperature display; zero makes the display visible again. When
                // the alarm request fails, these indicators and the time-server state keep their
                // earlier values.
                Fehler_Temperaturfühler = (SA_Alarmflags.rByte(5) > 0) ?
                        MesswertAnzeige.ValueDisplayMode.error : MesswertAnzeige.ValueDisplayMode.normal;
                Visibility_Temperaturanzeige = (SA_Alarmflags.rByte(5) > 0) ?
                        System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
            else Status_SA_Alarmflags = false;

            // ab hier kommen die Messwerte ...
            try
            {
                // From here on every request is inside the try block. An exception from DoAuftrag
                // or from a read ends the rest of the refresh and is returned; properties assigned
                // before it keep their new values.
                err1 = SWC.DoAuftrag(SA_Ueff, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    // Each Status_SA_ flag is true only while the last request of that name
                    // succeeded. A later failed repeat of the same request in this pass clears it
                    // again.
                    Status_SA_Ueff = true;
                    // The RMS voltage reply holds six consecutive 4-byte floats: three
                    // phase-to-neutral values at 0, 4 and 8, followed by the line-to-line values
                    // at 12, 16 and 20.
                    U_L1_N = SA_Ueff.rSingle(0);
                    U_L2_N = SA_Ueff.rSingle(4);
                    U_L3_N = SA_Ueff.rSingle(8);
                    U_L1_L2 = SA_Ueff.rSingle(12);
                    U_L2_L3 = SA_Ueff.rSingle(16);
                    U_L3_L1 = SA_Ueff.rSingle(20);
                }
                else Status_SA_Ueff = false;

                err1 = SWC.DoAuftrag(SA_Ieff, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    // These currents are also the multipliers for the Absolute-mode THD scaling
                    // further down, so this request has to run before SA_THD_UI.
                    Status_SA_Ieff = true;
                    // Phase currents L1–L3 and the neutral current follow each other in 4-byte
                    // steps from offset 0.
                    I_L1 = SA_Ieff.rSingle(0);
                    I_L2 = SA_Ieff.rSingle(4);
                    I_L3 = SA_Ieff.rSingle(8);
                    I_N = SA_Ieff.rSingle(12);
                }
                else Status_SA_Ieff = false;

                err1 = SWC.DoAuftrag(SA_Asymetrie, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_Asymetrie = true;
                    // U_Asym and I_Asym at 0 and 4 are the present values. The same request is
                    // sent again later for the interval average and maximum at other offsets.
                    U_Asym = SA_Asymetrie.rSingle(0);
                    I_Asym = SA_Asymetrie.rSingle(4);
                }
                else Status_SA_Asymetrie = false;

                err1 = SWC.DoAuftrag(SA_UI_PEN, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_UI_PEN = true;
                    // SA_UI_PEN is requested up to three times per refresh: here for present
                    // values, again for the N-PE voltage statistics, and again in the current
                    // group. Each call is a separate exchange, and Status_SA_UI_PEN reflects
                    // whichever ran last. Here I_Diff is at 0, I_PE at 8 and U_N_PE at 12.
                    U_N_PE = SA_UI_PEN.rSingle(12);
                    I_PE = SA_UI_PEN.rSingle(8);
                    I_Diff = SA_UI_PEN.rSingle(0);
                }
                else Status_SA_UI_PEN = false;

                err1 = SWC.DoAuftrag(SA_THD_UI, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_THD_UI = true;
                    // The mode used here is the local copy from the start of Update, so THD
                    // scaling and the labels chosen in the switch always agree within one pass.
                    if (tmp_THD_AquireMode == THD_AquireMode.Absolute)
                    {
                        // 100% für THD entspricht zugehörigem Grundschwingungsanteil U1 bzw. I1. Anteil der einzelnen OW ist %-Anteil der Grundschwingung.
                        THD_U_L1_N = SA_THD_UI.rSingle(iOffset) / 100F * U_L1_N;
                        THD_U_L2_N = SA_THD_UI.rSingle((ushort)(iOffset + 4)) / 100F * U_L2_N;
                        THD_U_L3_N = SA_THD_UI.rSingle((ushort)(iOffset + 8)) / 100F * U_L3_N;

                        // Line-to-line THD follows the three phase-to-neutral floats at iOffset +
                        // 12 to + 20 and is scaled by the matching line-to-line RMS voltages.
                        THD_U_L1_L2 = SA_THD_UI.rSingle((ushort)(iOffset + 12)) / 100F * U_L1_L2;
                        THD_U_L2_L3 = SA_THD_UI.rSingle((ushort)(iOffset + 16)) / 100F * U_L2_L3;
                        THD_U_L3_L1 = SA_THD_UI.rSingle((ushort)(iOffset + 20)) / 100F * U_L3_L1;

                        // The four current THD values close the block at iOffset + 24 to + 36 and
                        // are scaled by I_L1–I_L3 and I_N; the block therefore spans ten floats,
                        // 40 bytes.
                        THD_I_L1 = SA_THD_UI.rSingle((ushort)(iOffset + 24)) / 100F * I_L1;
                        THD_I_L2 = SA_THD_UI.rSingle((ushort)(iOffset + 28)) / 100F * I_L2;
                        THD_I_L3 = SA_THD_UI.rSingle((ushort)(iOffset + 32)) / 100F * I_L3;
                        THD_I_N = SA_THD_UI.rSingle((ushort)(iOffset + 36)) / 100F * I_N;
                    }
                    else // Bel. Modus
                    {
                        // In Fundamental and Effective mode the floats are shown as read, as
                        // percentages; the two modes differ only in the start offset chosen by
                        // iOffset.
                        THD_U_L1_N = SA_THD_UI.rSingle(iOffset); 
                        THD_U_L2_N = SA_THD_UI.rSingle((ushort)(iOffset + 4)); 
                        THD_U_L3_N = SA_THD_UI.rSingle((ushort)(iOffset + 8)); 
                                        
                        THD_U_L1_L2 = SA_THD_UI.rSingle((ushort)(iOffset + 12)); 
                        THD_U_L2_L3 = SA_THD_UI.rSingle((ushort)(iOffset + 16)); 
                        THD_U_L3_L1 = SA_THD_UI.rSingle((ushort)(iOffset + 20)); 
                                        
                        THD_I_L1 = SA_THD_UI.rSingle((ushort)(iOffset + 24)); 
                        THD_I_L2 = SA_THD_UI.rSingle((ushort)(iOffset + 28));
                        THD_I_L3 = SA_THD_UI.rSingle((ushort)(iOffset + 32));
                        THD_I_N = SA_THD_UI.rSingle((ushort)(iOffset + 36)); 
                    }
                }
                else Status_SA_THD_UI = false;

                // This reply feeds the main power row on every refresh, independent of any
                // expander.
                err1 = SWC.DoAuftrag(SA_Leistung, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_Leistung = true;
                    // SA_Leistung packs per-phase values and a total in blocks of four floats:
                    // active power P at 0–12, apparent power S at 16–28, reactive power Q at
                    // 32–44. Power factor follows at 68–80 and frequency at 84; offsets 48–64 are
                    // not read here.
                    P_L1 = SA_Leistung.rSingle(0);
                    P_L2 = SA_Leistung.rSingle(4);
                    P_L3 = SA_Leistung.rSingle(8);
                    P_gesamt = SA_Leistung.rSingle(12);
                    S_L1 = SA_Leistung.rSingle(16);
                    S_L2 = SA_Leistung.rSingle(20);
                    S_L3 = SA_Leistung.rSingle(24);
                    S_gesamt = SA_Leistung.rSingle(28);
                    Q_L1 = SA_Leistung.rSingle(32);
                    Q_L2 = SA_Leistung.rSingle(36);
                    Q_L3 = SA_Leistung.rSingle(40);
                    Q_gesamt = SA_Leistung.rSingle(44);
                    LF_L1 = SA_Leistung.rSingle(68);
                    LF_L2 = SA_Leistung.rSingle(72);
                    LF_L3 = SA_Leistung.rSingle(76);
                    LF_gesamt = SA_Leistung.rSingle(80);
                    Frequenz = SA_Leistung.rSingle(84);
                }
                else Status_SA_Leistung = false;

                // From the 50 Hz power reply only reactive power and cos phi are taken.
                err1 = SWC.DoAuftrag(SA_Leistung50Hz, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_Leistung50Hz = true;
                    // Q50 per phase is read at 24, 28 and 32; no total is read from the reply.
                    Q50_L1 = SA_Leistung50Hz.rSingle(24);
                    Q50_L2 = SA_Leistung50Hz.rSingle(28);
                    Q50_L3 = SA_Leistung50Hz.rSingle(32);
                    // The total is computed on the PC as the sum of the three phases; for example
                    // 1.2 + 0.8 + 1.0 gives 3.0.
                    Q50_gesamt = Q50_L1 + Q50_L2 + Q50_L3;

                    // Cos phi comes in four blocks of L1, L2, L3 and total, starting at 40, 60, 80
                    // and 100 for present, minimum, average and maximum; each block is 16 bytes
                    // long, followed by a 4-byte gap before the next block.
                    CosPhi_L1 = SA_Leistung50Hz.rSingle(40);
                    CosPhi_L2 = SA_Leistung50Hz.rSingle(44);
                    CosPhi_L3 = SA_Leistung50Hz.rSingle(48);
                    CosPhi_gesamt = SA_Leistung50Hz.rSingle(52);

                    CosPhi_L1_Min = SA_Leistung50Hz.rSingle(60);
                    CosPhi_L2_Min = SA_Leistung50Hz.rSingle(64);
                    CosPhi_L3_Min = SA_Leistung50Hz.rSingle(68);
                    CosPhi_gesamt_Min = SA_Leistung50Hz.rSingle(72);

                    CosPhi_L1_Mittel = SA_Leistung50Hz.rSingle(80);
                    CosPhi_L2_Mittel = SA_Leistung50Hz.rSingle(84);
                    CosPhi_L3_Mittel = SA_Leistung50Hz.rSingle(88);
                    CosPhi_gesamt_Mittel = SA_Leistung50Hz.rSingle(92);

                    CosPhi_L1_Max = SA_Leistung50Hz.rSingle(100);
                    CosPhi_L2_Max = SA_Leistung50Hz.rSingle(104);
                    CosPhi_L3_Max = SA_Leistung50Hz.rSingle(108);
                    CosPhi_gesamt_Max = SA_Leistung50Hz.rSingle(112);
                }
                else Status_SA_Leistung50Hz = false;

                // Extremes of the total cos phi are fetched only while the cos phi group is
                // expanded. They share SA_Ieff_ExtremMin and SA_Ieff_ExtremMax with the current
                // group, using the value at 40 and its timestamp at 44.
                if (ExpCosPhi_IsExpanded)
                {
                    err1 = SWC.DoAuftrag(SA_Ieff_ExtremMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Ieff_ExtremMin = true;
                        CosPhiGes_ExtMin = SA_Ieff_ExtremMin.rSingle(40);
                        // Extreme timestamps are UInt32 fields placed directly after their value
                        // and decoded the same way as the device clock.
                        TS_CosPhiGes_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ieff_ExtremMin.rUInt32(44)).ToLocalTime();
                    }
                    else Status_SA_Ieff_ExtremMin = false;

                    err1 = SWC.DoAuftrag(SA_Ieff_ExtremMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Ieff_ExtremMax = true;
                        CosPhiGes_ExtMax = SA_Ieff_ExtremMax.rSingle(40);
                        TS_CosPhiGes_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ieff_ExtremMax.rUInt32(44)).ToLocalTime();
                    }
                    else Status_SA_Ieff_ExtremMax = false;
                }

                // The flicker reply is polled on every refresh. It holds the Kz_ values for L1–L3
                // at 0–8 and the Lz_ values at 12–20.
                err1 = SWC.DoAuftrag(SA_Flicker, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_Flicker = true;
                    Kz_Flicker_L1 = SA_Flicker.rSingle(0);
                    Kz_Flicker_L2 = SA_Flicker.rSingle(4);
                    Kz_Flicker_L3 = SA_Flicker.rSingle(8);
                    Lz_Flicker_L1 = SA_Flicker.rSingle(12);
                    Lz_Flicker_L2 = SA_Flicker.rSingle(16);
                    Lz_Flicker_L3 = SA_Flicker.rSingle(20);
                }
                else Status_SA_Flicker = false;

                // The phase-to-neutral voltage statistics are polled on every refresh and spaced
                // 28 bytes apart: minima at 0–8, averages at 28–36, maxima at 56–64. The
                // line-to-line entries between them, at 12–20, 40–48 and 68–76, are read only in
                // the PhPh group below.
                err1 = SWC.DoAuftrag(SA_Ueff_Interv, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_Ueff_Interv = true;
                    U_L1_N_Min = SA_Ueff_Interv.rSingle(0);
                    U_L2_N_Min = SA_Ueff_Interv.rSingle(4);
                    U_L3_N_Min = SA_Ueff_Interv.rSingle(8);

                    U_L1_N_Mittel = SA_Ueff_Interv.rSingle(28);
                    U_L2_N_Mittel = SA_Ueff_Interv.rSingle(32);
                    U_L3_N_Mittel = SA_Ueff_Interv.rSingle(36);

                    U_L1_N_Max = SA_Ueff_Interv.rSingle(56);
                    U_L2_N_Max = SA_Ueff_Interv.rSingle(60);
                    U_L3_N_Max = SA_Ueff_Interv.rSingle(64);
                }
                else Status_SA_Ueff_Interv = false;

                // Second SA_UI_PEN query, used for the N-PE voltage minimum, average and maximum
                // at 32, 52 and 72, which are 20 bytes apart.
                err1 = SWC.DoAuftrag(SA_UI_PEN, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_UI_PEN = true;
                    U_N_PE_Min = SA_UI_PEN.rSingle(32);
                    U_N_PE_Mittel = SA_UI_PEN.rSingle(52);
                    U_N_PE_Max = SA_UI_PEN.rSingle(72);
                }
                else Status_SA_UI_PEN = false;

                // Second SA_Asymetrie query. Voltage asymmetry average and maximum come from 20
                // and 40; the current values at 24 and 44 are read in the current group.
                err1 = SWC.DoAuftrag(SA_Asymetrie, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_Asymetrie = true;
                    U_Asym_Mittel = SA_Asymetrie.rSingle(20);
                    U_Asym_Max = SA_Asymetrie.rSingle(40);
                }
                else Status_SA_Asymetrie = false;

                // Phase-to-neutral and N-PE extremes are requested whether or not any group is
                // expanded. The reply begins with the extreme-value reset time at offset 0,
                // followed by value/timestamp pairs 8 bytes apart: N-PE at 28, L1–L3 at 36, 44 and
                // 52. The line-to-line pairs at 4–24 are read in the PhPh group.
                err1 = SWC.DoAuftrag(SA_Ueff_ExtremMin, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_Ueff_ExtremMin = true;
                    // TS_ExtremwertReset is set here on every successful pass and may be
                    // overwritten in the PhPh group below from the same or the maximum reply.
                    TS_ExtremwertReset = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMin.rUInt32(0)).ToLocalTime();

                    U_N_PE_ExtMin = SA_Ueff_ExtremMin.rSingle(28);
                    TS_U_N_PE_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMin.rUInt32(32)).ToLocalTime();

                    U_L1_N_ExtMin = SA_Ueff_ExtremMin.rSingle(36);
                    TS_U_L1_N_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMin.rUInt32(40)).ToLocalTime();

                    U_L2_N_ExtMin = SA_Ueff_ExtremMin.rSingle(44);
                    TS_U_L2_N_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMin.rUInt32(48)).ToLocalTime();

                    U_L3_N_ExtMin = SA_Ueff_ExtremMin.rSingle(52);
                    TS_U_L3_N_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMin.rUInt32(56)).ToLocalTime();
                }
                else Status_SA_Ueff_ExtremMin = false;

                // Voltage asymmetry extreme: value at 0 and timestamp at 4. The current asymmetry
                // pair at 8 and 12 is read in the current group.
                err1 = SWC.DoAuftrag(SA_Asymtrie_UI_ExtremMin, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_Asymtrie_UI_ExtremMin = true;
                    U_Asym_ExtMin = SA_Asymtrie_UI_ExtremMin.rSingle(0);
                    TS_U_Asym_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Asymtrie_UI_ExtremMin.rUInt32(4)).ToLocalTime();
                }
                else Status_SA_Asymtrie_UI_ExtremMin = false;

                // Same layout as the minimum reply, holding maxima instead of minima. Its reset
                // time at offset 0 is read only in the PhPh group.
                err1 = SWC.DoAuftrag(SA_Ueff_ExtremMax, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_Ueff_ExtremMax = true;
                    U_N_PE_ExtMax = SA_Ueff_ExtremMax.rSingle(28);
                    TS_U_N_PE_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMax.rUInt32(32)).ToLocalTime();

                    U_L1_N_ExtMax = SA_Ueff_ExtremMax.rSingle(36);
                    TS_U_L1_N_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMax.rUInt32(40)).ToLocalTime();

                    U_L2_N_ExtMax = SA_Ueff_ExtremMax.rSingle(44);
                    TS_U_L2_N_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMax.rUInt32(48)).ToLocalTime();

                    U_L3_N_ExtMax = SA_Ueff_ExtremMax.rSingle(52);
                    TS_U_L3_N_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMax.rUInt32(56)).ToLocalTime();

                }
                else Status_SA_Ueff_ExtremMax = false;

                err1 = SWC.DoAuftrag(SA_Asymtrie_UI_ExtremMax, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_Asymtrie_UI_ExtremMax = true;
                    U_Asym_ExtMax = SA_Asymtrie_UI_ExtremMax.rSingle(0);
                    TS_U_Asym_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Asymtrie_UI_ExtremMax.rUInt32(4)).ToLocalTime();
                }
                else Status_SA_Asymtrie_UI_ExtremMax = false;

                // Frequency extremes depend on the phase-to-neutral expander, not on a group of
                // their own. They are read from the combined extreme reply at 56, with the
                // timestamp at 60.
                if (ExpSpannungPhN_IsExpanded)
                {
                    err1 = SWC.DoAuftrag(SA_Leistung_Freq_Ableitstrom_ExtremMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_Freq_Ableitstrom_ExtremMin = true;
                        Frequenz_ExtMin = SA_Leistung_Freq_Ableitstrom_ExtremMin.rSingle(56);
                        TS_Frequenz_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Leistung_Freq_Ableitstrom_ExtremMin.rUInt32(60)).ToLocalTime();
                    }
                    else Status_SA_Leistung_Freq_Ableitstrom_ExtremMin = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_Freq_Ableitstrom_ExtremMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_Freq_Ableitstrom_ExtremMax = true;
                        Frequenz_ExtMax = SA_Leistung_Freq_Ableitstrom_ExtremMax.rSingle(56);
                        TS_Frequenz_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Leistung_Freq_Ableitstrom_ExtremMax.rUInt32(60)).ToLocalTime();
                    }
                    else Status_SA_Leistung_Freq_Ableitstrom_ExtremMax = false;
                }

                if (ExpSpannungPhPh_IsExpanded)
                {
                    // Line-to-line statistics send SA_Ueff_Interv again instead of reusing the
                    // reply from earlier in this pass, and read the entries that lie between the
                    // phase-to-neutral blocks.
                    err1 = SWC.DoAuftrag(SA_Ueff_Interv, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Ueff_Interv = true;

                        // Minima at 12–20, averages at 40–48 and maxima at 68–76, each 28 bytes
                        // after the previous block, the same spacing as for the phase-to-neutral
                        // voltages.
                        U_L1_L2_Min = SA_Ueff_Interv.rSingle(12);
                        U_L2_L3_Min = SA_Ueff_Interv.rSingle(16);
                        U_L3_L1_Min = SA_Ueff_Interv.rSingle(20);

                        U_L1_L2_Mittel = SA_Ueff_Interv.rSingle(40);
                        U_L2_L3_Mittel = SA_Ueff_Interv.rSingle(44);
                        U_L3_L1_Mittel = SA_Ueff_Interv.rSingle(48);

                        U_L1_L2_Max = SA_Ueff_Interv.rSingle(68);
                        U_L2_L3_Max = SA_Ueff_Interv.rSingle(72);
                        U_L3_L1_Max = SA_Ueff_Interv.rSingle(76);
                    }
                    else Status_SA_Ueff_Interv = false;

                    err1 = SWC.DoAuftrag(SA_Ueff_ExtremMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Ueff_ExtremMin = true;
                        // TS_ExtremwertReset is written from both extreme replies in this group.
                        // The value from the maximum reply, decoded last, is the one that remains.
                        TS_ExtremwertReset = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMin.rUInt32(0)).ToLocalTime();

                        // Line-to-line extremes are the first three value/timestamp pairs, at 4,
                        // 12 and 20, each with its timestamp 4 bytes later.
                        U_L1_L2_ExtMin = SA_Ueff_ExtremMin.rSingle(4);
                        TS_U_L1_L2_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMin.rUInt32(8)).ToLocalTime();

                        U_L2_L3_ExtMin = SA_Ueff_ExtremMin.rSingle(12);
                        TS_U_L2_L3_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMin.rUInt32(16)).ToLocalTime();

                        U_L3_L1_ExtMin = SA_Ueff_ExtremMin.rSingle(20);
                        TS_U_L3_L1_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMin.rUInt32(24)).ToLocalTime();
                    }
                    else Status_SA_Ueff_ExtremMin = false;

                    err1 = SWC.DoAuftrag(SA_Ueff_ExtremMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Ueff_ExtremMax = true;
                        TS_ExtremwertReset = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMax.rUInt32(0)).ToLocalTime();

                        U_L1_L2_ExtMax = SA_Ueff_ExtremMax.rSingle(4);
                        TS_U_L1_L2_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMax.rUInt32(8)).ToLocalTime();

                        U_L2_L3_ExtMax = SA_Ueff_ExtremMax.rSingle(12);
                        TS_U_L2_L3_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMax.rUInt32(16)).ToLocalTime();

                        U_L3_L1_ExtMax = SA_Ueff_ExtremMax.rSingle(20);
                        TS_U_L3_L1_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ueff_ExtremMax.rUInt32(24)).ToLocalTime();
                    }
                    else Status_SA_Ueff_ExtremMax = false;
                }

                // THD voltage interval values use iOffset like the present values, so their
                // position follows the acquire mode. They are assigned as read, with no
                // multiplication by RMS values in any mode.
                if (ExpTHDSpannung_IsExpanded)
                {
                    err1 = SWC.DoAuftrag(SA_THD_UI_IntervMittel, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_THD_UI_IntervMittel = true;

                        // Phase-to-neutral entries are at iOffset + 0 to + 8 and line-to-line
                        // entries at + 12 to + 20, the same layout as in SA_THD_UI.
                        THD_U_L1_N_Mittel = SA_THD_UI_IntervMittel.rSingle(iOffset);
                        THD_U_L2_N_Mittel = SA_THD_UI_IntervMittel.rSingle((ushort)(iOffset + 4));
                        THD_U_L3_N_Mittel = SA_THD_UI_IntervMittel.rSingle((ushort)(iOffset + 8));

                        THD_U_L1_L2_Mittel = SA_THD_UI_IntervMittel.rSingle((ushort)(iOffset + 12));
                        THD_U_L2_L3_Mittel = SA_THD_UI_IntervMittel.rSingle((ushort)(iOffset + 16));
                        THD_U_L3_L1_Mittel = SA_THD_UI_IntervMittel.rSingle((ushort)(iOffset + 20));
                    }
                    else Status_SA_THD_UI_IntervMittel = false;

                    err1 = SWC.DoAuftrag(SA_THD_UI_IntervMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_THD_UI_IntervMax = true;

                        THD_U_L1_N_Max = SA_THD_UI_IntervMax.rSingle(iOffset);
                        THD_U_L2_N_Max = SA_THD_UI_IntervMax.rSingle((ushort)(iOffset + 4));
                        THD_U_L3_N_Max = SA_THD_UI_IntervMax.rSingle((ushort)(iOffset + 8));

                        THD_U_L1_L2_Max = SA_THD_UI_IntervMax.rSingle((ushort)(iOffset + 12));
                        THD_U_L2_L3_Max = SA_THD_UI_IntervMax.rSingle((ushort)(iOffset + 16));
                        THD_U_L3_L1_Max = SA_THD_UI_IntervMax.rSingle((ushort)(iOffset + 20));
                    }
                    else Status_SA_THD_UI_IntervMax = false;

                    // The THD extreme replies take no mode offset. They hold six value/timestamp
                    // pairs 8 bytes apart: line-to-line first at 0, 8 and 16, then
                    // phase-to-neutral at 24, 32 and 40.
                    err1 = SWC.DoAuftrag(SA_THD_U_ExtremMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_THD_U_ExtremMin = true;

                        THD_U_L1_L2_ExtMin = SA_THD_U_ExtremMin.rSingle(0);
                        TS_THD_U_L1_L2_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_THD_U_ExtremMin.rUInt32(4)).ToLocalTime();

                        THD_U_L2_L3_ExtMin = SA_THD_U_ExtremMin.rSingle(8);
                        TS_THD_U_L2_L3_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_THD_U_ExtremMin.rUInt32(12)).ToLocalTime();

                        THD_U_L3_L1_ExtMin = SA_THD_U_ExtremMin.rSingle(16);
                        TS_THD_U_L3_L1_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_THD_U_ExtremMin.rUInt32(20)).ToLocalTime();

                        THD_U_L1_N_ExtMin = SA_THD_U_ExtremMin.rSingle(24);
                        TS_THD_U_L1_N_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_THD_U_ExtremMin.rUInt32(28)).ToLocalTime();

                        THD_U_L2_N_ExtMin = SA_THD_U_ExtremMin.rSingle(32);
                        TS_THD_U_L2_N_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_THD_U_ExtremMin.rUInt32(36)).ToLocalTime();

                        THD_U_L3_N_ExtMin = SA_THD_U_ExtremMin.rSingle(40);
                        TS_THD_U_L3_N_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_THD_U_ExtremMin.rUInt32(44)).ToLocalTime();
                    }
                    else Status_SA_THD_U_ExtremMin = false;

                    // Same layout as the THD minimum reply, with maxima and their timestamps.
                    err1 = SWC.DoAuftrag(SA_THD_U_ExtremMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_THD_U_ExtremMax = true;

                        THD_U_L1_L2_ExtMax = SA_THD_U_ExtremMax.rSingle(0);
                        TS_THD_U_L1_L2_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_THD_U_ExtremMax.rUInt32(4)).ToLocalTime();

                        THD_U_L2_L3_ExtMax = SA_THD_U_ExtremMax.rSingle(8);
                        TS_THD_U_L2_L3_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_THD_U_ExtremMax.rUInt32(12)).ToLocalTime();

                        THD_U_L3_L1_ExtMax = SA_THD_U_ExtremMax.rSingle(16);
                        TS_THD_U_L3_L1_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_THD_U_ExtremMax.rUInt32(20)).ToLocalTime();

                        THD_U_L1_N_ExtMax = SA_THD_U_ExtremMax.rSingle(24);
                        TS_THD_U_L1_N_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_THD_U_ExtremMax.rUInt32(28)).ToLocalTime();

                        THD_U_L2_N_ExtMax = SA_THD_U_ExtremMax.rSingle(32);
                        TS_THD_U_L2_N_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_THD_U_ExtremMax.rUInt32(36)).ToLocalTime();

                        THD_U_L3_N_ExtMax = SA_THD_U_ExtremMax.rSingle(40);
                        TS_THD_U_L3_N_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_THD_U_ExtremMax.rUInt32(44)).ToLocalTime();
                    }
                    else Status_SA_THD_U_ExtremMax = false;
                }

                // Strommesswert-Bereich
                if (ExpStrom_IsExpanded)
                {
                    // Current interval statistics are packed without gaps: L1, L2, L3 and N minima
                    // at 0–12, averages at 16–28 and maxima at 32–44.
                    err1 = SWC.DoAuftrag(SA_Ieff_Interv, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Ieff_Interv = true;

                        I_L1_Min = SA_Ieff_Interv.rSingle(0);
                        I_L2_Min = SA_Ieff_Interv.rSingle(4);
                        I_L3_Min = SA_Ieff_Interv.rSingle(8);
                        I_N_Min = SA_Ieff_Interv.rSingle(12);

                        I_L1_Mittel = SA_Ieff_Interv.rSingle(16);
                        I_L2_Mittel = SA_Ieff_Interv.rSingle(20);
                        I_L3_Mittel = SA_Ieff_Interv.rSingle(24);
                        I_N_Mittel = SA_Ieff_Interv.rSingle(28);

                        I_L1_Max = SA_Ieff_Interv.rSingle(32);
                        I_L2_Max = SA_Ieff_Interv.rSingle(36);
                        I_L3_Max = SA_Ieff_Interv.rSingle(40);
                        I_N_Max = SA_Ieff_Interv.rSingle(44);
                    }
                    else Status_SA_Ieff_Interv = false;

                    // Third SA_UI_PEN query in this pass. PE-current statistics sit at 28, 48 and
                    // 68, differential-current statistics at 20, 40 and 60.
                    err1 = SWC.DoAuftrag(SA_UI_PEN, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_UI_PEN = true;

                        I_PE_Min = SA_UI_PEN.rSingle(28);
                        I_Diff_Min = SA_UI_PEN.rSingle(20);
                        I_PE_Mittel = SA_UI_PEN.rSingle(48);
                        I_Diff_Mittel = SA_UI_PEN.rSingle(40);
                        I_PE_Max = SA_UI_PEN.rSingle(68);
                        I_Diff_Max = SA_UI_PEN.rSingle(60);
                    }
                    else Status_SA_UI_PEN = false;

                    // Third SA_Asymetrie query, here for the current asymmetry average at 24 and
                    // maximum at 44.
                    err1 = SWC.DoAuftrag(SA_Asymetrie, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Asymetrie = true;
                        I_Asym_Mittel = SA_Asymetrie.rSingle(24);
                        I_Asym_Max = SA_Asymetrie.rSingle(44);
                    }
                    else Status_SA_Asymetrie = false;

                    // Current extremes are five value/timestamp pairs in 8-byte steps, from L1 at
                    // 0 to PE at 32. Offsets 40 and 44 of the same reply are used for the cos phi
                    // extremes above.
                    err1 = SWC.DoAuftrag(SA_Ieff_ExtremMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Ieff_ExtremMin = true;

                        I_L1_ExtMin = SA_Ieff_ExtremMin.rSingle(0);
                        TS_I_L1_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ieff_ExtremMin.rUInt32(4)).ToLocalTime();

                        I_L2_ExtMin = SA_Ieff_ExtremMin.rSingle(8);
                        TS_I_L2_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ieff_ExtremMin.rUInt32(12)).ToLocalTime();

                        I_L3_ExtMin = SA_Ieff_ExtremMin.rSingle(16);
                        TS_I_L3_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ieff_ExtremMin.rUInt32(20)).ToLocalTime();

                        I_N_ExtMin = SA_Ieff_ExtremMin.rSingle(24);
                        TS_I_N_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ieff_ExtremMin.rUInt32(28)).ToLocalTime();

                        I_PE_ExtMin = SA_Ieff_ExtremMin.rSingle(32);
                        TS_I_PE_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Ieff_ExtremMin.rUInt32(36)).ToLocalTime();
                    }
                    else Status_SA_Ieff_ExtremMin = false;

                    // Current asymmetry extreme: the second pair of this reply, value at 8 and
                    // timestamp at 12.
                    err1 = SWC.DoAuftrag(SA_Asymtrie_UI_ExtremMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Asymtrie_UI_ExtremMin = true;
                        I_Asym_ExtMin = SA_Asymtrie_UI_ExtremMin.rSingle(8);
                        TS_I_Asym_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Asymtrie_UI_ExtremMin.rUInt32(12)).ToLocalTime();
                    }
                    else Status_SA_Asymtrie_UI_ExtremMin = false;

                    // Same layout as the minimum reply, giving maxima for L1–L3, N and PE with
                    // their timestamps.
                    err1 = SWC.DoAuftrag(SA_Ieff_ExtremMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Ieff_ExtremMax = true;

                        I_L1_ExtMax = SA_Ieff_ExtremMax.rSingle(0);
                        TS_I_L1_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ieff_ExtremMax.rUInt32(4)).ToLocalTime();

                        I_L2_ExtMax = SA_Ieff_ExtremMax.rSingle(8);
                        TS_I_L2_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ieff_ExtremMax.rUInt32(12)).ToLocalTime();

                        I_L3_ExtMax = SA_Ieff_ExtremMax.rSingle(16);
                        TS_I_L3_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ieff_ExtremMax.rUInt32(20)).ToLocalTime();

                        I_N_ExtMax = SA_Ieff_ExtremMax.rSingle(24);
                        TS_I_N_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ieff_ExtremMax.rUInt32(28)).ToLocalTime();

                        I_PE_ExtMax = SA_Ieff_ExtremMax.rSingle(32);
                        TS_I_PE_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Ieff_ExtremMax.rUInt32(36)).ToLocalTime();
                    }
                    else Status_SA_Ieff_ExtremMax = false;

                    err1 = SWC.DoAuftrag(SA_Asymtrie_UI_ExtremMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Asymtrie_UI_ExtremMax = true;
                        I_Asym_ExtMax = SA_Asymtrie_UI_ExtremMax.rSingle(8);
                        TS_I_Asym_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Asymtrie_UI_ExtremMax.rUInt32(12)).ToLocalTime();
                    }
                    else Status_SA_Asymtrie_UI_ExtremMax = false;

                    // The differential-current extreme comes from the combined extreme reply at
                    // 64, with its timestamp at 68.
                    err1 = SWC.DoAuftrag(SA_Leistung_Freq_Ableitstrom_ExtremMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_Freq_Ableitstrom_ExtremMin = true;

                        I_Diff_ExtMin = SA_Leistung_Freq_Ableitstrom_ExtremMin.rSingle(64);
                        TS_I_Diff_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Leistung_Freq_Ableitstrom_ExtremMin.rUInt32(68)).ToLocalTime();
                    }
                    else Status_SA_Leistung_Freq_Ableitstrom_ExtremMin = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_Freq_Ableitstrom_ExtremMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_Freq_Ableitstrom_ExtremMax = true;

                        I_Diff_ExtMax = SA_Leistung_Freq_Ableitstrom_ExtremMax.rSingle(64);
                        TS_I_Diff_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Leistung_Freq_Ableitstrom_ExtremMax.rUInt32(68)).ToLocalTime();
                    }
                    else Status_SA_Leistung_Freq_Ableitstrom_ExtremMax = false;
                }

                if (ExpTHDStrom_IsExpanded)
                {
                    // THD current intervals follow the mode-dependent layout: L1, L2, L3 and N at
                    // iOffset + 24 to + 36, unscaled as in the voltage THD group.
                    err1 = SWC.DoAuftrag(SA_THD_UI_IntervMittel, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_THD_UI_IntervMittel = true;

                        THD_I_L1_Mittel = SA_THD_UI_IntervMittel.rSingle((ushort)(iOffset + 24));
                        THD_I_L2_Mittel = SA_THD_UI_IntervMittel.rSingle((ushort)(iOffset + 28));
                        THD_I_L3_Mittel = SA_THD_UI_IntervMittel.rSingle((ushort)(iOffset + 32));
                        THD_I_N_Mittel = SA_THD_UI_IntervMittel.rSingle((ushort)(iOffset + 36));
                    }
                    else Status_SA_THD_UI_IntervMittel = false;

                    err1 = SWC.DoAuftrag(SA_THD_UI_IntervMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_THD_UI_IntervMax = true;

                        THD_I_L1_Max = SA_THD_UI_IntervMax.rSingle((ushort)(iOffset + 24));
                        THD_I_L2_Max = SA_THD_UI_IntervMax.rSingle((ushort)(iOffset + 28));
                        THD_I_L3_Max = SA_THD_UI_IntervMax.rSingle((ushort)(iOffset + 32));
                        THD_I_N_Max = SA_THD_UI_IntervMax.rSingle((ushort)(iOffset + 36));
                    }
                    else Status_SA_THD_UI_IntervMax = false;

                    // THD current extremes take no mode offset: four pairs at 0, 8, 16 and 24,
                    // each timestamp 4 bytes after its value.
                    err1 = SWC.DoAuftrag(SA_THD_I_ExtremMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_THD_I_ExtremMin = true;

                        THD_I_L1_ExtMin = SA_THD_I_ExtremMin.rSingle(0);
                        TS_THD_I_L1_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_THD_I_ExtremMin.rUInt32(4)).ToLocalTime();

                        THD_I_L2_ExtMin = SA_THD_I_ExtremMin.rSingle(8);
                        TS_THD_I_L2_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_THD_I_ExtremMin.rUInt32(12)).ToLocalTime();

                        THD_I_L3_ExtMin = SA_THD_I_ExtremMin.rSingle(16);
                        TS_THD_I_L3_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_THD_I_ExtremMin.rUInt32(20)).ToLocalTime();

                        THD_I_N_ExtMin = SA_THD_I_ExtremMin.rSingle(24);
                        TS_THD_I_N_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_THD_I_ExtremMin.rUInt32(28)).ToLocalTime();
                    }
                    else Status_SA_THD_I_ExtremMin = false;

                    err1 = SWC.DoAuftrag(SA_THD_I_ExtremMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_THD_I_ExtremMax = true;

                        THD_I_L1_ExtMax = SA_THD_I_ExtremMax.rSingle(0);
                        TS_THD_I_L1_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_THD_I_ExtremMax.rUInt32(4)).ToLocalTime();

                        THD_I_L2_ExtMax = SA_THD_I_ExtremMax.rSingle(8);
                        TS_THD_I_L2_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_THD_I_ExtremMax.rUInt32(12)).ToLocalTime();

                        THD_I_L3_ExtMax = SA_THD_I_ExtremMax.rSingle(16);
                        TS_THD_I_L3_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_THD_I_ExtremMax.rUInt32(20)).ToLocalTime();

                        THD_I_N_ExtMax = SA_THD_I_ExtremMax.rSingle(24);
                        TS_THD_I_N_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_THD_I_ExtremMax.rUInt32(28)).ToLocalTime();
                    }
                    else Status_SA_THD_I_ExtremMax = false;
                }

                // The active power group reads the first four floats of the three interval
                // replies. The reactive and apparent groups below request the same three replies
                // again for other offsets.
                if (ExpWirkleistung_IsExpanded)
                {
                    err1 = SWC.DoAuftrag(SA_Leistung_IntervMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_IntervMin = true;

                        P_L1_Min = SA_Leistung_IntervMin.rSingle(0);
                        P_L2_Min = SA_Leistung_IntervMin.rSingle(4);
                        P_L3_Min = SA_Leistung_IntervMin.rSingle(8);
                        P_gesamt_Min = SA_Leistung_IntervMin.rSingle(12);
                    }
                    else Status_SA_Leistung_IntervMin = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_IntervMittel, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_IntervMittel = true;

                        P_L1_Mittel = SA_Leistung_IntervMittel.rSingle(0);
                        P_L2_Mittel = SA_Leistung_IntervMittel.rSingle(4);
                        P_L3_Mittel = SA_Leistung_IntervMittel.rSingle(8);
                        P_gesamt_Mittel = SA_Leistung_IntervMittel.rSingle(12);
                    }
                    else Status_SA_Leistung_IntervMittel = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_IntervMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_IntervMax = true;

                        P_L1_Max = SA_Leistung_IntervMax.rSingle(0);
                        P_L2_Max = SA_Leistung_IntervMax.rSingle(4);
                        P_L3_Max = SA_Leistung_IntervMax.rSingle(8);
                        P_gesamt_Max = SA_Leistung_IntervMax.rSingle(12);
                    }
                    else Status_SA_Leistung_IntervMax = false;

                    // The total active power extreme sits at the start of the combined extreme
                    // reply, value at 0 and timestamp at 4. The following pairs are reactive total
                    // at 8, apparent total at 16, frequency at 56 and differential current at 64.
                    err1 = SWC.DoAuftrag(SA_Leistung_Freq_Ableitstrom_ExtremMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_Freq_Ableitstrom_ExtremMin = true;

                        P_gesamt_ExtMin = SA_Leistung_Freq_Ableitstrom_ExtremMin.rSingle(0);
                        TS_P_gesamt_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Leistung_Freq_Ableitstrom_ExtremMin.rUInt32(4)).ToLocalTime();
                    }
                    else Status_SA_Leistung_Freq_Ableitstrom_ExtremMin = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_Freq_Ableitstrom_ExtremMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_Freq_Ableitstrom_ExtremMax = true;

                        P_gesamt_ExtMax = SA_Leistung_Freq_Ableitstrom_ExtremMax.rSingle(0);
                        TS_P_gesamt_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Leistung_Freq_Ableitstrom_ExtremMax.rUInt32(4)).ToLocalTime();
                    }
                    else Status_SA_Leistung_Freq_Ableitstrom_ExtremMax = false;
                }

                // Reactive power interval values come from offsets 32–44, the same positions Q has
                // in SA_Leistung.
                if (ExpBlindleistung_IsExpanded)
                {
                    err1 = SWC.DoAuftrag(SA_Leistung_IntervMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_IntervMin = true;

                        Q_L1_Min = SA_Leistung_IntervMin.rSingle(32);
                        Q_L2_Min = SA_Leistung_IntervMin.rSingle(36);
                        Q_L3_Min = SA_Leistung_IntervMin.rSingle(40);
                        Q_gesamt_Min = SA_Leistung_IntervMin.rSingle(44);
                    }
                    else Status_SA_Leistung_IntervMin = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_IntervMittel, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_IntervMittel = true;

                        Q_L1_Mittel = SA_Leistung_IntervMittel.rSingle(32);
                        Q_L2_Mittel = SA_Leistung_IntervMittel.rSingle(36);
                        Q_L3_Mittel = SA_Leistung_IntervMittel.rSingle(40);
                        Q_gesamt_Mittel = SA_Leistung_IntervMittel.rSingle(44);
                    }
                    else Status_SA_Leistung_IntervMittel = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_IntervMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_IntervMax = true;

                        Q_L1_Max = SA_Leistung_IntervMax.rSingle(32);
                        Q_L2_Max = SA_Leistung_IntervMax.rSingle(36);
                        Q_L3_Max = SA_Leistung_IntervMax.rSingle(40);
                        Q_gesamt_Max = SA_Leistung_IntervMax.rSingle(44);
                    }
                    else Status_SA_Leistung_IntervMax = false;

                    // Total reactive power extreme: value at 8 and timestamp at 12 of the combined
                    // extreme reply.
                    err1 = SWC.DoAuftrag(SA_Leistung_Freq_Ableitstrom_ExtremMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_Freq_Ableitstrom_ExtremMin = true;

                        Q_gesamt_ExtMin = SA_Leistung_Freq_Ableitstrom_ExtremMin.rSingle(8);
                        TS_Q_gesamt_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Leistung_Freq_Ableitstrom_ExtremMin.rUInt32(12)).ToLocalTime();
                    }
                    else Status_SA_Leistung_Freq_Ableitstrom_ExtremMin = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_Freq_Ableitstrom_ExtremMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_Freq_Ableitstrom_ExtremMax = true;

                        Q_gesamt_ExtMax = SA_Leistung_Freq_Ableitstrom_ExtremMax.rSingle(8);
                        TS_Q_gesamt_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Leistung_Freq_Ableitstrom_ExtremMax.rUInt32(12)).ToLocalTime();
                    }
                    else Status_SA_Leistung_Freq_Ableitstrom_ExtremMax = false;
                }

                // Apparent power interval values come from 16–28, again matching the SA_Leistung
                // layout.
                if (ExpScheinleistung_IsExpanded)
                {
                    err1 = SWC.DoAuftrag(SA_Leistung_IntervMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_IntervMin = true;

                        S_L1_Min = SA_Leistung_IntervMin.rSingle(16);
                        S_L2_Min = SA_Leistung_IntervMin.rSingle(20);
                        S_L3_Min = SA_Leistung_IntervMin.rSingle(24);
                        S_gesamt_Min = SA_Leistung_IntervMin.rSingle(28);
                    }
                    else Status_SA_Leistung_IntervMin = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_IntervMittel, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_IntervMittel = true;

                        S_L1_Mittel = SA_Leistung_IntervMittel.rSingle(16);
                        S_L2_Mittel = SA_Leistung_IntervMittel.rSingle(20);
                        S_L3_Mittel = SA_Leistung_IntervMittel.rSingle(24);
                        S_gesamt_Mittel = SA_Leistung_IntervMittel.rSingle(28);
                    }
                    else Status_SA_Leistung_IntervMittel = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_IntervMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_IntervMax = true;

                        S_L1_Max = SA_Leistung_IntervMax.rSingle(16);
                        S_L2_Max = SA_Leistung_IntervMax.rSingle(20);
                        S_L3_Max = SA_Leistung_IntervMax.rSingle(24);
                        S_gesamt_Max = SA_Leistung_IntervMax.rSingle(28);
                    }
                    else Status_SA_Leistung_IntervMax = false;

                    // Total apparent power extreme: value at 16 and timestamp at 20.
                    err1 = SWC.DoAuftrag(SA_Leistung_Freq_Ableitstrom_ExtremMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_Freq_Ableitstrom_ExtremMin = true;

                        S_gesamt_ExtMin = SA_Leistung_Freq_Ableitstrom_ExtremMin.rSingle(16);
                        TS_S_gesamt_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Leistung_Freq_Ableitstrom_ExtremMin.rUInt32(20)).ToLocalTime();
                    }
                    else Status_SA_Leistung_Freq_Ableitstrom_ExtremMin = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_Freq_Ableitstrom_ExtremMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_Freq_Ableitstrom_ExtremMax = true;

                        S_gesamt_ExtMax = SA_Leistung_Freq_Ableitstrom_ExtremMax.rSingle(16);
                        TS_S_gesamt_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Leistung_Freq_Ableitstrom_ExtremMax.rUInt32(20)).ToLocalTime();
                    }
                    else Status_SA_Leistung_Freq_Ableitstrom_ExtremMax = false;
                }

                // Power factor and frequency statistics sit at 68–84 of the interval replies. They
                // are fetched when either the power-factor group or the phase-to-neutral group is
                // expanded; the latter is also the condition for the frequency extremes above.
                if (ExpLeistungsfaktor_IsExpanded || ExpSpannungPhN_IsExpanded)
                {
                    err1 = SWC.DoAuftrag(SA_Leistung_IntervMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_IntervMin = true;
                        LF_L1_Min = SA_Leistung_IntervMin.rSingle(68);
                        LF_L2_Min = SA_Leistung_IntervMin.rSingle(72);
                        LF_L3_Min = SA_Leistung_IntervMin.rSingle(76);
                        LF_gesamt_Min = SA_Leistung_IntervMin.rSingle(80);
                        Frequenz_Min = SA_Leistung_IntervMin.rSingle(84);
                    }
                    else Status_SA_Leistung_IntervMin = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_IntervMittel, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_IntervMittel = true;
                        LF_L1_Mittel = SA_Leistung_IntervMittel.rSingle(68);
                        LF_L2_Mittel = SA_Leistung_IntervMittel.rSingle(72);
                        LF_L3_Mittel = SA_Leistung_IntervMittel.rSingle(76);
                        LF_gesamt_Mittel = SA_Leistung_IntervMittel.rSingle(80);
                        Frequenz_Mittel = SA_Leistung_IntervMittel.rSingle(84);
                    }
                    else Status_SA_Leistung_IntervMittel = false;

                    err1 = SWC.DoAuftrag(SA_Leistung_IntervMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Leistung_IntervMax = true;
                        LF_L1_Max = SA_Leistung_IntervMax.rSingle(68);
                        LF_L2_Max = SA_Leistung_IntervMax.rSingle(72);
                        LF_L3_Max = SA_Leistung_IntervMax.rSingle(76);
                        LF_gesamt_Max = SA_Leistung_IntervMax.rSingle(80);
                        Frequenz_Max = SA_Leistung_IntervMax.rSingle(84);
                    }
                    else Status_SA_Leistung_IntervMax = false;
                }

                // The sensor name is copied from configuration on every pass, whatever the result
                // of the temperature request.
                Temperatur_Name = Config.TempSensorSettings.Name;

                // The temperature request runs on every refresh. Byte 0 gives the input status,
                // followed by the present, minimum, average and maximum floats at 4, 8, 12 and 16.
                err1 = SWC.DoAuftrag(SA_Temperatur, out secTimeOut, out check);

                if ((err1 == null) && check)
                {
                    Status_SA_Temperatur = true;

                    // Status_TemperaturEingang holds the raw status byte, while the sensor-fault
                    // indicator above is taken from the alarm flags instead.
                    Status_TemperaturEingang = SA_Temperatur.rByte(0);
                    Temperatur = SA_Temperatur.rSingle(4);
                    Temperatur_Min = SA_Temperatur.rSingle(8);
                    Temperatur_Mittel = SA_Temperatur.rSingle(12);
                    Temperatur_Max = SA_Temperatur.rSingle(16);
                }
                else Status_SA_Temperatur = false;


                // Temperature extremes, value at 0 and timestamp at 4, are requested only while
                // the temperature group is expanded.
                if (ExpTemperatur_IsExpanded)
                {
                    err1 = SWC.DoAuftrag(SA_Temperatur_ExtremMin, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Temperatur_ExtremMin = true;

                        Temperatur_ExtMin = SA_Temperatur_ExtremMin.rSingle(0);
                        TS_Temperatur_ExtMin = SWTOOLS.swtools.Time1980ToTime(SA_Temperatur_ExtremMin.rUInt32(4)).ToLocalTime();
                    }
                    else Status_SA_Temperatur_ExtremMin = false;

                    err1 = SWC.DoAuftrag(SA_Temperatur_ExtremMax, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_Temperatur_ExtremMax = true;

                        Temperatur_ExtMax = SA_Temperatur_ExtremMax.rSingle(0);
                        TS_Temperatur_ExtMax = SWTOOLS.swtools.Time1980ToTime(SA_Temperatur_ExtremMax.rUInt32(4)).ToLocalTime();
                    }
                    else Status_SA_Temperatur_ExtremMax = false;
                }



                // Three S0 input names and two S0 output names are read from fixed positions 0–2
                // and 0–1 of the configuration lists on every pass.
                S0_Zustand_E1_Name = Config.S0_Inputs[0].Name;
                S0_Zustand_E2_Name = Config.S0_Inputs[1].Name;
                S0_Zustand_E3_Name = Config.S0_Inputs[2].Name;

                S0_Zustand_A1_Name = Config.S0_Outputs[0].Name;
                S0_Zustand_A2_Name = Config.S0_Outputs[1].Name;

                // The counter area is shown if at least one input is configured as a pulse input.
                // Each input's own counter row depends only on its own flag.
                if (Config.S0_Inputs[0].IsUsedAsPulseInput ||
                    Config.S0_Inputs[1].IsUsedAsPulseInput ||
                    Config.S0_Inputs[2].IsUsedAsPulseInput)
                {
                    S0_CountersVisible = System.Windows.Visibility.Visible;

                    // Names and units for the counter rows are refreshed only while the counter
                    // area is shown.
                    S0_Leistung_E1_Name = Config.S0_Inputs[0].Name_Analog;
                    S0_Leistung_E2_Name = Config.S0_Inputs[1].Name_Analog;
                    S0_Leistung_E3_Name = Config.S0_Inputs[2].Name_Analog;

                    S0_Leistung_E1_Einheit = Config.S0_Inputs[0].Unit_Analog;
                    S0_Leistung_E2_Einheit = Config.S0_Inputs[1].Unit_Analog;
                    S0_Leistung_E3_Einheit = Config.S0_Inputs[2].Unit_Analog;

                    S0_E1_CounterVisible = Config.S0_Inputs[0].IsUsedAsPulseInput ?
                            System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    S0_E2_CounterVisible = Config.S0_Inputs[1].IsUsedAsPulseInput ?
                            System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    S0_E3_CounterVisible = Config.S0_Inputs[2].IsUsedAsPulseInput ?
                            System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                    // Pulse readings are three present values at 0–8 followed by three averages at
                    // 12–20. The request is skipped when no input is a pulse input, and the
                    // earlier values remain.
                    err1 = SWC.DoAuftrag(SA_S0_Leistung, out secTimeOut, out check);
                    if ((err1 == null) && check)
                    {
                        Status_SA_S0_Leistung = true;

                        S0_Leistung_E1 = SA_S0_Leistung.rSingle(0);
                        S0_Leistung_E2 = SA_S0_Leistung.rSingle(4);
                        S0_Leistung_E3 = SA_S0_Leistung.rSingle(8);

                        S0_Leistung_E1_Mittel = SA_S0_Leistung.rSingle(12);
                        S0_Leistung_E2_Mittel = SA_S0_Leistung.rSingle(16);
                        S0_Leistung_E3_Mittel = SA_S0_Leistung.rSingle(20);
                    }
                    else Status_SA_S0_Leistung = false;
                }
                else
                {
                    // With no pulse input only the group visibility changes; per-input visibility,
                    // names and units keep their last values.
                    S0_CountersVisible = System.Windows.Visibility.Collapsed;
                }

                // The S0 state request runs last and on every pass that reaches it, so its error
                // result is the one Update returns.
                err1 = SWC.DoAuftrag(SA_S0_Zustand, out secTimeOut, out check);
                if ((err1 == null) && check)
                {
                    Status_SA_S0_Zustand = true;

                    // Bytes 0–2 are inputs E1–E3, bytes 3–4 outputs A1–A2 and byte 5 the alarm
                    // relay; any nonzero byte counts as set. A set input shows normal state with
                    // the Ein text, a clear one inactive state with Aus.
                    S0_Zustand_E1 = (SA_S0_Zustand.rByte(0) > 0) ?
                            MesswertAnzeige.ValueDisplayMode.normal : MesswertAnzeige.ValueDisplayMode.inactive;
                    Str_S0_Zustand_E1 = (SA_S0_Zustand.rByte(0) > 0) ?
                            AktuelleMesswerte_Monitor_Res.Ein : AktuelleMesswerte_Monitor_Res.Aus;

                    S0_Zustand_E2 = (SA_S0_Zustand.rByte(1) > 0) ?
                            MesswertAnzeige.ValueDisplayMode.normal : MesswertAnzeige.ValueDisplayMode.inactive;
                    Str_S0_Zustand_E2 = (SA_S0_Zustand.rByte(1) > 0) ?
                            AktuelleMesswerte_Monitor_Res.Ein : AktuelleMesswerte_Monitor_Res.Aus;

                    S0_Zustand_E3 = (SA_S0_Zustand.rByte(2) > 0) ?
                            MesswertAnzeige.ValueDisplayMode.normal : MesswertAnzeige.ValueDisplayMode.inactive;
                    Str_S0_Zustand_E3 = (SA_S0_Zustand.rByte(2) > 0) ?
                            AktuelleMesswerte_Monitor_Res.Ein : AktuelleMesswerte_Monitor_Res.Aus;


                    // Outputs A1 and A2 use the same mapping as the inputs: nonzero gives normal
                    // with Ein, zero gives inactive with Aus.
                    S0_Zustand_A1 = (SA_S0_Zustand.rByte(3) > 0) ?
                            MesswertAnzeige.ValueDisplayMode.normal : MesswertAnzeige.ValueDisplayMode.inactive;
                    Str_S0_Zustand_A1 = (SA_S0_Zustand.rByte(3) > 0) ?
                            AktuelleMesswerte_Monitor_Res.Ein : AktuelleMesswerte_Monitor_Res.Aus;

                    S0_Zustand_A2 = (SA_S0_Zustand.rByte(4) > 0) ?
                            MesswertAnzeige.ValueDisplayMode.normal : MesswertAnzeige.ValueDisplayMode.inactive;
                    Str_S0_Zustand_A2 = (SA_S0_Zustand.rByte(4) > 0) ?
                            AktuelleMesswerte_Monitor_Res.Ein : AktuelleMesswerte_Monitor_Res.Aus;

                    // The alarm relay is mapped differently from the other channels: when set it
                    // shows error state with the Alarm text instead of Ein.
                    S0_Zustand_AlarmRel = (SA_S0_Zustand.rByte(5) > 0) ?
                            MesswertAnzeige.ValueDisplayMode.error : MesswertAnzeige.ValueDisplayMode.inactive;
                    Str_S0_Zustand_AlarmRel = (SA_S0_Zustand.rByte(5) > 0) ?
                            AktuelleMesswerte_Monitor_Res.Alarm : AktuelleMesswerte_Monitor_Res.Aus;
                }
                else Status_SA_S0_Zustand = false;


            }
            catch (Exception err2)
            {
                // Any exception inside the try is handed back as the return value. Fields assigned
                // before it keep their new values, and all later fields keep the values from
                // earlier refreshes.
                return err2;
            }
            return err1;   
        }
    }
}
