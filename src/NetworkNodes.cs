/*
 * Keeps a table of discovered network nodes and sends text commands to them over UDP multicast.
 * The table is a fixed array of 128 preallocated NetworkNode objects, and only the first
 * m_nodeCount are live. AddNode refreshes or appends an entry, Heartbeat ages entries and drops
 * expired ones, and RemoveNode closes the gap left behind. SendMessage sends ASCII text to the
 * multicast group from the interface set through ip.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace nnconfig
{
  public class NetworkNodes
  {     
     /// <summary>
     /// Slots are created once, so AddNode and RemoveNode overwrite properties instead of replacing
     /// objects. The items property returns the whole array, unused slots included, so callers
     /// should stop at itemCount.
     /// </summary>
     private NetworkNode[] m_nodes = new NetworkNode[MAX_NODES];
     private int m_nodeCount;
     public const string Msg_Who = "WHO";
     public const string Msg_Static = "STATIC";
     public const string Msg_DHCP = "DHCP";
     public const string Msg_RESET = "RESET";
     public const string Msg_S2NC = "S2NC";
     public const string Msg_Auto = "AUTO";
     
     private string m_IP;
     private string m_multicastIP = "224.0.72.63";
     private int m_multicastPort = 7262;
     
     private const int MAX_NODES = 128;
     
     public NetworkNodes()
     {
        for (int nIdx = 0; nIdx < MAX_NODES; nIdx++)
        {
           m_nodes[nIdx] = new NetworkNode();
        }
     }

     public NetworkNode[] items
     {
        get 
        { 
           return m_nodes;
        }
     }

     public int itemCount
     {
        get
        {
           return m_nodeCount;
        }
     }

     public string ip
     {
        get
        {
           return m_IP;
        }
        set
        {
           m_IP = value;
        }
     }

     public string multicastIP
     {
        get
        {
           return m_multicastIP;
        }
     }

     public int multicastPort
     {
        get
        {
           return m_multicastPort;
        }
     }

     public int AddNode(string UID, string ipAddress)
     {
        int nIdx = 0;
        bool bFound = false;

        // A known UID only gets its address and heartbeat refreshed. If the UID is not found, nIdx
        // ends equal to m_nodeCount, which is the first free slot.
        for (nIdx = 0; nIdx < m_nodeCount; nIdx++)
        {
           if (m_nodes[nIdx].UID.Equals(UID))
           {
              m_nodes[nIdx].ipAddress = ipAddress;
              m_nodes[nIdx].heartbeat = NetworkNode.Init_Heartbeat;
              bFound = true;
              break;
           }
        }

        if (!bFound && nIdx < MAX_NODES)
        {
           m_nodes[nIdx].UID = UID;
           m_nodes[nIdx].ipAddress = ipAddress;
           m_nodes[nIdx].heartbeat = NetworkNode.Init_Heartbeat;
           m_nodeCount++;
        }

        // With 128 live nodes and a new UID, the search ends at 128, nothing is appended, and -1
        // is returned.
        if (nIdx == MAX_NODES)
        {
           nIdx = -1;
        }

        return nIdx;
     }

     public void RemoveNode(string UID)
     {
        int nIdx;

        for (nIdx = 0; nIdx < m_nodeCount; nIdx++)
        {
           if (m_nodes[nIdx].UID.Equals(UID))
           {
              break;
           }
        }

        // nIdx stays below m_nodeCount only when the UID was found. Every field is copied down one
        // slot, and the last old slot keeps its stale values, which now lie beyond the count.
        if (nIdx < m_nodeCount)
        {
           //move all array elements down one
           for (int nIdxN = nIdx; (nIdxN + 1) < m_nodeCount; nIdxN++)
           {
              m_nodes[nIdxN].UID = m_nodes[nIdxN + 1].UID;
              m_nodes[nIdxN].ipAddress = m_nodes[nIdxN + 1].ipAddress;
              m_nodes[nIdxN].netMask = m_nodes[nIdxN + 1].netMask;
              m_nodes[nIdxN].gateway = m_nodes[nIdxN + 1].gateway;
              m_nodes[nIdxN].s2ncIPAddress = m_nodes[nIdxN + 1].s2ncIPAddress;
              m_nodes[nIdxN].usingDHCP = m_nodes[nIdxN + 1].usingDHCP;
              m_nodes[nIdxN].usingStaticS2NC = m_nodes[nIdxN + 1].usingStaticS2NC;
              m_nodes[nIdxN].heartbeat = m_nodes[nIdxN + 1].heartbeat;
              m_nodes[nIdxN].type = m_nodes[nIdxN + 1].type;
              m_nodes[nIdxN].isLocked = m_nodes[nIdxN + 1].isLocked;
           }

           m_nodeCount--;
        }
     }

     /// <summary>
     /// Each call takes one from every live node's heartbeat. With Init_Heartbeat at 3, a node that
     /// AddNode does not refresh is removed on the third call.
     /// </summary>
     public void Heartbeat()
     {
        for (int nIdx = 0; nIdx < m_nodeCount; nIdx++)
        {
           m_nodes[nIdx].heartbeat--;
           if (m_nodes[nIdx].heartbeat <= 0)
           {
              // Removal shifts the next node into this slot, so look at the slot again to count
              // that node down this tick too.
              RemoveNode(m_nodes[nIdx].UID);
              nIdx--;
           }
        }
     }

     public void SendMessage(string msg)
     {
        int nIdx = 0;

        // Any message other than WHO waits until its first 16 characters match a live node's UID.
        // The loop rescans the table, and when the table is empty or the last scan found no match
        // it sleeps 10 seconds first.
        if (msg != Msg_Who)
        {
           do
           {
              if (nIdx == m_nodeCount)
              {
                 System.Threading.Thread.Sleep(10000);
              }

              for (nIdx = 0; nIdx < m_nodeCount; nIdx++)
              {
                 if (m_nodes[nIdx].UID == msg.Substring(0, 16))
                 {
                    break;
                 }
              }
           } while (nIdx == m_nodeCount);
        }

        // m_IP must hold a parsable IPv4 address, because it selects the interface the multicast
        // datagram leaves from.
        IPAddress localIP = IPAddress.Parse(m_IP);

        using Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        sock.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, localIP.GetAddressBytes() );

        IPAddress groupIP = IPAddress.Parse(this.m_multicastIP);
        IPEndPoint groupEP = new IPEndPoint(groupIP, this.m_multicastPort);
        sock.SendTo(System.Text.Encoding.ASCII.GetBytes(msg), groupEP);
        sock.Close();
     }
  }
}
