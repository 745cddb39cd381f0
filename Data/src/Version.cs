/*
 * A row that holds a version number as text.
 */
namespace Data
{
    public class Version
    {
        public int VersionId { get; set; }
        public string VersionNumber { get; set; }

    }
}
