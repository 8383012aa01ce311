using System;
using Newtonsoft.Json;
using TelroNor.BrowserCommon.MemoryShare;
using TelroNor.BrowserCommon.Pipe;
using tyTKN2BYZ5sBj56Hwy;
using Xunit;

namespace TelroNor.Tests
{
    public class ChatBridgeTests
    {
        [Fact]
        public void Shared_memory_reader_reads_what_the_writer_wrote()
        {
            SharedWrite.WriteMemory(JsonConvert.SerializeObject(new IDS { PaperID = "P1", TopicIndex = 3 }));
            SharedWrite.UpdateMemoryData(true);

            IDS read = SharedReader.ReaderMemory<IDS>();

            Assert.Equal("P1", read.PaperID);
            Assert.Equal(3, read.TopicIndex);
            Assert.True(SharedReader.ReaderFlagMemory());
        }

        [Fact]
        public void Exam_window_command_replaces_the_paper_ids_and_keeps_the_others()
        {
            var server = new PipeServer();
            server.Md = new MemoryData { AttachInfo = JsonConvert.SerializeObject(new IDS { SchoolID = "S1", CourseID = "C1", PaperID = "old" }) };
            // What JsEvent.ShowWindow sends.
            string command = JsonConvert.SerializeObject(new PipeCommandData
            {
                ClientID = Guid.NewGuid(),
                CommmdText = "SowaExamWindow",
                Action = "view",
                md = new MemoryData { AttachInfo = JsonConvert.SerializeObject(new IDS { PaperID = "P2", PaperTitle = "Maths", SchoolExaminationID = "E3", ProgressID = "G4" }) }
            });

            server.DisplayCommandOnServer(command);
            string merged = server.Md.AttachInfo;
            // The notice a client sends after registering is no command and changes nothing.
            server.DisplayCommandOnServer(string.Format(q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(18346), Guid.NewGuid()));

            IDS ids = JsonConvert.DeserializeObject<IDS>(server.Md.AttachInfo);
            Assert.Equal(merged, server.Md.AttachInfo);
            Assert.Equal("S1", ids.SchoolID);
            Assert.Equal("C1", ids.CourseID);
            Assert.Equal("P2", ids.PaperID);
            Assert.Equal("Maths", ids.PaperTitle);
            Assert.Equal("E3", ids.SchoolExaminationID);
            Assert.Equal("G4", ids.ProgressID);
        }
    }
}
