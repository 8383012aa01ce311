/*
 * Sends commands to a server through one static PipeClient that every instance shares: each public
 * method wraps its arguments in a PipeCommandData with a fixed command text, serializes it to JSON
 * and sends it. Arguments travel in md.AttachInfo as a plain string, as comma-joined values or as
 * nested JSON. Only GetToken and GetURL return data, and both read fields on the client right
 * after sending rather than waiting here for a reply.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TelroNor.BrowserCommon.MemoryShare;
using TelroNor.BrowserCommon.Pipe;
namespace TelroNor.BrowserCommon
{
   public sealed class JsEvent
    {
        /// <summary>
        /// Created once when the type initializes; instance methods and static GetToken use the
        /// same ClientID, Md and URL, so whatever the client stores is seen by every caller.
        /// </summary>
        public static PipeClient client = new PipeClient();
        public JsEvent()
        {
        }

    public static string GetToken(string Call, string Method)
    { 
         // The send is one-way, so client.Md is read before this request's reply may have come:
         // it holds the last push, at the least the one Register gets, which carries the token.
         // If Md is still null, Token and AttachInfo come back as empty strings instead of failing.
         client.SendtoServer(JsonConvert.SerializeObject((new MemoryShare.PipeCommandData
        {
            ClientID = client.ClientID,
            CommmdText ="GetAppToken",
            md = new MemoryShare.MemoryData { Token = "", AttachInfo = "" }
        })));
        MemoryShare.MemoryData md = client.Md;
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("Call", Call);
        dic.Add("Method", Method);
        dic.Add("Token", md == null ? "" : md.Token);
        dic.Add("AttachInfo", md == null ? "" : md.AttachInfo);
        // With Call "a", Method "b" and Md null, the result is JSON holding Call "a", Method "b",
        // Token "" and AttachInfo "".
        return JsonConvert.SerializeObject(dic);
    }

        public void ShowWindow(string PaperID, string PaperTitle, string SchoolExaminationID, string ProgressID,string Action)
        {
            // The four IDs are serialized into AttachInfo as a JSON string of their own, so the
            // message carries JSON nested inside a string; Action is a field of the command
            // itself, not of md.
            client.SendtoServer(JsonConvert.SerializeObject(new PipeCommandData
               {
                   ClientID = client.ClientID,
                   CommmdText = "SowaExamWindow",
                   Action = Action,
                   md = new MemoryShare.MemoryData() {
                        AttachInfo = JsonConvert.SerializeObject(new IDS() { PaperID =PaperID, PaperTitle = PaperTitle, SchoolExaminationID = SchoolExaminationID,ProgressID =ProgressID })
                   }
               }));
        }


        public void SetExamPaper(string PaperID,string state,string time)
        {
            // Values are joined by commas with no escaping, e.g. "P7,1,90"; a comma inside any
            // value would shift the fields when the text is split.
            client.SendtoServer(JsonConvert.SerializeObject(new PipeCommandData
            {
                ClientID = client.ClientID,
                CommmdText = "SetExamPaper",
                md = new MemoryShare.MemoryData()
                {
                    AttachInfo = PaperID+","+state+","+time
                }
            }));
        }


        public void UpdateExamScore(string ProgressId)
        {
            client.SendtoServer(JsonConvert.SerializeObject(new PipeCommandData
            {
                ClientID = client.ClientID,
                CommmdText = "UpdateExamScore",
                md = new MemoryShare.MemoryData()
                {
                    AttachInfo = ProgressId
                }
            }));
        }
        public void GetExamInfo(string CourseID)
        {
            client.SendtoServer(JsonConvert.SerializeObject(new PipeCommandData
            {
                ClientID = client.ClientID,
                CommmdText ="GetExamInfo",
                md = new MemoryShare.MemoryData()
                {
                    AttachInfo = CourseID
                }
            }));
        }
        /// <summary>
        /// Same comma-joined form as SetExamPaper, with SID first and SSID second, e.g. "12,34".
        /// </summary>
        public void EnterExam(string SID, string SSID)
        {
            client.SendtoServer(JsonConvert.SerializeObject(new PipeCommandData
            {
                ClientID = client.ClientID,
                CommmdText = "EnterExam",
                md = new MemoryShare.MemoryData()
                {
                    AttachInfo = SID + ","+ SSID
                }
            }));
        }

        /// <summary>
        /// The URL argument passes through unchanged as AttachInfo; only the command text sets it
        /// apart from PostShare and GetURL.
        /// </summary>
        public void OpenURL(string URL)
        {
            client.SendtoServer(JsonConvert.SerializeObject(new PipeCommandData
            {
                ClientID = client.ClientID,
                CommmdText= "OpenURL",
                md = new MemoryShare.MemoryData()
                {
                    AttachInfo =URL
                }
            }));
        }
        public string GetURL(string URL)
        {
            // client.URL is read straight after the send with no wait, so the returned string is
            // whatever the client holds at that moment, which may be a value set before this call.
            client.SendtoServer(JsonConvert.SerializeObject(new PipeCommandData
            {
                ClientID = client.ClientID,
                CommmdText = "GetURL",
                md = new MemoryShare.MemoryData()
                {
                    AttachInfo =URL
                }
            }));
            return client.URL;
        }


        public void PostShare(string site)
        {
            client.SendtoServer(JsonConvert.SerializeObject(new PipeCommandData
            {
                ClientID = client.ClientID,
                CommmdText = "PostShare",
                md = new MemoryShare.MemoryData()
                {
                    AttachInfo = site
                }
            }));
        }

        /// <summary>
        /// action goes in AttachInfo here, whereas ShowWindow sends its Action as a top-level
        /// command field.
        /// </summary>
        public void ShowMyStudy(string action)
        {
            client.SendtoServer(JsonConvert.SerializeObject(new PipeCommandData
            {
                ClientID = client.ClientID,
                CommmdText = "ShowMyStudy",
                md = new MemoryShare.MemoryData()
                {
                    AttachInfo = action
                }
            }));
        }


    }
}
