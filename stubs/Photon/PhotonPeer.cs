// Stand-in for ExitGames.Client.Photon: PhotonPeer custom type registration used by Protocol.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public delegate short SerializeStreamMethod(StreamBuffer outStream, object customObject);

	public delegate object DeserializeStreamMethod(StreamBuffer inStream, short length);

	public class PhotonPeer
	{
		internal class CustomType
		{
			public Type Type;
			public byte Code;
			public SerializeStreamMethod Serialize;
			public DeserializeStreamMethod Deserialize;
		}

		static readonly Dictionary<Type, CustomType> byType = new Dictionary<Type, CustomType>();
		static readonly Dictionary<byte, CustomType> byCode = new Dictionary<byte, CustomType>();

		public static bool RegisterType(Type customType, byte code, SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor)
		{
			lock (byType) {
				if (byType.ContainsKey(customType) || byCode.ContainsKey(code)) {
					return false;
				}
				var entry = new CustomType { Type = customType, Code = code, Serialize = serializeMethod, Deserialize = constructor };
				byType[customType] = entry;
				byCode[code] = entry;
				return true;
			}
		}

		internal static CustomType CustomTypeOf(Type type)
		{
			lock (byType) {
				CustomType entry;
				byType.TryGetValue(type, out entry);
				return entry;
			}
		}

		internal static CustomType CustomTypeOf(byte code)
		{
			lock (byType) {
				CustomType entry;
				byCode.TryGetValue(code, out entry);
				return entry;
			}
		}
	}
}
