/*
 * Creates quiz sessions in the database and loads one question of a session for display.
 * CreateQuiz saves a header, picks and shuffles the questions, numbers them from 1 and adds an
 * unselected answer row for each of their answers. The three-argument constructor reads that data
 * back: it finds the detail at a sequence number, loads its question and answers, and merges the
 * saved selections into AnswerHelperItems. The helper item classes are flat per-answer and
 * per-question records for views.
 */
using Data;
using Microsoft.AspNetCore.Routing.Matching;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;

namespace HotWork.Models 
{
    /// <summary>
    /// Joins an answer's own fields with that answer's saved selection state in one session row.
    /// </summary>
    public class AnswerHelperItem
    {
        public int QuizSessionDetailAnswerId { get; set; }
        public int AnswerId { get; set; }
        public bool IsSelected { get; set; }
        public int QuestionId { get; set; }
        public string? Label { get; set; } = null!;
        public int Sequence { get; set; }
        public string? Value { get; set; }
        public string? AnswerUri { get; set; }

        public bool IsCorrect { get; set; }
    }
    public class QuizHelperItem
    {
        public int QuizSessionDetailId { get; set; }
        public string? QuestionText { get; set; }
        public int NumberOfQuestions { get; set; }
        public int CurrentSequenceNumber { get; set; }
        public int CurrentQuestionId { get; set; }
        public List<AnswerHelperItem> AnswerHelperItems { get; set; } = new List<AnswerHelperItem>();
    }

    public class QuizViewModel
    {
        /// <summary>
        /// Set only by the constructors that take a context; after the parameterless one it stays
        /// null, so CreateQuiz needs an instance built with a context.
        /// </summary>
        private HWDataContext? _context;

        public int QuizSessionDetailId { get; set; }
        public int NumberOfQuestions { get; set; }
        public int CurrentSequenceNumber { get; set; }
        public int CurrentQuestionId { get; set; }
        public QuizSessionHeader Header { get; set; } = null!;
        public List<QuizSessionDetailAnswer> QuizSessionDetailAnswers { get; set; } = new List<QuizSessionDetailAnswer>();
        public Question Question { get; set; } = null!;
        public List<Answer> Answers { get; set; } = null!;
        public List<AnswerHelperItem> AnswerHelperItems { get; set; } = null!;

        public QuizViewModel()
        {
            CurrentQuestionId = 0;
        }
        public QuizViewModel(HWDataContext context)
        {
            _context = context;
        }
        /// <summary>
        /// The header must exist and hold a detail at this sequence number; otherwise
        /// FirstOrDefault returns null and the next dereference throws.
        /// </summary>
        public QuizViewModel(HWDataContext context, int QuizSessionHeaderId, int CurrentSequenceNumber)
        {
            _context = context;
            Header = _context.QuizSessionHeaders.Where(o => o.QuizSessionHeaderId == QuizSessionHeaderId).Include("QuizSessionDetails").FirstOrDefault();
            QuizSessionDetail QuizSessionDetail = Header.QuizSessionDetails.Where(o => o.Sequence == CurrentSequenceNumber).FirstOrDefault();
            Question = _context.Questions.Where(o => o.QuestionId == QuizSessionDetail.QuestionId).Include("Answers").FirstOrDefault();
            this.CurrentSequenceNumber = CurrentSequenceNumber;
            // Value throws InvalidOperationException when the header's count is null.
            NumberOfQuestions = Header.NumberOfQuestions.Value;
            QuizSessionDetailId = QuizSessionDetail.QuizSessionDetailId;
            // The detail is read again with its answer rows, because the Include on the header
            // brought in only the details.
            QuizSessionDetail = _context.QuizSessionDetails.Where(o => o.QuizSessionDetailId == QuizSessionDetail.QuizSessionDetailId).Include("QuizSessionDetailAnswers").FirstOrDefault();
            QuizSessionDetailAnswers = QuizSessionDetail.QuizSessionDetailAnswers.ToList();

            AnswerHelperItems = new List<AnswerHelperItem>();
            // Sorted by Sequence for a stable display order. This local variable shadows the
            // Answers property, which stays null.
            var Answers = Question.Answers.OrderBy(o => o.Sequence);
            foreach (Data.Answer answer in Answers)
            {
                AnswerHelperItems.Add(new AnswerHelperItem
                {
                    AnswerId = answer.AnswerId,
                    Value = answer.Value,
                    Label = answer.Label,
                    Sequence = answer.Sequence,
                    AnswerUri = answer.AnswerUri,
                    IsCorrect = answer.IsCorrect
                });
            }

            foreach (AnswerHelperItem answerHelper in AnswerHelperItems)
            {
                // An answer with no saved row gets IsSelected false and a row id of 0 from
                // FirstOrDefault.
                answerHelper.IsSelected = (from o in QuizSessionDetailAnswers
                                           where o.AnswerId == answerHelper.AnswerId
                                           select o.IsSelected).FirstOrDefault();

                answerHelper.QuizSessionDetailAnswerId = (from o in QuizSessionDetailAnswers
                                                          where o.AnswerId == answerHelper.AnswerId
                                                          select o.QuizSessionDetailAnswerId).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the new header's id, which SaveChanges fills in once the header is inserted.
        /// </summary>
        public int? CreateQuiz(int CandidateId, int QuizId, int NumberOfQuestions, int PassMark)
        {
            Header = new QuizSessionHeader(CandidateId, QuizId, NumberOfQuestions, PassMark);
            _context.QuizSessionHeaders.Add(Header);
            _context.SaveChanges();

            if (Header == null)
                return null;

            // Questions are drawn only from those with QuizId 0.
            var QuizQuestions = _context.Questions.Where(o => o.QuizId == 0).AsEnumerable();

            // Mandatory and optional questions are each shuffled by ordering on new Guids, and the
            // optional list is appended, so Take fills up with mandatory questions first. For
            // example, with 4 mandatory, 20 optional and a count of 10, the quiz gets all 4
            // mandatory plus 6 random optional questions.
            List<QuizSessionDetail> questionDetails = QuizQuestions.Where(k => k.IsMandatory.GetValueOrDefault(false) == true).Select(o => new QuizSessionDetail
            {
                QuestionId = o.QuestionId
            }).OrderBy(o => Guid.NewGuid()).ToList();
            List<QuizSessionDetail> optionalDetails = QuizQuestions.Where(k => k.IsMandatory.GetValueOrDefault(false) == false).Select(o => new QuizSessionDetail
            {
                QuestionId = o.QuestionId
            }).OrderBy(o => Guid.NewGuid()).ToList();

            if (optionalDetails != null)
                questionDetails.AddRange(optionalDetails);

            // Shuffles again so mandatory questions don't always come first. A null count gives 0,
            // which means no questions. The query is lazy, so each enumeration reorders it but
            // returns the same objects from questionDetails; the sequence numbers set in the first
            // loop stay with their items.
            var chosenDetails = Enumerable.Take(questionDetails, Header.NumberOfQuestions.GetValueOrDefault()).OrderBy(o => Guid.NewGuid());

            int num;
            num = 0;
            foreach (QuizSessionDetail item in chosenDetails)
            {
                // Numbers the details 1 to n in shuffled order; the constructor looks a question
                // up by this number.
                item.Sequence = ++num;
                // Queries the database once per question and adds one unselected row for each
                // answer, in answer order.
                var Answers = _context.Answers.Where(o => o.QuestionId == item.QuestionId).OrderBy(o => o.Sequence);
                foreach (Data.Answer Answer in Answers)
                {
                    item.QuizSessionDetailAnswers.Add(new QuizSessionDetailAnswer
                    {
                        AnswerId = Answer.AnswerId,
                        IsSelected = false
                    });
                }
            }

            foreach (QuizSessionDetail item in chosenDetails)
            {
                // Attaches the details to the header, so the single SaveChanges below inserts the
                // details and their answer rows together.
                Header.QuizSessionDetails.Add(item);
            }

            _context.SaveChanges();
            return Header.QuizSessionHeaderId;
        }


    }
}
