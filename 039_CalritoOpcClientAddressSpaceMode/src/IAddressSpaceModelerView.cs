using System.Windows.Controls;
using Calrito.Opc.Client.Interfaces;
using Calrito.Opc.Client.Interfaces.ViewModel;
using Calrito.Opc.Client.UIModel.Interfaces;
using Calrito.Opc.Client.UIModel.MVVM;
using System.Windows;
using Calrito.Opc.Ua.Toolkit;
using Calrito.Opc.Ua.Toolkit.Client;
using Calrito.Opc.Client.UIModel;
using Calrito.Opc.Client.Services;
using System.Xml.Schema;
using Calrito.Opc.Client.Model;
using Calrito.Opc.Client.Properties.ComponentModel;
using Calrito.Opc.Client.ControlLibrary.Validation;
using Calrito.Opc.Client.AddressSpaceModeler.ComponentModel;
using System.Xml.Serialization;

namespace Calrito.Opc.Client.AddressSpaceModeler
{
    /// <summary>
    /// Defines the behaviour of AddressSpaceModeler given by view render technology.
    /// </summary>
    public interface IAddressSpaceModelerView
    {
        /// <summary>
        /// Selects the specified node.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        void SelectNode(NodeId nodeId);

        /// <summary>
        /// Selects the node sets parent.
        /// </summary>
        void SelectNodeSetsParent();

        /// <summary>
        /// Notifies the selection.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        void NotifySelection(bool value);

        /// <summary>
        /// Selects the first panel node.
        /// </summary>
        void SelectFirstPanelNode();

        /// <summary>
        /// Selects the namespace.
        /// </summary>
        /// <param name="namespaceUri">The namespace URI.</param>
        void SelectNamespace(NamespaceUri namespaceUri);
    }
}
