using System;
using System.Reflection;

namespace SWTOOLS
{
    // simple interface for copyable objects with clone method
    // declared in the object's scope
    public interface ICopyableObject
    {
        /// <summary>
        /// The implementer decides how deep the copy goes.
        /// </summary>
        void CopyFrom(ICopyableObject obj);
        ICopyableObject Clone();
    }

    // advanced base class for objects with simple CopyFrom functionality
    // - the derived class should contain full properties with EventArgs
    //   if anything is to happen when properties' values change
    // - this function could also simply reside inside the working object class
    //    or derived
    // - if objects are encountered that are CopyableObject then
    //   a new instance is created and copied by the objects themselves
    public class CopyableObject
    {
        // copy any compatible properties from the source object into this object
        // works for self-defined objects as well
        /// <summary>
        /// attempts to copy all properties of the given object to this one
        /// with simple get/set properties to be used in clone methods
        /// </summary>
        /// <param name="obj">the source object</param>
        public void CopyFrom(CopyableObject obj)
        {
            // copy through reflection all object properties
            PropertyInfo[] properties = GetType().GetProperties(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // The properties are taken from this object's type and read from obj, so obj must have
            // the same type or derive from it.
            foreach (PropertyInfo property in properties)
            {
                // properties without a setter cannot be copied into this object
                if (!property.CanWrite)
                    continue;
                // get source property value object
                object source_copyobject = property.GetValue(obj, null);

                // if it is another CopyableObject
                if (source_copyobject is CopyableObject)
                {
                    // create and copy a new instance of the obj
                    CopyableObject target_copyobject = (CopyableObject)Activator.CreateInstance(source_copyobject.GetType());
                    // A nested CopyableObject is copied into a new instance made by its
                    // parameterless constructor, so it is not shared. Other reference values are
                    // shared between both objects.
                    target_copyobject.CopyFrom((CopyableObject)source_copyobject);
                    // then set the reference to the new instance
                    // in the destination object ('this')
                    property.SetValue(this, target_copyobject, null);
                }
                else
                {
                    // if not then simply copy value to this object instance property
                    property.SetValue(this, source_copyobject, null);
                }
            }
        }

        // copy any compatible properties from the source object into the destination object
        // works for self-defined objects as well
        /// <summary>
        /// function to copy all properties of each instance into the source object
        /// into a destination object
        /// </summary>
        /// <param name="sourceObject">the source object reference</param>
        /// <param name="destObject">the destionation object reference</param>
        public static void CopyObject<T>(object sourceObject, ref T destObject)
        {
            //If either the source, or destination object is null, return
            if (sourceObject == null || destObject == null)
                return;

            //Get the type of each object
            Type sourceType = sourceObject.GetType();
            // Source and target may be unrelated types; properties are matched by name only.
            Type targetType = destObject.GetType();

            //Loop through the source properties
            foreach (PropertyInfo p in sourceType.GetProperties(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {

                // Source properties with no same-named property on the target are skipped.
                PropertyInfo targetObj = targetType.GetProperty(p.Name,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // Read-only target properties are skipped rather than causing a failure.
                if (targetObj != null && targetObj.CanWrite)
                {
                    // A type mismatch or an exception from a getter or setter only skips that
                    // property; the copy goes on with the rest and never reports it.
                    try
                    {
                        //Get the value of the property
                        targetObj.SetValue(destObject, p.GetValue(sourceObject, null), null);
                    }
                    catch (ArgumentException)
                    {
                        // too bad, no match
                    }
                    catch (TargetInvocationException)
                    {
                        // too bad, no match
                    }
                }
            }
        }
    }
}
