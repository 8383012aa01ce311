/*
 * Sends single UDP datagrams to a given endpoint. The two properties read the server's host and
 * port from app config on every access, so a malformed value makes IPAddress.Parse or int.Parse
 * throw.
 */
using System.Net;
using System.Net.Sockets;
using TelroNor.Other;

namespace TelroNor.Net
{
    /// <summary>
    /// 向学校服务器发UDP数据报(地址同TcpCore：config.xml的TcpCore_Host、TcpCore_Port)
    /// </summary>
    public static class UDPserver
    {
        public static byte[] headerIPAddress
        {
            get { return IPAddress.Parse(PublicProperty.GetAppConfig("TcpCore_Host")).GetAddressBytes(); }
        }

        public static int SendPort
        {
            get { return int.Parse(PublicProperty.GetAppConfig("TcpCore_Port")); }
        }

        public static void SendToHost(IPEndPoint host, byte[] data)
        {
            // A new UdpClient is created and disposed for each call, so no local port is held
            // between datagrams.
            using (UdpClient client = new UdpClient())
            {
                client.Send(data, data.Length, host);
            }
        }
    }
}
