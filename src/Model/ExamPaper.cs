/*
 * Holds one exam paper's ID, title, class, parent and class ID as plain settable strings.
 */
using System;

namespace TelroNor.Model
{
    public class ExamPaper
    {
        public String ID { get; set; }
        public String PaperTitle { get; set; }
        public String PaperClass { get; set; }
        public String Parent_ID { get; set; }
        public String ClassID { get; set; }
    }
}
