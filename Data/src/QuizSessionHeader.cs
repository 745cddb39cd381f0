/*
 * Records one candidate's attempt at a quiz: it owns the per-question details and holds the
 * question count and pass mark, plus a score and completion date once set. Both constructors start
 * the detail set empty, stamp the creation time and mark the session incomplete. The second
 * constructor also copies the candidate, quiz and scoring settings.
 */
using System.Collections.Generic;
using System;

namespace Data
{
    public class QuizSessionHeader
    {
        public QuizSessionHeader()
        {
            QuizSessionDetails = new HashSet<QuizSessionDetail>();
            // DateTime.Now gives local machine time, not UTC.
            CreationDate = DateTime.Now;
            IsCompleted = false;
        }

        /// <summary>
        /// The parameter names match the property names, so this. is needed to assign to the
        /// properties rather than to the parameters themselves.
        /// </summary>
        public QuizSessionHeader(int CandidateId, int QuizId, int NumberOfQuestions, int PassMark)
        {
            QuizSessionDetails = new HashSet<QuizSessionDetail>();
            CreationDate = DateTime.Now;
            IsCompleted = false;

            this.CandidateId = CandidateId;
            this.QuizId = QuizId;
            this.NumberOfQuestions = NumberOfQuestions;
            this.PassMark = PassMark;
        }

        public int QuizSessionHeaderId { get; set; }

        public int CandidateId { get; set; }

        public int QuizId { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Score and CompletionDate are never set here, so they stay null until a caller fills them
        /// in.
        /// </summary>
        public DateTime? CompletionDate { get; set; }

        public int? NumberOfQuestions { get; set; }

        public int? Score { get; set; }

        public int? PassMark { get; set; }

        public bool? IsCompleted { get; set; }

        public ICollection<QuizSessionDetail> QuizSessionDetails { get; set; }
    }
}
