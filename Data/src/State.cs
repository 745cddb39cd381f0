/*
 * A stored current state and user. ReadState joins id, state and user with spaces, for example "3
 * Start admin".
 */
namespace Data
{
    public class State
    {
        public State() { }

        public int Id { get; set; }

        public string Current { get; set; }

        public string CurrentUser { get; set; }

        public string ReadState()
        {
            return $"{this.Id} {this.Current} {this.CurrentUser}";
        }
    }
}
