namespace TelroNor.BrowserCommon
{
    /// <summary>
    /// Fixed texts the windows pass to the browser pages.
    /// </summary>
    public static class CONST
    {
        /// <summary>
        /// ExamWindow action that shows a finished exam's scores: no start request, no countdown.
        /// </summary>
        public static string ScoringAction = "scoring";
    }
}
