/*
 * One-way WCF operation the server invokes on the client, carrying command text.
 */
using System.ServiceModel;

namespace TelroNor.BrowserCommon.Pipe
{
    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IS2CMessages //服务端调用，客户端实现
    {
        [OperationContract(IsOneWay = true)]
        void CommandInClient(string text);
    }
}
