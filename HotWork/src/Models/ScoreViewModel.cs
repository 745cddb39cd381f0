/*
 * Holds the scoring results for one quiz session as one row per question. Mark and QuestionCount
 * are computed from those rows on every read.
 */
using Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;

namespace HotWork.Models
{
    public class ScoreViewModelItem
    {
        /// <summary>
        /// Only a Mark of exactly 1 counts towards the total.
        /// </summary>
        public int Mark { get; set; }
        public string? QuestionLabel { get; set; }
        public string? QuestionText { get; set; }
        public int QuestionId { get; set; }
        public int QuestionSequence { get; set; }
    }
    public class ScoreViewModel
    {
        public QuizSessionHeader? QuizSessionHeader { get; set; }
        public Admin? Admin { get; set; } = null!;
        public int Mark { get
            {
                // For example, marks of 1, 0, 1 and 1 give a Mark of 3 and a QuestionCount of 4;
                // no comparison with the pass mark happens here.
                return ScoreViewModelItems.Where(o => o.Mark == 1).Count();
            }
        }
        public int QuestionCount
        {
            get
            {
                return ScoreViewModelItems.Count();
            }
        }
        public Candidate? Candidate { get; set; }
        public List<ScoreViewModelItem> ScoreViewModelItems { get; set; } = new List<ScoreViewModelItem>();
    }
}
