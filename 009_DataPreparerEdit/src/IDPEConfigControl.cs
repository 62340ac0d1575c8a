namespace DataPreparerEdit
{
    using System.Windows.Controls;
    using DataAccess_Base;
    using GARNENO_Interfaces;

    /// <summary>
    /// A screen of the program: ShowControl takes the place of the first child (a UserControl) of
    /// ParentContainer, HideControl puts that child back and raises UserControlClosed.
    /// </summary>
    public interface IDPEConfigControl
    {
        event UserControlClosedEventHandler UserControlClosed;

        UserControl ShowControl(Panel ParentContainer, DataPreparerCommonObjects DPObjects);

        void HideControl();
    }

    /// <summary>
    /// What the screens share: the data access that the main window connects.
    /// </summary>
    public class DataPreparerCommonObjects
    {
        public IFRAKONET_DataAccess DA { get; set; }
    }
}
