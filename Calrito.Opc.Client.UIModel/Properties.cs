using System.Collections.Generic;
using Calrito.Opc.Client.UIModel.MVVM;
using Calrito.Opc.Ua.Toolkit;
using Calrito.Opc.Ua.Toolkit.Client;

namespace Calrito.Opc.Client.Properties.ComponentModel
{
    /// <summary>The attributes of a node that the property grid shows and the model designer's ModifyAttributes writes.</summary>
    public class PropertiesModelBase : NotifyPropertyChangedObject
    {
        public NodeId NodeId { get; set; }
        public string BrowseName { get; set; }
        public LocalizedText DisplayName { get; set; }
        public string Description { get; set; }

        /// <summary>A write can change what the tree shows of the node, so its parent is browsed again.</summary>
        public bool ShouldRefreshForPropertiesChanged { get { return true; } }

        public virtual IList<object> GetInputArguments()
        {
            return new List<object> { NodeId, BrowseName, DisplayName.Text, Description };
        }

        public PropertiesModelBase Copy()
        {
            var copy = (PropertiesModelBase)MemberwiseClone();
            copy.DisplayName = new LocalizedText(DisplayName.Text);
            return copy;
        }
    }

    public class VariablePropertiesModel : PropertiesModelBase
    {
        public object Value { get; set; }
        public NodeId DataType { get; set; }

        public override IList<object> GetInputArguments()
        {
            var arguments = base.GetInputArguments();
            arguments.Add(Value);
            arguments.Add(DataType);
            return arguments;
        }
    }

    public class VariableTypePropertiesModel : VariablePropertiesModel
    {
    }

    /// <summary>A reference to add from SourceId; Value shows its target (a watermark until one is picked).</summary>
    public class AddReferenceInfo
    {
        public NodeId ReferenceTypeId { get; set; }
        public string DisplayName { get; set; }
        public NodeId SourceId { get; set; }
        public Session Session { get; set; }
        public object Value { get; set; }
    }
}
