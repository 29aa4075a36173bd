/*
 * Wraps Photon's Protocol serializers for int, short, float and enums. Every call reads or writes
 * at a ref offset into a byte array and advances that offset. A type-keyed map of serializer and
 * deserializer pairs lets generic code dispatch on T. Only int, short and float are in the map, so
 * any other T fails the lookup. Enums are stored as shorts.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;

namespace Photon
{
    public static class CustomTypeUtil
    {
        /// <summary>
        /// Pairs a serializer and a deserializer for one type; the map stores each pair as object,
        /// and GetRegisterMethod casts it back by T.
        /// </summary>
        private class RegisterMethod<T>
        {
            public delegate void SerializeMethod<T1>(T1 value, byte[] bytes, ref int offset);
            public delegate T1 DeserializeMethod<T1>(byte[] bytes, ref int offset);

            public RegisterMethod(SerializeMethod<T> serializer, DeserializeMethod<T> deserializer)
            {
                Serializer = serializer;
                Deserializer = deserializer;
            }

            public SerializeMethod<T> Serializer { get; private set; }
            public DeserializeMethod<T> Deserializer { get; private set; }
        }

        /// <summary>
        /// Each key matches the generic argument of its entry, so the cast in GetRegisterMethod
        /// succeeds for every type that is present.
        /// </summary>
        private static readonly Dictionary<Type, object> METHOD_MAP = new Dictionary<Type, object>()
        {
            { typeof(int), new RegisterMethod<int>(SerializeInt, DeserializeInt) },
            { typeof(short), new RegisterMethod<short>(SerializeShort, DeserializeShort) },
            { typeof(float), new RegisterMethod<float>(SerializeFloat, DeserializeFloat) },
        };

        public static void SerializeInt(int value, byte[] bytes, ref int offset)
        {
            Protocol.Serialize(value, bytes, ref offset);
        }

        public static int DeserializeInt(byte[] bytes, ref int offset)
        {
            int value;
            Protocol.Deserialize(out value, bytes, ref offset);
            return value;
        }

        public static void DeserializeInt(out int value, byte[] bytes, ref int offset)
        {
            Protocol.Deserialize(out value, bytes, ref offset);
        }

        public static void SerializeShort(short value, byte[] bytes, ref int offset)
        {
            Protocol.Serialize(value, bytes, ref offset);
        }

        public static short DeserializeShort(byte[] bytes, ref int offset)
        {
            short value;
            Protocol.Deserialize(out value, bytes, ref offset);
            return value;
        }

        public static void DeserializeShort(out short value, byte[] bytes, ref int offset)
        {
            Protocol.Deserialize(out value, bytes, ref offset);
        }

        public static void SerializeFloat(float value, byte[] bytes, ref int offset)
        {
            Protocol.Serialize(value, bytes, ref offset);
        }

        public static float DeserializeFloat(byte[] bytes, ref int offset)
        {
            float value;
            Protocol.Deserialize(out value, bytes, ref offset);
            return value;
        }

        public static void DeserializeFloat(out float value, byte[] bytes, ref int offset)
        {
            Protocol.Deserialize(out value, bytes, ref offset);
        }

        // Enum
        public static void SerializeEnum<TEnum>(TEnum enumValue, byte[] bytes, ref int offset)
        {
            // Convert.ToInt16 throws for enum values outside the short range; a member with value
            // 3 is written as the short 3.
            var result = Convert.ToInt16(enumValue);
            Protocol.Serialize(result, bytes, ref offset);
        }

        public static void DeserializeEnum<TEnum>(out TEnum enumValue, byte[] bytes, ref int offset)
        {
            short result;
            Protocol.Deserialize(out result, bytes, ref offset);
            // Enum.ToObject accepts numbers that have no named member, so unknown values pass
            // through unchecked.
            enumValue = (TEnum)Enum.ToObject(typeof(TEnum), result);
        }

        #region Dispatch by type
        private static RegisterMethod<T> GetRegisterMethod<T>()
        {
            // Throws KeyNotFoundException for any T that is not in the map.
            var result = (RegisterMethod<T>)METHOD_MAP[typeof(T)];
            return result;
        }

        public static void SerializeValueType<T>(T value, byte[] bytes, ref int offset)
        {
            var registerMethod = GetRegisterMethod<T>();
            registerMethod.Serializer(value, bytes, ref offset);
        }

        public static T DeserializeValueType<T>(byte[] bytes, ref int offset)
        {
            var registerMethod = GetRegisterMethod<T>();
            return registerMethod.Deserializer(bytes, ref offset);
        }
        #endregion
    }
}
