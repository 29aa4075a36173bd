/*
 * Registers ICustomType implementations with Photon under a byte code and routes both directions
 * through one shared static buffer. Each serialize or deserialize call locks that buffer, resets
 * it, and moves bytes between it and Photon's stream, so concurrent calls cannot interleave their
 * data.
 */
using ExitGames.Client.Photon;

namespace Photon
{
    public static class CustomTypeRegisterHelper
    {
        static readonly CustomTypeBuffer buffer = new CustomTypeBuffer();

        public static void RegisterType<T>(byte code) where T : ICustomType, new()
        {
            ExitGames.Client.Photon.PhotonPeer.RegisterType(
                typeof(T),
                code,
                SerializeCustomType<T>,
                DeserializeCustomType<T>
            );
        }

        public static short SerializeCustomType<T>(StreamBuffer outStream, object customObject) where T : ICustomType, new()
        {
            short length = 0;
            lock(buffer)
            {
                buffer.Reset();
                buffer.WriteCustomType((T)customObject);
                buffer.Write(outStream);
                // The length is read inside the lock, before another call can reset the buffer.
                length = buffer.Length;
            }
            return length;
        }

        public static object DeserializeCustomType<T>(StreamBuffer inStream, short length) where T : ICustomType, new()
        {
            ICustomType customType = new T();
            lock (buffer)
            {
                buffer.Reset();
                buffer.Read(inStream, length);
                // The new instance is changed in place through the interface reference, so the
                // return value of ReadCustomType is not needed.
                buffer.ReadCustomType(customType);
            }
            return customType;
        }
    }
}
