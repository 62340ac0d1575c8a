/*
 * Picks a tree icon for a ReferenceDescriptionNode and returns it as a pack URI string into the
 * images assembly. It returns the URI text, not an image object. Flag checks come before the node
 * class. IsReferenceType wins first, then IsFolderType, then IsPropertyType, and only then is
 * NodeClass switched on. Any other value, or a node matching none of these, yields null.
 * ConvertBack returns its input unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Calrito.Opc.Client.AddressSpaceModeler.ComponentModel;
using Calrito.Opc.Client.UIModel.MVVM;
using Calrito.Opc.Ua.Toolkit;

namespace Calrito.Opc.Client.AddressSpaceModeler.Converters
{
    public class NodeClassToImageConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var obj = value as ReferenceDescriptionNode;
            if (obj != null)
            {
                // Because the flags are checked first, a node flagged as a folder gets the folder
                // icon whatever its NodeClass is. For example, an Object flagged IsFolderType
                // shows ClosedFolder.png, not Object.png.
                if (obj.IsReferenceType)
                    return "pack://application:,,,/Calrito.Opc.Client.Images;component/ImagesForModules/ReferenceType.png";

                if (obj.IsFolderType)
                    return "pack://application:,,,/Calrito.Opc.Client.Images;component/ImagesForModules/ClosedFolder.png";

                if (obj.IsPropertyType)
                    return "pack://application:,,,/Calrito.Opc.Client.Images;component/ImagesForModules/Property.png";

                switch (obj.NodeClass)
                {
                    case NodeClass.Variable:
                        return "pack://application:,,,/Calrito.Opc.Client.Images;component/ImagesForModules/Variable.png";
                    case NodeClass.VariableType:
                        return "pack://application:,,,/Calrito.Opc.Client.Images;component/ImagesForModules/VariableType.png";
                    case NodeClass.Method:
                        return "pack://application:,,,/Calrito.Opc.Client.Images;component/ImagesForModules/Method.png";
                    case NodeClass.Object:
                        return "pack://application:,,,/Calrito.Opc.Client.Images;component/ImagesForModules/Object.png";
                    case NodeClass.ObjectType:
                        return "pack://application:,,,/Calrito.Opc.Client.Images;component/ImagesForModules/ObjectType.png";
                    case NodeClass.DataType:
                        return "pack://application:,,,/Calrito.Opc.Client.Images;component/ImagesForModules/DataType.png";
                    case NodeClass.View:
                        return "pack://application:,,,/Calrito.Opc.Client.Images;component/ImagesForModules/View.png";
                    case NodeClass.ReferenceType:
                        return "pack://application:,,,/Calrito.Opc.Client.Images;component/ImagesForModules/ReferenceType.png";
                    default:
                        // This case is reached only for a value that already passed the
                        // ReferenceDescriptionNode cast, has a NodeClass none of the cases list,
                        // and also casts to NodesetTreeItem. Other unmatched nodes fall through to
                        // null.
                        var nodeSet = value as NodesetTreeItem;
                        {
                            if (nodeSet != null)
                                return "pack://application:,,,/Calrito.Opc.Client.Images;component/ImagesForModules/Modeler.png";
                        }
                        break;
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
