/*
 * Stores the data context supplied by the caller and has no other members.
 */
namespace Data
{
    public class QuizManager
    {
        readonly HWDataContext _context;

        public QuizManager(HWDataContext context)
        {
            _context = context;
        }
    }
}
