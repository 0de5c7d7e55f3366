/*
 * Serialize walks an object's public instance fields through _WriteObject and _WriteValue,
 * recursing into lists and nested classes. Deserialize mirrors that walk with _ReadObject and
 * _ReadValue, creating each object and setting its fields as it goes. The two sides agree only
 * because both take their field order from _Fields and test the same declared types in the same
 * sequence, so a change to one branch must be made in the other. Every length read back passes
 * through _ReadCount, which rejects a count larger than the bytes left. Types outside the handled
 * set throw NotSupportedException on either side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace drivers_api
{
    /// <summary>
    /// The one encoding of the driver API classes: public fields in declaration order,
    /// little-endian; a string (UTF-8), array or list is preceded by its count (-1 for null), a
    /// nested class by a presence byte. The app and the driver both use it.
    /// </summary>
    public static class DriverApiSerializer
    {
        /// <summary>
        /// The value must be non-null, since _WriteObject calls GetType on it. The top-level object
        /// gets no presence byte, which matches Deserialize, which reads none.
        /// </summary>
        public static byte[] Serialize(object value)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                _WriteObject(writer, value);
                // Flush hands any bytes the writer still holds to the stream before ToArray copies
                // it.
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Throws EndOfStreamException when the data is shorter than what it says it holds.
        /// </summary>
        public static T Deserialize<T>(byte[] data) where T : class
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                // T needs a public parameterless constructor because _ReadObject builds it with
                // Activator.CreateInstance. Bytes left after the last field are not checked and
                // are ignored.
                return (T)_ReadObject(reader, typeof(T));
            }
        }

        private static IEnumerable<FieldInfo> _Fields(Type type)
        {
            // GetFields promises no order, so fields are sorted by metadata token. Writer and
            // reader both call this method on the same compiled type, which keeps their orders
            // equal.
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.MetadataToken);
        }

        private static void _WriteObject(BinaryWriter writer, object value)
        {
            foreach (var field in _Fields(value.GetType()))
            {
                // The field's declared type, not the runtime type of its value, picks the
                // encoding, and the reader picks it the same way.
                _WriteValue(writer, field.FieldType, field.GetValue(value));
            }
        }

        private static void _WriteValue(BinaryWriter writer, Type type, object value)
        {
            // Enums travel as their underlying type: the boxed enum is converted to that type so
            // the casts below unbox it. For example, ApprovalTypes.ApprovedOnce is written as the
            // uint 1 in four bytes.
            if (type.IsEnum)
            {
                type = Enum.GetUnderlyingType(type);
                value = Convert.ChangeType(value, type);
            }

            // BinaryWriter writes little-endian: a bool takes one byte, a ushort two, and a uint
            // or int four.
            if (type == typeof(bool)) writer.Write((bool)value);
            else if (type == typeof(byte)) writer.Write((byte)value);
            else if (type == typeof(ushort)) writer.Write((ushort)value);
            else if (type == typeof(uint)) writer.Write((uint)value);
            else if (type == typeof(int)) writer.Write((int)value);
            else if (type == typeof(string))
            {
                // A string is a four-byte UTF-8 byte count followed by the bytes. "Ab" gives 02 00
                // 00 00 41 62, "" gives count 0 with no bytes, and null gives count -1 (FF FF FF
                // FF), so empty and null stay apart.
                var bytes = value == null ? null : Encoding.UTF8.GetBytes((string)value);
                writer.Write(bytes?.Length ?? -1);
                if (bytes != null) writer.Write(bytes);
            }
            else if (type == typeof(byte[]))
            {
                var bytes = (byte[])value;
                writer.Write(bytes?.Length ?? -1);
                if (bytes != null) writer.Write(bytes);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)value;
                // A null list writes only -1. Otherwise the count is followed by each item,
                // encoded by the element type, so a null item in a list of classes is a single 0
                // presence byte.
                writer.Write(list?.Count ?? -1);
                if (list == null) return;
                foreach (var item in list)
                {
                    _WriteValue(writer, type.GetGenericArguments()[0], item);
                }
            }
            else if (type.IsClass)
            {
                // A nested class is a presence byte: 1 followed by its fields, or 0 alone.
                writer.Write(value != null);
                if (value != null) _WriteObject(writer, value);
            }
            else
            {
                // Reached by value types not listed above, such as long, double or a struct; the
                // reader throws the same way.
                throw new NotSupportedException($"No driver API encoding for {type}");
            }
        }

        private static object _ReadObject(BinaryReader reader, Type type)
        {
            // Field initializers run here, so TopologyInfo's lists, for example, exist briefly
            // before the read values replace them.
            var value = Activator.CreateInstance(type);
            foreach (var field in _Fields(type))
            {
                // Fields are read in the order they were written, so one field of the wrong width
                // shifts every later field.
                field.SetValue(value, _ReadValue(reader, field.FieldType));
            }
            return value;
        }

        private static object _ReadValue(BinaryReader reader, Type type)
        {
            // Enum.ToObject accepts any number of the underlying type, so a value with no named
            // member still reads back.
            if (type.IsEnum) return Enum.ToObject(type, _ReadValue(reader, Enum.GetUnderlyingType(type)));
            // ReadBoolean gives true for any nonzero byte.
            if (type == typeof(bool)) return reader.ReadBoolean();
            if (type == typeof(byte)) return reader.ReadByte();
            if (type == typeof(ushort)) return reader.ReadUInt16();
            if (type == typeof(uint)) return reader.ReadUInt32();
            if (type == typeof(int)) return reader.ReadInt32();
            if (type == typeof(string))
            {
                var bytes = _ReadBytes(reader);
                // Encoding.UTF8 replaces invalid byte sequences with U+FFFD rather than throwing.
                return bytes == null ? null : Encoding.UTF8.GetString(bytes);
            }
            if (type == typeof(byte[])) return _ReadBytes(reader);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                int count = _ReadCount(reader);
                // Any negative count, not only -1, reads as null.
                if (count < 0) return null;
                var list = (IList)Activator.CreateInstance(type);
                for (int i = 0; i < count; i++)
                {
                    list.Add(_ReadValue(reader, type.GetGenericArguments()[0]));
                }
                return list;
            }
            if (type.IsClass)
            {
                return reader.ReadBoolean() ? _ReadObject(reader, type) : null;
            }
            throw new NotSupportedException($"No driver API encoding for {type}");
        }

        private static int _ReadCount(BinaryReader reader)
        {
            // Example: with 10 bytes of data and the position at 6 after this read, a count of 5
            // exceeds the 4 bytes left and throws before any list or array is allocated. Negative
            // counts pass through, and the callers treat them as null.
            int count = reader.ReadInt32();
            // Every item takes at least one byte, so a count past the end is a short answer.
            if (count > reader.BaseStream.Length - reader.BaseStream.Position)
            {
                throw new EndOfStreamException($"Count {count} is past the end of the data");
            }
            return count;
        }

        private static byte[] _ReadBytes(BinaryReader reader)
        {
            int count = _ReadCount(reader);
            // The check in _ReadCount means count bytes remain, so ReadBytes returns exactly that
            // many here.
            return count < 0 ? null : reader.ReadBytes(count);
        }
    }
}
