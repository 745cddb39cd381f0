/*
 * A flat record of one answer in a session, holding the session, answer and question ids together
 * with the answer's order, value and correctness.
 */
namespace Data
{
    public class OLD_SessionAnswer
    {
        public int SessionAnswerId { get; set; }

        public int SessionId { get; set; }

        public int AnswerId { get; set; }

        public int QuestionId { get; set; }

        public int Sequence { get; set; }

        public string Value { get; set; }

        public bool IsCorrect { get; set; }
    }
}
