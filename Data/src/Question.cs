/*
 * A quiz question with its text, type and link, owning a collection of answers. The constructor
 * starts that collection as an empty set, so callers can add answers without a null check.
 */
using System;
using System.Collections.Generic;

namespace Data
{
    public class Question
    {
        public Question()
        {
            Answers = new HashSet<Answer>();
        }
        public int QuestionId { get; set; }

        public int QuizId { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// This is nullable, so a question may have no mandatory setting at all.
        /// </summary>
        public Boolean? IsMandatory { get; set; }

        public string QuestionText { get; set; }

        public string QuestionType { get; set; }

        public string QuestionUri { get; set; }

        public virtual ICollection<Answer> Answers { get; set; }



    }
}
