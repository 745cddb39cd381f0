/*
 * An id, a label and an integer IsNegative value, with an empty constructor.
 */
namespace Data
{
    public class Zero
    {
        public int Id { get; set; }
        public string Label { get; set; }
        public int IsNegative { get; set; }

        public Zero() { }
    }
}
