// Stand-in for the Brecham.Obex library (not served here): an OBEX client that speaks real
// OBEX packets over the stream it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Brecham.Obex{
	public enum ObexHeaderId : byte{ Count = 0xC0 }

	public class ObexHeaderCollection{
		internal readonly List<byte> Bytes = new List<byte>();

		public void Add(ObexHeaderId id, int value) => Bytes.AddRange(new[]{ (byte)id, (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });

		internal void Add(int id, byte[] value, int count){
			Bytes.AddRange(new[]{ (byte)id, (byte)(count + 3 >> 8), (byte)(count + 3) });
			Bytes.AddRange(value.Take(count));
		}
	}

	public class ObexClientSession{
		readonly Stream stream;
		readonly int bufferSize;
		int peerMaxPacket = 255;

		public ObexClientSession(Stream stream, int bufferSize){
			this.stream = stream;
			this.bufferSize = Math.Min(bufferSize, 0xFFFF);
		}

		public void Connect(ObexHeaderCollection headers){
			byte[] response = Request(0x80 /* Connect */, new byte[]{ 0x10, 0, (byte)(bufferSize >> 8), (byte)bufferSize }.Concat(headers.Bytes));
			peerMaxPacket = response[5] << 8 | response[6];
		}

		/// <summary>
		/// The type argument is never used in this stub, so no Type header is sent; Brecham.Obex
		/// sends a given type as the OBEX Type header.
		/// </summary>
		public void PutFrom(Stream source, string name, string type, long length){
			var headers = new ObexHeaderCollection();
			byte[] encodedName = Encoding.BigEndianUnicode.GetBytes(name + "\0");
			headers.Add(0x01 /* Name */, encodedName, encodedName.Length);
			headers.Add((ObexHeaderId)0xC3 /* Length */, (int)length);
			var chunk = new byte[peerMaxPacket];
			for(bool final = false; !final; headers.Bytes.Clear()){
				int room = peerMaxPacket - 6 - headers.Bytes.Count, count = 0;
				for(int read; count < room && (read = source.Read(chunk, count, room - count)) > 0;) count += read;
				final = count < room;
				headers.Add(final ? 0x49 /* End of Body */ : 0x48 /* Body */, chunk, count);
				Request(final ? 0x82 : 0x02 /* Put */, headers.Bytes);
			}
		}

		byte[] Request(int opcode, IEnumerable<byte> fields){
			byte[] packet = new byte[]{ (byte)opcode, 0, 0 }.Concat(fields).ToArray();
			packet[1] = (byte)(packet.Length >> 8);
			packet[2] = (byte)packet.Length;
			stream.Write(packet, 0, packet.Length);
			byte[] response = ObexPacket.Read(stream);
			if(response?[0] is 0x90 or 0xA0) return response;
			throw new IOException("OBEX response " + (response == null ? "missing" : "0x" + response[0].ToString("X2")));
		}
	}

	static class ObexPacket{
		// One whole packet: opcode or response code, 16-bit length, fields; null at the end of the stream.
		internal static byte[] Read(Stream stream){
			byte[] packet = new byte[3];
			if(!Fill(stream, packet, 0)) return null;
			Array.Resize(ref packet, packet[1] << 8 | packet[2]);
			return Fill(stream, packet, 3) ? packet : null;
		}

		static bool Fill(Stream stream, byte[] buffer, int offset){
			for(int read; offset < buffer.Length; offset += read)
				if((read = stream.Read(buffer, offset, buffer.Length - offset)) <= 0) return false;
			return true;
		}
	}
}
