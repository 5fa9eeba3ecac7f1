// Stand-in for Riptide's Message: a send mode, a message id and a byte payload written and read in order.
using System;
using System.Collections.Generic;

namespace Riptide
{
	public enum MessageSendMode : byte
	{
		Unreliable,
		Reliable,
		unreliable = Unreliable,
		reliable = Reliable
	}

	public class Message
	{
		public static int MaxPayloadSize = 1225;

		readonly List<byte> _bytes = new List<byte>();
		int _readPos;

		public MessageSendMode SendMode { get; private set; }
		public ushort Id { get; private set; }

		public static Message Create(MessageSendMode sendMode, ushort id)
		{
			return new Message { SendMode = sendMode, Id = id };
		}

		public Message AddUShort(ushort value)
		{
			_bytes.AddRange(BitConverter.GetBytes(value));
			return this;
		}

		public Message AddBytes(byte[] array, bool includeLength = true)
		{
			if (includeLength)
				_bytes.AddRange(BitConverter.GetBytes(array.Length));
			_bytes.AddRange(array);
			return this;
		}

		public ushort GetUShort()
		{
			return BitConverter.ToUInt16(Read(sizeof(ushort)), 0);
		}

		public byte[] GetBytes()
		{
			int length = BitConverter.ToInt32(Read(sizeof(int)), 0);
			return Read(length);
		}

		// A fresh message of the same bytes, read from the start: what the other end receives.
		internal Message Copy()
		{
			Message copy = Create(SendMode, Id);
			copy._bytes.AddRange(_bytes);
			return copy;
		}

		byte[] Read(int count)
		{
			byte[] result = _bytes.GetRange(_readPos, count).ToArray();
			_readPos += count;
			return result;
		}
	}

	public class MessageReceivedEventArgs : EventArgs
	{
		public Connection FromConnection { get; private set; }
		public ushort MessageId { get; private set; }
		public Message Message { get; private set; }

		public MessageReceivedEventArgs(Connection fromConnection, ushort messageId, Message message)
		{
			FromConnection = fromConnection;
			MessageId = messageId;
			Message = message;
		}
	}
}
