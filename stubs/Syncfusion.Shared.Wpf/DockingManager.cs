// Stand-in for the DockingManager of Syncfusion WPF (Syncfusion.Windows.Tools.Controls), as far as
// 019 GeraeteManager uses it: a panel whose children are docked windows (State Dock, the default:
// side by side from the left, each at its own width) or documents (State Document: they share the
// width that is left).
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Tools.Controls")]

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// Only Dock and Document exist here, while the DockState of Syncfusion also has values such as
    /// Float, AutoHidden and Hidden.
    /// </summary>
    public enum DockState { Dock, Document }

    public class DockingManager : Panel
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached("State", typeof(DockState), typeof(DockingManager),
            new FrameworkPropertyMetadata(DockState.Dock, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public static DockState GetState(UIElement Element) { return (DockState)Element.GetValue(StateProperty); }
        public static void SetState(UIElement Element, DockState State) { Element.SetValue(StateProperty, State); }

        protected override Size MeasureOverride(Size Available)
        {
            return Layout(Available, false);
        }

        protected override Size ArrangeOverride(Size Final)
        {
            return Layout(Final, true);
        }

        private Size Layout(Size Space, bool Arrange)
        {
            double X = 0, Height = 0;
            UIElement[] Documents = InternalChildren.Cast<UIElement>().Where(E => GetState(E) == DockState.Document).ToArray();
            foreach (UIElement E in InternalChildren.Cast<UIElement>().Except(Documents))
            {
                if (!Arrange)
                    E.Measure(new Size(Math.Max(0, Space.Width - X), Space.Height));
                double W = Math.Min(E.DesiredSize.Width, Math.Max(0, Space.Width - X));
                if (Arrange)
                    E.Arrange(new Rect(X, 0, W, Space.Height));
                X += W;
                Height = Math.Max(Height, E.DesiredSize.Height);
            }
            double Rest = double.IsInfinity(Space.Width) ? double.PositiveInfinity : Math.Max(0, Space.Width - X) / Math.Max(1, Documents.Length);
            foreach (UIElement E in Documents)
            {
                if (!Arrange)
                    E.Measure(new Size(Rest, Space.Height));
                double W = double.IsInfinity(Rest) ? E.DesiredSize.Width : Rest;
                if (Arrange)
                    E.Arrange(new Rect(X, 0, W, Space.Height));
                X += W;
                Height = Math.Max(Height, E.DesiredSize.Height);
            }
            return Arrange ? Space : new Size(X, Height);
        }
    }
}
