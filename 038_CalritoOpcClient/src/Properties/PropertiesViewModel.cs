/*
 * Drives the property grid. ShowNode reads a node's attributes from its session into a model that
 * matches its node class, keeps that model in attributes and shows a copy of it as
 * KnownAttributesSource. The write, clear-value and data-type commands send a property name and
 * attributes through RequestModifyAttributes; its error callback and
 * ReadWritePropertyNotificationCallback report back through Show. Pending references wait in
 * References, and each is added on the server once its target is picked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Calrito.Opc.Client.ControlLibrary.Validation;
using Calrito.Opc.Client.Interfaces.ViewModel;
using Calrito.Opc.Client.Model;
using Calrito.Opc.Client.Model.Interfaces;
using Calrito.Opc.Client.Properties.ComponentModel;
using Calrito.Opc.Client.Services;
using Calrito.Opc.Client.UIModel.Interfaces;
using Calrito.Opc.Client.UIModel.MVVM;
using Calrito.Opc.Ua.Toolkit;
using Microsoft.Practices.Prism.Commands;

namespace Calrito.Opc.Client.Properties
{
    /// <summary>
    /// The property grid: the attributes of the node selected in the model designer, each written on its Write button
    /// through RequestModifyAttributes, and the references being added to it.
    /// </summary>
    public class PropertiesViewModel : BaseViewModel, IPropertiesViewModel
    {
        /// <summary>
        /// The model read by ShowNode, or null when nothing is shown; KnownAttributesSource holds a
        /// copy of it.
        /// </summary>
        private PropertiesModelBase attributes;
        private ShowProperties showPropertiesVisible;
        private bool isModelDesignerItem;
        private readonly DelegateCommand<object> writeCommand, clearValueCommand, selectDataTypeCommand;

        public PropertiesViewModel()
        {
            Name = "Properties";
            Title = "Properties";
            HelpTopicId = "Properties";
            References = new ObservableCollection<AddReferenceInfo>();
            // Enabled only when a model is shown and its runtime type has a public property named
            // by the command parameter, so a button passing "DataType" stays disabled for a model
            // without that property.
            writeCommand = new DelegateCommand<object>(x => Write((string)x), x => KnownAttributesSource != null && KnownAttributesSource.GetType().GetProperty((string)x) != null);
            clearValueCommand = new DelegateCommand<object>(x => { ((VariablePropertiesModel)KnownAttributesSource).Value = null; Write("Value"); }, x => KnownAttributesSource is VariablePropertiesModel);
            selectDataTypeCommand = new DelegateCommand<object>(x => SelectDataType(), x => KnownAttributesSource is VariablePropertiesModel);
            SelectReferenceTargetCommand = new DelegateCommand<object>(x => SelectReferenceTarget((AddReferenceInfo)x));
        }

        public IShellViewModel ShellViewModel { get; set; }
        /// <summary>
        /// Takes the name of the property to write, the model and a callback that receives name and
        /// message pairs; it must be set before any Write.
        /// </summary>
        public Action<string, PropertiesModelBase, Action<List<KeyValuePair<string, string>>>> RequestModifyAttributes { get; set; }
        public PropertiesModelBase KnownAttributesSource { get; private set; }
        public ShowProperties ShowPropertiesVisible { get { return showPropertiesVisible; } set { showPropertiesVisible = value; OnPropertyChanged("ShowPropertiesVisible"); } }
        public bool IsModelDesignerItem { get { return isModelDesignerItem; } set { isModelDesignerItem = value; OnPropertyChanged("IsModelDesignerItem"); } }
        public string Message { get; private set; }
        public ObservableCollection<AddReferenceInfo> References { get; private set; }
        public ICommand WriteCommand { get { return writeCommand; } }
        public ICommand ClearValueCommand { get { return clearValueCommand; } }
        public ICommand SelectDataTypeCommand { get { return selectDataTypeCommand; } }
        public ICommand SelectReferenceTargetCommand { get; private set; }

        /// <summary>Reads the attributes of the selected node (none when it has no reference description or is gone).</summary>
        public void ShowNode(ReferenceDescriptionNode node, ReferenceDescriptionNode parent, SessionDisplayItem sessionDisplayItem)
        {
            // Pending references of the previous node are dropped on every new selection.
            References.Clear();
            attributes = null;
            // A null node, or one without a reference description, yields no id and so shows no
            // attributes.
            var id = node == null || node.ReferenceDescription == null ? null : node.GetNodeId();
            Func<AttributeId, DataValue> read = a => sessionDisplayItem.Session.Read(new ReadValueId(id, a));
            // The conditions short-circuit, so nothing is read without an id or a connection; a
            // DisplayName read with a bad status counts as a node that cannot be shown.
            if (id != null && sessionDisplayItem.IsSessionConnected && read(AttributeId.DisplayName).StatusCode.IsGood())
            {
                attributes = node.NodeClass == NodeClass.Variable ? new VariablePropertiesModel()
                    : node.NodeClass == NodeClass.VariableType ? new VariableTypePropertiesModel() : new PropertiesModelBase();
                attributes.NodeId = id;
                attributes.BrowseName = ((QualifiedName)read(AttributeId.BrowseName).Value).Name;
                attributes.DisplayName = (LocalizedText)read(AttributeId.DisplayName).Value;
                attributes.Description = ((LocalizedText)read(AttributeId.Description).Value).Text;
                var variable = attributes as VariablePropertiesModel;
                // Only variables read Value and DataType; a VariableType model gets the same
                // attributes as the base model here.
                if (variable != null)
                {
                    variable.Value = read(AttributeId.Value).Value;
                    variable.DataType = (NodeId)read(AttributeId.DataType).Value;
                }
            }

            ShowPropertiesVisible = attributes == null ? ShowProperties.None : ShowProperties.Attributes;
            IsModelDesignerItem = true;
            // Shows a copy with a null message, which also clears the message left by the node
            // shown before.
            Show(attributes == null ? null : attributes.Copy(), null);
        }

        public void ReadWritePropertyNotificationCallback(string propertyName, ValidationResultType result, string message)
        {
            // A valid result clears the message; otherwise propertyName "BrowseName" with message
            // "empty" shows "BrowseName: empty".
            Show(KnownAttributesSource, result == ValidationResultType.Valid ? null : propertyName + ": " + message);
        }

        public void AddReferenceType(AddReferenceInfo item)
        {
            References.Add(item);
        }

        private void Write(string propertyName)
        {
            // Errors are joined as name and message pairs, so (BrowseName, "empty") and
            // (DisplayName, "too long") become "BrowseName: empty; DisplayName: too long".
            RequestModifyAttributes(propertyName, attributes, errors => Show(KnownAttributesSource, string.Join("; ", errors.Select(e => e.Key + ": " + e.Value))));
        }

        private void SelectDataType()
        {
            var picker = ShellViewModel.Shell.ShowNodeIdPickerForDataType();
            // A null SelectedNodeId means the picker was cancelled or confirmed without a
            // selection, and nothing changes.
            if (picker.SelectedNodeId == null) return;
            ((VariablePropertiesModel)KnownAttributesSource).DataType = picker.SelectedNodeId;
            Write("DataType");
            // Raises the notifications again with the current message, so bindings read the new
            // DataType again.
            Show(KnownAttributesSource, Message);
        }

        /// <summary>Asks for the target and adds the reference with the server's AddReference method.</summary>
        private void SelectReferenceTarget(AddReferenceInfo item)
        {
            var picker = ShellViewModel.Shell.ShowNodeIdPickerForReferenceTarget();
            if (picker.SelectedNodeId == null) return;
            item.Value = picker.SelectedNodeId;
            // Needs the selected session's ModelDesignerSettings, which is null for a server
            // without a ModelDesigner object.
            var settings = ShellViewModel.ProjectStructure.SelectedSession.ModelDesignerSettings;
            IList<object> outputArguments;
            // Calls AddReference on the ModelDesigner root object with the arguments source,
            // reference type and target, in that order.
            var status = MethodService.Instance.CallMethod(item.Session, settings.RootId, settings.AddReferenceMethodId,
                new List<object> { item.SourceId, item.ReferenceTypeId, item.Value }, out outputArguments);
            var result = MethodService.Instance.HandleOutputArguments(status, outputArguments);
            // The row is removed whether the call succeeded or not; the outcome appears only as
            // the message.
            References.Remove(item);
            Show(KnownAttributesSource, result.HasError ? result.Error : result.Info);
        }

        private void Show(PropertiesModelBase source, string message)
        {
            KnownAttributesSource = source;
            Message = message;
            OnPropertyChanged("KnownAttributesSource");
            OnPropertyChanged("Message");
            // CanExecute of all three commands depends on KnownAttributesSource, so they are
            // re-evaluated after every change to it; without this the buttons keep their previous
            // state.
            writeCommand.RaiseCanExecuteChanged();
            clearValueCommand.RaiseCanExecuteChanged();
            selectDataTypeCommand.RaiseCanExecuteChanged();
        }
    }
}
