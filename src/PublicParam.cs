using System.Windows.Controls;

namespace TelroNor
{
    /// <summary>
    /// A level (闯关) of the game path, and how far the user has got in it.
    /// </summary>
    public class GameItem
    {
        public string ID { get; set; }
        public int Progress { get; set; }
    }

    /// <summary>
    /// State shared by the school console and the exam windows it opens.
    /// </summary>
    public static class PublicParam
    {
        /// <summary>Whether a game master (the level challenge) is available to this user.</summary>
        public static bool hasGameMaster;

        /// <summary>The level the game master offers.</summary>
        public static GameItem HasGame = new GameItem();

        /// <summary>The level the user is on now.</summary>
        public static GameItem Current = new GameItem();

        /// <summary>The paper loaded for the exam being taken; null once it has been published.</summary>
        public static ExamQuestionSet ExamQuestionsTree;

        /// <summary>The panels of the open exam window: questions and answers.</summary>
        public static Panel QuestionGrid;
        public static Panel AnswerGrid;
    }
}
