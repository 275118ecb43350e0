// Stand-in for the POS integration hub of the PrinoNo register and for the payment device behind
// it. The device reports itself connected as soon as a state callback is registered; each basket
// is checked against its payments and answered through the serial-in callback: type 3 with the
// receipt's status (0 when the payments cover the items), type 9 when the basket cannot be read.
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IntegrationHub
{
    public delegate void DeviceStateCallback(bool isConnected, string id);

    public delegate void SerialInCallback(int type, string value);

    public class POSCommunication
    {
        private static POSCommunication instance;
        private readonly string fiscalId = "PN" + new Random().Next(10000000, 99999999);
        private SerialInCallback serialIn;
        private int receiptNo;

        public static POSCommunication getInstance(string token)
        {
            return instance ?? (instance = new POSCommunication());
        }

        public void setDeviceStateCallback(DeviceStateCallback callback)
        {
            Task.Run(() => callback(true, fiscalId));
        }

        public void setSerialInCallback(SerialInCallback callback)
        {
            serialIn = callback;
        }

        /// <summary>
        /// Amounts are in kuruş and quantities in thousandths, so an item costs price * quantity / 1000.
        /// </summary>
        public void sendBasket(string basketJson)
        {
            JObject answer;
            try
            {
                JObject basket = JObject.Parse(basketJson);
                long total = basket["items"].Sum(i => (long)i["price"] * (long)i["quantity"] / 1000);
                long paid = basket["paymentItems"].Sum(p => (long)p["amount"]);
                bool complete = basket["items"].Any() && paid >= total;
                answer = new JObject { ["status"] = complete ? 0 : 1, ["totalAmount"] = total, ["paidAmount"] = paid };
                if (complete)
                    answer["receiptNo"] = ++receiptNo;
            }
            catch (Exception)
            {
                serialIn?.Invoke(9, basketJson);
                return;
            }
            serialIn?.Invoke(3, answer.ToString());
        }
    }
}
