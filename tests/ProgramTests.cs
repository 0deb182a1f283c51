/*
 * Drives Program over a real socket from Open: Tick taking replies off the group, Command putting
 * a well-formed line on it, and Usage printed for bad lines.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using nnconfig;
using Xunit;

// Multicasts on 127.0.0.1: run inside a private network namespace (see README).
public class ProgramTests
{
   private const string UID = "0000000000000001";

   private static NetworkNodes Nodes()
   {
      NetworkNodes nodes = new NetworkNodes();
      nodes.ip = "127.0.0.1";
      return nodes;
   }

   [Fact]
   public void TickTakesAReplyIntoTheTableAndIgnoresItsOwnWho()
   {
      NetworkNodes nodes = Nodes();
      using MyUdpClient client = Program.Open(nodes);
      IPEndPoint groupEP = new IPEndPoint(IPAddress.Parse(nodes.multicastIP), nodes.multicastPort);
      client.Send(Encoding.ASCII.GetBytes(UID + ",10.0.0.11,255.255.0.0,10.0.0.1,0,1,10.0.0.99,2,1"), groupEP);
      // Tick reads only while IsAvailable is above zero and does not wait, so the pause lets the
      // datagram arrive first.
      Thread.Sleep(200);
      Program.Tick(nodes, client);
      Thread.Sleep(200);
      Assert.True(client.IsAvailable > 0);
      // This Tick reads back the WHO sent by the first one, which ReadReply passes by, so the
      // table still holds one node.
      Program.Tick(nodes, client);

      NetworkNode node = nodes.items[0];
      Assert.Equal(1, nodes.itemCount);
      Assert.Equal(new object[] { UID, "10.0.0.11", "255.255.0.0", "10.0.0.1", false, true, "10.0.0.99", 2, true },
         new object[] { node.UID, node.ipAddress, node.netMask, node.gateway, node.usingDHCP, node.usingStaticS2NC,
            node.s2ncIPAddress, node.type, node.isLocked });
   }

   [Fact]
   public void StaticCommandPutsItsMessageOnTheGroup()
   {
      NetworkNodes nodes = Nodes();
      nodes.AddNode(UID, "10.0.0.11");
      using MyUdpClient client = Program.Open(nodes);
      // With the timeout, Receive below throws after two seconds if no message comes, instead of
      // blocking for ever.
      client.Client.ReceiveTimeout = 2000;
      StringWriter output = new StringWriter();

      Assert.True(Program.Command(nodes, "static " + UID + " 10.0.0.50 255.255.0.0 10.0.0.1", output));
      IPEndPoint fromEP = null;
      Assert.Equal(UID + "STATIC 10.0.0.50 255.255.0.0 10.0.0.1", Encoding.ASCII.GetString(client.Receive(ref fromEP)));
   }

   [Fact]
   public void WrongCommandsPrintTheCommandsAndSendNothing()
   {
      NetworkNodes nodes = Nodes();
      nodes.AddNode(UID, "10.0.0.11");
      using MyUdpClient client = Program.Open(nodes);
      StringWriter output = new StringWriter();

      // Each line fails a different check: a two-character UID, static with one of its three
      // arguments, and an unknown keyword.
      foreach (string line in new[] { "dhcp 12", "static " + UID + " 10.0.0.50", "hello " + UID })
      {
         Assert.True(Program.Command(nodes, line, output));
      }
      Thread.Sleep(200);
      Assert.Equal(0, client.IsAvailable);
      // Splitting on Usage gives one more piece than it occurs, so three printed lines give four
      // pieces.
      Assert.Equal(3, output.ToString().Split(Program.Usage).Length - 1);
   }
}
