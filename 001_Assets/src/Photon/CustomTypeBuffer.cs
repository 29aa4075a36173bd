/*
 * Fixed-size byte buffer for serializing custom types for Photon. Writers append at a shared
 * offset and extend length, and readers consume from the same offset after checking that enough
 * valid bytes remain. Value encoding goes through CustomTypeUtil, with bytes, sbytes and booleans
 * widened to shorts. Lists and dictionaries carry a short count prefix, and custom types serialize
 * themselves through ICustomType. Read loads bytes at index zero without touching the offset, so
 * Reset must come before loading a new message.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Photon
{
    public class CustomTypeBuffer
    {
        /// <summary>
        /// Capacity in bytes used by the parameterless constructor.
        /// </summary>
        private const int MAX_BUFFER_SIZE = 2048;

        private readonly byte[] bytes;
        /// <summary>
        /// Position of the next read or write, shared by both directions.
        /// </summary>
        private int offset;
        /// <summary>
        /// Number of valid bytes: the furthest write position, or the amount last read or copied
        /// in. It is a short, so it tops out at 32767.
        /// </summary>
        private short length;

        #region public
        public CustomTypeBuffer()
            : this(MAX_BUFFER_SIZE)
        {
        }

        public CustomTypeBuffer(short bufferSize)
        {
            bytes = new byte[bufferSize];
            Reset();
        }

        public byte[] Bytes
        {
            get { return bytes; }
        }

        public int Offset
        {
            get { return offset; }
        }

        public short Length
        {
            get { return length; }
        }

        /// <summary>
        /// Replaces the contents with the given array and rewinds the offset; the array must not be
        /// longer than the buffer.
        /// </summary>
        public void Copy(byte[] bytes)
        {
            Reset();
            Buffer.BlockCopy(bytes, 0, Bytes, 0, bytes.Length);
            length = (short)bytes.Length;
        }

        public byte[] ToArray()
        {
            // Returns null, not an empty array, when the buffer holds no bytes.
            if (Length <= 0)
            {
                return null;
            }

            var copyBytes = new byte[Length];
            Buffer.BlockCopy(Bytes, 0, copyBytes, 0, Length);
            return copyBytes;
        }

        public void Reset()
        {
            offset = 0;
            length = 0;
        }

        public void Write(MemoryStream outStream)
        {
            outStream.Write(bytes, 0, length);
        }

        public void Read(MemoryStream inStream, int length)
        {
            CheckReadLength(length);
            // A stream read can return fewer bytes than requested; length records what actually
            // arrived, so later reads stop there.
            var readLength = inStream.Read(bytes, 0, length);
            this.length = Convert.ToInt16(readLength);
        }

        public void Write(StreamBuffer outStream)
        {
            outStream.Write(bytes, 0, length);
        }

        public void Read(StreamBuffer inStream, int length)
        {
            CheckReadLength(length);
            var readLength = inStream.Read(bytes, 0, length);
            this.length = Convert.ToInt16(readLength);
        }

        #endregion

        #region private, protected
        private void CheckReadLength(int length)
        {
            // Rejects lengths that are negative or larger than the buffer before anything is read
            // into it.
            if (length < 0 || length > bytes.Length)
            {
                throw new ArgumentOutOfRangeException("length");
            }
        }

        private void EnsureReadable(int size)
        {
            // Throws when fewer than size bytes lie between offset and length; for example, length
            // 6 and offset 4 allow a 2-byte short but not a 4-byte int.
            if (offset < 0 || size > length - offset)
            {
                throw new EndOfStreamException();
            }
        }

        private void UpdateLength()
        {
            // Length only grows here, so it always marks the furthest byte written.
            if (length < offset)
            {
                length = Convert.ToInt16(offset);
            }
        }

        private void WriteValueType<T>(T value)
        {
            CustomTypeUtil.SerializeValueType(value, bytes, ref offset);
            UpdateLength();
        }

        private T ReadValueType<T>()
        {
            // Marshal.SizeOf gives the unmanaged size of T, which is 4 for int and float and 2 for
            // short.
            EnsureReadable(Marshal.SizeOf(typeof(T)));
            return CustomTypeUtil.DeserializeValueType<T>(bytes, ref offset);
        }
        #endregion

        #region Write, Read
        public void WriteInt(int value)
        {
            CustomTypeUtil.SerializeInt(value, bytes, ref offset);
            UpdateLength();
        }

        public int ReadInt()
        {
            EnsureReadable(sizeof(int));
            return CustomTypeUtil.DeserializeInt(bytes, ref offset);
        }

        public void WriteShort(short value)
        {
            CustomTypeUtil.SerializeShort(value, bytes, ref offset);
            UpdateLength();
        }

        public short ReadShort()
        {
            EnsureReadable(sizeof(short));
            return CustomTypeUtil.DeserializeShort(bytes, ref offset);
        }

        public void WriteFloat(float value)
        {
            CustomTypeUtil.SerializeFloat(value, bytes, ref offset);
            UpdateLength();
        }

        public float ReadFloat()
        {
            EnsureReadable(sizeof(float));
            return CustomTypeUtil.DeserializeFloat(bytes, ref offset);
        }

        public void WriteByte(byte value)
        {
            // A byte takes two bytes on the wire; ReadByte converts it back and throws if the
            // stored value does not fit.
            WriteShort(value);
        }

        public byte ReadByte()
        {
            return Convert.ToByte(ReadShort());
        }

        public void WriteSByte(sbyte value)
        {
            WriteShort(value);
        }

        public sbyte ReadSByte()
        {
            return Convert.ToSByte(ReadShort());
        }

        public void WriteBoolean(bool value)
        {
            // A boolean takes two bytes, 1 for true and 0 for false; any nonzero value reads back
            // as true.
            WriteShort((short)(value ? 1 : 0));
        }

        public bool ReadBoolean()
        {
            return ReadShort() != 0 ? true : false;
        }

        #endregion

        #region Collection
        public void WriteList<T>(List<T> collection) where T : struct
        {
            // The count prefix is a short, so it can hold at most 32767 items.
            WriteShort((short)collection.Count);
            foreach (var value in collection)
            {
                this.WriteValueType(value);
            }
        }

        /// <summary>
        /// Appends to the given list without clearing it first, unlike ReadCustomTypeList.
        /// </summary>
        public List<T> ReadList<T>(List<T> collection) where T : struct
        {
            var count = ReadShort();
            for (int i = 0; i < count; i++)
            {
                // Each element goes through the type map in CustomTypeUtil, so T must be int,
                // short or float.
                collection.Add(this.ReadValueType<T>());
            }
            return collection;
        }

        public List<T> ReadList<T>() where T : struct
        {
            return ReadList(new List<T>());
        }

        #endregion

        #region CustomType
        public void WriteCustomType<T>(T source) where T : ICustomType
        {
            source.Serialize(this);
        }

        public void WriteCustomType<T>(ref T source) where T : ICustomType
        {
            source.Serialize(this);
        }

        /// <summary>
        /// Deserialize is called on the given instance; for a struct T, the ref carries its changes
        /// back to the caller.
        /// </summary>
        public void ReadCustomType<T>(ref T customType) where T : ICustomType
        {
            customType.Deserialize(this);
        }

        /// <summary>
        /// Takes the instance by value and returns it, so results for a struct T arrive through the
        /// return value.
        /// </summary>
        public T ReadCustomType<T>(T customType) where T : ICustomType
        {
            ReadCustomType(ref customType);
            return customType;
        }

        public T ReadCustomType<T>() where T : ICustomType, new()
        {
            return ReadCustomType(new T());
        }

        #endregion

        #region CustomTypeCollection
        public void WriteCustomTypeList<T>(List<T> collection) where T : ICustomType
        {
            // A null list is written as an empty one, so it reads back as an empty list, not null.
            if (collection == null)
            {
                WriteShort(0);
                return;
            }

            WriteShort((short)collection.Count);
            foreach (var value in collection)
            {
                this.WriteCustomType(value);
            }
        }

        public List<T> ReadCustomTypeList<T>(List<T> collection, Func<T> customTypeGenerator) where T : ICustomType
        {
            // Clears the target first, so the result holds only what was read.
            collection.Clear();
            var count = ReadShort();
            for (int i = 0; i < count; i++)
            {
                // The generator supplies a fresh instance for each element, which lets callers
                // build types that lack a parameterless constructor.
                var value = customTypeGenerator();
                this.ReadCustomType(ref value);
                collection.Add(value);
            }
            return collection;
        }

        public List<T> ReadCustomTypeList<T>(List<T> collection) where T : ICustomType, new()
        {
            return ReadCustomTypeList(collection, () => new T());
        }

        public List<T> ReadCustomTypeList<T>() where T : ICustomType, new()
        {
            return ReadCustomTypeList(new List<T>());
        }

        #endregion

        #region Hash
        /// <summary>
        /// The reader's selectors must consume exactly what these selectors wrote, in the same
        /// key-then-value order.
        /// </summary>
        public void WriteHash<TKey, TValue>(Dictionary<TKey, TValue> hash, Action<CustomTypeBuffer, TKey> keySelector, Action<CustomTypeBuffer, TValue> valueSelector)
        {
            WriteShort((short)hash.Count);
            foreach (var pair in hash)
            {
                keySelector(this, pair.Key);
                valueSelector(this, pair.Value);
            }
        }

        public Dictionary<TKey, TValue> ReadHash<TKey, TValue>(Dictionary<TKey, TValue> hash, Func<CustomTypeBuffer, TKey> keySelector, Func<CustomTypeBuffer, TValue> valueSelector)
        {
            var count = ReadShort();
            for (int i = 0; i < count; i++)
            {
                var key = keySelector(this);
                var value = valueSelector(this);
                // Dictionary.Add throws on a duplicate key, including a key already in the passed
                // dictionary.
                hash.Add(key, value);
            }
            return hash;
        }
        #endregion
    }
}
