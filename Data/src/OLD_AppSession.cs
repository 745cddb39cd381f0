/*
 * A plain pair of string key and string value.
 */
namespace Data
{
    public class OLD_AppSession
    {
        public string Key { get; set; }
        public string Value { get; set; }

    }
}
