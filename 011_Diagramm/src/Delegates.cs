using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace Diagramm
{
    /// <summary>
    /// Darstellung der X-Achse (XAxis.Draw). DateTime, Day und Month sind Zeitachsen (Werte in
    /// SWTOOLS Time1980µs), Float ist eine Zahlenachse, None zeichnet keine Achse.
    /// </summary>
    public enum XAxisType { DateTime, Day, Month, Float, None }

    public delegate void XAxisTypeChangedEventHandler(XAxis XAx);
    public delegate void XDateTimeTickTextDrawingEventhandler(DateTime T, ref string[] Text);
    public delegate void XFloatTickTextDrawingEventhandler(double X, ref string[] Text);
    public delegate void TimeRangeChangedEventHandler(object Sender, DateTime Tmin, DateTime Tmax);
    public delegate void YTickTextDrawingEventhandler(YAxis YA, double TickPos, ref string[] TickText);

    /// <summary>Die Maus steht über dem Legenden-Eintrag (CheckBox) einer Kurve.</summary>
    public delegate void CurveOverLegendeCheckboxEventHandler(Curve C, CheckBox CB);
    /// <summary>Die Kurve braucht Punkte für den Zeitbereich Tmin..Tmax (AddPoint).</summary>
    public delegate void NewCurveDataRequiredEventHandler_DateTime(ref Curve C, DateTime Tmin, DateTime Tmax);
    /// <summary>Nach dem Zeichnen des Diagramms: der Aufrufer kann selbst noch zeichnen.</summary>
    public delegate void RedrawEventHandler(DrawingContext DC);
    /// <summary>Texte für den Wert einer Kurve an der Cursorlinie; der Aufrufer kann sie ändern.</summary>
    public delegate void ShowCursorValueEventHandler(CurvePoint CP, ref string sWertName, ref string sZeit, ref string sWert);
    /// <summary>Die Cursorlinie steht bei UX; CPs sind die Punkte der sichtbaren Kurven dort.</summary>
    public delegate void CursorLineMovedEventHandler(object Sender, double UX, List<CurvePoint> CPs);
    public delegate void CursorLineRemovedEventHandler(object Sender);
    /// <summary>Vor jedem Schritt der automatischen Aktualisierung: true heißt, es läuft noch eine, der Schritt entfällt.</summary>
    public delegate bool AutoUpdateStartedEventHandler();
}
