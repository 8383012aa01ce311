/*
 * Keeps one TCP connection to the school server, opened lazily. The first Send connects, starts a
 * background receive thread and then writes; later Sends only write. Receive reads each 16-byte
 * header, sizes the body from its Length and hands both to a callback, which routes them through
 * the UI dispatcher to TransMessageProcess.TcpProcess. When Receive returns, the thread calls
 * MessageProcess_ConnectToServer on the UI thread.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using TelroNor.Net;
using TelroNor.Other;
using TransCommand;

namespace TelroNor.OAuth
{
    /// <summary>
    /// 与学校服务器的TCP连接(config.xml的TcpCore_Host、TcpCore_Port)。每帧为16字节的TransHeader
    /// 加数据，Length为帧头与数据的总长
    /// </summary>
    public class TcpCore
    {
        public static TcpCore Instance = new TcpCore();

        /// <summary>
        /// 当前连接，用时创建
        /// </summary>
        public TcpCore Current
        {
            get
            {
                if (current == null)
                    current = new TcpCore();
                return current;
            }
            set { current = value; }
        }

        private TcpCore current;

        /// <summary>
        /// 答题卡文件上传
        /// </summary>
        public TcpFile AnswerSheetFile = new TcpFile();

        private TcpClient client;

        /// <summary>
        /// 发送一帧；第一次发送时连接服务器，并开始接收
        /// </summary>
        public void Send(byte[] data)
        {
            // client is set only after the TcpClient constructor has connected. If the connection
            // fails, the constructor throws, client stays null, and the next Send tries again.
            if (client == null)
            {
                client = new TcpClient(PublicProperty.GetAppConfig("TcpCore_Host"), int.Parse(PublicProperty.GetAppConfig("TcpCore_Port")));
                NetworkStream stream = client.GetStream();
                Thread receiver = new Thread(delegate ()
                {
                    // Each reply is handled on the UI thread, where the handlers look up their windows.
                    Receive(stream, (header, body) => Application.Current.Dispatcher.Invoke(new Action(() => TransMessageProcess.TcpProcess(header, body))));
                    // This runs only after Receive has returned, that is, when the stream has
                    // ended, a frame was cut short, or an IOException occurred.
                    Application.Current.Dispatcher.Invoke(new Action(TransMessageProcess.MessageProcess_ConnectToServer));
                });
                // A background thread does not keep the process alive when the application exits.
                receiver.IsBackground = true;
                receiver.Start();
            }
            client.GetStream().Write(data, 0, data.Length);
        }

        /// <summary>
        /// 逐帧读取，直到连接关闭
        /// </summary>
        public static void Receive(Stream stream, Action<TransHeader, byte[]> process)
        {
            byte[] head = new byte[16];
            try
            {
                while (ReadAll(stream, head))
                {
                    TransHeader header = NetPublicFuncation.ByteToStructure<TransHeader>(head);
                    // Length counts the header as well, so the body is Length minus 16 bytes.
                    // Example: a Length of 116 gives a 100-byte body, and a Length of 16 gives an
                    // empty one.
                    byte[] body = new byte[header.Length - 16];
                    // If the stream ends partway through a body, the partial frame is dropped and
                    // reading stops.
                    if (!ReadAll(stream, body))
                    {
                        return;
                    }
                    process(header, body);
                }
            }
            catch (IOException)
            {
                // The server closed the connection.
            }
        }

        private static bool ReadAll(Stream stream, byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                // Read may return fewer bytes than requested, so the loop keeps reading until the
                // buffer is full. A result of 0 means the stream ended first.
                int n = stream.Read(buffer, offset, buffer.Length - offset);
                if (n == 0)
                {
                    return false;
                }
                offset += n;
            }
            return true;
        }
    }

    /// <summary>
    /// 答题卡文件上传
    /// </summary>
    public class TcpFile
    {
        /// <summary>
        /// 上传完成
        /// </summary>
        public void UploadFinished(ServerFullPath path)
        {
            // Nothing in the program starts an upload, so no upload is left to finish here.
        }
    }
}
