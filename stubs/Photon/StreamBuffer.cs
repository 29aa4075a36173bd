// Stand-in for ExitGames.Client.Photon: StreamBuffer (growable byte stream handed to custom type serializers).
using System;

namespace ExitGames.Client.Photon
{
	public class StreamBuffer
	{
		byte[] buffer;
		int length;
		int position;

		public StreamBuffer() : this(64)
		{
		}

		public StreamBuffer(int size)
		{
			buffer = new byte[Math.Max(size, 1)];
		}

		public StreamBuffer(byte[] bytes)
		{
			buffer = bytes;
			length = bytes.Length;
		}

		public int Length {
			get { return length; }
		}

		public int Position {
			get { return position; }
			set {
				position = value;
				if (length < position) {
					Reserve(position);
					length = position;
				}
			}
		}

		public byte[] ToArray()
		{
			var result = new byte[length];
			Buffer.BlockCopy(buffer, 0, result, 0, length);
			return result;
		}

		public void Write(byte[] bytes, int offset, int count)
		{
			Reserve(position + count);
			Buffer.BlockCopy(bytes, offset, buffer, position, count);
			position += count;
			if (length < position) {
				length = position;
			}
		}

		public void WriteByte(byte value)
		{
			Write(new[] { value }, 0, 1);
		}

		public int Read(byte[] bytes, int offset, int count)
		{
			int available = Math.Max(0, Math.Min(count, length - position));
			Buffer.BlockCopy(buffer, position, bytes, offset, available);
			position += available;
			return available;
		}

		public byte ReadByte()
		{
			if (position >= length) {
				throw new System.IO.EndOfStreamException();
			}
			return buffer[position++];
		}

		void Reserve(int size)
		{
			if (buffer.Length >= size) {
				return;
			}
			var bigger = new byte[Math.Max(size, buffer.Length * 2)];
			Buffer.BlockCopy(buffer, 0, bigger, 0, length);
			buffer = bigger;
		}
	}
}
