/*
 * Keeps process-wide state in static properties that every request and every user share: the
 * current user, quiz session and question, plus quiz settings held as strings that default to ten
 * questions and a pass mark of seven.
 */
namespace Hotwork
{
    public static class DataService
    {
        public static string CurrentState { get; set; }
        public static int? CurrentUserId { get; set; }  
        public static string CurrentUser { get; set; }
        public static int? CurrentQuizSessionHeaderId { get; set; }
        public static int? CurrentQuestionId { get; set; }
        public static int? CurrentQuestionNumber { get; set; }
        public static bool? UsesA { get; set; }
        /// <summary>
        /// Startup sets this once, before any request, to the machine's shared Common Documents
        /// folder.
        /// </summary>
        public static string BaseFolderPath { get; set; }
        public static int? NumberOfAttempts { get; set; } = 0;
        public static bool Debug { get; set; } = true;
        public static string NumberOfQuestions { get; set; } = "10";
        public static string PassMark { get; set; } = "7";
        public static string CompanyLogoName { get; set; }
        public static string InsurerLogoName { get; set; }
    }
}
