// Stand-in for a network node's firmware, so that nnconfig can be tried on one machine: it answers
// WHO with its settings and applies the settings sent to its own UID. No real node is behind it.
using System;
using System.Net;
using System.Text;

namespace nnconfig.device
{
  public class Device
  {
     public static int Main(string[] args)
     {
        if (args.Length != 3)
        {
           Console.WriteLine("usage: device LOCAL-IP UID IP");
           return 1;
        }

        NetworkNodes nodes = new NetworkNodes();
        nodes.ip = args[0];
        MyUdpClient client = Program.Open(nodes);
        IPEndPoint groupEP = new IPEndPoint(IPAddress.Parse(nodes.multicastIP), nodes.multicastPort);
        IPEndPoint fromEP = null;
        NetworkNode node = Start(args[1], args[2]);

        while (true)
        {
           string msg = Encoding.ASCII.GetString(client.Receive(ref fromEP));

           if (msg == NetworkNodes.Msg_Who)
           {
              string reply = string.Join(",", node.UID, node.ipAddress, node.netMask, node.gateway,
                 node.usingDHCP ? 1 : 0, node.usingStaticS2NC ? 1 : 0, node.s2ncIPAddress, node.type,
                 node.isLocked ? 1 : 0);
              client.Send(Encoding.ASCII.GetBytes(reply), groupEP);
              continue;
           }
           if (!msg.StartsWith(node.UID))
           {
              continue;
           }

           string[] words = msg.Substring(node.UID.Length).Split(' ');
           switch (words[0])
           {
              case NetworkNodes.Msg_Static when words.Length == 4:
                 node.ipAddress = words[1];
                 node.netMask = words[2];
                 node.gateway = words[3];
                 node.usingDHCP = false;
                 break;
              case NetworkNodes.Msg_DHCP when words.Length == 1:
                 node.usingDHCP = true;
                 break;
              case NetworkNodes.Msg_S2NC when words.Length == 2:
                 node.s2ncIPAddress = words[1];
                 node.usingStaticS2NC = true;
                 break;
              case NetworkNodes.Msg_Auto when words.Length == 1:
                 node.usingStaticS2NC = false;
                 break;
              case NetworkNodes.Msg_RESET when words.Length == 1:
                 node = Start(args[1], args[2]);
                 break;
              default:
                 continue;
           }
           Console.WriteLine("applied " + msg);
        }
     }

     private static NetworkNode Start(string UID, string ipAddress)
     {
        NetworkNode node = new NetworkNode(UID, ipAddress);
        node.netMask = "255.255.255.0";
        node.gateway = "0.0.0.0";
        node.usingDHCP = true;
        node.s2ncIPAddress = "0.0.0.0";
        node.type = 1;
        return node;
     }
  }
}
