// Stand-in for 32feet.NET's Bluetooth API (not served here), the radio and the receiving phones.
// BLUETOOTH_DEVICES="name=folder;..." lists the devices in range; unset, there is no radio.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace InTheHand.Net{
	public class BluetoothAddress{
		internal int Port;
	}

	public class BluetoothEndPoint{
		internal BluetoothAddress Address;
		/// <summary>
		/// The service Guid is dropped in this stub, unlike 32feet.NET's BluetoothEndPoint, which
		/// keeps it as its Service.
		/// </summary>
		public BluetoothEndPoint(BluetoothAddress address, Guid service) => Address = address;
	}
}

namespace InTheHand.Net.Bluetooth{
	public enum RadioMode{ Connectable }

	public class BluetoothRadio{
		static readonly BluetoothRadio primary = new BluetoothRadio();
		public static BluetoothRadio PrimaryRadio => Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES") == null ? null : primary;
		public RadioMode Mode{ get; set; }
	}

	public static class BluetoothService{
		public static readonly Guid ObexObjectPush = new Guid("00001105-0000-1000-8000-00805f9b34fb");
	}
}

namespace InTheHand.Net.Sockets{
	public class BluetoothDeviceInfo{
		public string DeviceName;
		public BluetoothAddress DeviceAddress;
	}

	public class BluetoothClient{
		static readonly Dictionary<string, BluetoothDeviceInfo> inRange = new Dictionary<string, BluetoothDeviceInfo>();
		readonly TcpClient tcp = new TcpClient();

		public BluetoothDeviceInfo[] DiscoverDevices(int maxDevices, bool authenticated, bool remembered, bool unknown){
			// The authenticated, remembered and unknown flags are ignored in this stub, whereas
			// 32feet.NET filters the devices it returns by them.
			lock(inRange)
				return Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES").Split(new[]{ ';' }, StringSplitOptions.RemoveEmptyEntries).Take(maxDevices)
					.Select(entry => inRange.TryGetValue(entry, out var device) ? device : inRange[entry] = Phone.Start(entry)).ToArray();
		}

		/// <summary>
		/// This stub opens a TCP connection to a loopback port instead of a Bluetooth connection to
		/// the device.
		/// </summary>
		public void Connect(BluetoothEndPoint endPoint) => tcp.Connect(IPAddress.Loopback, endPoint.Address.Port);
		public NetworkStream GetStream() => tcp.GetStream();
		public void Close() => tcp.Close();
	}

	// A receiving phone's Object Push service on a loopback socket: answers OBEX Connect, Put and
	// Disconnect, refuses packets over MaxPacket bytes, and writes each file it receives into its folder.
	static class Phone{
		const int MaxPacket = 4096;

		internal static BluetoothDeviceInfo Start(string entry){
			string[] nameAndFolder = entry.Split(new[]{ '=' }, 2);
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			new Thread(() => { while(true) Serve(listener.AcceptTcpClient(), nameAndFolder[1]); }){ IsBackground = true }.Start();
			var address = new BluetoothAddress{ Port = ((IPEndPoint)listener.LocalEndpoint).Port };
			return new BluetoothDeviceInfo{ DeviceName = nameAndFolder[0], DeviceAddress = address };
		}

		static void Serve(TcpClient connection, string folder){
			using(connection)
			try{
				var stream = connection.GetStream();
				var body = new MemoryStream();
				string name = null;
				for(byte[] packet; (packet = Brecham.Obex.ObexPacket.Read(stream)) != null;){
					byte[] reply = { 0xA0 /* Success */, 0, 3 };
					if(packet.Length > MaxPacket)
						reply[0] = 0xCD; // Request Entity Too Large
					else if(packet[0] == 0x80)
						reply = new byte[]{ 0xA0, 0, 7, 0x10, 0, MaxPacket >> 8, MaxPacket & 0xFF };
					else if((packet[0] & 0x7F) == 0x02){
						for(int i = 3, length; i < packet.Length; i += length){
							byte id = packet[i];
							length = id >> 6 == 2 ? 2 : id >> 6 == 3 ? 5 : packet[i + 1] << 8 | packet[i + 2];
							if(id == 0x01){
								name = Encoding.BigEndianUnicode.GetString(packet, i + 3, length - 3).TrimEnd('\0');
								body.SetLength(0);
							}
							if(id == 0x48 || id == 0x49) body.Write(packet, i + 3, length - 3);
						}
						if(packet[0] == 0x02) reply[0] = 0x90; // Continue
						else File.WriteAllBytes(Path.Combine(folder, name), body.ToArray());
					}
					stream.Write(reply, 0, reply.Length);
				}
			}
			catch(IOException){ }
		}
	}
}
