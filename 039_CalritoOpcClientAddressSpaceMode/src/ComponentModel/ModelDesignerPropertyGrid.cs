/*
 * Exposes a properties view model for binding and routes its attribute-change requests to the
 * parent AddressSpaceModelerViewModel. Setting Properties installs RequestModifyAttributeshandler
 * as the view model's RequestModifyAttributes callback and raises a change notification. For a
 * named property, the handler resets its validation status to Valid and copies the same-named
 * value from KnownAttributesSource onto the target object by reflection. It then asks Parent to
 * apply the change, passing a callback that reports the resulting validation state back for that
 * property.
 */
using Calrito.Opc.Client.Interfaces.ViewModel;
using Calrito.Opc.Client.UIModel.Interfaces;
using Calrito.Opc.Client.UIModel.MVVM;
using System;
using System.Collections.Generic;
using System.Reflection;
using Calrito.Opc.Client.Properties.ComponentModel;
using Calrito.Opc.Client.ControlLibrary.Validation;

namespace Calrito.Opc.Client.AddressSpaceModeler.ComponentModel
{
    public class ModelDesignerPropertyGrid : NotifyPropertyChangedObject
    {
        private IPropertiesViewModel _properties;

        public IPropertiesViewModel Properties
        {
            get { return _properties; }
            set
            {
                // The new value must be non-null, because the callback is assigned on it right
                // away.
                _properties = value;
                _properties.RequestModifyAttributes = new Action<string, PropertiesModelBase, Action<List<KeyValuePair<string, string>>>>(
                    RequestModifyAttributeshandler);

                OnPropertyChanged("Properties");
            }
        }

        internal AddressSpaceModelerViewModel Parent { get; set; }

        private void RequestModifyAttributeshandler(string propertyName, PropertiesModelBase obj, Action<List<KeyValuePair<string, string>>> globalNotifications)
        {
            // Without a Parent the request is ignored entirely, including the reflection copy
            // below.
            if (Parent == null) return;
            if (!string.IsNullOrEmpty(propertyName))
            {
                // The property's status is reset to Valid before the new value is applied, so an
                // earlier error does not linger while Parent validates.
                Parent.ModelDesignerPropertyGrid.Properties.ReadWritePropertyNotificationCallback(propertyName, ValidationResultType.Valid, null);
                PropertyInfo originalPi = obj.GetType().GetProperty(propertyName);
                PropertyInfo pi = _properties.KnownAttributesSource.GetType().GetProperty(propertyName);
                // Both types must declare a public property with this exact name, or GetProperty
                // returns null and the copy throws. For a name P, KnownAttributesSource.P is
                // written into obj.P.
                originalPi.SetValue(obj, pi.GetValue(_properties.KnownAttributesSource));
            }
            // Parent is called even when no property name is given, to carry global notifications.
            // The callback then drops the validation result, since there is no property to report
            // it for.
            Parent.RequestModifyAttributeshandler(obj, globalNotifications, (x, y) =>
            {
                if (!string.IsNullOrEmpty(propertyName))
                {
                    Parent.ModelDesignerPropertyGrid.Properties.ReadWritePropertyNotificationCallback(propertyName, x, y);
                }
            }, propertyName);

        }
    }
}
