// Stand-in for Photon's ExitGames.Client.Photon: Hashtable, big-endian Protocol.Serialize/Deserialize and the custom-type registry of PhotonPeer.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a dictionary of object keys and values.</summary>
    public class Hashtable : Dictionary<object, object>
    {
    }

    /// <summary>Turns a custom type into bytes, for PhotonPeer.RegisterType.</summary>
    public delegate byte[] SerializeMethod(object customObject);

    /// <summary>Builds a custom type back from bytes, for PhotonPeer.RegisterType.</summary>
    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    /// <summary>
    /// Photon's low-level number encoding: big-endian, written into or read from a buffer at an
    /// offset that moves on past the value.
    /// </summary>
    public static class Protocol
    {
        public static void Serialize(short value, byte[] target, ref int targetOffset)
        {
            BinaryPrimitives.WriteInt16BigEndian(target.AsSpan(targetOffset), value);
            targetOffset += 2;
        }

        public static void Serialize(int value, byte[] target, ref int targetOffset)
        {
            BinaryPrimitives.WriteInt32BigEndian(target.AsSpan(targetOffset), value);
            targetOffset += 4;
        }

        public static void Serialize(float value, byte[] target, ref int targetOffset)
        {
            BinaryPrimitives.WriteSingleBigEndian(target.AsSpan(targetOffset), value);
            targetOffset += 4;
        }

        public static void Deserialize(out short value, byte[] source, ref int offset)
        {
            value = BinaryPrimitives.ReadInt16BigEndian(source.AsSpan(offset));
            offset += 2;
        }

        public static void Deserialize(out int value, byte[] source, ref int offset)
        {
            value = BinaryPrimitives.ReadInt32BigEndian(source.AsSpan(offset));
            offset += 4;
        }

        public static void Deserialize(out float value, byte[] source, ref int offset)
        {
            value = BinaryPrimitives.ReadSingleBigEndian(source.AsSpan(offset));
            offset += 4;
        }
    }

    /// <summary>The Photon client peer; here only its registry of custom types.</summary>
    public class PhotonPeer
    {
        private static readonly Dictionary<Type, byte> s_TypeCodes = new Dictionary<Type, byte>();
        private static readonly Dictionary<byte, KeyValuePair<SerializeMethod, DeserializeMethod>> s_Methods =
            new Dictionary<byte, KeyValuePair<SerializeMethod, DeserializeMethod>>();

        /// <summary>
        /// Registers how a custom type is sent. False, as in Photon, when the type or the code is
        /// already registered.
        /// </summary>
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            if (s_TypeCodes.ContainsKey(customType) || s_Methods.ContainsKey(code))
            {
                return false;
            }
            s_TypeCodes.Add(customType, code);
            s_Methods.Add(code, new KeyValuePair<SerializeMethod, DeserializeMethod>(serializeMethod, constructor));
            return true;
        }
    }
}
