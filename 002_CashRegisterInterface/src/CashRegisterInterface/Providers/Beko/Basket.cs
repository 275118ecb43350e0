using System.Collections.Generic;
using System.Linq;

namespace CashRegisterInterface.Providers.Beko
{
    /// <summary>
    /// What the POS integration hub takes as one receipt, serialized to JSON by sendBasket.
    /// Amounts are in kuruş and quantities in thousandths.
    /// </summary>
    public class Basket
    {
        public CustomerInfo customerInfo { get; set; }
        public int documentType { get; set; }
        public List<Item> items { get; set; } = new List<Item>();
        public List<PaymentItem> paymentItems { get; set; } = new List<PaymentItem>();

        /// <summary>
        /// The total of the items present now, e.g. price 10000 with quantity 1000 gives 10000.
        /// </summary>
        public int calculatePrice()
        {
            return (int)items.Sum(i => (long)i.price * i.quantity / 1000);
        }
    }

    public class CustomerInfo
    {
        public string buildingName { get; set; }
        public string buildingNumber { get; set; }
        public string cityName { get; set; }
        public string citySubdivisonName { get; set; }
        public string country { get; set; }
        public string email { get; set; }
        public bool isLock { get; set; }
        public string name { get; set; }
        public string postalZone { get; set; }
        public string region { get; set; }
        public string room { get; set; }
        public string street { get; set; }
        public string taxID { get; set; }
        public string taxScheme { get; set; }
        public string telefax { get; set; }
        public string telephone { get; set; }
    }

    public class Item
    {
        public string barcode { get; set; }
        public string name { get; set; }
        public int pluNo { get; set; }
        public int price { get; set; }
        public int sectionNo { get; set; }
        public int taxPercent { get; set; }
        public int type { get; set; }
        public string unit { get; set; }
        public int vatID { get; set; }
        public int limit { get; set; }
        public int quantity { get; set; }
        public int paymentType { get; set; }
    }

    /// <summary>
    /// The hub's answer to a basket (serial-in type 3). Status 0 means the payment went through.
    /// </summary>
    public class ReceiptInfo
    {
        public int status { get; set; }
    }
}
