// Stand-in for Unity's legacy Network (UnityEngine): the player's address is this machine's first IPv4 address.
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
	public struct NetworkPlayer
	{
		public string ipAddress;
	}

	public static class Network
	{
		public static NetworkPlayer player
		{
			get
			{
				var l_Address = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up)
					.SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
					.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !System.Net.IPAddress.IsLoopback(a));
				return new NetworkPlayer { ipAddress = l_Address != null ? l_Address.ToString() : "127.0.0.1" };
			}
		}
	}
}
