using System.Collections.Generic;
using System.Net;
using CashRegisterInterface;
using CashRegisterInterface.Conf;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Types;
using Xunit;

public class HuginTests
{
    // Each test gets a register of its own: the stand-in keeps one per address.
    private static int port = 47100;
    private readonly ICashRegisterProvider hugin = new CashRegisterProviderFactory(CashRegisterProvider.Hugin).Create();

    public HuginTests()
    {
        Config.set(new CashRegister
        {
            connection = new Connection { providerID = CashRegisterProvider.Hugin, ipAddress = "127.0.0.1", port = ++port, terminalID = "7" },
            is_order_id_control = true,
            cash_register_department_matchs = new List<CashRegisterDepartmentMap> { new CashRegisterDepartmentMap { Name = "GIDA", CashRegisterIndex = 1, CashRegisterVatRateIndex = 2 } }
        });
        // The fixture stops here if the register refuses the pairing, so every test starts on a
        // connected register.
        Assert.True((bool)hugin.Connection(Config.get().connection).result);
        hugin.SetDefaultConfig();
    }

    private void Receipt(string order_id, decimal price)
    {
        Assert.Empty(hugin.Header(new header { docType = 0, order_id = order_id, table_id = "5" }).valid);
        Assert.Empty(hugin.ProductItem(new List<ProductItem> { new ProductItem { name = "çay", quantity = 1, price = price, dept_id = 0, product_id = 1 } }).valid);
    }

    private static PaymentItem Pay(int type, decimal price) { return new PaymentItem { paymentType = type, price = price }; }

    [Fact]
    public void APairingTheRegisterRefusesIsNotConnected()
    {
        var other = Config.get().connection;
        other.terminalID = "8";
        // Only the terminal ID differs from the configured pairing, so the refusal comes from it.
        Assert.False((bool)hugin.Connection(other).result);
    }

    [Fact]
    public void PaymentTypesAreMappedAndAnUnknownOneIsRefused()
    {
        Receipt("A", 100);
        // Each accepted payment answers with its sequence number, 0 to 6 here. Type 3 maps to
        // nothing and adds no payment.
        var types = new[] { 1, 2, 4, 6, 7, 16, 1042 };
        for (int i = 0; i < types.Length; i++)
        {
            Assert.Equal(i, hugin.PaymentItem(Pay(types[i], 10)).result);
        }
        var unknown = hugin.PaymentItem(Pay(3, 30));
        Assert.Equal(HttpStatusCode.BadRequest, unknown.status);
        Assert.Equal("Ödeme tipi bulunamadı", unknown.valid[0].value);
        // Seven payments of 10 cover 70 of the 100, and the refused 30 counts for nothing, so
        // closing fails with code 3 until the last 30 is paid.
        Assert.Equal("3", hugin.CloseReceipt(null, "A").valid[0].code);
        hugin.PaymentItem(Pay(1, 30));
        Assert.Empty(hugin.CloseReceipt(null, "A").valid);
    }
}
