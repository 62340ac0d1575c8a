/*
 * Builds the tooltip-style text describing where a toolbox node can be dropped. The four
 * fixed-template node types are tested first, each with a message naming its drop target in the
 * destination address space. Any other ReferenceDescriptionNode gets a message chosen by its
 * NodeClass. Values that are not nodes, including null, give an empty string. Every message starts
 * with the node's DisplayName. ConvertBack throws, so the converter only supports one-way
 * bindings.
 */
using Calrito.Opc.Client.AddressSpaceModeler.ComponentModel;
using Calrito.Opc.Client.UIModel.MVVM;
using Calrito.Opc.Ua.Toolkit;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace Calrito.Opc.Client.AddressSpaceModeler.Converters
{
    public class ToolboxDescriptionConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The subclass checks must come before the general ReferenceDescriptionNode check,
            // because each subclass also passes that cast. For example, a
            // MethodReferenceDescriptionNode has NodeClass Method. If tested only in the switch,
            // it would fall to the "not allowed" message.
            MethodReferenceDescriptionNode methodNode = value as MethodReferenceDescriptionNode;
            if (methodNode != null)
                return string.Format("{0} can be dragged & dropped on Object nodes from Address Space Destination", methodNode.DisplayName);

            ObjectTypeReferenceDescriptionNode objTypeNode = value as ObjectTypeReferenceDescriptionNode;
            if (objTypeNode != null)
                return string.Format("{0} can be dragged & dropped on ObjectType nodes under Types/ObjectTypes/BaseObjectType from Address Space Destination", objTypeNode.DisplayName);

            VariableTypeReferenceDescriptionNode varTypeNode = value as VariableTypeReferenceDescriptionNode;
            if (varTypeNode != null)
                return string.Format("{0} can be dragged & dropped on VariableType nodes under Types/VariableTypes/BaseVariableType from Address Space Destination", varTypeNode.DisplayName);

            ReferenceTypeReferenceDescriptionNode refTypeNode = value as ReferenceTypeReferenceDescriptionNode;
            if (refTypeNode != null)
                return string.Format("{0} can be dragged & dropped on ReferenceType nodes under Types/ReferenceTypes/References from Address Space Destination", refTypeNode.DisplayName);

            ReferenceDescriptionNode refNode = value as ReferenceDescriptionNode;
            if (refNode != null)
            {

                // VariableType and ObjectType share one message. ReferenceType points to the
                // References section, and every other class, such as Variable or Object, is
                // reported as not draggable.
                switch (refNode.NodeClass)
                {
                    case NodeClass.VariableType:
                    case NodeClass.ObjectType:
                        return string.Format("{0} can be dragged & dropped on any node from Address Space Destination", refNode.DisplayName);
                    case NodeClass.ReferenceType:
                        return string.Format("{0} can be dragged & dropped into References section of Properties view", refNode.DisplayName);
                    default:
                        return string.Format("{0} is not allowed for drag & drop operation", refNode.DisplayName);
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
