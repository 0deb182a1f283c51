/*
 * Exercises the NetworkNodes table directly and through Program.ReadReply: finding a UID it
 * already holds, appending new ones up to 128, dropping nodes that stop answering through
 * Heartbeat, and closing the gap RemoveNode leaves.
 */
using nnconfig;
using Xunit;

public class NetworkNodesTests
{
   [Fact]
   public void AddNodeRefreshesKnownAppendsNewAndAnswersMinusOneWhenFull()
   {
      NetworkNodes nodes = new NetworkNodes();
      Assert.Equal(0, nodes.AddNode("0000000000000000", "10.0.0.1"));
      // Lowering the count first lets the next assertions show that AddNode on a known UID puts
      // the count back to Init_Heartbeat.
      nodes.items[0].heartbeat = 1;
      Assert.Equal(0, nodes.AddNode("0000000000000000", "10.0.0.2"));
      Assert.Equal("10.0.0.2", nodes.items[0].ipAddress);
      Assert.Equal(NetworkNode.Init_Heartbeat, nodes.items[0].heartbeat);
      for (int nIdx = 1; nIdx < 128; nIdx++)
      {
         // D16 pads to sixteen digits, so 5 gives 0000000000000005, which differs from the first
         // UID; after 127 passes the table holds 128 entries.
         Assert.Equal(nIdx, nodes.AddNode(nIdx.ToString("D16"), "10.0.0.3"));
      }
      Assert.Equal(-1, nodes.AddNode("full", "10.0.0.4"));
      nodes.RemoveNode("unknown");
      Assert.Equal(128, nodes.itemCount);
   }

   [Fact]
   public void SilentNeighboursGoInTheSameTickWhileARefreshedNodeStays()
   {
      NetworkNodes nodes = new NetworkNodes();
      Program.ReadReply(nodes, "000000000000000A,10.0.0.1,255.255.255.0,10.0.0.254,1,0,0.0.0.0,1,0");
      Program.ReadReply(nodes, "000000000000000B,10.0.0.2,255.255.255.0,10.0.0.254,1,0,0.0.0.0,1,0");
      // C answers before every Heartbeat and so keeps its count, while A and B, each read once,
      // run down over Init_Heartbeat calls and both leave.
      for (int tick = 0; tick < NetworkNode.Init_Heartbeat; tick++)
      {
         Program.ReadReply(nodes, "000000000000000C,10.0.0.3,255.255.255.0,10.0.0.254,1,0,0.0.0.0,1,0");
         nodes.Heartbeat();
      }
      Assert.Equal(1, nodes.itemCount);
      Assert.Equal("000000000000000C", nodes.items[0].UID);
   }

   [Fact]
   public void RemovingAFirstNodeMovesTheNextOneWhole()
   {
      NetworkNodes nodes = new NetworkNodes();
      Program.ReadReply(nodes, "000000000000000A,10.0.0.1,255.255.255.0,10.0.0.254,1,0,0.0.0.0,1,0");
      Program.ReadReply(nodes, "000000000000000B,10.0.1.2,255.255.0.0,10.0.1.1,0,1,10.0.0.99,2,1");
      // A node that AddNode alone put in has no mask yet, and moves down without one.
      nodes.AddNode("000000000000000C", "10.0.2.3");
      nodes.RemoveNode("000000000000000A");
      NetworkNode node = nodes.items[0];
      Assert.Equal(2, nodes.itemCount);
      Assert.Equal("10.0.1.1", node.gateway);
      Assert.Equal(2, node.type);
      Assert.True(node.isLocked);
      Assert.Null(nodes.items[1].netMask);
   }
}
