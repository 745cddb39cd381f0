/*
 * Records one answer offered for a session question and whether it was selected.
 */
namespace Data
{
    public class QuizSessionDetailAnswer
    {
        public int QuizSessionDetailAnswerId { get; set; }

        public int AnswerId { get; set; }

        public bool IsSelected { get; set; }
    }
}
