/*
 * Copies the writable public property values from one object onto another of the same runtime
 * type. It also compares two objects by their DataContract JSON serialization.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;

namespace SELRELIA.Library.Utils
{
    public static class ObjectCopyManager
    {
        public static void CopyProperties(object sourceObject, object targetObject)
        {
            // The runtime types must be identical, so an instance of a derived class and one of
            // its base class are rejected.
            if (sourceObject.GetType() == targetObject.GetType())
            {
                var sourceProperties = sourceObject.GetType().GetProperties().Where(p => p.CanWrite);
                foreach (PropertyInfo propertyInfo in sourceProperties)
                {
                    // Values are assigned as they are, so reference-typed properties end up
                    // pointing to the same objects in both instances.
                    propertyInfo.SetValue(targetObject, propertyInfo.GetValue(sourceObject, null), null);
                }
            }
            else
            {
                throw new Exception("Copy properites error: Types don't match.");
            }
        }

        public static bool PropertesEqual(object sourceObject, object targetObject)
        {
            // Each object is serialized by its own runtime type, and equal JSON text counts as
            // equal. A null argument throws when Serialize calls GetType on it.
            string serializedSource = Serialize(sourceObject);
            string serializedTarget = Serialize(targetObject);

            if (string.Equals(serializedSource, serializedTarget))
                return true;
            else
                return false;
        }

        public static string Serialize(this object obj)
        {
            var serializer = new DataContractJsonSerializer(obj.GetType());
            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, obj);
                return System.Text.Encoding.Default.GetString(ms.ToArray());
            }
        }
    }
}
