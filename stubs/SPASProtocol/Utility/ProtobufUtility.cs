// Stand-in for the SPAS protocol library's serializer helpers (SPASProtocol.Utility; the maker's library is not available here).
// The maker shipped a precompiled protobuf-net model; here protobuf-net's runtime model does the work.
using System;
using System.IO;
using ProtoBuf.Meta;

namespace SPASProtocol.Utility
{
    public class PrecompiledSerializer
    {
        private readonly RuntimeTypeModel m_model = RuntimeTypeModel.Create();

        public byte[] Serialize(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                m_model.Serialize(stream, value);
                return stream.ToArray();
            }
        }

        public object Deserialize(Type type, byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data ?? new byte[0]))
            {
                return m_model.Deserialize(stream, null, type);
            }
        }
    }

    public static class ProtobufUtility
    {
        private static PrecompiledSerializer s_serializer = new PrecompiledSerializer();

        public static void SetSerializer(PrecompiledSerializer serializer)
        {
            s_serializer = serializer;
        }

        public static byte[] Serialize(object value)
        {
            return s_serializer.Serialize(value);
        }

        public static T Deserialize<T>(byte[] data)
        {
            return (T)s_serializer.Deserialize(typeof(T), data);
        }
    }
}
