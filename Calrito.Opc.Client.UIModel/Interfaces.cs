/*
 * Declares the contracts between the main window, its view models and the dialogs. The shell opens
 * and closes views in panes and shows the node pickers. The shell view model gives access to the
 * project and its selected session. The property grid receives its write action from outside
 * through RequestModifyAttributes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Calrito.Opc.Client.ControlLibrary.Validation;
using Calrito.Opc.Client.Model;
using Calrito.Opc.Client.Model.Interfaces;
using Calrito.Opc.Client.Properties.ComponentModel;
using Calrito.Opc.Ua.Toolkit;

namespace Calrito.Opc.Client.Interfaces.ViewModel
{
    public enum ViewsPaneLocation { Center, Left, Right, Bottom }

    public interface IViewModel
    {
        string Name { get; }
        string Title { get; }
        string HelpTopicId { get; }
        void CloseView();
        void WindowOpened();
        void WindowActivated();
    }

    /// <summary>The main window as its view models see it.</summary>
    public interface IShell
    {
        void Open(IViewModel viewModel, ViewsPaneLocation paneLocation, bool isActive);
        void Close(IViewModel viewModel);
        void ActivateFirstDocument();
        void ActivateAddressSpaceModeler();
        /// <summary>
        /// Both pickers return their view model; callers read SelectedNodeId from it and treat null
        /// as no choice.
        /// </summary>
        INodeIdPickerViewModel ShowNodeIdPickerForReferenceTarget();
        INodeIdPickerViewModel ShowNodeIdPickerForDataType();
    }

    public interface IShellViewModel
    {
        IShell Shell { get; set; }
        ObservableCollection<object> Tools { get; }
        ObservableCollection<object> Documents { get; }
        IProjectViewModel ProjectStructure { get; }
        LicenseManager LicenseManager { get; }
        bool IsModelDesignerButtonChecked { get; set; }
        void Initialize();
        void PrepareShellForModelDesigner();
        bool CloseProject();
        void RestoreDocumentsAndTools();
        void NotifyCloseViewFor(IViewModel viewModel);
        void ViewsAreOpenPropertiesChanges();
    }

    public interface IProjectViewModel : IViewModel
    {
        /// <summary>
        /// PropertiesViewModel and NodeIdPickerViewModel dereference it directly, so a session must
        /// be selected before their actions run.
        /// </summary>
        SessionDisplayItem SelectedSession { get; }
        bool ProjectIsModified { get; set; }
        string ActiveWindowTitle { get; set; }
    }

    public interface INodeIdPickerViewModel
    {
        /// <summary>
        /// Null when the picker was cancelled or confirmed without a selection.
        /// </summary>
        NodeId SelectedNodeId { get; }
    }
}

namespace Calrito.Opc.Client.UIModel.Interfaces
{
    /// <summary>The property grid: the attributes of the selected node, written through RequestModifyAttributes.</summary>
    public interface IPropertiesViewModel
    {
        /// <summary>
        /// Arguments are the name of the property to write, the attribute model, and a callback
        /// taking pairs of property name and error message.
        /// </summary>
        Action<string, PropertiesModelBase, Action<List<KeyValuePair<string, string>>>> RequestModifyAttributes { get; set; }
        PropertiesModelBase KnownAttributesSource { get; }
        ShowProperties ShowPropertiesVisible { get; set; }
        bool IsModelDesignerItem { get; set; }
        /// <summary>
        /// Reports the outcome of one property write; any result other than Valid shows the message
        /// prefixed with the property name.
        /// </summary>
        void ReadWritePropertyNotificationCallback(string propertyName, ValidationResultType result, string message);
        void AddReferenceType(AddReferenceInfo item);
    }
}

namespace Calrito.Opc.Client.Interfaces.Services.DialogService
{
    public interface IDialogService
    {
        void ShowMessageBoxWarning(string message);
        /// <summary>
        /// Returns true only when the user answers Yes.
        /// </summary>
        bool ShowMessageBoxQuestion(string message);
    }
}

namespace Calrito.Opc.Client.Model.Interfaces
{
    /// <summary>
    /// ShowNode sets None when it could read no attributes and Attributes otherwise.
    /// </summary>
    public enum ShowProperties { None, Attributes }
}
