/*
 * Holds the process's single WebSocket in a static field. InitSocket must run before SendData,
 * which sends through that field. Incoming data goes to TransMessageProcess.TransProcess, and
 * CreateCommand builds the two-layer protobuf bytes that SendData sends.
 */
using System;
using System.Threading;
using TelroNor.Other;
using TransCommand;
using WebSocket4Net;

namespace TelroNor.Net
{
    /// <summary>
    /// 与学校服务器的WebSocket连接，每个进程一个
    /// </summary>
    public static class MyClientSocket
    {
        /// <summary>
        /// 连接
        /// </summary>
        public static WebSocket ws;

        /// <summary>
        /// 建立连接(config.xml的WebSocket_URL)，收到的数据交给TransMessageProcess.TransProcess，
        /// 连接打开后才返回
        /// </summary>
        public static void InitSocket()
        {
            ws = new WebSocket(PublicProperty.GetAppConfig("WebSocket_URL"));
            // The lambda reads the static field when it runs, so after a later InitSocket it
            // passes the newer socket.
            ws.DataReceived += (sender, e) => TransMessageProcess.TransProcess(ws, e.Data);
            // Open is asynchronous; the wait ends once the connection is open or has failed.
            AutoResetEvent done = new AutoResetEvent(false);
            ws.Opened += (sender, e) => done.Set();
            ws.Error += (sender, e) => done.Set();
            ws.Closed += (sender, e) => done.Set();
            ws.Open();
            // WaitOne has no timeout and blocks the calling thread; returning means only that one
            // of the three events fired, so the connection may have failed.
            done.WaitOne();
        }

        /// <summary>
        /// 命令码与数据打包为CommandData
        /// </summary>
        public static byte[] CreateCommand<T>(UserCommand cmd, T obj)
        {
            CommandData data = new CommandData();
            data.CMD = cmd.Code;
            data.Data = NetPublicFuncation.Proto_ObjectToBytes<T>(obj);
            // Two layers: the payload is serialized into CommandData.Data, then the wrapper
            // holding the command code is serialized again.
            return NetPublicFuncation.Proto_ObjectToBytes<CommandData>(data);
        }

        /// <summary>
        /// 发送整个缓冲区
        /// </summary>
        public static void SendData(byte[] data)
        {
            // The whole array goes out as one binary WebSocket frame.
            ws.Send(data, 0, data.Length);
        }
    }
}
