using CashRegisterInterface.Conf;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Types;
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
        public void RegisterErrorReachesValid()
        {
            ICashRegisterProvider provider = Connect();
            provider.Header(new header { order_id = "3" });
            provider.ProductItem(new List<ProductItem> { new ProductItem { name = "SU", price = 5m, quantity = 1 } });
            // The register refuses this payment, and its error reaches valid as a single "Hata
            // Kodu" message.
            ApiResult payment = provider.PaymentItem(new PaymentItem { paymentType = 1, price = 50m });
            Assert.Equal(HttpStatusCode.BadRequest, payment.status);
            Assert.StartsWith("Hata Kodu = 0x", Assert.Single(payment.valid).value);
            // The receipt is voided so the register that the whole run shares is left idle for the
            // next test.
            Assert.Empty(provider.VoidReceipt("3").valid);
        }
    }
}
