using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// Helpers for the ISerializable model classes. A property is saved under the name default
    /// serialization gives its backing field, so data saved before a class took over its own
    /// serialization still loads.
    /// </summary>
    public static class SerializationHelper
    {
        public static string GetFieldName(string propertyName)
        {
            return "<" + propertyName + ">k__BackingField";
        }

        public static void SaveProperty<T>(SerializationInfo info, string propertyName, T value)
        {
            info.AddValue(GetFieldName(propertyName), value);
        }

        public static void SaveField<T>(SerializationInfo info, string fieldName, T value)
        {
            info.AddValue(fieldName, value);
        }

        /// <summary>
        /// The saved value of the property, or defaultValue when it was not saved; a missing
        /// property that is not optional is also logged as a warning.
        /// </summary>
        public static T TryLoadProperty<T>(SerializationInfo info, string propertyName, bool optional, T defaultValue)
        {
            string name = GetFieldName(propertyName);
            foreach (SerializationEntry entry in info)
            {
                if (entry.Name == name)
                {
                    return (T)info.GetValue(name, typeof(T));
                }
            }
            if (!optional)
            {
                Log.Warning("No saved value for " + info.FullTypeName + "." + propertyName + ", using " + defaultValue + ".");
            }
            return defaultValue;
        }

        /// <summary>
        /// A deep copy made by binary serialization, in which every reference to an object of one
        /// of typesToSkip is null, so those objects and everything only they hold are left out.
        /// Random generators, not serializable on this runtime, are copied field by field.
        /// </summary>
        public static object Copy(this object obj, Type[] typesToSkip)
        {
            BinaryFormatter formatter = new BinaryFormatter(new SkippingSurrogateSelector(typesToSkip), new StreamingContext(StreamingContextStates.Clone));
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, obj);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Serializes the fields of each class that has a field able to hold a skipped object,
        /// writing null where the field holds one, and the fields of Random and its parts.
        /// </summary>
        public class SkippingSurrogateSelector : ISurrogateSelector, ISerializationSurrogate
        {
            private readonly Type[] _typesToSkip;

            public SkippingSurrogateSelector(Type[] typesToSkip)
            {
                _typesToSkip = typesToSkip;
            }

            public ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
            {
                selector = this;
                bool isRandom = type == typeof(Random) || type.DeclaringType == typeof(Random);
                bool holdsSkipped = type.IsSerializable && !typeof(ISerializable).IsAssignableFrom(type)
                    && Fields(type).Any(f => _typesToSkip.Any(t => f.FieldType.IsAssignableFrom(t)));
                return isRandom || holdsSkipped ? this : null;
            }

            public void ChainSelector(ISurrogateSelector selector)
            {
                throw new NotSupportedException();
            }

            public ISurrogateSelector GetNextSelector()
            {
                return null;
            }

            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                FieldInfo[] fields = Fields(obj.GetType());
                for (int i = 0; i < fields.Length; i++)
                {
                    object value = fields[i].GetValue(obj);
                    info.AddValue(i.ToString(), value != null && _typesToSkip.Contains(value.GetType()) ? null : value);
                }
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                FieldInfo[] fields = Fields(obj.GetType());
                for (int i = 0; i < fields.Length; i++)
                {
                    fields[i].SetValue(obj, info.GetValue(i.ToString(), fields[i].FieldType));
                }
                return obj;
            }

            private static FieldInfo[] Fields(Type type)
            {
                if (type.IsSerializable)
                {
                    return FormatterServices.GetSerializableMembers(type).Cast<FieldInfo>().ToArray();
                }
                List<FieldInfo> fields = new List<FieldInfo>();
                for (Type t = type; t != null; t = t.BaseType)
                {
                    fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                }
                return fields.ToArray();
            }
        }
    }
}
