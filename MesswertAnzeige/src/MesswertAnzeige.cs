using System.Windows.Controls;

namespace MesswertAnzeige
{
    /// <summary>
    /// How a measured value is shown: as it is, as a warning, as an error, or greyed out.
    /// </summary>
    public enum ValueDisplayMode { normal, warning, error, inactive }

    /// <summary>
    /// A digital display of one measured value (013 Harmonics_Monitor shows or hides it).
    /// </summary>
    public class MesswertAnzeige_Digital : UserControl
    {
    }
}
