/*
 * Code-behind that only initializes the control's components and holds no logic of its own.
 */
using System.Windows.Controls;

namespace Calrito.Opc.Client.Properties
{
    public partial class PropertiesView : UserControl
    {
        public PropertiesView()
        {
            InitializeComponent();
        }
    }
}
