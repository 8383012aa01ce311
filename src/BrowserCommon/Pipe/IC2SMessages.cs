/*
 * One-way WCF operations the client invokes on the server, registering a client Guid and sending
 * text; no reply or fault returns.
 */
using System;
using System.ServiceModel;

namespace TelroNor.BrowserCommon.Pipe
{
    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IC2SMessages //客户端调用，服务端执行
    {
        [OperationContract(IsOneWay = true)]
        void Register(Guid clientID);
        [OperationContract(IsOneWay = true)]
        void DisplayCommandOnServer(string text);
    }
}
