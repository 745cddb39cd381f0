/*
 * One question asked in a quiz session, in its displayed order, together with the answers offered
 * for it and whether each was selected. The answer set starts empty.
 */
using System.Collections.Generic;

namespace Data
{
    public class QuizSessionDetail
    {
        public QuizSessionDetail()
        {
            QuizSessionDetailAnswers = new HashSet<QuizSessionDetailAnswer>();
        }

        public int QuizSessionDetailId { get; set; }

        public int QuestionId { get; set; }

        public int Sequence { get; set; }

        public ICollection<QuizSessionDetailAnswer> QuizSessionDetailAnswers { get; set; }
    }
}
