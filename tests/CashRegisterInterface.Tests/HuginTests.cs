using System.Collections.Generic;
using System.Net;
using CashRegisterInterface;
using CashRegisterInterface.Conf;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Types;
using Newtonsoft.Json.Linq;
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
    public void OrderGuardHoldsTheOpenOrderUntilItIsClosed()
    {
        Receipt("A", 10);
        Assert.Equal("A", Config.get().order_id);
        Assert.StartsWith("A nolu sipariş 5 nolu masada", hugin.Header(new header { docType = 0, order_id = "B" }).valid[0].value);
        Assert.Equal(HttpStatusCode.BadRequest, hugin.CloseReceipt(null, "B").status);
        hugin.PaymentItem(Pay(1, 10));
        Assert.Empty(hugin.CloseReceipt(null, "A").valid);
        Assert.Empty(hugin.Header(new header { docType = 0, order_id = "B" }).valid);
    }

    [Fact]
    public void PaymentTypesAreMappedAndAnUnknownOneIsRefused()
    {
        Receipt("A", 100);
        var types = new[] { 1, 2, 4, 6, 7, 16, 1042 };
        for (int i = 0; i < types.Length; i++)
        {
            Assert.Equal(i, hugin.PaymentItem(Pay(types[i], 10)).result);
        }
        var unknown = hugin.PaymentItem(Pay(3, 30));
        Assert.Equal(HttpStatusCode.BadRequest, unknown.status);
        Assert.Equal("Ödeme tipi bulunamadı", unknown.valid[0].value);
        Assert.Equal("3", hugin.CloseReceipt(null, "A").valid[0].code);
        hugin.PaymentItem(Pay(1, 30));
        Assert.Empty(hugin.CloseReceipt(null, "A").valid);
    }

    [Fact]
    public void UnderpaidSaleIsRefusedBeforeAnythingIsPrinted()
    {
        var sale = new Sale
        {
            header = new header { docType = 0, order_id = "S" },
            items = new List<ProductItem> { new ProductItem { name = "su", quantity = 1, price = 150, dept_id = 1, product_id = 2 } },
            payment_items = new List<PaymentItem> { new PaymentItem { paymentType = 0, price = 100 } }
        };
        var refused = hugin.Sale(sale);
        Assert.Equal("0051", refused.valid[0].code);
        Assert.Equal("0", JObject.FromObject(hugin.sale_info().result)["LastReceiptNo"].ToString());
        sale.payment_items.Add(new PaymentItem { paymentType = 1, sub_payment_type_id = 2, price = 50 });
        Assert.Empty(hugin.Sale(sale).valid);
        Assert.Equal("1", JObject.FromObject(hugin.sale_info().result)["LastReceiptNo"].ToString());
        Assert.Empty(hugin.Header(new header { docType = 0, order_id = "T" }).valid);
    }

    [Fact]
    public void PaymentsAreCancelledBeforeTheVoid()
    {
        Receipt("A", 50);
        hugin.PaymentItem(Pay(1, 20));
        hugin.PaymentItem(Pay(2, 10));
        Assert.Empty(hugin.VoidReceipt("A").valid);
        Assert.Equal("", Config.get().order_id);
        Assert.Empty(hugin.Header(new header { docType = 0, order_id = "B" }).valid);
    }
}
