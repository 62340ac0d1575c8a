using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EMPQ_Control;
using GARNENO_Interfaces;
using SWCOM;
using TalriTra;

namespace Geraete_Manager
{
    /// <summary>
    /// The device manager's tree icons and device controls.
    /// </summary>
    public static class GM_Tools
    {
        /// <summary>
        /// The icon of a tree entry, drawn (no image files came with the code): a blue square for a
        /// data collector, an orange one for a connection, a green one for a device; faint when
        /// not Enabled.
        /// </summary>
        public static Image GetImageForDevice(object Device, bool Enabled, double Size)
        {
            Brush B = Device is Datensammler ? Brushes.SteelBlue : Device is Buskoppler ? Brushes.Orange : Brushes.ForestGreen;
            return new Image
            {
                Source = new DrawingImage(new GeometryDrawing(B, null, new RectangleGeometry(new Rect(0, 0, 10, 10)))),
                Width = Size,
                Height = Size,
                Margin = new Thickness(0, 0, 4, 0),
                Opacity = Enabled ? 1.0 : 0.4,
            };
        }

        /// <summary>
        /// Shows the configuration control of device GR in Container: made at its first selection
        /// (EMPQ_MainControl for an EM-PQ 2300 (device class EPX), its configuration from the
        /// server) and kept in GR.ConfigControl. Null for a device without one.
        /// </summary>
        public static IConfigControl showConfigControl(Panel Container, SWCOM_Base SWC, Gerät GR)
        {
            if (GR.ConfigControl == null && GR is Gerät_PNET && FTools.GetGeräteKlasseFromTypNr(GR.TypNr) == Geräteklasse.EPX)
                GR.ConfigControl = new EMPQ_MainControl(GR.Name, ConfigSource.Server, SWC, GR.BK.DS.ID, GR.ID);
            Container.Children.Clear();
            if (GR.ConfigControl is UIElement)
                Container.Children.Add((UIElement)GR.ConfigControl);
            return GR.ConfigControl as IConfigControl;
        }
    }
}
