/*
 * Plain data passed between callers and ICashRegisterProvider implementations, with no logic of
 * its own. Connection is stored inside the CashRegister settings. Sale bundles a header with
 * product lines, payment lines and footer remarks. header is what ReceiptLog saves per order id
 * and what Beko.Header takes its order id from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace CashRegisterInterface.Entities.Parameters
{
    public class Connection
    {
        public String terminal_serial { get; set; }
        public String terminalID { get; set; }
        public Int32 port { get; set; }
        public String ipAddress { get; set; }
        public String password { get; set; }
        public CashRegisterInterface.Types.CashRegisterProvider providerID { get; set; }
        
    }

    
    public class PeriodicDateReport
    {
        public DateTime firstDay { get; set; }
        public DateTime lastDay { get; set; }
        public Int32 copy { get; set; }
        public Boolean detail { get; set; }

    }

    public class ProductItem
    {
            public string name { get; set; }
            /// <summary>
            /// Kept as decimal here; Beko.ProductItem scales quantity by 1000 and price by 100 into
            /// whole numbers for the device.
            /// </summary>
            public decimal quantity { get; set; }
            public decimal price { get; set; }
            public string barcode { get; set; }
            public bool weighable { get; set; }
            public int dept_id { get; set; }
            public int product_id { get; set; }
            public decimal vat_rate { get; set; }
            public string order_id { get; set; }
        
    }

    public class PaymentItem
    {
            public int paymentType { get; set; }
            public int sub_payment_type_id { get; set; }
            public int installment { get; set; }
            public decimal price { get; set; }
            public string order_id { get; set; }
        
    }

    public class closeReceipt
    {
        public string[] remarks { get; set; }
        public string order_id { get; set; }
    }

    public class Sale
    {
        public header header { get; set; }
        public List<ProductItem> items { get; set; }
        public List<PaymentItem> payment_items { get; set; }
        public string[] footer_remark { get; set; }

    }

    /// <summary>
    /// Carries a status code and an error text; the provider interface itself returns ApiResult
    /// instead.
    /// </summary>
    public class response
        {
            public int status { get; set; }
            public string error { get; set; }
    }

    


        public class header
        {
            public string tckvkn { get; set; }
            public string name { get; set; }
            public decimal amount { get; set; }
            /// <summary>
            /// Nullable, so a header can be serialized and reloaded without an issue date.
            /// </summary>
            public DateTime? issueDate { get; set; }
            public string docSerial { get; set; }
            public int docType { get; set; }
            public string order_id { get; set; }
            public string table_id { get; set; }
        }
}
