using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Windows;
using Newtonsoft.Json;
using TelroNor.BrowserCommon.MemoryShare;
using TelroNor.Net;
using TelroNor.OAuth;
using TelroNor.Other;
using TransCommand;
using tyTKN2BYZ5sBj56Hwy;

namespace TelroNor.BrowserCommon.Pipe
{
    /// <summary>
    /// The main application's end of the pipe: browser processes (PipeClient) register here and
    /// send the page commands of JsEvent; the answers go back to each client's own endpoint.
    /// WCF delivers the calls on pool threads, so window work is handed to the UI dispatcher.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
    ConcurrencyMode = ConcurrencyMode.Reentrant, UseSynchronizationContext = false)]
    public class PipeServer : IC2SMessages
    {
        ServiceHost _serverHost = null;
        MemoryData _md;

        /// <summary>
        /// Token and the IDS JSON the pages read with GetToken.
        /// </summary>
        public MemoryData Md
        {
            get { return _md; }
            set { _md = value; }
        }

        public PipeServer()
        {
            // Runs in PublicProperty's static initialiser, so a failure is only written to the
            // console, as PipeClient does; the app then runs without the bridge.
            try
            {
                OpenHost();
            }
            catch (Exception exp)
            {
                Console.Write(exp.Message);
            }
        }

        private void OpenHost()
        {
            // The client dials this address with its parent's process id, which is this process.
            _serverHost = new ServiceHost(this);
            _serverHost.AddServiceEndpoint(typeof(IC2SMessages), new NetNamedPipeBinding(), q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(18286) + Process.GetCurrentProcess().Id.ToString());
            _serverHost.Open();
        }

        public void Register(Guid clientID)
        {
            // The page's first GetToken reads what this push leaves, so the token is set first.
            SetToken();
            SendMd(clientID);
        }

        public void DisplayCommandOnServer(string text)
        {
            PipeCommandData pcd;
            try
            {
                pcd = JsonConvert.DeserializeObject<PipeCommandData>(text);
            }
            catch (JsonException)
            {
                // Plain text, such as the notice a client sends after registering.
                Console.Write(text);
                return;
            }
            try
            {
                RunCommand(pcd);
            }
            catch (Exception exp)
            {
                Console.Write(exp.Message);
            }
        }

        /// <summary>
        /// The commands JsEvent sends, by CommmdText.
        /// </summary>
        private void RunCommand(PipeCommandData pcd)
        {
            switch (pcd.CommmdText)
            {
                case "GetAppToken":
                    SetToken();
                    SendMd(pcd.ClientID);
                    break;
                case "SowaExamWindow":
                    MergeIds(pcd.md.AttachInfo);
                    ShowExamWindow(pcd.Action);
                    break;
                case "SetExamPaper":
                    SendToSchool(UserCommand.设置指定试卷之后返回, pcd.md.AttachInfo);
                    break;
                case "UpdateExamScore":
                    SendToSchool(UserCommand.用戶修改成绩, pcd.md.AttachInfo);
                    break;
                case "GetExamInfo":
                    SendToSchool(UserCommand.获取考试信息, pcd.md.AttachInfo);
                    break;
                case "EnterExam":
                    EnterExam(pcd.md.AttachInfo);
                    break;
                case "OpenURL":
                    Process.Start(new ProcessStartInfo(pcd.md.AttachInfo));
                    break;
                case "GetURL":
                    SendURL(pcd.ClientID, pcd.md.AttachInfo);
                    break;
                case "PostShare":
                    SendToSchool(UserCommand.分享功能, pcd.md.AttachInfo);
                    break;
                case "ShowMyStudy":
                    ShowMyStudy(pcd.md.AttachInfo);
                    break;
            }
        }

        private void SetToken()
        {
            OAuthFunc.RefToken();
            if (Md == null)
            {
                Md = new MemoryData();
            }
            Md.Token = OAuthFunc.Authorization.AccessToken;
        }

        /// <summary>
        /// Copies the paper ids the page sent into the shared IDS; the other ids stay.
        /// </summary>
        private void MergeIds(string attachInfo)
        {
            IDS page = JsonConvert.DeserializeObject<IDS>(attachInfo);
            if (Md == null)
            {
                Md = new MemoryData();
            }
            IDS ids = string.IsNullOrEmpty(Md.AttachInfo) ? new IDS() : JsonConvert.DeserializeObject<IDS>(Md.AttachInfo);
            ids.PaperID = page.PaperID;
            ids.PaperTitle = page.PaperTitle;
            ids.SchoolExaminationID = page.SchoolExaminationID;
            ids.ProgressID = page.ProgressID;
            Md.AttachInfo = JsonConvert.SerializeObject(ids);
        }

        private void ShowExamWindow(string action)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ExamWindow examWindow = new ExamWindow(action);
                examWindow.Show();
            }));
        }

        private void ShowMyStudy(string action)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (PublicFunction.GlobalWindowIsExists("MyStudy"))
                {
                    PublicProperty.GlobalWindows["MyStudy"].Activate();
                    return;
                }
                MyStudy myStudy = new MyStudy(action);
                myStudy.Show();
            }));
        }

        /// <summary>
        /// "SID,SSID": enters the school exam as Welvidex_Main's menu does, or brings the open
        /// school console to the front. On the UI thread; Invoke hands a failure back to
        /// DisplayCommandOnServer.
        /// </summary>
        private void EnterExam(string attachInfo)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (PublicFunction.GlobalWindowIsExists("SchoolMain"))
                {
                    PublicProperty.GlobalWindows["SchoolMain"].Activate();
                    return;
                }
                string[] values = attachInfo.Split(',');
                var user = OAuthUserInfo.MyUser;
                user.SID = Convert.ToInt64(values[0]);
                user.SSID = Convert.ToInt32(values[1]);
                var buffer = MyClientSocket.CreateCommand(UserCommand.EnterExam, user);
                MyClientSocket.ws.Send(buffer, 0, buffer.Length);
            }));
        }

        /// <summary>
        /// Forwards a page request to the school server under the code its reply comes back with;
        /// the page's text travels in the request's ID.
        /// </summary>
        private void SendToSchool(UserCommand cmd, string text)
        {
            var buffer = MyClientSocket.CreateCommand(cmd, new UserCommand { ID = text });
            MyClientSocket.ws.Send(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Pushes Md; the client keeps it for GetToken.
        /// </summary>
        private void SendMd(Guid clientID)
        {
            SendtoClient(clientID, JsonConvert.SerializeObject(new PipeCommandData
            {
                ClientID = clientID,
                CommmdText = q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(5670),
                md = Md
            }));
        }

        /// <summary>
        /// Pushes the address of a page on the home site; the client keeps it for GetURL.
        /// </summary>
        private void SendURL(Guid clientID, string url)
        {
            SendtoClient(clientID, JsonConvert.SerializeObject(new PipeCommandData
            {
                ClientID = clientID,
                CommmdText = q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(5936),
                md = new MemoryData { AttachInfo = PublicProperty.WelvidexMainHome + "/" + url }
            }));
        }

        private void SendtoClient(Guid clientID, string Text)
        {
            try
            {
                using (ChannelFactory<IS2CMessages> channelFactry =
                    new ChannelFactory<IS2CMessages>(new NetNamedPipeBinding(),
                         new EndpointAddress(q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(18226) + clientID.ToString())))
                {
                    IS2CMessages clientProxy = channelFactry.CreateChannel();
                    try
                    {
                        clientProxy.CommandInClient(Text);
                    }
                    finally
                    {
                        PipeClient.CloseChannel((ICommunicationObject)clientProxy);
                    }
                }
            }
            catch (Exception exp)
            {
                Console.Write(exp.Message);
            }
        }
    }
}
