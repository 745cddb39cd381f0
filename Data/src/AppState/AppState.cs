/*
 * Keeps the HWDataContext given to its constructor in a read-only field.
 */
namespace Data.AppState
{
    public class AppState
    {
        readonly HWDataContext _context;

        public AppState(HWDataContext context)
        {
            _context = context;
        }
    }
}
