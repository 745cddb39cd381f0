/*
 * An answer with a flag recording whether it was chosen; the flag starts false.
 */
namespace Data
{
    public class OLD_AnswerExtended : Answer
    {
        public bool IsChosen { get; set; } = false;
    }
}
