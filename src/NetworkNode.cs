using System;

namespace nnconfig
{
  
  /// <summary>
  /// State for one discovered device; heartbeat counts down to removal and is reset each time the
  /// device is seen.
  /// </summary>
  public class NetworkNode
  {
     private string m_UID;
     private string m_ipAddress;
     private string m_netMask;
     private string m_gateway;
     private bool m_usingDHCP;
     private bool m_staticS2NC;
     private string m_s2ncIPAddress;
     private int m_heartbeat;
     /// <summary>
     /// Number of Heartbeat ticks a node survives without being re-added.
     /// </summary>
     public const int Init_Heartbeat = 3;
     private int m_type;
     private bool m_isLocked;
     
     /// <summary>
     /// The parameterless form leaves UID null; NetworkNodes fills UID before comparing it on any
     /// live slot.
     /// </summary>
     public NetworkNode()
     {
        m_heartbeat = Init_Heartbeat;
     }

     public NetworkNode(string UID, string ipAddress)
     {
        m_UID = UID;
        m_ipAddress = ipAddress;
        m_heartbeat = Init_Heartbeat;
        m_isLocked = false;
     }

     // Accessor for the Device's UID
     public string UID
     {
        get
        {
           return m_UID;
        }
        set
        {
           // write to m_UID 
           if (value != null && value.Length != 0)
              m_UID = value;      // value is implicit parameter
        }
     }

     // Accessor for the Device's IP Address
     public string ipAddress
     {
        get
        {
           return m_ipAddress;
        }
        set
        {
           // write to m_ipAddress 
           if (value == null || value.Length != 0)
              m_ipAddress = value;      // value is implicit parameter
        }
     }

     // Accessor for the Device's NetMask
     public string netMask
     {
        get
        {
           return m_netMask;
        }
        set
        {
           // write to m_netMask 
           if (value == null || value.Length != 0)
              m_netMask = value;      // value is implicit parameter
        }
     }

     // Accessor for the Device's Gateway
     public string gateway
     {
        get
        {
           return m_gateway;
        }
        set
        {
           // write to m_gateway 
           if (value == null || value.Length != 0)
              m_gateway = value;      // value is implicit parameter
        }
     }

     // Accessor for the Device's S2NCAddr
     public string s2ncIPAddress
     {
        get
        {
           return m_s2ncIPAddress;
        }
        set
        {
           // write to m_s2ncIPAddress 
           if (value == null || value.Length != 0)
              m_s2ncIPAddress = value;      // value is implicit parameter
        }
     }

     // Accessor for the Device's m_usingDHCP
     public bool usingDHCP
     {
        get
        {
           return m_usingDHCP;
        }
        set
        {
           // write to m_usingDHCP 
           m_usingDHCP = value;      // value is implicit parameter
        }
     }

     // Accessor for the Device's m_staticS2NC
     public bool usingStaticS2NC
     {
        get
        {
           return m_staticS2NC;
        }
        set
        {
           // write to m_staticS2NC 
           m_staticS2NC = value;      // value is implicit parameter
        }
     }

     // Accessor for the Device's Heartbeat
     public int heartbeat
     {
        get
        {
           return m_heartbeat;
        }
        set
        {
           // write to m_heartbeat 
           m_heartbeat = value;      // value is implicit parameter
        }
     }

     // Accessor for the Device's Type
     public int type
     {
        get
        {
           return m_type;
        }
        set
        {
           // write to m_type 
           m_type = value;      // value is implicit parameter
        }
     }

     public bool isLocked
     {
        get
        {
           return m_isLocked;
        }
        set
        {
           m_isLocked = value;
        }
     }
  }
}
