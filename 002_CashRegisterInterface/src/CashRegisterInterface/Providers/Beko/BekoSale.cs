using CashRegisterInterface.Entities.Parameters;
using Newtonsoft.Json;
using System.Linq;

namespace CashRegisterInterface.Providers.Beko
{
    public partial class Beko
    {
        /// <summary>
        /// Sends the whole sale to the POS as one basket, as Connection does. The outcome arrives
        /// later through serialInCallback, not through the ApiResult returned here.
        /// </summary>
        public ApiResult Sale(Sale sales)
        {
            Basket basket = new Basket();
            basket.customerInfo = new CustomerInfo() { name = sales.header?.name, taxID = sales.header?.tckvkn };
            basket.documentType = 2;
            basket.items.AddRange(sales.items.Select(i => new Item() { barcode = i.barcode ?? "", name = i.name, pluNo = i.product_id, price = (int)(i.price * 100), sectionNo = i.dept_id, taxPercent = (int)i.vat_rate, type = 0, unit = "Adet", quantity = (int)(i.quantity * 1000) }));
            basket.paymentItems.AddRange(sales.payment_items.Select(p => new PaymentItem { amount = (int)(p.price * 100), type = p.paymentType }));
            communication.sendBasket(JsonConvert.SerializeObject(basket));
            return new ApiResult();
        }
    }
}
