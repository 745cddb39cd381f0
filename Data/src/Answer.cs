/*
 * One selectable answer to a question: it is linked by QuestionId, ordered by Sequence and flagged
 * when correct.
 */
namespace Data
{
    public class Answer
    {
        public int AnswerId { get; set; }

        public int QuestionId { get; set; }

        public string Label { get; set; }

        public int Sequence { get; set; }

        public string Value { get; set; }

        public string AnswerUri { get; set; }

        public bool IsCorrect { get; set; }
    }

}
