using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using TelroNor.Model;
using TelroNor.OAuth;

namespace TelroNor
{
    /// <summary>One question of a paper.</summary>
    public class ExamQuestion
    {
        public string Content { get; set; }
    }

    /// <summary>A question paper: the exam it belongs to, its title and its questions.</summary>
    public class ExamQuestionSet
    {
        public string ExamID { get; set; }
        public string Title { get; set; }
        public List<ExamQuestion> Questions { get; set; } = new List<ExamQuestion>();
    }

    /// <summary>A paper file being edited: its name, kind, path on disk and when it was made.</summary>
    public class DoucmentModel
    {
        public string FileName { get; set; }
        public AllowedType Type { get; set; }
        public string FilePath { get; set; }
        public DateTime PastTime { get; set; }
    }

    public enum BuildModel
    {
        Edit
    }

    /// <summary>
    /// Where the exam path keeps the papers of the current school:
    /// {AppLocalFileQuestionsPath}/{SchoolID}/{ExamID}.json, and {ExamID}.补考.json for a retake.
    /// </summary>
    public static class LocalDBMethod
    {
        public static string PaperPath(string schoolID, string examID, bool retake)
        {
            return Path.Combine(MethodExtender.AppLocalFileQuestionsPath, schoolID, examID + (retake ? ".补考" : "") + ".json");
        }

        /// <summary>Loads the exam's paper into PublicParam.ExamQuestionsTree.</summary>
        public static void GetExamQuestions(O_Examination exam, O_School school)
        {
            PublicParam.ExamQuestionsTree = LoadPaper(exam, school);
        }

        /// <summary>
        /// The exam's published paper (the retake paper for a 补考 exam); an exam with no paper
        /// yet gets an empty one named after it. Apart from GetExamQuestions because PublicParam
        /// holds WPF panels, which the tests cannot load.
        /// </summary>
        public static ExamQuestionSet LoadPaper(O_Examination exam, O_School school)
        {
            string path = PaperPath(school.ID, exam.ID, exam.ExaminationName != null && exam.ExaminationName.Contains("补考"));
            ExamQuestionSet set = File.Exists(path)
                ? JsonConvert.DeserializeObject<ExamQuestionSet>(File.ReadAllText(path))
                : new ExamQuestionSet { Title = exam.ExaminationName };
            set.ExamID = exam.ID;
            return set;
        }
    }
}

namespace TelroNor.ExamPublish
{
    /// <summary>
    /// Publishes a question paper (not the TransCommand.Examination message, hence its own
    /// namespace).
    /// </summary>
    public static class Examination
    {
        public enum Exam
        {
            发布,
            补考
        }

        /// <summary>
        /// Stores the paper as the exam's paper (发布) or its retake paper (补考) in the current
        /// school; a paper not tied to an exam goes to the user's current exam.
        /// </summary>
        public static void AddExamination(ExamQuestionSet set, Exam mode)
        {
            string examID = set.ExamID ?? OAuthUserInfo.MyUser.ExamID;
            string path = LocalDBMethod.PaperPath(OAuthUserInfo.CurrentSchool.ID, examID, mode == Exam.补考);
            path.CreateFileDir();
            File.WriteAllText(path, JsonConvert.SerializeObject(set));
        }
    }
}
