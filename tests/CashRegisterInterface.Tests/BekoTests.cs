using System.Collections.Generic;
using System.Net;
using System.Threading;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Providers.Beko;
using Newtonsoft.Json.Linq;
using Xunit;
using PaymentItem = CashRegisterInterface.Entities.Parameters.PaymentItem;

public class BekoTests
{
    private readonly Beko beko = new Beko();

    [Fact]
    public void HeaderIsRefusedWhileNoDeviceIsConnected()
    {
        // Connected first, so that waiting for the flag to drop waits for this very callback.
        beko.deviceStateCallback(true, "PN1");
        Assert.True(SpinWait.SpinUntil(() => Beko.isDeviceConnceted, 5000));
        beko.deviceStateCallback(false, "PN1");
        Assert.True(SpinWait.SpinUntil(() => !Beko.isDeviceConnceted, 5000));
        var refused = beko.Header(new header { order_id = "B1" });
        Assert.Equal(HttpStatusCode.BadRequest, refused.status);
        Assert.Equal("Yazarkasa Pos cihazı üzerinden kasiyer girişi yapınız", refused.valid[0].value);
    }

    [Fact]
    public void SaleGoesToTheHubAsOneBasketInKurus()
    {
        Assert.Empty(beko.Connection(new Connection()).valid);
        Assert.True(SpinWait.SpinUntil(() => Beko.isDeviceConnceted, 5000));
        string answer = null;
        IntegrationHub.POSCommunication.getInstance("TOKEN FINTECH").setSerialInCallback((type, value) => answer = type + value);
        Assert.Empty(beko.Sale(new Sale
        {
            header = new header { order_id = "S1", name = "Ali" },
            items = new List<ProductItem> { new ProductItem { name = "Çay", quantity = 2, price = 7.5m, dept_id = 1, product_id = 3, vat_rate = 10 } },
            payment_items = new List<PaymentItem> { new PaymentItem { paymentType = 1, price = 15 } }
        }).valid);
        Assert.StartsWith("3", answer);
        var receipt = JObject.Parse(answer.Substring(1));
        Assert.Equal(0, (int)receipt["status"]);
        Assert.Equal(1500, (int)receipt["totalAmount"]);
    }
}
