/*
 * Defines tree node subclasses that each start with a fixed ReferenceDescription matching one node
 * class: Method, ObjectType, VariableType and ReferenceType. Their browse name and display name
 * are the class name itself, so a bare instance shows as "Method", "ObjectType" and so on. These
 * types let converters recognise them by runtime type, ahead of the general
 * ReferenceDescriptionNode case. Only the method node adds its own state, two flags about
 * arguments.
 */
using Calrito.Opc.Client.UIModel.MVVM;
using Calrito.Opc.Ua.Toolkit;
using System.ComponentModel;
using System.Windows;

namespace Calrito.Opc.Client.AddressSpaceModeler.ComponentModel
{
    public class MethodReferenceDescriptionNode : ReferenceDescriptionNode
    {
        public MethodReferenceDescriptionNode() : base()
        {
            // This assignment runs after the base constructor, so it replaces whatever
            // ReferenceDescription the base set up.
            ReferenceDescription = new ReferenceDescription()
            {
                BrowseName = new QualifiedName("Method"),
                DisplayName = new LocalizedText("Method"),
                NodeClass = NodeClass.Method
            };

        }

        /// <summary>
        /// These are plain auto-properties, so setting them runs no notification code here.
        /// </summary>
        public bool HasInputArguments { get; set; }

        public bool HasOutputArguments { get; set; }
    }

    public class ObjectTypeReferenceDescriptionNode : ReferenceDescriptionNode
    {
        public ObjectTypeReferenceDescriptionNode() : base()
        {
            ReferenceDescription = new ReferenceDescription()
            {
                BrowseName = new QualifiedName("ObjectType"),
                DisplayName = new LocalizedText("ObjectType"),
                NodeClass = NodeClass.ObjectType
            };

        }
    }
    public class VariableTypeReferenceDescriptionNode : ReferenceDescriptionNode
    {
        public VariableTypeReferenceDescriptionNode() : base()
        {
            ReferenceDescription = new ReferenceDescription()
            {
                BrowseName = new QualifiedName("VariableType"),
                DisplayName = new LocalizedText("VariableType"),
                NodeClass = NodeClass.VariableType
            };
        }
    }

    public class ReferenceTypeReferenceDescriptionNode : ReferenceDescriptionNode
    {
        public ReferenceTypeReferenceDescriptionNode()
            : base()
        {
            ReferenceDescription = new ReferenceDescription()
            {
                BrowseName = new QualifiedName("ReferenceType"),
                DisplayName = new LocalizedText("ReferenceType"),
                NodeClass = NodeClass.ReferenceType
            };
        }

    }


}
