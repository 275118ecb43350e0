/*
 * Endpoint entry from callerid.json; type_id, is_use_ssl, api_url and company_id shape the report
 * URL.
 */
namespace ObdeNex.GCallerID
{
    public class callerid
    {
        public string ncid { get; set; }
        public int type_id { get; set; }
        public bool is_use_ssl { get; set; }
        public string api_url { get; set; }
        public string name { get; set; }
        public int company_id { get; set; }
        public string type_name { get; set; }
    }
}
