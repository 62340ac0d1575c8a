using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace Diagramm
{
    /// <summary>
    /// Legende unter dem Diagramm: je Kurve ein Haken mit ihrem Namen in ihrer Farbe. Der Haken
    /// schaltet die Kurve sichtbar/unsichtbar; steht die Maus darauf, kommt OnCurveOver.
    /// </summary>
    public class Legende : WrapPanel
    {
        public event CurveOverLegendeCheckboxEventHandler OnCurveOver;

        internal void Refresh(List<Curve> Curves)
        {
            Children.Clear();
            foreach (Curve C in Curves)
            {
                Curve Kurve = C;
                CheckBox CB = new CheckBox();
                CB.Content = Kurve.Name;
                CB.Foreground = new SolidColorBrush(Kurve.Color);
                CB.Margin = new System.Windows.Thickness(4, 2, 8, 2);
                CB.IsChecked = Kurve.Visible;
                CB.Checked += (s, e) => { if (!Kurve.Visible) Kurve.Visible = true; };
                CB.Unchecked += (s, e) => { if (Kurve.Visible) Kurve.Visible = false; };
                CB.MouseEnter += (s, e) => { if (OnCurveOver != null) OnCurveOver(Kurve, CB); };
                Kurve.LegendCheckBox = CB;
                Children.Add(CB);
            }
        }
    }
}
