/*
 * Exposes a local HTTP API under the api/Service prefix. Each request is forwarded to the single
 * cash register provider held in Program.cashRegisterProvider, and the provider's ApiResult is
 * returned. Errors come back inside the result: each endpoint starts from a fresh ApiResult and
 * appends a Validation entry when there is no provider or an exception is caught, so callers check
 * valid.Count rather than the HTTP outcome. The connection endpoints build a new provider through
 * CashRegisterProviderFactory from the Config connection, store it in that shared static field,
 * and save isConnected back through Config.set. The receipt, payment and report endpoints then
 * call that same provider, and the "last receipt" endpoints read the order_id stored in Config.
 */
using CashRegisterInterface;
using CashRegisterInterface.Conf;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Cors;
using static System.Reflection.BindingFlags;

namespace ObdeNex.CashRegister.Ingenico
{
    using CashRegister = CashRegisterInterface.Conf.CashRegister;

    /// <summary>
    /// Every route below is relative to api/Service, so CashRegisterHeader, for example, is posted
    /// to api/Service/CashRegisterHeader. Each action allows cross-origin calls from any origin and
    /// exposes the ObdeNex-CashRegister-Ingenico response header.
    /// </summary>
    [RoutePrefix("api/Service")]
    public class ApiServiceController : ApiController
    {
        /// <summary>
        /// Starts a receipt or invoice for header.order_id on the current provider. Without a
        /// provider, only the no-device validation is returned.
        /// </summary>
        [Route("CashRegisterHeader")]
        [HttpPost]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterHeader(header header)
        {

            ApiResult result = new ApiResult();
            Config.log("Yazarkasaya fiş/fatura başlatılıyor. " + header.order_id);
            if (Program.cashRegisterProvider != null)
            {
                try
                {

                    result = Program.cashRegisterProvider.Header(header);

                    // When Header returns no validation entries, the response is replaced by
                    // sale_info(), so the caller receives the current sale information instead of
                    // the header result. Any validation from Header is returned as is, and
                    // sale_info is not called.
                    if (result.valid.Count == 0)
                    {
                        result = Program.cashRegisterProvider.sale_info();
                    }

                }
                catch (Exception ex)
                {
                    // If Header succeeded and sale_info threw, the error is appended to the Header
                    // result still held in result; if Header itself threw, it goes into the fresh
                    // ApiResult.
                    result.valid.Add(new Validation() { value = "ERROR / CashRegisterHeader :" + ex.Message });
                }
            }
            else
            {
                result.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı." });
            }
            return result;
        }
        /// <summary>
        /// Connects using the posted connection when it carries an ipAddress, otherwise the one
        /// already saved in Config. A missing Config entry starts from an empty CashRegister.
        /// </summary>
        [Route("CashRegisterConnection")]
        [HttpPost]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterConnection(Connection connection)
        {
            ApiResult result = new ApiResult();

            CashRegister cashRegister = Config.get();
            if (cashRegister == null)
            {
                cashRegister = new CashRegister();
            }
            // A posted connection whose ipAddress is null is ignored entirely, so the stored
            // settings stay in force. A non-null one replaces them and is persisted by Config.set
            // below.
            if (connection != null && connection.ipAddress != null) { cashRegister.connection = connection; }
            if (cashRegister.connection == null)
            {
                result.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı." });
                return result;
            }
            Config.log("Yazarkasaya bağlantı kuruluyor. " + cashRegister.connection.ipAddress);
            try
            {

                // Reset before the attempt; it only becomes true again when Connection returns no
                // validation entries.
                cashRegister.isConnected = false;

                // The shared provider is replaced before the device answers, so it stays assigned
                // even when the connection then fails. The providerID in the connection chooses
                // which implementation the factory creates.
                Program.cashRegisterProvider = new CashRegisterProviderFactory(cashRegister.connection.providerID).Create();

                result = Program.cashRegisterProvider.Connection(cashRegister.connection);

                if (cashRegister == null) { cashRegister = new CashRegister(); }
                if (result.valid.Count == 0)
                {
                    cashRegister.isConnected = true;
                }
                else
                {
                    cashRegister.isConnected = false;
                }


                if (cashRegister.isConnected)
                {
                    Config.log("Yazarkasaya bağlantısı kuruldu ");
                }
                else
                {
                    Config.log("Yazarkasaya bağlantısı kurulamadı. ");
                }
                // Saved on both success and failure, together with any newly posted connection
                // settings. When an exception is thrown this save is skipped and Config keeps what
                // it held before.
                Config.set(cashRegister);
            }
            catch (Exception ex)
            {
                // The error is appended to whatever result holds, which is the Connection reply if
                // the exception came after that call.
                result.valid.Add(new Validation() { value = "ERROR / CashRegisterConnection :" + ex.Message });
            }
            return result;
        }
        /// <summary>
        /// Runs the same sequence as CashRegisterConnection but only from the saved settings.
        /// Without a saved connection it returns the no-device message and leaves the shared
        /// provider untouched.
        /// </summary>
        [Route("CashRegisterReConnection")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterReConnection()
        {
            ApiResult result = new ApiResult();

            CashRegister cashRegister = Config.get();
            if (cashRegister != null && cashRegister.connection != null)
            {
                Config.log("Yazarkasaya bağlantı kuruluyor. IP:" + cashRegister.connection.ipAddress);
                try
                {

                    cashRegister.isConnected = false;

                    Program.cashRegisterProvider = new CashRegisterProviderFactory(cashRegister.connection.providerID).Create();

                    result = Program.cashRegisterProvider.Connection(cashRegister.connection);

                    if (cashRegister == null) { cashRegister = new CashRegister(); }
                    if (result.valid.Count == 0)
                    {
                        cashRegister.isConnected = true;
                    }
                    else
                    {
                        cashRegister.isConnected = false;
                    }


                    if (cashRegister.isConnected)
                    {
                        Config.log("Yazarkasaya bağlantısı kuruldu ");
                    }
                    else
                    {
                        Config.log("Yazarkasaya bağlantısı kurulamadı. ");
                    }
                    Config.set(cashRegister);
                }
                catch (Exception ex)
                {
                    result.valid.Add(new Validation() { value = "ERROR / CashRegisterReConnection :" + ex.Message });
                }
            }
            else
            {
                result.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı." });
            }
            return result;
        }
        /// <summary>
        /// Pushes the provider's default configuration to the device; an exception is both returned
        /// as a validation entry and written to the Config log.
        /// </summary>
        [Route("CashRegisterUpdateParameter")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterUpdateParameter()
        {
            ApiResult result = new ApiResult();
            Config.log("Yazarkasaya parametreleri güncelleniyor. ");
            if (Program.cashRegisterProvider != null)
            {
                try
                {
                    result = Program.cashRegisterProvider.SetDefaultConfig();
                }
                catch (Exception ex)
                {
                    result.valid.Add(new Validation() { value = "ERROR / CashRegisterUpdateParameter :" + ex.Message });
                    Config.log("Yazarkasaya parametreleri güncellenirken bir hata alındı. " + ex.Message);
                }
            }
            else
            {
                result.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı. Parametreler yüklenemedi." });
            }
            return result;
        }

        /// <summary>
        /// Forgets the saved connection, drops the shared provider and reports success
        /// unconditionally; isConnected in Config is left as it was. Afterwards, endpoints that
        /// check the provider answer with the no-device message until a connection endpoint runs
        /// again.
        /// </summary>
        [Route("CashRegisterDisConnection")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterDisConnection()
        {
            ApiResult result = new ApiResult();

            CashRegister cashRegister = Config.get();
            if (cashRegister == null) { cashRegister = new CashRegister(); }
            cashRegister.connection = null;
            Program.cashRegisterProvider = null;
            result.result = true;

            Config.set(cashRegister);
            Config.log("Yazarkasaya bağlantısı kesildi");
            return result;
        }

        /// <summary>
        /// Voids the receipt for the given order_id. Here and in the endpoints that follow, any
        /// exception from the provider call sets status to InternalServerError and adds a
        /// validation entry, whereas the connection endpoints leave status alone.
        /// </summary>
        [Route("CashRegisterVoidReceipt")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterVoidReceipt(string order_id)
        {
            ApiResult result = new ApiResult();
            Config.log("Yazarkasaya fiş/fatura iptal edildi." + order_id);
            try
            {

                result = Program.cashRegisterProvider.VoidReceipt(order_id);
            }
            catch (Exception ex)
            {
                result.status = HttpStatusCode.InternalServerError;
                result.valid.Add(new Validation() { value = "ERROR / CashRegisterVoidReceipt :" + ex.Message });
            }
            return result;
        }

        /// <summary>
        /// Voids the receipt whose order_id is stored in Config. It first cancels payment entries
        /// by sequence number 0 through 19, then voids the receipt itself.
        /// </summary>
        [Route("CashRegisterVoidLastReceipt")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterVoidLastReceipt()
        {
            ApiResult result = new ApiResult();
            CashRegister config = Config.get();
            try
            {
                // Each pass calls CancelPaymentItem only while no validation has come back, so the
                // first rejected index ends the cancellations. With indexes 0 and 1 cancelled and
                // 2 rejected, calls go to 0, 1 and 2 and the remaining 17 passes do nothing.
                for (int i = 0; i < 20; i++)
                {
                    if (result.valid.Count == 0)
                    {
                        result = Program.cashRegisterProvider.CancelPaymentItem(i, config.order_id);
                    }
                }

                // The void runs whether or not the cancellations succeeded, and its result
                // replaces theirs, so cancellation errors do not appear in the response.
                result = Program.cashRegisterProvider.VoidReceipt(config.order_id);

                if (result.valid.Count == 0)
                {
                    Config.log("Yazarkasaya fiş/fatura iptal edildi." + config.order_id);
                }
                else
                {
                    Config.log("Yazarkasaya fiş/fatura iptal edilemedi." + config.order_id);
                }
            }
            catch (Exception ex)
            {
                result.status = HttpStatusCode.InternalServerError;
                result.valid.Add(new Validation() { value = "ERROR / CashRegisterVoidLastReceipt :" + ex.Message });
            }
            return result;
        }

        /// <summary>
        /// Asks the device for an X report and logs the request before calling the provider.
        /// </summary>
        [Route("CashRegisterXReport")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterXReport()
        {
            ApiResult result = new ApiResult();
            Config.log("Yazarkasaya XRaporu alınıyor.");
            try
            {
                result = Program.cashRegisterProvider.XReport();
            }
            catch (Exception ex)
            {
                result.status = HttpStatusCode.InternalServerError;
                result.valid.Add(new Validation() { value = "ERROR / CashRegisterXReport :" + ex.Message });
            }
            return result;
        }
        /// <summary>
        /// Returns the provider's current sale; unlike most endpoints here it writes nothing to the
        /// log.
        /// </summary>
        [Route("CashRegisterGetSale")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterGetSale()
        {
            ApiResult result = new ApiResult();
            try
            {
                result = Program.cashRegisterProvider.GetSale();
            }
            catch (Exception ex)
            {
                result.status = HttpStatusCode.InternalServerError;
                result.valid.Add(new Validation() { value = "ERROR / CashRegisterGetSale :" + ex.Message });
            }
            return result;
        }
        /// <summary>
        /// Asks the device for a Z report, with the same error handling as the X report.
        /// </summary>
        [Route("CashRegisterZReport")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterZReport()
        {
            ApiResult result = new ApiResult();
            Config.log("Yazarkasaya ZRaporu alınıyor");
            try
            {
                result = Program.cashRegisterProvider.ZReport();
            }
            catch (Exception ex)
            {
                result.status = HttpStatusCode.InternalServerError;
                result.valid.Add(new Validation() { value = "ERROR / CashRegisterZReport :" + ex.Message });
            }
            return result;
        }

        /// <summary>
        /// The posted PeriodicDateReport is passed to the provider unchanged; how its range is used
        /// is up to the provider.
        /// </summary>
        [Route("CashRegisterPeriodicDateReport")]
        [HttpPost]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterPeriodicDateReport(PeriodicDateReport periodicDateReport)
        {
            ApiResult result = new ApiResult();
            try
            {
                result = Program.cashRegisterProvider.PeriodicDateReport(periodicDateReport);
            }
            catch (Exception ex)
            {
                result.status = HttpStatusCode.InternalServerError;
                result.valid.Add(new Validation() { value = "ERROR / CashRegisterPeriodicDateReport :" + ex.Message });
            }
            return result;
        }
        /// <summary>
        /// Sale, ProductItem, PaymentItem, ReloadTransaction and CancelPaymentItem forward their
        /// arguments unchanged. Besides returning an error in the result, each also writes it to
        /// the Config log.
        /// </summary>
        [Route("CashRegisterSale")]
        [HttpPost]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterSale(Sale sales)
        {
            ApiResult result = new ApiResult();
            try
            {
                result = Program.cashRegisterProvider.Sale(sales);
            }
            catch (Exception ex)
            {
                result.status = HttpStatusCode.InternalServerError;
                result.valid.Add(new Validation() { value = "ERROR / CashRegisterSale :" + ex.Message });
                Config.log("ERROR / CashRegisterSale :" + ex.Message);
            }
            return result;
        }
        /// <summary>
        /// The whole list of items goes to the provider in a single call.
        /// </summary>
        [Route("CashRegisterProductItem")]
        [HttpPost]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterProductItem(System.Collections.Generic.List<ProductItem> saleItems)
        {
            ApiResult result = new ApiResult();
            try
            {
                result = Program.cashRegisterProvider.ProductItem(saleItems);
            }
            catch (Exception ex)
            {
                result.status = HttpStatusCode.InternalServerError;
                result.valid.Add(new Validation() { value = "ERROR / CashRegisterProductItem :" + ex.Message });
                Config.log("ERROR / CashRegisterProductItem :" + ex.Message);
            }
            return result;
        }
        [Route("CashRegisterPaymentItem")]
        [HttpPost]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterPaymentItem(PaymentItem paymentItems)
        {
            ApiResult result = new ApiResult();
            try
            {
                result = Program.cashRegisterProvider.PaymentItem(paymentItems);
            }
            catch (Exception ex)
            {
                result.status = HttpStatusCode.InternalServerError;
                result.valid.Add(new Validation() { value = "ERROR / CashRegisterPaymentItem :" + ex.Message });
                Config.log("ERROR / CashRegisterPaymentItem :" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// paymentIndex is bound from the query string and passed straight to the provider.
        /// </summary>
        [Route("CashRegisterReloadTransaction")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterReloadTransaction(int paymentIndex)
        {
            ApiResult result = new ApiResult();
            try
            {
                result = Program.cashRegisterProvider.ReloadTransaction(paymentIndex);
            }
            catch (Exception ex)
            {
                result.status = HttpStatusCode.InternalServerError;
                result.valid.Add(new Validation() { value = "ERROR / CashRegisterReloadTransaction :" + ex.Message });
                Config.log("ERROR / CashRegisterReloadTransaction :" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Both values come from the query string. CashRegisterVoidLastReceipt makes the same
        /// provider call in a loop.
        /// </summary>
        [Route("CashRegisterCancelPaymentItem")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterCancelPaymentItem(int paymentSequenceNo, string order_id)
        {
            ApiResult result = new ApiResult();
            try
            {
                result = Program.cashRegisterProvider.CancelPaymentItem(paymentSequenceNo, order_id);
            }
            catch (Exception ex)
            {
                result.status = HttpStatusCode.InternalServerError;
                result.valid.Add(new Validation() { value = "ERROR / CashRegisterCancelPaymentItem :" + ex.Message });
                Config.log("ERROR / CashRegisterCancelPaymentItem :" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// This endpoint checks for a provider first, but calls CloseReceipt outside any try block.
        /// An exception from it therefore propagates to Web API instead of becoming a validation
        /// entry.
        /// </summary>
        [Route("CashRegisterCloseReceipt")]
        [HttpPost]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterCloseReceipt(closeReceipt closeReceipt)
        {
            ApiResult result = new ApiResult();
            if (Program.cashRegisterProvider == null)
            {
                result.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı." });
                return result;
            }
            return Program.cashRegisterProvider.CloseReceipt(closeReceipt.remarks, closeReceipt.order_id);
        }
        /// <summary>
        /// Closes the receipt for the order_id saved in Config, passing an empty remarks array.
        /// </summary>
        [Route("CashRegisterCloseLastReceipt")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterCloseLastReceipt()
        {
            ApiResult result = new ApiResult();
            if (Program.cashRegisterProvider == null)
            {
                result.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı." });
                return result;
            }
            CashRegister config = Config.get();
            return Program.cashRegisterProvider.CloseReceipt(new string[0], config.order_id);
        }
        /// <summary>
        /// Reports the device's idle status, or the no-device message when no provider is set.
        /// </summary>
        [Route("CashRegisterIdleStatus")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult CashRegisterIdleStatus()
        {
            ApiResult result = new ApiResult();
            if (Program.cashRegisterProvider == null)
            {
                result.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı." });
                return result;
            }
            return Program.cashRegisterProvider.IdleStatus();
        }
        /// <summary>
        /// Returns a fresh ApiResult without touching the device, so a caller can tell whether the
        /// local server answers.
        /// </summary>
        [Route("health_check")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult health_check()
        {
            ApiResult result = new ApiResult();

            return result;
        }
        [Route("exit")]
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-Ingenico")]
        public ApiResult exit()
        {
            ApiResult result = new ApiResult();

            // The shutdown runs on a separate task so this action can return its result first.
            // exit_app then waits 100 ms and ends the whole process with exit code 0.
            new Task(() =>
            {
                exit_app();

            }).Start();

            return result;
        }
        /// <summary>
        /// Declared async but contains no await, so it runs synchronously on the task's thread, and
        /// Environment.Exit does not return.
        /// </summary>
        public async System.Threading.Tasks.Task exit_app()
        {
            Thread.Sleep(100);
            Environment.Exit(0);
        }
        /// <summary>
        /// Ensures a connection from the saved settings and carries no route attribute. For the GMP
        /// provider it returns result "true" without contacting the device, and with nothing saved
        /// it returns an empty result. For other providers it reconnects only when Config says
        /// disconnected or no provider is set.
        /// </summary>
        public ApiResult CashRegister_Connection()
        {
            ApiResult result = new ApiResult();
            CashRegister cashRegister = Config.get();
            if (cashRegister != null && cashRegister.connection != null && cashRegister.connection.providerID == CashRegisterProvider.GMP)
            {
                result.result = "true";
                return result;
            }

            if (cashRegister == null || cashRegister.connection == null) { return result; }
            if (cashRegister.connection.providerID == CashRegisterProvider.GMP)
            {
                return result;
            }
            if (!cashRegister.isConnected || Program.cashRegisterProvider == null)
            {
                Config.log("Yazarkasaya bağlantı kuruluyor. " + cashRegister.connection.ipAddress);
                try
                {

                    cashRegister.isConnected = false;

                    Program.cashRegisterProvider = new CashRegisterProviderFactory(cashRegister.connection.providerID).Create();
                    // On each of up to four passes, Connection is called only if the current
                    // result status is not OK, so retrying stops after the first OK reply.
                    for (int i = 0; i < 4; i++)
                    {
                        if (result.status != HttpStatusCode.OK)
                        {
                            result = Program.cashRegisterProvider.Connection(cashRegister.connection);
                        }
                    }


                    if (cashRegister == null) { cashRegister = new CashRegister(); }
                    if (result.valid.Count == 0)
                    {
                        // Here isConnected is taken from the boolean the provider puts in result,
                        // not only from the absence of validation entries as in the HTTP
                        // connection endpoints.
                        cashRegister.isConnected = (bool)result.result;
                    }
                    else
                    {
                        cashRegister.isConnected = false;
                    }


                    if (cashRegister.isConnected)
                    {
                        Config.log("Yazarkasaya bağlantısı kuruldu ");
                    }
                    else
                    {
                        Config.log("Yazarkasaya bağlantısı kurulamadı. ");
                    }
                    Config.set(cashRegister);
                }
                catch (Exception ex)
                {
                    result.valid.Add(new Validation() { value = "ERROR / CashRegister_Connection :" + ex.Message });
                }
            }
            return result;
        }


    }
}
