using CashRegisterInterface.Conf;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Types;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Xunit;

namespace CashRegisterInterface.Tests
{
    // Runs on the GMP stand-in (stubs/GMPSmartDLL), which keeps one register for the whole run.
    public class IngenicoTests
    {
        private static ICashRegisterProvider Connect()
        {
            Config.set(new CashRegister
            {
                connection = new Connection { terminalID = "TERM01", password = "1234" },
                cash_register_payment_type_matchs = new List<CashRegisterPaymentTypeMap> { new CashRegisterPaymentTypeMap { paymentTypeID = 1, cashRegisterPaymentTypeID = 1 } }
            });
            // The library reads GMP.XML beside the assembly; the program writes it from its template.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(typeof(Config).Assembly.Location), "GMP.XML"), "<GMP/>");
            ICashRegisterProvider provider = new CashRegisterProviderFactory(CashRegisterProvider.GMP).Create();
            Assert.Empty(provider.Connection(new Connection { terminalID = "TERM01" }).valid);
            return provider;
        }

        [Fact]
        public void ReceiptWithHeaderItemsPaymentAndClose()
        {
            ICashRegisterProvider provider = Connect();
            Assert.Empty(provider.Header(new header { order_id = "1" }).valid);
            JObject info = JObject.FromObject(provider.sale_info().result);
            Assert.Equal("TERM01", (string)info["terminalId"]);
            Assert.Empty(provider.ProductItem(new List<ProductItem> { new ProductItem { name = "çay", price = 12.5m, quantity = 2 } }).valid);
            ApiResult payment = provider.PaymentItem(new PaymentItem { paymentType = 1, price = 25m });
            Assert.Empty(payment.valid);
            Assert.Equal(0, payment.result);
            Assert.Empty(provider.CloseReceipt(new string[0], "1").valid);
            Assert.Equal(HttpStatusCode.NotFound, provider.IdleStatus().status);

            provider.Header(new header { order_id = "2" });
            Assert.Equal((int)info["Fno"] + 1, (int)JObject.FromObject(provider.sale_info().result)["Fno"]);
            Assert.Empty(provider.VoidReceipt("2").valid);
        }

        [Fact]
        public void RegisterErrorReachesValid()
        {
            ICashRegisterProvider provider = Connect();
            provider.Header(new header { order_id = "3" });
            provider.ProductItem(new List<ProductItem> { new ProductItem { name = "SU", price = 5m, quantity = 1 } });
            ApiResult payment = provider.PaymentItem(new PaymentItem { paymentType = 1, price = 50m });
            Assert.Equal(HttpStatusCode.BadRequest, payment.status);
            Assert.StartsWith("Hata Kodu = 0x", Assert.Single(payment.valid).value);
            Assert.Empty(provider.VoidReceipt("3").valid);
        }
    }
}
