using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace nnconfig
{
  /// <summary>
  /// The start: joins the group on LOCAL-IP, asks WHO every second, keeps the table from the
  /// replies and sends the typed commands to their nodes.
  /// </summary>
  public class Program
  {
     public const string Usage = "commands: list | static UID IP MASK GATEWAY | dhcp UID | s2nc UID IP | auto UID | reset UID | quit";

     public static int Main(string[] args)
     {
        if (args.Length != 1)
        {
           Console.WriteLine("usage: nnconfig LOCAL-IP");
           return 1;
        }

        NetworkNodes nodes = new NetworkNodes();
        nodes.ip = args[0];
        MyUdpClient client = Open(nodes);
        Timer timer = new Timer(state => Tick(nodes, client), null, 0, 1000);

        string line;
        while ((line = Console.ReadLine()) != null && Command(nodes, line, Console.Out))
        {
        }

        // Wait for a running tick to finish before its socket goes.
        ManualResetEvent stopped = new ManualResetEvent(false);
        timer.Dispose(stopped);
        stopped.WaitOne();
        client.LeaveGroup(IPAddress.Parse(nodes.multicastIP), IPAddress.Parse(nodes.ip));
        client.Close();
        return 0;
     }

     /// <summary>
     /// A socket on the group's port that shares it with other copies, sends on ip and hears the
     /// group there.
     /// </summary>
     public static MyUdpClient Open(NetworkNodes nodes)
     {
        MyUdpClient client = new MyUdpClient();
        IPAddress localIP = IPAddress.Parse(nodes.ip);

        client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        client.Client.Bind(new IPEndPoint(IPAddress.Any, nodes.multicastPort));
        client.SetLocalAddress(localIP);
        client.JoinGroup(IPAddress.Parse(nodes.multicastIP), localIP);
        return client;
     }

     public static void Tick(NetworkNodes nodes, MyUdpClient client)
     {
        IPEndPoint fromEP = null;

        lock (nodes)
        {
           while (client.IsAvailable > 0)
           {
              ReadReply(nodes, Encoding.ASCII.GetString(client.Receive(ref fromEP)));
           }
           nodes.Heartbeat();
           nodes.SendMessage(NetworkNodes.Msg_Who);
        }
     }

     /// <summary>
     /// Takes a node's answer to WHO, UID,ipAddress,netMask,gateway,usingDHCP,usingStaticS2NC,
     /// s2ncIPAddress,type,isLocked; anything else on the group is ignored.
     /// </summary>
     public static void ReadReply(NetworkNodes nodes, string msg)
     {
        string[] fields = msg.Split(',');
        int type;

        if (fields.Length != 9 || !int.TryParse(fields[7], out type))
        {
           return;
        }

        int nIdx = nodes.AddNode(fields[0], fields[1]);
        if (nIdx == -1)
        {
           return;
        }

        NetworkNode node = nodes.items[nIdx];
        node.netMask = fields[2];
        node.gateway = fields[3];
        node.usingDHCP = fields[4] == "1";
        node.usingStaticS2NC = fields[5] == "1";
        node.s2ncIPAddress = fields[6];
        node.type = type;
        node.isLocked = fields[8] == "1";
     }

     /// <summary>
     /// Carries out one typed line; false when the program is to stop.
     /// </summary>
     public static bool Command(NetworkNodes nodes, string line, TextWriter output)
     {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string keyword = null;
        int argCount = 0;

        switch (words.Length > 0 ? words[0] : "")
        {
           case "quit" when words.Length == 1:
              return false;
           case "list" when words.Length == 1:
              lock (nodes)
              {
                 List(nodes, output);
              }
              return true;
           case "static":
              keyword = NetworkNodes.Msg_Static;
              argCount = 3;
              break;
           case "dhcp":
              keyword = NetworkNodes.Msg_DHCP;
              break;
           case "s2nc":
              keyword = NetworkNodes.Msg_S2NC;
              argCount = 1;
              break;
           case "auto":
              keyword = NetworkNodes.Msg_Auto;
              break;
           case "reset":
              keyword = NetworkNodes.Msg_RESET;
              break;
        }

        // SendMessage takes the first 16 characters as the node's UID.
        if (keyword == null || words.Length != argCount + 2 || words[1].Length != 16)
        {
           output.WriteLine(Usage);
           return true;
        }

        string msg = words[1] + keyword;
        for (int nIdx = 2; nIdx < words.Length; nIdx++)
        {
           msg += " " + words[nIdx];
        }
        nodes.SendMessage(msg);
        output.WriteLine("sent " + msg);
        return true;
     }

     private static void List(NetworkNodes nodes, TextWriter output)
     {
        for (int nIdx = 0; nIdx < nodes.itemCount; nIdx++)
        {
           NetworkNode node = nodes.items[nIdx];
           output.WriteLine("{0} {1} {2} {3} {4} {5} type {6} {7}", node.UID, node.ipAddress, node.netMask,
              node.gateway, node.usingDHCP ? "DHCP" : "STATIC",
              node.usingStaticS2NC ? "S2NC " + node.s2ncIPAddress : "AUTO", node.type,
              node.isLocked ? "locked" : "unlocked");
        }
        output.WriteLine("{0} nodes", nodes.itemCount);
     }
  }
}
