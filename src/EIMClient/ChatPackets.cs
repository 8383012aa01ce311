using System.Collections.Generic;

namespace EIMClient
{
    /// <summary>
    /// The kind of a school group: SCHOOL is the school's own group, MESSAGE a message-only group
    /// whose bans are set in the BanMessage flyout.
    /// </summary>
    public enum GroupType
    {
        SCHOOL,
        MESSAGE
    }

    /// <summary>
    /// Who a chat packet comes from; ADMINSYSTEM marks a notice the administration system writes.
    /// </summary>
    public enum ShareInfoType
    {
        ADMINSYSTEM
    }

    /// <summary>
    /// One line of a chat packet: its text, and whether it opens the packet.
    /// </summary>
    public class SChatMessageContentPacketType2
    {
        public string AdditionsodcialValue { get; set; }
        public bool IsFirst { get; set; }
    }

    /// <summary>
    /// A chat notice: its kind, its lines, and the plain texts that detail it.
    /// </summary>
    public class SChatMessageContentPacket
    {
        public ShareInfoType InfoType { get; set; }
        public List<SChatMessageContentPacketType2> MessagePacket { get; set; } = new List<SChatMessageContentPacketType2>();
        public List<string> DetailsMessagePacket { get; set; } = new List<string>();
    }
}
