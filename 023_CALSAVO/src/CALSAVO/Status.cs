/*
 * Turns an eStatus value into display text. Each listed value returns the Errors string of the
 * same name, and any other value is formatted into the Errors.Fehler_X template. No state is kept,
 * so every call is an independent lookup.
 */
using TalriTra;
using CalsaVo;


namespace CALSAVO
{
    /// <summary>
    /// Static holder with no fields whose single member is Text; callers use Status.Text(x) without
    /// creating an instance.
    /// </summary>
    public static class Status
    {
        /// <summary>
        /// Returns text for Stat through a switch with one case per listed value. In every case the
        /// eStatus member and the Errors member share the same name, so a new status needs a
        /// matching Errors entry and an added case. Without that case it still gets text, but only
        /// the generic text from the default branch.
        /// </summary>
        public static string Text(eStatus Stat)
        {
            switch (Stat)
            {
                // The order of the cases has no effect: a switch on an enum matches by value, so
                // cases can be reordered or inserted anywhere without changing any result.
                case eStatus.ErrReadWriteTimeout: return Errors.ErrReadWriteTimeout;
                case eStatus.DevErr0036: return Errors.DevErr0036;
                case eStatus.DevErr0035: return Errors.DevErr0035;
                case eStatus.DevErr0034: return Errors.DevErr0034;
                case eStatus.DevErr0033: return Errors.DevErr0033;
                case eStatus.DevErrAdressFehler: return Errors.DevErrAdressFehler;
                case eStatus.DevErrGeraetBusy: return Errors.DevErrGeraetBusy;
                case eStatus.DevErr0030: return Errors.DevErr0030;
                case eStatus.DevErr0029: return Errors.DevErr0029;
                case eStatus.DevErr0028: return Errors.DevErr0028;
                case eStatus.DevErr0027: return Errors.DevErr0027;
                case eStatus.DevErr0026: return Errors.DevErr0026;
                case eStatus.DevErr0025: return Errors.DevErr0025;
                case eStatus.DevErr0024: return Errors.DevErr0024;
                case eStatus.DevErr0023: return Errors.DevErr0023;
                case eStatus.DevErr0022: return Errors.DevErr0022;
                case eStatus.DevErr0021: return Errors.DevErr0021;
                case eStatus.DevErr0020: return Errors.DevErr0020;
                case eStatus.DevErr0019: return Errors.DevErr0019;
                case eStatus.DevErr0018: return Errors.DevErr0018;
                case eStatus.DevErr0017: return Errors.DevErr0017;
                case eStatus.DevErr0016: return Errors.DevErr0016;
                case eStatus.DevErr0015: return Errors.DevErr0015;
                case eStatus.DevErr0014: return Errors.DevErr0014;
                case eStatus.DevErr0013: return Errors.DevErr0013;
                case eStatus.DevErrAlarmwegExistiertNicht: return Errors.DevErrAlarmwegExistiertNicht;
                case eStatus.DevErrZeitDifferenzZuGross: return Errors.DevErrZeitDifferenzZuGross;
                case eStatus.DevErrZuVieleDaten: return Errors.DevErrZuVieleDaten;
                case eStatus.DevErrFehlerInEMIS1500: return Errors.DevErrFehlerInEMIS1500;
                case eStatus.DevErrWarteAufDFUVerbindung: return Errors.DevErrWarteAufDFUVerbindung;
                case eStatus.DevErrBuskopplerNichtErreichbar: return Errors.DevErrBuskopplerNichtErreichbar;
                case eStatus.DevErrProtokollFehler: return Errors.DevErrProtokollFehler;
                case eStatus.ErrChecksum: return Errors.ErrChecksum;
                case eStatus.DevErrUngültigerVerbindungsweg: return Errors.DevErrUngültigerVerbindungsweg;
                // Numbered device errors map to the Errors member with the same number. The
                // wording of each message comes from Errors, not from this switch.
                case eStatus.DevErr0004: return Errors.DevErr0004;
                case eStatus.DevErr0003: return Errors.DevErr0003;
                case eStatus.DevErrServerNichtErreichbar: return Errors.DevErrServerNichtErreichbar;
                case eStatus.DevErrGeraetAntwortetNicht: return Errors.DevErrGeraetAntwortetNicht;
                case eStatus.ErrNichtBereit: return Errors.ErrNichtBereit;
                case eStatus.ErrZuWenigDaten: return Errors.ErrZuWenigDaten;
                case eStatus.ErrKeinAuftrag: return Errors.ErrKeinAuftrag;
                case eStatus.ErrDisconnectTimeout: return Errors.ErrDisconnectTimeout;
                case eStatus.ErrConnectTimeout: return Errors.ErrConnectTimeout;
                case eStatus.ErrAuftragNotAssigned: return Errors.ErrAuftragNotAssigned;
                case eStatus.ErrNoData: return Errors.ErrNoData;
                case eStatus.ErrAuftragListeVoll: return Errors.ErrAuftragListeVoll;
                case eStatus.ErrAuftragBereitsVorhanden: return Errors.ErrAuftragBereitsVorhanden;
                case eStatus.ErrAuftragAbgebrochen: return Errors.ErrAuftragAbgebrochen;
                case eStatus.ErrUnexpectedData: return Errors.ErrUnexpectedData;
                case eStatus.ErrBusy: return Errors.ErrBusy;
                case eStatus.ErrProtokollfehler: return Errors.ErrProtokollfehler;
                case eStatus.ErrFalscheDatenlaenge: return Errors.ErrFalscheDatenlaenge;
                case eStatus.ErrAuftragPasstNichtZumProtokoll: return Errors.ErrAuftragPasstNichtZumProtokoll;
                case eStatus.ErrAuftragNotSupported: return Errors.ErrAuftragNotSupported;
                case eStatus.ErrProtokollNotSupported: return Errors.ErrProtokollNotSupported;
                case eStatus.ErrBusTypNotSupported: return Errors.ErrBusTypNotSupported;
                case eStatus.ErrUnexpectedCommand: return Errors.ErrUnexpectedCommand;
                case eStatus.ErrCommandNotSupported: return Errors.ErrCommandNotSupported;
                case eStatus.ErrWrongPassword: return Errors.ErrWrongPassword;
                case eStatus.ErrObjectDisposed: return Errors.ErrObjectDisposed;
                case eStatus.ErrDeCompressFailed: return Errors.ErrDeCompressFailed;
                case eStatus.ErrCompressFailed: return Errors.ErrCompressFailed;
                case eStatus.ErrUnbekannterEMFehler: return Errors.ErrUnbekannterEMFehler;
                case eStatus.ErrNotConnected: return Errors.ErrNotConnected;
                case eStatus.ErrDataOuOfRange: return Errors.ErrDataOuOfRange;
                case eStatus.ErrNotANumber: return Errors.ErrNotANumber;
                case eStatus.ErrUnknownConnectionType: return Errors.ErrUnknownConnectionType;
                // Values whose names start with Stat rather than Err or DevErr are looked up the
                // same way, so their texts come from the same Errors source as the error messages.
                case eStatus.StatNoError: return Errors.StatNoError;
                case eStatus.StatNochNichtGesendet: return Errors.StatNochNichtGesendet;
                case eStatus.StatInArbeit: return Errors.StatInArbeit;
                case eStatus.StatFertig: return Errors.StatFertig;
                // Reached for any eStatus value without a case above, including a number cast to
                // eStatus that names no member. String.Format calls the enum's ToString, which
                // gives the member name if one exists and the number otherwise; for example, an
                // undefined (eStatus)999 is inserted as "999". Errors.Fehler_X needs a {0}
                // placeholder for the value to show up in the text.
                default: return string.Format(Errors.Fehler_X, Stat);
            }
        }
    }
}
