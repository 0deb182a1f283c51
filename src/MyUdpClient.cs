/*
 * Extends UdpClient so callers can read how many received bytes are waiting on the socket and set
 * IP-level multicast options. Those options choose which local interface outgoing multicast uses,
 * and join or leave a group on a given local address.
 */
using System.Net;
using System.Net.Sockets;

namespace nnconfig
{
  public class MyUdpClient : UdpClient
  {
     public MyUdpClient() : base() { }
     public MyUdpClient(IPEndPoint ep) : base(ep) { }
     public MyUdpClient(int port) : base(port) { }

     public int IsAvailable
     {
        get
        {
           return Client.Available;
        }
     }

     public void SetLocalAddress(IPAddress ip)
     {
        Socket sock = this.Client;

        sock.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, ip.GetAddressBytes());
     }

     public void JoinGroup(IPAddress groupIP, IPAddress myIP)
     {
        Socket sock = this.Client;
        MulticastOption op = new MulticastOption(groupIP, myIP);
        // Joining through the given local address binds group membership to that interface rather
        // than one the system picks.
        sock.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, op);
     }

     public void LeaveGroup(IPAddress groupIP, IPAddress myIP)
     {
        Socket sock = this.Client;
        MulticastOption op = new MulticastOption(groupIP, myIP);
        sock.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DropMembership, op);
     }
  }
}
