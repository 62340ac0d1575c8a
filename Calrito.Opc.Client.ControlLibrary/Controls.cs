using System.Windows.Controls;

namespace Calrito.Opc.Client.ControlLibrary
{
    /// <summary>A toolbar button (038's "Restore to Default").</summary>
    public class ImageButton : Button
    {
    }
}

namespace Calrito.Opc.Client.ControlLibrary.Validation
{
    /// <summary>The outcome of writing a property, as the property grid shows it.</summary>
    public enum ValidationResultType
    {
        Valid,
        Warning,
        Error
    }
}

namespace Calrito.Opc.Client.ControlLibrary.TreeList
{
    /// <summary>An item of a tree list (a row of a node's property tree).</summary>
    public class TreeListViewItem : TreeViewItem
    {
    }
}
