// Stand-in for ExitGames.Client.Photon: Protocol (big-endian value packing and typed object serialization, registered custom types included).
using System;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
	public static class Protocol
	{
		const byte NullCode = (byte)'*';
		const byte BoolCode = (byte)'o';
		const byte ByteCode = (byte)'b';
		const byte ShortCode = (byte)'k';
		const byte IntCode = (byte)'i';
		const byte LongCode = (byte)'l';
		const byte FloatCode = (byte)'f';
		const byte DoubleCode = (byte)'d';
		const byte StringCode = (byte)'s';
		const byte ByteArrayCode = (byte)'x';
		const byte ArrayCode = (byte)'y';
		const byte ObjectArrayCode = (byte)'z';
		const byte HashtableCode = (byte)'h';
		const byte CustomCode = (byte)'c';

		static readonly Dictionary<Type, byte> typeCodes = new Dictionary<Type, byte> {
			{ typeof(bool), BoolCode },
			{ typeof(byte), ByteCode },
			{ typeof(short), ShortCode },
			{ typeof(int), IntCode },
			{ typeof(long), LongCode },
			{ typeof(float), FloatCode },
			{ typeof(double), DoubleCode },
			{ typeof(string), StringCode },
			{ typeof(byte[]), ByteArrayCode },
			{ typeof(object[]), ObjectArrayCode },
			{ typeof(Hashtable), HashtableCode },
		};

		public static void Serialize(short value, byte[] target, ref int targetOffset)
		{
			target[targetOffset++] = (byte)(value >> 8);
			target[targetOffset++] = (byte)value;
		}

		public static void Serialize(int value, byte[] target, ref int targetOffset)
		{
			target[targetOffset++] = (byte)(value >> 24);
			target[targetOffset++] = (byte)(value >> 16);
			target[targetOffset++] = (byte)(value >> 8);
			target[targetOffset++] = (byte)value;
		}

		public static void Serialize(float value, byte[] target, ref int targetOffset)
		{
			Serialize(BitConverter.SingleToInt32Bits(value), target, ref targetOffset);
		}

		public static void Deserialize(out short value, byte[] source, ref int offset)
		{
			value = (short)((source[offset] << 8) | source[offset + 1]);
			offset += 2;
		}

		public static void Deserialize(out int value, byte[] source, ref int offset)
		{
			value = (source[offset] << 24) | (source[offset + 1] << 16) | (source[offset + 2] << 8) | source[offset + 3];
			offset += 4;
		}

		public static void Deserialize(out float value, byte[] source, ref int offset)
		{
			int bits;
			Deserialize(out bits, source, ref offset);
			value = BitConverter.Int32BitsToSingle(bits);
		}

		public static byte[] Serialize(object obj)
		{
			var stream = new StreamBuffer();
			Write(stream, obj);
			return stream.ToArray();
		}

		public static object Deserialize(byte[] serializedData)
		{
			return Read(new StreamBuffer(serializedData));
		}

		static void Write(StreamBuffer stream, object obj)
		{
			if (obj == null) {
				stream.WriteByte(NullCode);
				return;
			}
			Type type = obj.GetType();
			byte code = CodeOf(type);
			stream.WriteByte(code);
			if (code == CustomCode) {
				stream.WriteByte(PhotonPeer.CustomTypeOf(type).Code);
			}
			WritePayload(stream, code, obj);
		}

		static byte CodeOf(Type type)
		{
			byte code;
			if (typeCodes.TryGetValue(type, out code)) {
				return code;
			}
			if (PhotonPeer.CustomTypeOf(type) != null) {
				return CustomCode;
			}
			if (type.IsArray && type.GetArrayRank() == 1) {
				return ArrayCode;
			}
			throw new NotSupportedException("Protocol cannot serialize " + type.FullName);
		}

		static void WritePayload(StreamBuffer stream, byte code, object obj)
		{
			var bytes = new byte[8];
			int offset = 0;
			switch (code) {
			case BoolCode:
				stream.WriteByte((bool)obj ? (byte)1 : (byte)0);
				break;
			case ByteCode:
				stream.WriteByte((byte)obj);
				break;
			case ShortCode:
				Serialize((short)obj, bytes, ref offset);
				stream.Write(bytes, 0, offset);
				break;
			case IntCode:
				Serialize((int)obj, bytes, ref offset);
				stream.Write(bytes, 0, offset);
				break;
			case FloatCode:
				Serialize((float)obj, bytes, ref offset);
				stream.Write(bytes, 0, offset);
				break;
			case LongCode:
				WriteLong(stream, (long)obj);
				break;
			case DoubleCode:
				WriteLong(stream, BitConverter.DoubleToInt64Bits((double)obj));
				break;
			case StringCode:
				WriteBytes(stream, Encoding.UTF8.GetBytes((string)obj));
				break;
			case ByteArrayCode:
				WriteBytes(stream, (byte[])obj);
				break;
			case ObjectArrayCode:
				var objects = (object[])obj;
				WriteInt(stream, objects.Length);
				foreach (object element in objects) {
					Write(stream, element);
				}
				break;
			case ArrayCode:
				var array = (Array)obj;
				Type elementType = obj.GetType().GetElementType();
				byte elementCode = CodeOf(elementType);
				if (elementCode == ArrayCode) {
					throw new NotSupportedException("Protocol cannot serialize " + obj.GetType().FullName);
				}
				stream.WriteByte(elementCode);
				if (elementCode == CustomCode) {
					stream.WriteByte(PhotonPeer.CustomTypeOf(elementType).Code);
				}
				WriteInt(stream, array.Length);
				foreach (object element in array) {
					Write(stream, element);
				}
				break;
			case HashtableCode:
				var table = (Hashtable)obj;
				WriteInt(stream, table.Count);
				foreach (KeyValuePair<object, object> pair in table) {
					Write(stream, pair.Key);
					Write(stream, pair.Value);
				}
				break;
			case CustomCode:
				PhotonPeer.CustomType custom = PhotonPeer.CustomTypeOf(obj.GetType());
				var inner = new StreamBuffer();
				custom.Serialize(inner, obj);
				byte[] data = inner.ToArray();
				Serialize((short)data.Length, bytes, ref offset);
				stream.Write(bytes, 0, offset);
				stream.Write(data, 0, data.Length);
				break;
			}
		}

		static object Read(StreamBuffer stream)
		{
			byte code = stream.ReadByte();
			switch (code) {
			case NullCode:
				return null;
			case BoolCode:
				return stream.ReadByte() != 0;
			case ByteCode:
				return stream.ReadByte();
			case ShortCode:
				return (short)ReadFixed(stream, 2);
			case IntCode:
				return (int)ReadFixed(stream, 4);
			case FloatCode:
				return BitConverter.Int32BitsToSingle((int)ReadFixed(stream, 4));
			case LongCode:
				return ReadFixed(stream, 8);
			case DoubleCode:
				return BitConverter.Int64BitsToDouble(ReadFixed(stream, 8));
			case StringCode:
				return Encoding.UTF8.GetString(ReadBytes(stream));
			case ByteArrayCode:
				return ReadBytes(stream);
			case ObjectArrayCode:
				var objects = new object[(int)ReadFixed(stream, 4)];
				for (int i = 0; i < objects.Length; i++) {
					objects[i] = Read(stream);
				}
				return objects;
			case ArrayCode:
				Type elementType = ReadElementType(stream);
				var array = Array.CreateInstance(elementType, (int)ReadFixed(stream, 4));
				for (int i = 0; i < array.Length; i++) {
					array.SetValue(Read(stream), i);
				}
				return array;
			case HashtableCode:
				int count = (int)ReadFixed(stream, 4);
				var table = new Hashtable(count);
				for (int i = 0; i < count; i++) {
					object key = Read(stream);
					table[key] = Read(stream);
				}
				return table;
			case CustomCode:
				PhotonPeer.CustomType custom = ReadCustomType(stream);
				short length = (short)ReadFixed(stream, 2);
				var data = new byte[length];
				stream.Read(data, 0, length);
				return custom.Deserialize(new StreamBuffer(data), length);
			default:
				throw new NotSupportedException("Protocol cannot deserialize type code " + code);
			}
		}

		static Type ReadElementType(StreamBuffer stream)
		{
			byte code = stream.ReadByte();
			if (code == CustomCode) {
				return ReadCustomType(stream).Type;
			}
			foreach (KeyValuePair<Type, byte> pair in typeCodes) {
				if (pair.Value == code) {
					return pair.Key;
				}
			}
			throw new NotSupportedException("Protocol cannot deserialize arrays of type code " + code);
		}

		static PhotonPeer.CustomType ReadCustomType(StreamBuffer stream)
		{
			byte customCode = stream.ReadByte();
			PhotonPeer.CustomType custom = PhotonPeer.CustomTypeOf(customCode);
			if (custom == null) {
				throw new NotSupportedException("Protocol has no custom type registered with code " + customCode);
			}
			return custom;
		}

		static void WriteInt(StreamBuffer stream, int value)
		{
			var bytes = new byte[4];
			int offset = 0;
			Serialize(value, bytes, ref offset);
			stream.Write(bytes, 0, 4);
		}

		static void WriteLong(StreamBuffer stream, long value)
		{
			WriteInt(stream, (int)(value >> 32));
			WriteInt(stream, (int)value);
		}

		static void WriteBytes(StreamBuffer stream, byte[] bytes)
		{
			WriteInt(stream, bytes.Length);
			stream.Write(bytes, 0, bytes.Length);
		}

		static byte[] ReadBytes(StreamBuffer stream)
		{
			var bytes = new byte[(int)ReadFixed(stream, 4)];
			if (stream.Read(bytes, 0, bytes.Length) != bytes.Length) {
				throw new System.IO.EndOfStreamException();
			}
			return bytes;
		}

		static long ReadFixed(StreamBuffer stream, int size)
		{
			long value = 0;
			for (int i = 0; i < size; i++) {
				value = (value << 8) | stream.ReadByte();
			}
			if (size < 8) {
				int shift = 64 - size * 8;
				value = (value << shift) >> shift;
			}
			return value;
		}
	}
}
