/*
 * Describes a state, the page displayed for it, and arrays of the states and pages that can
 * follow.
 */
namespace Data
{
    public class OLD_Action
    {
        public string State { get; set; }

        public string DisplayPage { get; set; }

        public string[] NextStates { get; set; }

        public string[] NextPages { get; set; }
    }
}
