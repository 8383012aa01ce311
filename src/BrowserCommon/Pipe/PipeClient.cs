/*
 * Forms one end of a two-way WCF exchange over named pipes with the parent process. The
 * constructor hosts this object as an IS2CMessages service on a pipe address that ends in a fresh
 * Guid, then calls the parent's IC2SMessages endpoint to register that Guid. Outgoing calls in
 * Register and SendtoServer each build a short-lived channel, make one call and close it through
 * CloseChannel. Incoming commands arrive at CommandInClient, which stores the received MemoryData
 * or URL in properties for other code to read.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using Newtonsoft.Json;
using TelroNor.BrowserCommon.MemoryShare;
using tyTKN2BYZ5sBj56Hwy;

namespace TelroNor.BrowserCommon.Pipe
{
    /// <summary>
    /// Passing an existing object to ServiceHost requires InstanceContextMode.Single, so every
    /// incoming call runs on this one instance. Reentrant lets a server callback be dispatched
    /// while this object is itself calling out.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
    ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class PipeClient : IS2CMessages
    {
        Guid _clientID;
        ServiceHost _clientHost = null;
        string serverID;
        MemoryData _md;


        public Guid ClientID
        {
            get { return _clientID; }
            set { _clientID = value; }
        }

        public string ServerID
        {
            get { return serverID; }
            set { serverID = value; }
        }

        public PipeClient()
        {
            // The server address is built from the parent process id, so registration only reaches
            // a server when that parent hosts the matching endpoint.
            ServerID = Process.GetCurrentProcess().Parent().Id.ToString();

            _clientID = Guid.NewGuid();
            // The host is opened before Register runs, so the client's endpoint already exists
            // when the server is told its id and may call back.
            _clientHost = new ServiceHost(this);
            _clientHost.AddServiceEndpoint(typeof(IS2CMessages), new NetNamedPipeBinding(), q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(18226) + _clientID.ToString());
            _clientHost.Open();
            Register(_clientID);
        }

        /// <summary>
        /// A failed remote call is written to the console and swallowed, so the constructor still
        /// finishes when no server is listening.
        /// </summary>
        public void Register(Guid clientID)
        {
            using (ChannelFactory<IC2SMessages> channelFactry =
                new ChannelFactory<IC2SMessages>(new NetNamedPipeBinding(),
                     new EndpointAddress(q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(18286) + ServerID)))
            {
                //使用频道工厂类创建通道实例
                IC2SMessages clientProxy = channelFactry.CreateChannel();
                try
                {
                    clientProxy.Register(clientID);
                    clientProxy.DisplayCommandOnServer(string.Format(q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(18346), clientID.ToString()));

                }
                catch (Exception exp)
                {
                    Console.Write(exp.Message);
                }
                finally
                {
                    // Runs in finally, so the proxy is released whether or not the calls
                    // succeeded.
                    CloseChannel((ICommunicationObject)clientProxy);
                }
            }
        }

       

        /// <summary>
        /// Follows the same pattern as Register: one channel per message, errors written to the
        /// console, and the channel closed afterwards.
        /// </summary>
        public void SendtoServer(string Text)
        {
            using (ChannelFactory<IC2SMessages> channelFactry =
                new ChannelFactory<IC2SMessages>(new NetNamedPipeBinding(),
                     new EndpointAddress(q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(18286) + ServerID)))
            {
                //使用频道工厂类创建通道实例
                IC2SMessages clientProxy = channelFactry.CreateChannel();
                try
                {
                    clientProxy.DisplayCommandOnServer(Text);
                }
                catch (Exception exp)
                {
                    Console.Write(exp.Message);
                }
                finally
                {
                    CloseChannel((ICommunicationObject)clientProxy);
                }
            }
        }

        /// <summary>
        ///   调用CommunicationObject接口的Close()方法来关闭通道，在关闭通道时，如果服务端读取数据时失败，
        ///   会抛出一个异常，此时如果没有try-catch语句，则channel.Close()下的channel.Abort()则不会执行
        ///   关闭通道，不会影响到服务端的运行，关闭只是断开当前的通讯
        /// </summary>
        /// <param name="channel"></param>
        internal static void CloseChannel(ICommunicationObject channel)
        {
            try
            {
                channel.Close();
            }
            catch (Exception exp)
            {
                Console.Write(exp.Message);
            }
            finally
            {
                // Abort also runs after a successful Close, where it changes nothing on an already
                // closed channel. After a failed Close it tears the channel down.
                channel.Abort();
            }
        }

        public MemoryData Md
        {
            get { return _md; }
            set { _md = value; }
        }

        private string _url;
        public string URL
        {
            get { return _url; }
            set { _url = value; }
        }


        /// <summary>
        /// 执行Server传来的指令
        /// </summary>
        /// <param name="text"></param>
        public void CommandInClient(string text)
        {
            // Null or empty text is ignored. Any other text must be JSON for PipeCommandData, and
            // a command that matches neither branch is dropped.
            if (!(string.IsNullOrEmpty(text)))
            {
                PipeCommandData pcd = JsonConvert.DeserializeObject<PipeCommandData>(text);
                string command = pcd.CommmdText;
                if (command == q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(5670))
                {
                    #region 打开浏览器页面页面
                    Md = null;
                    Md = pcd.md;
                    #endregion
                }
                else if (command == q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(5936))
                {
                    // This branch reads pcd.md, so the command needs a payload; only its
                    // AttachInfo is kept, as the URL.
                    URL = pcd.md.AttachInfo;
                }
            }
        }

    }
}
