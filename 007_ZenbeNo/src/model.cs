/*
 * Data shapes for posted updates: template picks the page, and data carries JSON rows of OrderRow
 * or Slider items.
 */
namespace ZenbeNo
{
    public class model
    {
        public string template { get; set; }
        public string data { get; set; }
    }
    public class OrderRow
    {
        public string name { get; set; }
        public string quantity { get; set; }
        public double amount { get; set; }
        public string servicetype { get; set; }
    }
    public class Slider
    {
        public string fileName { get; set; }
    }

}
