/*
 * Lists the operations every cash register provider must offer, each reporting its outcome as an
 * ApiResult. Beko implements it and answers several of them with a validation message and no
 * device call.
 */
using CashRegisterInterface.Entities.Parameters;
using System.Collections.Generic;

namespace CashRegisterInterface
{
    public interface ICashRegisterProvider
    {
        ApiResult Connection(Connection connection);

        ApiResult DisConnection();

        ApiResult IdleStatus();

        ApiResult XReport();

        ApiResult ZReport();

        ApiResult sale_info();

        ApiResult VoidReceipt(string order_id); // İptal Fiş İşlemi

        ApiResult PeriodicDateReport(PeriodicDateReport periodicDateReport); // Periyodik Rapor

        ApiResult Sale(Sale sales);

        ApiResult ProductItem(List<ProductItem> productItems);

        /// <summary>
        /// Takes Entities.Parameters.PaymentItem; an overload using another PaymentItem type does
        /// not implement this member.
        /// </summary>
        ApiResult PaymentItem(PaymentItem paymentItems);

        ApiResult CancelPaymentItem(int paymentSequenceNo, string order_id);

        ApiResult CloseReceipt(string[] remarks, string order_id);

        ApiResult VoidItems();

        ApiResult Header(header header);

        ApiResult GetSale();
        ApiResult GetDepartments();

        ApiResult GetCredits();
        ApiResult StatusCheck();
        ApiResult SetDefaultConfig();
        ApiResult ReloadTransaction(int PaymentIndex);

    }
}
