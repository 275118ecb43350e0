/*
 * Drives a Hugin compact fiscal cash register over TCP. It opens the link, pairs the PC with the
 * device, then prints receipts, payments, reports and settings through the library's printer
 * object, turning each pipe-separated reply into an ApiResult. Connection must come first, because
 * MatchExDevice is what assigns the static printer and bridge that every device call goes through.
 * The connection, the pairing flag, the printer and the payment counter are static, so all
 * instances share one device session. A sale runs Header, then ProductItem and PaymentItem, then
 * CloseReceipt or VoidReceipt; the order id Header stores in Config makes the order guard refuse
 * other orders until it is cleared.
 */
using CashRegisterInterface.Conf;
using CashRegisterInterface.Entities.Parameters;
using Hugin.Common;
using Hugin.POS.CompactPrinter.FP300;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using static CashRegisterInterface.Conf.Config;

namespace CashRegisterInterface.Providers.Hugin
{
    /// <summary>
    /// Implements both the provider contract and IBridge, whose Connection and Printer members
    /// expose the static connection and printer. MatchExDevice sets bridge to the instance itself,
    /// so bridge.Printer always reads the static printer field.
    /// </summary>
    public class Hugin : CashRegisterInterface.ICashRegisterProvider, IBridge
    {
        /// <summary>
        /// Null until MatchExDevice runs. Every device call goes through bridge.Printer, so methods
        /// without a catch throw a NullReferenceException if they are called before Connection.
        /// </summary>
        private static IBridge bridge = null;
        /// <summary>
        /// Created anew by MatchExDevice whenever the link is open, and shared by all instances
        /// through the Printer property.
        /// </summary>
        private static ICompactPrinter printer;
        /// <summary>
        /// Set true only after MatchExDevice finished Connect, buffer alignment and SetCommObject.
        /// Connection reports success only when this flag and the open link both hold.
        /// DisConnection and a refused Connect reset it.
        /// </summary>
        private static bool isMatchedBefore = false;
        /// <summary>
        /// The TCP link, reached through the Connection property. MatchExDevice hands it to the
        /// printer via ToObject and may resize its buffer.
        /// </summary>
        private static IConnection conn;
        /// <summary>
        /// Count of payments on the open receipt. PaymentItem returns the current value, then
        /// increments it. CancelPaymentItem decrements it after a voided payment. CloseReceipt and
        /// a successful VoidReceipt reset it to 0. Example: two successful PaymentItem calls return
        /// 0 and then 1.
        /// </summary>
        private static int payment_index;

        /// <summary>
        /// Always replaces the link: it closes the old one, opens a TCP connection to the given
        /// address and port, then pairs through MatchExDevice with the port and terminal id. A link
        /// that doesn't open returns at once with the Turkish connect error and no status set.
        /// Otherwise result is true with status OK only when the link is open and pairing
        /// succeeded. If not, status is Forbidden and "Not Connected" is added after any message
        /// MatchExDevice put in valid.
        /// </summary>
        ApiResult CashRegisterInterface.ICashRegisterProvider.Connection(global::CashRegisterInterface.Entities.Parameters.Connection connection)
        {
            var p = new ApiResult();
            try
            {
                // Closing and clearing the shared connection first means the null branch below
                // always runs. The two else branches are reached only if this throws.
                Connection?.Close();
                Connection = null;
            }
            catch (Exception e)
            {

            }
            if (Connection == null)
            {
                Connection = new TCPConnection(connection.ipAddress, connection.port);
                Connection.Open();
                if (Connection.IsOpen)
                {
                    // p is replaced by MatchExDevice's result, so its messages carry into the
                    // final check below.
                    p = MatchExDevice(connection.port, connection.terminalID);
                }
                else
                {
                    p.valid.Add(new Validation() { value = "Yazarkasa bağlantısı kurulamadı." });
                    return p;
                }

            }
            else if (!Connection.IsOpen)
            {
                Connection = new TCPConnection(connection.ipAddress, connection.port);
                Connection.Open();
                if (Connection.IsOpen)
                {
                    p = MatchExDevice(connection.port, connection.terminalID);
                    // Only an exception inside MatchExDevice puts messages in valid. A refused
                    // Connect adds none and falls through to the Forbidden check below.
                    if (p.valid.Count > 0)
                    {
                        p.valid.Add(new Validation() { value = "Yazarkasa bağlantısı kurulamadı." });
                        return p;
                    }

                }
                else
                {
                    p.valid.Add(new Validation() { value = "Yazarkasa bağlantısı kurulamadı." });
                    return p;
                }
            }
            else
            {
                try
                {
                    Connection.Close();
                }
                catch (Exception e)
                {
                    
                }
                // Cleared before re-pairing, so a MatchExDevice call that throws before setting
                // the flag cannot leave an earlier success in place.
                isMatchedBefore = false;
                Connection = new TCPConnection(connection.ipAddress, connection.port);
                Connection.Open();
                p = MatchExDevice(connection.port, connection.terminalID);
            }
            // The device must be both reachable and paired. For example, an open link whose
            // Connect call was refused gives result false and status Forbidden.
            p.result = Connection.IsOpen && isMatchedBefore;
            if (Connection.IsOpen & isMatchedBefore)
            {
                p.status = HttpStatusCode.OK;
            }
            else
            {
                p.status = HttpStatusCode.Forbidden;
                p.valid.Add(new Validation() { value="Not Connected" });
            }
            return p;
        }
        /// <summary>
        /// Clears the pairing flag before closing, so the next use must pair again through
        /// Connection. It needs an earlier Connection, since the static connection starts as null.
        /// </summary>
        public ApiResult DisConnection()
        {
            var p = new ApiResult();
            isMatchedBefore = false;
            Connection.Close();
            return p;
        }
        /// <summary>
        /// Writes a fixed layout to the device. VAT slots 0 to 3 get rates 0, 1, 10 and 20, and
        /// each department in the stored config is written with its slot, name and VAT slot. Credit
        /// slots 1 to 6 get fixed names. No reply is checked, so the returned ApiResult is always
        /// empty; a throwing call propagates.
        /// </summary>
        public ApiResult SetDefaultConfig()
        {
            var p = new ApiResult();
            bridge.Printer.SetVATRate(0, 0);
            bridge.Printer.SetVATRate(1, 1);
            bridge.Printer.SetVATRate(2, 10);
            bridge.Printer.SetVATRate(3, 20);
            // Each department's CashRegisterVatRateIndex refers to the VAT slots written just
            // above.
            var ConfigData = Conf.Config.get();
            foreach (var item in ConfigData.cash_register_department_matchs)
            {
                bridge.Printer.SetDepartment(item.CashRegisterIndex, item.Name, item.CashRegisterVatRateIndex, 0, 0);
            }
            bridge.Printer.SetCreditInfo(1, "CARISATIS");
            bridge.Printer.SetCreditInfo(2, "TOKENFLEX");
            bridge.Printer.SetCreditInfo(3, "EDENRED");
            bridge.Printer.SetCreditInfo(4, "PULEXEE");
            bridge.Printer.SetCreditInfo(5, "MULTINET");
            bridge.Printer.SetCreditInfo(6, "TANIMSIZ");
            return p;
        }
        /// <summary>
        /// Asks the device for printer status. A nonzero status code or any exception gives the
        /// same Turkish disconnection message, while result and status keep their defaults, so
        /// callers must check valid.
        /// </summary>
        public ApiResult StatusCheck()
        {
            var p = new ApiResult();

            try
            {
                var res = CPResponse(bridge.Printer.CheckPrinterStatus());
                if (res.status != 0)
                {
                    p.valid.Add(new Validation() { value="Yazarkasa bağlantısı koptu"});
                }
            }
            catch (Exception e)
            {
                p.valid.Add(new Validation() { value = "Yazarkasa bağlantısı koptu" });
            }
            return p;
        }
        /// <summary>
        /// Only the status code of the sales-info reply is read. Code 0 gives result true with OK;
        /// any other code gives false with BadRequest, plus the decoded error and its code.
        /// </summary>
        public ApiResult GetSale()
        {
            var p = new ApiResult();
            string response = bridge.Printer.GetSalesInfo();
            var res = CPResponse(response);
            if (res.status != 0)
            {
                p.result = false;
                p.status = HttpStatusCode.BadRequest;
                p.valid.Add(new Validation { value = res.error, code = res.status.ToString() });
            }
            else
            {
                p.status = HttpStatusCode.OK;
                p.result = true;
            }
            return p;
        }
        /// <summary>
        /// Reads department slots 0 to 9 and builds one text row per department whose VAT slot
        /// answers with status 0. A reply counts as a department only if it has more than two pipe
        /// fields; field 2 is the name and field 3 the VAT slot. A row joins the name, the VAT slot
        /// and VAT reply field 1, each padded to 10 characters, then "%" and VAT field 2. Example:
        /// name "SU" becomes "SU" plus 8 spaces. No status is set, and the list may be empty.
        /// </summary>
        public ApiResult GetDepartments()
        {
            var p = new ApiResult();
            List<string> res = new List<string>();
            for (int i = 0; i < 10; i++)
            {
                var dept = bridge.Printer.GetDepartment(i);
                if (dept.Split('|').Length > 2)
                {
                    // The VAT slot read is the department's own (field 3), whose reply must then
                    // start with "0" for the department to be listed.
                    var vat = bridge.Printer.GetVATRate(Convert.ToInt32(dept.Split('|')[3]));
                    if (vat.Split('|')[0] == "0")
                    {
                        res.Add(dept.Split('|')[2].PadRight(10, ' ') + "|" + dept.Split('|')[3].PadRight(10, ' ') + "|" + vat.Split('|')[1].PadRight(10, ' ') + "|" + "%" + vat.Split('|')[2].PadRight(10, ' '));
                    }
                }
            }
            p.result = res;
            return p;
        }
        /// <summary>
        /// Lists credit slots 0 to 9 whose reply has more than two pipe fields. Each row is field 2
        /// padded to 10 characters, a pipe, and the slot number padded to 10; slot 3 ends its row
        /// with "3" and nine spaces.
        /// </summary>
        public ApiResult GetCredits()
        {
            var p = new ApiResult();
            List<string> res = new List<string>();
            for (int i = 0; i < 10; i++)
            {
                var credit = bridge.Printer.GetCreditInfo(i);
                if (credit.Split('|').Length > 2)
                {
                    res.Add(credit.Split('|')[2].PadRight(10, ' ') + "|" + (i.ToString()).PadRight(10, ' '));
                }
            }
            p.result = res;
            return p;

        }
        /// <summary>
        /// Sends the same sales-info query as GetSale, with result reversed. Status 0 gives result
        /// false with OK. An error code or an exception gives result true with NotFound, and the
        /// error text or exception message goes into valid.
        /// </summary>
        public ApiResult IdleStatus()
        {
            var p = new ApiResult();

            try
            {
                string response = bridge.Printer.GetSalesInfo();
                var res = CPResponse(response);
                if (res.status == 0)
                {
                    p.result = false;
                    p.status = HttpStatusCode.OK;
                }
                else
                {
                    p.valid.Add(new Validation() { value = res.error });
                    p.status = HttpStatusCode.NotFound;
                    p.result = true;
                }
            }
            catch (Exception e)
            {
                p.valid.Add(new Validation() { value = e.Message });
                p.status = HttpStatusCode.NotFound;
                p.result = true;
            }

            return p;
        }
        /// <summary>
        /// Prints an X report. A nonzero code gives BadRequest with the decoded error; success
        /// leaves status at its default.
        /// </summary>
        public ApiResult XReport()
        {
            var p = new ApiResult();
            var status = bridge.Printer.PrintXReport(3);
            var res = CPResponse(status);
            if (res.status != 0)
            {
                p.status = HttpStatusCode.BadRequest;
                p.valid.Add(new Validation { value=res.error,code=res.status.ToString()});
                return p;
            }
            return p;
        }
        /// <summary>
        /// Queries the last document info and the last log before printing the Z report. Each call
        /// overwrites status, so only the PrintZReport reply is decoded. A nonzero code gives
        /// BadRequest; success leaves status at its default.
        /// </summary>
        public ApiResult ZReport()
        {
            var p = new ApiResult();
            var status = bridge.Printer.GetLastDocumentInfo(true);
            status = bridge.Printer.GetLastLog();
            status = bridge.Printer.PrintZReport();
            var res = CPResponse(status);
            if (res.status != 0)
            {
                p.status = HttpStatusCode.BadRequest;
                p.valid.Add(new Validation { value = res.error, code = res.status.ToString() });
                return p;
            }
            return p;
        }
        /// <summary>
        /// Passes first day, last day, copy and detail straight to the device; errors are handled
        /// as in XReport.
        /// </summary>
        public ApiResult PeriodicDateReport(Entities.Parameters.PeriodicDateReport periodicDateReport)
        {
            var p = new ApiResult();
            var status = bridge.Printer.PrintPeriodicDateReport(periodicDateReport.firstDay, periodicDateReport.lastDay,periodicDateReport.copy,periodicDateReport.detail);
            var res = CPResponse(status);
            if (res.status != 0)
            {
                p.status = HttpStatusCode.BadRequest;
                p.valid.Add(new Validation { value = res.error, code = res.status.ToString() });
                return p;
            }
            return p;
        }
        /// <summary>
        /// Cancels the payments under the given order id, then voids the receipt. Each successful
        /// cancel has already decremented payment_index, and a successful void sets it to 0.
        /// </summary>
        public ApiResult VoidReceipt(string order_id)
        {
            ApiResult p = new ApiResult();
            var config = Config.get();
            // Tries payment sequences 0 to 9, matching the device limit of 10 payments per
            // receipt. Failures are ignored, since most slots are empty. The order id is passed on,
            // so the order guard lets the cancels through for the stored order.
            for (int i = 0; i < 10; i++)
            {
                CancelPaymentItem(i, order_id);
            }
            // Sent after the payment cancels; the ERR_INVALID_STATE description says a receipt
            // can't be voided once payment has started.
            var result = bridge.Printer.VoidReceipt();
            var res = CPResponse(result);
            // The stored order and table are cleared and saved before the reply is checked, so the
            // order guard is lifted even when the void fails.
            config.order_id = "";
            config.table_id = "";
            Config.set(config);
            if (res.status != 0)
            {
                p.status = HttpStatusCode.BadRequest;
                p.valid.Add(new Validation { value = res.error, code = res.status.ToString() });
                return p;
            }
            payment_index = 0;

            return p;
        }
        /// <summary>
        /// Sends Void(i, 10) for indexes 0 to 9 and ignores every reply, so the result is always an
        /// empty ApiResult.
        /// </summary>
        public ApiResult VoidItems()
        {
            ApiResult p = new ApiResult();
            for (int i = 0; i < 10; i++)
            {
                bridge.Printer.Void(i, 10);
            }

            return p;
        }
        /// <summary>
        /// Prints a whole receipt in one call. The payments must cover the items; then the header,
        /// each item, each payment and the footer remark are sent, and CloseReceipt finishes it. A
        /// failing step returns its error at once without voiding anything, and the order id Header
        /// stored stays in Config. payment_index is not changed here.
        /// </summary>
        public ApiResult Sale(Entities.Parameters.Sale sale)
        {
            ApiResult r = new ApiResult();
            // Sums the price fields as they are. Example: items 30 and 20 with payments of 40 fail
            // with code 0051, while payments of 50 or 60 pass.
            if (sale.items.Sum(p => p.price) <= sale.payment_items.Sum(p => p.price))
            {
                var header = Header(sale.header);
                if (header.valid.Count > 0)
                {
                    // Header's messages, including an order guard refusal, are returned, but
                    // Header's status is not copied over.
                    r.valid = header.valid;
                }
                else
                {
                    foreach (var productItem in sale.items)
                    {
                        // Unlike ProductItem, product_id and dept_id go to the device unchanged
                        // and the barcode comes from the item. The name is passed through
                        // FixTurkishUpperCase.
                        var pi = bridge.Printer.PrintItem(productItem.product_id, productItem.quantity, productItem.price, new Utils().FixTurkishUpperCase(productItem.name), productItem.barcode, productItem.dept_id, productItem.weighable ? 1 : -1);
                        var pir = CPResponse(pi);
                        if (pir.status != 0)
                        {
                            r.status = HttpStatusCode.BadRequest;
                            r.valid.Add(new Validation() { value = pir.error, code = pir.status.ToString() });
                            return r;
                        }
                    }
                    foreach (var paymentItem in sale.payment_items)
                    {
                        // Payment type and sub type go straight to PrintPayment, without the
                        // mapping PaymentItem applies.
                        var pi = bridge.Printer.PrintPayment(paymentItem.paymentType, paymentItem.sub_payment_type_id, paymentItem.price);
                        var pir = CPResponse(pi);
                        if (pir.status != 0)
                        {
                            r.status = HttpStatusCode.BadRequest;
                            r.valid.Add(new Validation { value = pir.error, code = pir.status.ToString() });
                            return r;
                        }
                    }
                    // Footer remark lines are printed without checking the reply.
                    bridge.Printer.PrintRemarkLine(sale.footer_remark);
                    // Closed through CloseReceipt, so a failed close is reported and a finished sale
                    // releases the order that Header stored for the order guard.
                    r = CloseReceipt(null, sale.header.order_id);
                }
            }
            else
            {
                r.status = HttpStatusCode.BadRequest;
                r.valid.Add(new Validation { value = "Alınan ödeme ürün tutarından eksik olamaz", code = "0051" });
                return r;
            }
            return r;
        }
        /// <summary>
        /// Finishes the open receipt after the order guard: while is_order_id_control is on, a
        /// stored order id that differs from order_id is refused. A null order_id passes only when
        /// no order is stored or the control is off. Remark lines print first, then the receipt
        /// closes. Only on success are payment_index reset and the stored order and table cleared
        /// and saved, so a failed close keeps the guard armed.
        /// </summary>
        public ApiResult CloseReceipt(string[] remarks, string order_id)
        {
            var p = new Entities.Parameters.ApiResult();
            var config = Config.get();
            if (!string.IsNullOrEmpty(config.order_id) & config.is_order_id_control && config.order_id != order_id)
            {
                p.valid.Add(new Entities.Parameters.Validation { value = config.order_id + " nolu sipariş " + config.table_id + " nolu masada işlem tamamlanmamıştır. Önce masayı kapatınız." });
                p.status = HttpStatusCode.BadRequest;
                return p;
            }
            // Skipped for null or empty arrays; Sale passes null here.
            if (remarks != null && remarks.Length > 0)
            {
                bridge.Printer.PrintRemarkLine(remarks);
            }
            var result = bridge.Printer.CloseReceipt(false);
            var res = CPResponse(result);
            if (res.status != 0)
            {
                p.status = HttpStatusCode.BadRequest;
                p.valid.Add(new Entities.Parameters.Validation { value = res.error, code = res.status.ToString() });
                return p;
            }
            payment_index = 0;
            config.table_id = "";
            config.order_id = "";
            p.status = HttpStatusCode.OK;
            Config.set(config);
            return p;
        }
        /// <summary>
        /// Builds terminal and counter data from the sales-info reply. Fields 2, 3 and 6 are copied
        /// as text and field 5 is reordered. The terminal number comes from the stored connection
        /// config, not from the device.
        /// </summary>
        public ApiResult sale_info()
        {
            var p = new ApiResult();
            var conf = Config.get();
            var result = bridge.Printer.GetSalesInfo();
            var res = CPResponse(result);
            if (res.status != 0)
            {
                p.status = HttpStatusCode.BadRequest;
                p.valid.Add(new Validation { value = res.error, code = res.status.ToString() });
                return p;
            }
            // Field 5 is split on '-' and its three parts are joined with dots in reverse order,
            // so a-b-c becomes c.b.a. A reply with fewer than seven fields, or a field 5 with
            // fewer than three parts, throws.
            var d = result.Split('|')[5];
            d = d.Split('-')[2] + "." + d.Split('-')[1] + '.' + d.Split('-')[0];
            p.result = new
            {
                TerminalNo = conf.connection.terminalID,
                LastReceiptNo = result.Split('|')[2],
                LastZReportNo = result.Split('|')[3],
                LastZReportDate = d,
                ProductMasterVersion = result.Split('|')[6]
            };

            return p;
        }
        /// <summary>
        /// Does not contact the device; it returns an empty ApiResult whatever the index.
        /// </summary>
        public ApiResult ReloadTransaction(int PaymentIndex)
        {
            return new ApiResult();
        }
        /// <summary>
        /// Opens a receipt or document after the same order guard as CloseReceipt. On success,
        /// result holds field 2 of the device reply and status is OK. The header's order and table
        /// ids are then saved in Config, which arms the guard against calls for other orders.
        /// </summary>
        public ApiResult Header(Entities.Parameters.header header)
        {
            var config = Config.get();
            ApiResult ApiResult = new ApiResult();
            if (!string.IsNullOrEmpty(config.order_id) & config.is_order_id_control && config.order_id != header.order_id)
            {
                ApiResult.valid.Add(new Entities.Parameters.Validation { value = config.order_id + " nolu sipariş " + config.table_id + " nolu masada işlem tamamlanmamıştır. Önce masayı kapatınız." });
                ApiResult.status = HttpStatusCode.BadRequest;
                return ApiResult;
            }
            // docType 1 without tckvkn, and docType 0, print the plain header. docType 1 with
            // tckvkn and every other docType send type, tckvkn, serial and issue date. Example:
            // docType 2 always takes the last branch, so issueDate must have a value there or
            // .Value throws.
            if (header.docType == 1 & string.IsNullOrEmpty(header.tckvkn))
            {
                var result = bridge.Printer.PrintDocumentHeader();
                var res = CPResponse(result);
                if (res.status != 0)
                {
                    ApiResult.status = HttpStatusCode.BadRequest;
                    ApiResult.valid.Add(new Validation { value = res.error, code = res.status.ToString() });
                    return ApiResult;
                }
                ApiResult.result = result.Split('|')[2];
            }
            else if (header.docType == 1 & !string.IsNullOrEmpty(header.tckvkn))
            {
                var result = bridge.Printer.PrintDocumentHeader(header.docType, header.tckvkn, header.docSerial, header.issueDate.Value);
                var res = CPResponse(result);
                if (res.status != 0)
                {
                    ApiResult.status = HttpStatusCode.BadRequest;
                    ApiResult.valid.Add(new Validation { value = res.error, code = res.status.ToString() });
                    return ApiResult;
                }
                ApiResult.result = result.Split('|')[2];
            }
            else if (header.docType == 0)
            {
                var result = bridge.Printer.PrintDocumentHeader();
                var res = CPResponse(result);
                if (res.status != 0)
                {
                    ApiResult.status = HttpStatusCode.BadRequest;
                    ApiResult.valid.Add(new Validation { value = res.error, code = res.status.ToString() });
                    return ApiResult;
                }
                ApiResult.result = result.Split('|')[2];
            }
            else
            {
                var result = bridge.Printer.PrintDocumentHeader(header.docType, header.tckvkn, header.docSerial, header.issueDate.Value);
                var res = CPResponse(result);
                if (res.status != 0)
                {
                    ApiResult.status = HttpStatusCode.BadRequest;
                    ApiResult.valid.Add(new Validation { value = res.error, code = res.status.ToString() });
                    return ApiResult;
                }
                ApiResult.result = result.Split('|')[2];
            }
            ApiResult.status = HttpStatusCode.OK;
            // Saved only after the device accepted the header, so a failed header leaves any
            // earlier stored order in place.
            config.order_id = header.order_id;
            config.table_id = header.table_id;
            Config.set(config);
            return ApiResult;
        }

        /// <summary>
        /// Adds one payment to the open receipt and returns its sequence number in result. Type 2
        /// only asks for an EFT authorisation with price and installment. Types 1, 4, 6, 7, 16 and
        /// 1042 call PrintPayment with fixed arguments, and any other type is refused with "Ödeme
        /// tipi bulunamadı". A refused payment leaves payment_index unchanged.
        /// </summary>
        public ApiResult PaymentItem(Entities.Parameters.PaymentItem paymentItems)
        {
            ApiResult ApiResult = new ApiResult();
            if (paymentItems.paymentType == 2)
            {
                string result = bridge.Printer.GetEFTAuthorisation(paymentItems.price, paymentItems.installment, "");
                var res = CPResponse(result);
                if (res.status == 0)
                { ApiResult.result = payment_index; payment_index++; }
                else
                {
                    ApiResult.status = HttpStatusCode.BadRequest;
                    ApiResult.valid.Add(new Validation { value = res.error, code = res.status.ToString() });
                    return ApiResult;
                }
            }
            else if (paymentItems.paymentType == 4)// 4 Yemek Fişi
            {
                // The non-cash types all pass 1 first and differ in the second argument: 1 for
                // type 4, 5 for type 7, 4 for type 6, 3 for type 16 and 2 for type 1042.
                string robject = bridge.Printer.PrintPayment(1, 1, paymentItems.price);
                var result = CPResponse(robject);
                if (result.status != 0)
                {
                    ApiResult.status = HttpStatusCode.BadRequest;
                    ApiResult.valid.Add(new Validation { value = result.error, code = result.status.ToString() });
                    return ApiResult;
                }
                ApiResult.result = payment_index;
                payment_index++;
            }
            else if (paymentItems.paymentType == 7)// 7 Yemek Kartı
            {
                string robject = bridge.Printer.PrintPayment(1, 5, paymentItems.price);
                var result = CPResponse(robject);
                if (result.status != 0)
                {
                    ApiResult.status = HttpStatusCode.BadRequest;
                    ApiResult.valid.Add(new Validation { value = result.error, code = result.status.ToString() });
                    return ApiResult;
                }
                ApiResult.result = payment_index;
                payment_index++;
            }
            else if (paymentItems.paymentType == 6)// 6 Çek
            {
                string robject = bridge.Printer.PrintPayment(1, 4, paymentItems.price);
                var result = CPResponse(robject);
                if (result.status != 0)
                {
                    ApiResult.status = HttpStatusCode.BadRequest;
                    ApiResult.valid.Add(new Validation { value = result.error, code = result.status.ToString() });
                    return ApiResult;
                }
                ApiResult.result = payment_index;
                payment_index++;
            }
            else if (paymentItems.paymentType == 16)// 16 Ücretsiz İkram
            {
                string robject = bridge.Printer.PrintPayment(1, 3, paymentItems.price);
                var result = CPResponse(robject);
                if (result.status != 0)
                {
                    ApiResult.status = HttpStatusCode.BadRequest;
                    ApiResult.valid.Add(new Validation { value = result.error, code = result.status.ToString() });
                    return ApiResult;
                }
                ApiResult.result = payment_index;
                payment_index++;
            }
            else if (paymentItems.paymentType == 1042)// 1042 Yemek Çeki
            {
                string robject = bridge.Printer.PrintPayment(1, 2, paymentItems.price);
                var result = CPResponse(robject);
                if (result.status != 0)
                {
                    ApiResult.status = HttpStatusCode.BadRequest;
                    ApiResult.valid.Add(new Validation { value = result.error, code = result.status.ToString() });
                    return ApiResult;
                }
                ApiResult.result = payment_index;
                payment_index++;
            }
            else if (paymentItems.paymentType == 1) // 1 Nakit  
            {
                // Cash passes 0 for both arguments.
                string robject = bridge.Printer.PrintPayment(0, 0, paymentItems.price);
                var result = CPResponse(robject);
                if (result.status != 0)
                {
                    ApiResult.status = HttpStatusCode.BadRequest;
                    ApiResult.valid.Add(new Validation { value = result.error, code = result.status.ToString() });
                    return ApiResult;
                }
                ApiResult.result = payment_index;
                payment_index++;
            }
            else
            {
                ApiResult.valid.Add(new Validation { value = "Ödeme tipi bulunamadı" });
                ApiResult.status = HttpStatusCode.BadRequest;
                return ApiResult;
            }
            ApiResult.status = HttpStatusCode.OK;
            return ApiResult;
        }
        /// <summary>
        /// Voids the payment with the given sequence number after the order guard used by Header
        /// and CloseReceipt. payment_index drops by one only when the device accepts the void.
        /// VoidReceipt calls this for sequence numbers 0 to 9 and ignores the errors from guard
        /// refusals and empty slots.
        /// </summary>
        public ApiResult CancelPaymentItem(int paymentSequenceNo,string order_id)
        {
            ApiResult ApiResult = new ApiResult();
            var config = Config.get();
            if (!string.IsNullOrEmpty(config.order_id) & config.is_order_id_control && config.order_id != order_id)
            {
                ApiResult.valid.Add(new Entities.Parameters.Validation { value = config.order_id + " nolu sipariş " + config.table_id + " nolu masada işlem tamamlanmamıştır. Önce masayı kapatınız." });
                ApiResult.status = HttpStatusCode.BadRequest;
                return ApiResult;
            }
            var result = bridge.Printer.VoidPayment(paymentSequenceNo);
            var res = CPResponse(result);
            if (res.status != 0)
            {
                ApiResult.status = HttpStatusCode.BadRequest;
                ApiResult.valid.Add(new Validation { value = res.error, code = res.status.ToString() });
                return ApiResult;
            }
            payment_index--;
            ApiResult.status = HttpStatusCode.OK;
            return ApiResult;
        }
        /// <summary>
        /// Prints each product on the open receipt and stops at the first device error, returning
        /// BadRequest with that error. Earlier items are not voided here. An exception, such as a
        /// non-numeric id prefix, adds its message and leaves status at its default.
        /// </summary>
        public ApiResult ProductItem(List<Entities.Parameters.ProductItem> product)
        {
            ApiResult ApiResult = new ApiResult();
            try
            {
                var config = Config.get();
                foreach (var item in product)
                {
                    // The id is cut to its first five characters, which serve as both the PLU
                    // number and the barcode. Example: 1234567 becomes "12345" and 987 stays
                    // "987"; a negative id keeps its sign within the five characters.
                    var pid = item.product_id.ToString().Length > 5 ? (item.product_id.ToString()).Substring(0, 5) : item.product_id.ToString();
                    // dept_id is raised by one here, while Sale passes it unchanged.
                    string result = bridge.Printer.PrintItem(Convert.ToInt32(pid), item.quantity, (item.price), new Utils().FixTurkishUpperCase(item.name), pid, item.dept_id + 1, item.weighable ? 1 : -1);
                    var res = CPResponse(result);
                    if (res.status != 0)
                    {
                        ApiResult.status = HttpStatusCode.BadRequest;
                        ApiResult.valid.Add(new Validation { value = res.error, code = res.status.ToString() });
                        return ApiResult;
                    }
                }

                ApiResult.status = HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                ApiResult.valid.Add(new Validation() { value = e.Message });
            }

            return ApiResult;
        }

        /// <summary>
        /// Backed by the static field, so setting it through any instance replaces the connection
        /// for all of them.
        /// </summary>
        public IConnection Connection
        {
            get { return Hugin.conn; }
            set { Hugin.conn = value; }
        }

        /// <summary>
        /// Read-only view of the static printer that MatchExDevice creates; device calls reach it
        /// through bridge.
        /// </summary>
        public ICompactPrinter Printer
        {
            get { return Hugin.printer; }
        }
        /// <summary>
        /// Splits a reply on '|' and returns only the status code from field 0, with its text from
        /// ErrorMessage. A null or empty reply, or an empty field 0, counts as status 0. Field 1 is
        /// parsed as an integer and dropped, so a non-numeric field 0 or 1 throws FormatException.
        /// The remaining fields go into a local list that the returned response does not include.
        /// Example: "5|12|x" gives status 5 with the ERR_INVALID_PRM text.
        /// </summary>
        private Entities.Parameters.response CPResponse(string response)
        {
            List<string> param = null;
            int errorCode = 0;
            if (!string.IsNullOrEmpty(response))
            {
                List<string> response_list = new List<string>(response.Split('|'));
                int j = 0;
                // param is created only when a third field exists, the only case in which fields
                // are added to it.
                if (response_list.Count > 2)
                {
                    param = new List<string>();
                }
                foreach (string field in response_list)
                {
                    if (!string.IsNullOrEmpty(field))
                    {
                        if (j == 0)
                        {
                            errorCode = int.Parse(field);
                        }
                        else if (j == 1)
                        {
                            int.Parse(field);
                        }
                        else
                        {
                            param.Add(field);
                        }
                    }
                    else
                    {
                        // Empty fields 0 and 1 are skipped, leaving errorCode at 0; empty later
                        // fields keep their position as null.
                        if (j > 1)
                        {
                            param.Add(null);
                        }
                    }
                    j++;
                }
            }
            return new Entities.Parameters.response
            {
                error = ErrorMessage(errorCode),
                status = errorCode
            };
        }
        /// <summary>
        /// Pairs this PC with the device and binds the printer to the open connection. It reports
        /// false when the device refuses the pairing or a step throws.
        /// </summary>
        private ApiResult MatchExDevice(int port, string terminalno)
        {
            ApiResult ApiResult = new ApiResult();

            try
            {
                // DeviceInfo describes this PC to the device. It holds the local IP from
                // Utils.GetIPAddress, the TCP port, and the terminal number left-padded with zeros
                // to 8 characters ("1234" becomes "00001234"; longer values stay whole). It also
                // holds the executing assembly's last write date as short date text and, as
                // serial, the first 8 characters of Utils.CreateMD5 over Utils.GetMBId.
                var info = new DeviceInfo();
                info.IP = System.Net.IPAddress.Parse(new Utils().GetIPAddress());
                info.IPProtocol = IPProtocol.TCP;
                info.Brand = "HUGIN";
                info.Model = "HUGIN COMPACT";
                info.Port = port;
                info.TerminalNo = terminalno.PadLeft(8, '0');
                info.Version = new System.IO.FileInfo(Assembly.GetExecutingAssembly().Location).LastWriteTime.ToShortDateString();
                info.SerialNum = new Utils().CreateMD5(new Utils().GetMBId()).Substring(0, 8);
                // A new printer is made only when the link is open, with the unpadded terminal
                // number as FiscalRegisterNo. If the link is closed, this step is skipped and the
                // code below works on whatever printer the static field already holds.
                if (conn.IsOpen)
                {
                    printer = new global::Hugin.POS.CompactPrinter.FP300.CompactPrinter();
                    printer.FiscalRegisterNo = terminalno;
                    if (!printer.Connect(conn.ToObject(), info))
                    {
                        isMatchedBefore = false;
                        // bridge is set to this instance on every exit path, so it is non-null
                        // after any pairing attempt.
                        bridge = this;
                        ApiResult.result = false;
                        return ApiResult;
                    }
                }
                // The connection's buffer is resized to the printer's buffer size whenever they
                // differ, before SetCommObject binds the printer to the link.
                if (printer.PrinterBufferSize != conn.BufferSize)
                {
                    conn.BufferSize = printer.PrinterBufferSize;
                }
                printer.SetCommObject(conn.ToObject());
                // Reached only after every step above succeeded; the catch path leaves the flag as
                // it was.
                isMatchedBefore = true;
                bridge = this;

                ApiResult.result = true;

                return ApiResult;

            }
            catch (Exception e)
            {
                // Any exception, such as an IP text that doesn't parse, ends here with its message
                // in valid and result false.
                bridge = this;
                ApiResult.valid.Add(new Validation() { value = e.Message });
                ApiResult.result = false;
                return ApiResult;
            }
        }
        #region Log
        /// <summary>
        /// Both Log overloads have empty bodies and do nothing.
        /// </summary>
        public void Log(string log)
        {
        }

        public void Log()
        {
        }
        #endregion
        #region Enum
        /// <summary>
        /// Returns the Description text of an enum value by looking up its named field through
        /// reflection; ErrorMessage uses it for ErrorCode. A defined value without a Description
        /// attribute gives an empty string.
        /// </summary>
        private static string DescriptionAttr<T>(T source)
        {
            string result = String.Empty;
            try
            {
                // The cast accepts undefined numbers, for example 200. Their name is "200",
                // GetField returns null, and the resulting NullReferenceException lands in the
                // catch below.
                DescriptionAttribute[] attr = (DescriptionAttribute[])source.GetType().GetField(source.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attr != null && attr.Length > 0)
                {
                    result = attr[0].Description;
                }
            }
            catch (Exception ex)
            {
                result = "Bilinmeyen hata";
            }
            return result;
        }
        /// <summary>
        /// Status codes that field 0 of a device reply carries, as CPResponse reads them, each with
        /// the Turkish description ErrorMessage returns. The numbering has gaps, such as 23 to 30,
        /// 40 and 41; a code in a gap gets the unknown-error text.
        /// </summary>
        public enum ErrorCode
        {
            [Description("İşlem başarılı")]
            ERR_SUCCESS = 0,
            [Description("Veri eksik (uzunluk olarak gelmeli) "
                + "Fonksiyonu tekrar çağırın")]
            ERR_DATA_CORRUPT = 1,
            [Description("Veri değişti "
                + "Fonksiyonu tekrar çağırın")]
            ERR_CRC = 2,
            [Description("Uygulama durumu uygun değil "
                + "ECR durumu çağrılan fonksiyonu desteklemiyor. "
                + "Örneğin: Ödeme durumunda PrintItem fonksiyonunu çağıramazsınız veya ödeme başladıysa VoidReceipt çağrısı yapamazsınız.")]
            ERR_INVALID_STATE = 3,
            [Description("Geçersiz komut "
                + "ECR modeli çağrılan fonksiyonu desteklemiyor.")]
            ERR_INVALID_CMD = 4,
            [Description("Geçersiz parametre "
                + "Verilen fonksiyon parametresi geçersiz.")]
            ERR_INVALID_PRM = 5,
            [Description("İşlem başarısız oldu "
                + "Fonksiyonu tekrar çağırın")]
            ERR_OPERATION_FAILED = 6,
            [Description("Hata sonrası temizleme gerekli "
                + "ECR, mevcut işlemi sürdürmek için Kasiyerden onay bekliyor. "
                + "Devam etmek için ClearError fonksiyonunu çağırın. "
                + "Genellikle yeni kağıt takıldığında meydana gelir.")]
            ERR_CLEAR_REQUIRED = 7,
            [Description("Yazıcıda kağıt yok "
                + "ECR, kağıt yoksa bu hatayı döner. "
                + "Bu hatayı alırsanız, kağıt takılana kadar yazıcı durumunu kontrol edin (hata kodu 7). "
                + "Kağıt takıldıktan sonra (hata kodu 7), devam etmek için ClearError fonksiyonunu çağırmalısınız.")]
            ERR_NO_PAPER = 8,
            [Description("Cihaz eşleşemedi "
                + "ECR ve PC'yi eşleştirmek için yetkili servisi çağırmalısınız.")]
            ERR_MATCH_ERROR = 9,
            [Description("Sıra numarası sıralı değil")]
            ERR_SEQUENCE_NUMBER = 10,
            [Description("Mali hafıza bilgileri alınırken hata oluştu "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_FM_LOAD_ERROR = 11,
            [Description("Mali hafıza bağlı değil "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_FM_REMOVED = 12,
            [Description("Mali hafıza uyuşmazlığı "
                + "Servis müdahalesi gerekli veya ECR'ye bağlanırken bu hatayı alırsanız, parametre olarak verilen mali id, ECR'nin mali id'sinden farklıdır.")]
            ERR_FM_MISMATCH = 13,
            [Description("Mali hafızanın formatlanması gerekiyor "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_NEW_FM = 14,
            [Description("Mali hafıza formatlanırken hata oluştu "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_FM_INIT = 15,
            [Description("Mali hafıza faturalandırılamadı "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_FM_FISCALIZE = 16,
            [Description("Günlük Z limiti "
                + "* Bu hata, bir gün içinde Z raporu sayısını aştığınızda oluşur. "
                + "Z raporunu almak için ertesi günü beklemeniz gerekiyor.*")]
            ERR_FM_DAILY_LIMIT = 17,
            [Description("Mali hafıza dolu "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_FM_FULL = 18,
            [Description("Mali hafıza daha önce formatlanmış "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_FM_FORMATTED = 19,
            [Description("Mali hafıza kapalı "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_FM_CLOSED = 20,
            [Description("Geçersiz mali hafıza "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_FM_INVALID = 21,
            [Description("Sertifika alınamadı SAM kartı "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_FM_SAM_CARD = 22,
            [Description("EJ (Elektronik günlük) bilgileri alınırken hata oluştu "
                + "Elektronik günlük bozulmuş olabilir. Servis müdahalesi gerekli.")]
            ERR_EJ_LOAD = 31,
            [Description("EJ çıkarıldı "
                + "Elektronik günlük çıkarıldığında bu hata oluşur. "
                + "Elektronik günlüğü takın ve ClearError fonksiyonunu çağırın.")]
            ERR_EJ_REMOVED = 32,
            [Description("EJ uyuşmazlığı "
                + "Farklı ECR'nin EJ'si takıldığında bu hata oluşur.")]
            ERR_EJ_MISMATCH = 33,
            [Description("Eski EJ (Sadece EJ raporları) "
                + "Eski EJ ECR'ye takıldığında bu hata oluşur. Bu hatayı alırsanız sadece EJ raporları alabilirsiniz.")]
            ERR_EJ_OLD = 34,
            [Description("Yeni EJ, onay bekliyor "
                + "Yeni EJ'yi onaylayın, ClearError fonksiyonunu çağırın.")]
            ERR_NEW_EJ = 35,
            [Description("EJ değiştirilemedi, Z raporu gerekli "
                + "EJ'yi değiştirmek için Z Raporu almanız gerekiyor. Son belge Z raporu olmalı, yeni EJ'ye geçmek için.")]
            ERR_EJ_ZREQUIRED = 36,
            [Description("EJ başlatılamadı "
                + "Farklı EJ takın.")]
            ERR_EJ_INIT = 37,
            [Description("EJ dolu "
                + "Z Raporu almanız ve yeni EJ takmanız gerekiyor.")]
            ERR_EJ_FULL = 38,
            [Description("EJ daha önce formatlanmış "
                + "Yeni EJ'yi formatlayın.")]
            ERR_EJ_FORMATTED = 39,
            [Description("Fiş limiti aşıldı "
                + "Alt toplam fiş limitini aşarsa, bu hata oluşur.")]
            ERR_RCPT_TOTAL_LIMIT = 51,
            [Description("Fişte satış sayısı aşıldı "
                + "Maksimum satış sayısı 128'dir. Ödemeden sonra belgeyi kapatmanız gerekiyor.")]
            ERR_RCPT_SALE_COUNT = 52,
            [Description("Geçersiz satış "
                + "Satış miktarı sıfırsa bu hata oluşur.")]
            ERR_INVALID_SALE = 53,
            [Description("Geçersiz iptal işlemi "
                + "İptal edilecek öğe yoksa bu hata oluşur.")]
            ERR_INVALID_VOID = 54,
            [Description("Geçersiz düzeltme işlemi "
                + "Son öğe düzeltilemezse bu hata oluşur. Örneğin ödemeyi düzeltemezsiniz.")]
            ERR_INVALID_CORR = 55,
            [Description("Geçersiz indirim veya ücret "
                + "Ayar değerlerinizi kontrol edin. Örneğin %100 indirim uygulayamazsınız.")]
            ERR_INVALID_ADJ = 56,
            [Description("Geçersiz ödeme "
                + "Ödeme parametrelerinizi kontrol edin.")]
            ERR_INVALID_PAYMENT = 57,
            [Description("Ödeme limiti aşıldı "
                + "Maksimum ödeme sayısı 10'dur, bu hatayı alırsanız kalan toplamı ödemeniz gerekiyor. ECR, bu hatayı alırsanız kısmi ödemeye izin vermez.")]
            ERR_PAYMENT_LIMIT = 58,
            [Description("Günlük satış aşıldı "
                + "Aynı ürün için günlük miktar toplamı 9999999'dur. Sınırı aşan ürünü satmak için Z raporu almanız gerekiyor.")]
            ERR_DAILY_PLU_LIMIT = 59,
            [Description("Departman satış miktarı limiti aşıldı.")]
            ERR_OVER_DEPT_LIMIT = 60,
            [Description("KDV oranı daha önce tanımlanmadı "
                + "İlk olarak KDV oranını tanımlamalısınız.")]
            ERR_VAT_NOT_DEFINED = 71,
            [Description("Bölüm daha önce tanımlanmadı "
                + "İlk olarak bölümü tanımlamalısınız.")]
            ERR_SECTION_NOT_DEFINED = 72,
            [Description("PLU daha önce tanımlanmadı "
                + "İlk olarak PLU'yu tanımlamalısınız.")]
            ERR_PLU_NOT_DEFINED = 73,
            [Description("Geçersiz veya eksik kredi ödeme bilgisi "
                + "İlk olarak Krediyi tanımlamalısınız.")]
            ERR_CREDIT_NOT_DEFINED = 74,
            [Description("Geçersiz veya eksik döviz ödeme bilgisi "
                + "İlk olarak döviz kurunu tanımlamalısınız.")]
            ERR_CURRENCY_NOT_DEFINED = 75,
            [Description("EJ'de kayıt bulunamadı "
                + "Parametreleri kontrol edin.")]
            ERR_EJSEARCH_NO_RESULT = 76,
            [Description("FM'de kayıt bulunamadı "
                + "Parametreleri kontrol edin.")]
            ERR_FMSEARCH_NO_RESULT = 77,
            [Description("Geçersiz alt kategori "
                + "İlk olarak alt kategoriyi tanımlamalısınız.")]
            ERR_SUBCAT_NOT_DEFINED = 78,
            [Description("Dosya aramasında sonuç bulunamadı "
                + "Parametreleri kontrol edin.")]
            ERR_FILESEARCH_NO_RESULT = 79,
            [Description("Yetersiz kasiyer yetkisi "
                + "Yetkili kasiyer olarak giriş yapmalısınız.")]
            ERR_CASHIER_AUTH = 91,
            [Description("FPU satış yapıyor "
                + "Örn: Son belge Z Raporu değilse KDV oranı değiştirilemez.")]
            ERR_HAS_SALE = 92,
            [Description("FPU'da fiş var, Z gerekli "
                + "Örn: Logo son belge Z Raporu değilse değiştirilemez.")]
            ERR_HAS_RECEIPT = 93,
            [Description("Çekmecede yeterli nakit yok "
                + "Örn: Çekmecede 20 TL varsa, müşteriye 21 TL veremezsiniz veya 21 TL nakit çekemezsiniz.")]
            ERR_NOT_ENOUGH_MONEY = 94,
            [Description("Günlük fiş limiti aşıldı "
                + "Z Raporu almanız gerekiyor. Yeni fiş başlatamazsınız.")]
            ERR_DAILY_RCPT_COUNT = 95,
            [Description("Günlük TOPLAM limiti aşıldı "
                + "Z Raporu almanız gerekiyor. Yeni fiş başlatamazsınız.")]
            ERR_DAILY_TOTAL_LIMIT = 96,
            [Description("ECR mali değil "
                + "Mali işlem yapmak istiyorsanız ECR'yi mali hale getirmelisiniz.")]
            ERR_ECR_NONFISCAL = 97,
            [Description("Satır uzunluğu çok uzun "
                + "Parametreyi kontrol edin.")]
            ERR_LINE_LEN = 111,
            [Description("Geçersiz KDV oranı "
                + "KDV oranını tanımlayın.")]
            ERR_INVALID_VATRATE = 112,
            [Description("Geçersiz bölüm numarası "
                + "Bölümü tanımlayın.")]
            ERR_INVALID_DEPTNO = 113,
            [Description("Geçersiz PLU numarası "
                + "PLU'yu tanımlayın.")]
            ERR_INVALID_PLUNO = 114,
            [Description("Geçersiz tanım (ürün adı, PLU adı, bölüm adı, ...) "
                + "Parametreleri kontrol edin.")]
            ERR_INVALID_NAME = 115,
            [Description("Geçersiz barkod "
                + "Parametreyi kontrol edin.")]
            ERR_INVALID_BARCODE = 116,
            [Description("Geçersiz seçenek "
                + "Parametreyi kontrol edin.")]
            ERR_INVALID_OPTION = 117,
            [Description("Geçersiz miktar "
                + "Parametreyi kontrol edin.")]
            ERR_INVALID_QUANTITY = 119,
            [Description("Geçersiz tutar "
                + "Parametreyi kontrol edin.")]
            ERR_INVALID_AMOUNT = 120,
            [Description("Geçersiz ECR mali seri numarası")]
            ERR_INVALID_FISCAL_ID = 121,
            [Description("Kapak açıldı "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_BLK_COVER_OPEN = 131,
            [Description("FM ağı hasar gördü "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_BLK_FM_MESH = 132,
            [Description("HUB ağı hasar gördü "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_BLK_HUB_MESH = 133,
            [Description("Z raporu gerekli (24 saat sonra) "
                + "ECR, Z Raporu almak için onay bekliyor, ClearError'ı çağırın.")]
            ERR_BLK_Z_REQUIRED = 134,
            [Description("Geçersiz EJ "
               + "EJ'yi takın ve ECR'yi yeniden başlatın.")]
            ERR_BLK_EJ_INVALID = 135,
            [Description("Sertifikalar yüklenemedi "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_BLK_NOT_LOAD_CERTIFICATE = 136,
            [Description("Tarih ve saati ayarlayın "
                + "ECR bloke oldu, servis müdahalesi gerekli. Tarih ve saati servis menüsünde ayarlayın.")]
            ERR_BLK_DT = 137,
            [Description("Uyumsuz günlük ve FM "
                + "ECR bloke oldu, servis müdahalesi gerekli. Günlük hafızayı servis menüsünde temizleyin.")]
            ERR_BLK_DAILY_FISCAL = 138,
            [Description("Veritabanı hatası "
                + "ECR bloke oldu, servis müdahalesi gerekli. Servis menüsünde fabrika ayarlarını geri yükleyin.")]
            ERR_BLK_DB = 139,
            [Description("Günlük hatası "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_BLK_LOG = 140,
            [Description("SRAM hatası "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_BLK_SRAM = 141,
            [Description("Uyumsuz sertifika "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_BLK_CERT_MISMATCH = 142,
            [Description("Versiyon hatası "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_BLK_VERSION = 143,
            [Description("Günlük sınırı aşıldı "
                + "ECR bloke oldu, servis müdahalesi gerekli.")]
            ERR_BLK_DAILY_LOG_OVER = 144,
            [Description("ECR'yi yeniden başlatın "
                + "Gücü kapatıp açın")]
            ERR_BLK_RESTART_ECR = 145,
            [Description("Kasiyer veya servis tarafından yanlış şifre denemesi aşıldı "
                + "*24 saat bekleyin ve kilitli kasiyere tekrar giriş yapın veya farklı bir kasiyere giriş yapın.*")]
            ERR_BLK_LOCK_SIGN_IN = 146,
            [Description("GIB sunucusuna bağlanılamadı, tekrar deneyin "
                + "ECR internet bağlantısını kontrol edin ve ardından ClearError'ı çağırın")]
            ERR_BLK_RETRY_TO_CONNECT_RAD = 148,
            [Description("Sertifika yüklendi, ECR'yi yeniden başlatın")]
            ERR_BLK_LOADED_CERTIFICATE = 149,
            [Description("Güvenli alan (HSM) format hatası")]
            ERR_BLK_HSM_FORMAT = 150,
            [Description("Jumper temizleme gerekli")]
            ERR_BLK_REQUIRED_JUMPER_CLEAR = 151,
            [Description("EFT bağlantısı yok "
                + "EFT-POS bağlantınızı kontrol edin veya ECR ve EFT-POS'u eşleştirmediyseniz cihazları servis menüsünde eşleştirmeniz gerekiyor.")]
            ERR_EFT_NOT_CONNECT = 170,
            [Description("EFT-POS durumu geçersiz "
                + "EFT-POS'u kontrol edin ve ardından tekrar deneyin.")]
            ERR_EFT_INVALID_STATE = 171,
            [Description("Geçersiz Kredi Kartı "
                + "Kart, EFT-POS için desteklenmiyor")]
            ERR_EFT_INCORRECT_CARD = 172,
            [Description("Farklı tutar desteklenmiyor "
                + "Kart bilgilerini aldıysanız tutarı değiştiremezsiniz.")]
            ERR_EFT_DIFFERENT_AMOUNT = 173,
            [Description("Provizyon yok "
                + "EFT-POS'u kontrol edin ve tekrar deneyin.")]
            ERR_EFT_NO_PROVISION = 174,
            [Description("Desteklenmeyen taksit "
                + "Farklı bir taksitle EFT-POS ödemesi deneyin.")]
            ERR_EFT_UNSUPPORTED_INSTALLMENT = 175,
            [Description("Ödeme iptal hatası "
                + "Ödeme iptal edilemiyor. Ödemeye devam edin veya fişi kapatın.")]
            ERR_EFT_VOID_FAIL = 176,
            [Description("EFT iade işlemi başarısız oldu")]
            ERR_EFT_RETURN_FAIL = 177,
            [Description("EFT slip kopya işlemi başarısız oldu")]
            ERR_EFT_SLIP_COPY_FAIL = 178,
            [Description("Geçersiz EFT modu, bu işlemi mevcut taksit-nokta yönetim modunda (Çevrimdışı) gerçekleştiremezsiniz")]
            ERR_INVALID_OFFLINE_EFT_MODE = 179,
            [Description("Geçersiz EFT modu")]
            ERR_INVALID_EFT_MODE = 180,
            /// <summary>
            /// Declared last but numbered 42; lookup goes by value, so its place in the list
            /// doesn't matter.
            /// </summary>
            [Description("Satış kaydı bulunamadı")]
            DONT_FOUND_SALE = 42
        }
        /// <summary>
        /// Casts the code to ErrorCode and returns its description; 8 gives the ERR_NO_PAPER text
        /// and 0 the success text. Codes not in the enum come back from DescriptionAttr as
        /// "Bilinmeyen hata".
        /// </summary>
        public string ErrorMessage(int errorCode)
        {
          
            try
            {
                return DescriptionAttr((ErrorCode)errorCode);
            }
            catch (Exception ex)
            {
                
            }
            return "";
        }
        #endregion

    }
}
