/*
 * A quiz and its questions; the question set starts empty, so adding questions never hits null.
 */
using System.Collections.Generic;

namespace Data
{
    public class Quiz
    {
        public Quiz()
        {
            Questions = new HashSet<Question>();
        }

        public int QuizId { get; set; }

        public virtual ICollection<Question> Questions { get; set; }
    }
}
