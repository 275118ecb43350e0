/*
 * Root shape of callerid.json: an array of endpoint entries.
 */
namespace ObdeNex.GCallerID
{
    public class ConfigEntities
    {
        public callerid[] callerid { get; set; }
    }
}
