/*
 * Exposes a local HTTP API under api/Service that passes receipt, payment, report and connection
 * requests to the one cash register provider held in the static Program.cashRegisterProvider. Each
 * action returns an ApiResult whose valid list carries error messages, and an empty list is how
 * both callers and this code tell that a call succeeded. The connection actions build a provider
 * through CashRegisterProviderFactory from posted or saved settings, replace the shared provider
 * and save the outcome with Config.set. Every later action then uses whichever provider the most
 * recent connect call installed. Exceptions thrown by the provider are caught and turned into a
 * validation message, and most actions also set status to InternalServerError.
 */
using CashRegisterInterface;
using CashRegisterInterface.Entities;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Conf;
using CashRegisterInterface.Types;
using System;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net;

namespace ObdeNex.CashRegister.PrinoNo
{
    /// <summary>
    /// Every action below carries EnableCors with origins, headers and methods set to "*", so a
    /// page from any origin may call these routes, and the header named in exposedHeaders is made
    /// readable to browser scripts.
    /// </summary>
    [RoutePrefix("api/Service")]
    public class ApiServiceController : ApiController
    {
       
        #region Fiş Başlığı
        
        /// <summary>
        /// Bağlı Cihaza Fiş Başlığı bilgileri gönderilir.
        /// </summary>
       
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterHeader")]
        [HttpPost]
        public ApiResult CashRegisterHeader(header header)
        {
            // Starts empty so that the no-device branch and the catch have a result to add their
            // message to.
            ApiResult result = new ApiResult();

            Config.log("Yazarkasaya fiş/fatura başlatılıyor. " + header.order_id);
            if (Program.cashRegisterProvider != null)
            {
                try
                {
                    // The header reply is kept only when it holds errors.
                    result = Program.cashRegisterProvider.Header(header);

                    if (result.valid.Count == 0)
                    {
                        // On success the header reply is replaced by the sale_info result, so the
                        // caller receives that result instead.
                        result = Program.cashRegisterProvider.sale_info();  
                    }
                   
                }
                catch (Exception err)
                {
                    // If sale_info throws, result still holds the header reply, and the message is
                    // appended to it.
                    result.valid.Add(new Validation { value = "ERROR / CashRegisterHeader :" + err.Message });
                }
            }
            else
            {
                // Reached before any connect call has installed a provider, or after
                // CashRegisterDisConnection has set it to null.
                result.valid.Add(new Validation { value = "Bağlı cihaz bulunamadı." });
            }

            return result;
        }

        #endregion


        #region Bağlantı İşlemleri

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterConnection")]
        [HttpPost]
        public ApiResult CashRegisterConnection(CashRegisterInterface.Entities.Parameters.Connection connection)
        {
            ApiResult result = new ApiResult();
            // The saved settings are the fallback, and a fresh CashRegister object is used when
            // nothing is saved.
            var cashRegisterConfig = Config.get();

            if (cashRegisterConfig == null)
            {
                cashRegisterConfig = new CashRegisterInterface.Conf.CashRegister();
            }
            // A posted connection replaces the saved one only when both the body and its ipAddress
            // are present.
            if (connection != null && connection.ipAddress != null) { cashRegisterConfig.connection = connection; }
            if (cashRegisterConfig.connection == null)
            {
                // With neither a posted nor a saved connection there is nothing to dial, so the
                // method returns before touching the shared provider.
                result.valid.Add(new Validation { value = "Bağlı cihaz bulunamadı." });
                return result;
            }

            Config.log("Yazarkasaya bağlantı kuruluyor. " + cashRegisterConfig.connection.ipAddress);

            try
            {
                // Cleared first so that a failed attempt is saved as disconnected.
                cashRegisterConfig.isConnected = false;

                // The shared provider is replaced before the connection is tried, so even when
                // Connection fails, later actions use this new provider and not the previous one.
                Program.cashRegisterProvider = new CashRegisterProviderFactory(cashRegisterConfig.connection.providerID).Create();

                result = Program.cashRegisterProvider.Connection(cashRegisterConfig.connection);

                if (cashRegisterConfig == null)
                {
                    cashRegisterConfig = new CashRegisterInterface.Conf.CashRegister();
                }

                // Success is judged only by an empty validation list; a reply with one message,
                // for example, leaves isConnected false.
                if (result.valid.Count == 0)
                {
                    cashRegisterConfig.isConnected = true;
                }
                else
                {
                    cashRegisterConfig.isConnected = false;
                }

                if (cashRegisterConfig.isConnected == true) Config.log("Yazarkasaya bağlantısı kuruldu ");
                else Config.log("Yazarkasaya bağlantısı kurulamadı. ");



                // Saves the posted connection as well, and CashRegisterReConnection and
                // CashRegisterCloseLastReceipt later read it from here. If any earlier step
                // throws, this call is skipped.
                Config.set(cashRegisterConfig);

            }
            catch (Exception err)
            {
                result.valid.Add(new Validation { value = "ERROR / CashRegisterConnection :" + err.Message });
            }

            return result;
        }

        #endregion

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterReConnection")]
        [HttpGet]
        public ApiResult CashRegisterReConnection()
        {
            ApiResult result = new ApiResult();
            var cashRegisterConfig = Config.get();

            // Takes no input and only redials the connection saved by an earlier connect. With no
            // saved config or connection it reports that no device was found.
            if (cashRegisterConfig != null && cashRegisterConfig.connection != null)
            {
                Config.log("Yazarkasaya bağlantı kuruluyor. IP:" + cashRegisterConfig.connection.ipAddress);

                try
                {
                    cashRegisterConfig.isConnected = false;

                    // Uses the same replace-then-connect order as CashRegisterConnection, with the
                    // provider kind taken from the saved providerID.
                    Program.cashRegisterProvider = new CashRegisterProviderFactory(cashRegisterConfig.connection.providerID).Create();

                    result = Program.cashRegisterProvider.Connection(cashRegisterConfig.connection);

                    if (cashRegisterConfig == null)
                    {
                        cashRegisterConfig = new CashRegisterInterface.Conf.CashRegister();
                    }


                    if (result.valid.Count == 0)
                    {
                        cashRegisterConfig.isConnected = true;
                    }
                    else
                    {
                        cashRegisterConfig.isConnected = false;
                    }

                    if (cashRegisterConfig.isConnected == true) Config.log("Yazarkasaya bağlantısı kuruldu ");
                    else Config.log("Yazarkasaya bağlantısı kurulamadı. ");



                    // Saves the new isConnected flag back with the same connection.
                    Config.set(cashRegisterConfig);

                }
                catch (Exception err)
                {
                    result.valid.Add(new Validation { value = "ERROR / CashRegisterReConnection :" + err.Message });
                }
            }
            else
            {
                result.valid.Add(new Validation { value = "Bağlı cihaz bulunamadı." });
            }

            return result;
        }

        /// <summary>
        /// Aktif Bağlı Yazarkasanın parametreleri güncellenir.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterUpdateParameter")]
        [HttpGet]
        public ApiResult CashRegisterUpdateParameter()
        {

            ApiResult result = new ApiResult();

            Config.log("Yazarkasaya parametreleri güncelleniyor. ");

            if (Program.cashRegisterProvider != null)
            {
                try 
                {

                    // On success the provider's own ApiResult is returned unchanged.
                    result = Program.cashRegisterProvider.SetDefaultConfig();

                }
                catch (Exception err)
                {
                    result.valid.Add(new Validation { value = "ERROR / CashRegisterUpdateParameter :" + err.Message });

                    // The failure is also logged here, unlike the error paths of the connection
                    // actions above.
                    Config.log("Yazarkasaya parametreleri güncellenirken bir hata alındı. " + err.Message);
                }
            }
            else
            {
                // Without a provider no parameters are sent, and this message is returned instead.
                result.valid.Add(new Validation { value = "Bağlı cihaz bulunamadı. Parametreler yüklenemedi." });
            }

            return result;
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterDisConnection")]
        [HttpGet]
        public ApiResult CashRegisterDisConnection()
        {

            ApiResult apiResult = new ApiResult();//Bu API geri gönderilmesi gerekiyor

            CashRegisterInterface.Conf.CashRegister cashRegister = Config.get();

            // Dropping the saved connection makes CashRegisterReConnection report no device until
            // a new CashRegisterConnection posts one.
            if (cashRegister != null) cashRegister.connection = null;

            // After this, the actions that test for a null provider answer with the no-device
            // message.
            Program.cashRegisterProvider = null;

            // Set unconditionally: the reply does not depend on any device call.
            apiResult.result = true;

            Config.set(cashRegister);

            Config.log("Yazarkasaya bağlantısı kesildi");

            return apiResult;
        }

        


        #region Fiş İptal
      
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterVoidReceipt")]
        [HttpGet]
        public ApiResult CashRegisterVoidReceipt(string order_id)
        {
            ApiResult apiResult = new ApiResult();

            // Written before the attempt, so this log line appears even when voiding fails.
            Config.log("Yazarkasaya fiş/fatura iptal edildi." + order_id);

            try
            {
                // No null check is made on the provider. With none installed, the call throws, and
                // the catch returns status InternalServerError with the message.
                apiResult = Program.cashRegisterProvider.VoidReceipt(order_id);
                 
            }
            catch (Exception err)
            {
                apiResult.status = HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation { value = "ERROR / CashRegisterVoidReceipt :" + err.Message });
            }

            return apiResult;
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterVoidLastReceipt")]
        [HttpGet]
        public ApiResult CashRegisterVoidLastReceipt()
        {
            ApiResult apiResult = new ApiResult();

            // The order to void comes from the saved config and not from the request.
            CashRegisterInterface.Conf.CashRegister cashRegister = Config.get();

            try
            {
                // Cancels payment entries at sequence numbers 0 to 19 for that order. Once one
                // call returns a validation message, the remaining passes skip the call; if index
                // 2 fails, for example, indexes 3 to 19 are never sent.
                for (int i = 0; i < 20; i++)
                {
                    if (apiResult.valid.Count == 0)
                    {
                        apiResult = Program.cashRegisterProvider.CancelPaymentItem(i, cashRegister.order_id);
                    }
                }
                // Runs whether or not the cancellations succeeded, and its result replaces theirs,
                // so the caller sees only the outcome of the void.
                apiResult = Program.cashRegisterProvider.VoidReceipt(cashRegister.order_id);

                if (apiResult.valid.Count == 0) {
                    Config.log("Yazarkasaya fiş/fatura iptal edildi." + cashRegister.order_id);
                }
                else
                    Config.log("Yazarkasaya fiş/fatura iptal edilemedi." + cashRegister.order_id);

            }
            catch (Exception err)
            {
                // This catch is also reached when no config is saved, because
                // cashRegister.order_id is then read from null.
                apiResult.status = HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation { value = "ERROR / CashRegisterVoidLastReceipt :" + err.Message });
            }

            return apiResult;
        }

        #endregion



        #region Fiş Raporları
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterXReport")]
        [HttpGet]
        public ApiResult CashRegisterXReport()
        {
            ApiResult apiResult = new ApiResult();

            Config.log("Yazarkasaya XRaporu alınıyor.");

            try
            {
                // Reads the X report; unlike the Z report below, it takes no parameters and only
                // the start is logged.
                apiResult = Program.cashRegisterProvider.XReport();
            }
            catch (Exception err)
            {
                apiResult.status = HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation { value = "ERROR / CashRegisterXReport :" + err.Message });
            }

            return apiResult;
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterGetSale")]
        [HttpGet]
        public ApiResult CashRegisterGetSale()
        {
            ApiResult apiResult = new ApiResult();

            try
            {
                // Nothing is logged for this read, whether it succeeds or fails.
                apiResult = Program.cashRegisterProvider.GetSale();
               
            }
            catch (Exception err)
            {
                apiResult.status = HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation { value = "ERROR / CashRegisterGetSale :" + err.Message });
            }

            return apiResult;
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterZReport")]
        [HttpGet]
        public ApiResult CashRegisterZReport()
        {
            ApiResult apiResult = new ApiResult();

            Config.log("Yazarkasaya ZRaporu alınıyor");

            try
            {
                // The catch covers a missing provider as well as device errors.
                apiResult = Program.cashRegisterProvider.ZReport();
            }
            catch (Exception err)
            {
                apiResult.status = HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation { value = "ERROR / CashRegisterZReport :" + err.Message });
            }

            return apiResult;
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterPeriodicDateReport")]
        [HttpPost]
        public ApiResult CashRegisterPeriodicDateReport(CashRegisterInterface.Entities.Parameters.PeriodicDateReport periodicDateReport)
        {
            ApiResult apiResult = new ApiResult();

            try
            {
                // The posted date range is passed on as received, without any checks here.
                apiResult = Program.cashRegisterProvider.PeriodicDateReport(periodicDateReport);
            }
            catch (Exception err)
            {
                apiResult.status = HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation { value = "ERROR / CashRegisterPeriodicDateReport :" + err.Message });
            }

            return apiResult;
        }

        #endregion 

        #region Sale & Item & Payment & Receipt
        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterSale")]
        [HttpPost]
        public ApiResult CashRegisterSale(CashRegisterInterface.Entities.Parameters.Sale sales)
        {
            ApiResult apiResult = new ApiResult();

            try
            {
                // The sale, item, payment and transaction actions also write their errors to the
                // log, unlike the report actions above.
                apiResult = Program.cashRegisterProvider.Sale(sales);
                
            }
            catch (Exception err)
            {
                apiResult.status = HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation { value = "ERROR / CashRegisterSale :" + err.Message });
                Config.log("ERROR / CashRegisterSale :" + err.Message);
            }

            return apiResult;
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterProductItem")]
        [HttpPost]
        public ApiResult CashRegisterProductItem(List<ProductItem> saleItems)
        {
            ApiResult apiResult = new ApiResult();

            try
            {
                // The whole posted list goes to the device in one provider call.
                apiResult = Program.cashRegisterProvider.ProductItem(saleItems);
               
            }
            catch (Exception err)
            {
                apiResult.status = HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation { value = "ERROR / CashRegisterProductItem :" + err.Message });
                Config.log("ERROR / CashRegisterProductItem :" + err.Message);
            }

            return apiResult;
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterPaymentItem")]
        [HttpPost]
        public ApiResult CashRegisterPaymentItem(PaymentItem paymentItems)
        {
            ApiResult apiResult = new ApiResult();

            try
            {
                apiResult = Program.cashRegisterProvider.PaymentItem(paymentItems);
                
            }
            catch (Exception err)
            {
                apiResult.status = HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation { value = "ERROR / CashRegisterPaymentItem :" + err.Message });
                Config.log("ERROR / CashRegisterPaymentItem :" + err.Message);
            }

            return apiResult;
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterReloadTransaction")]
        [HttpGet]
        public ApiResult CashRegisterReloadTransaction(int paymentIndex)
        {
            ApiResult apiResult = new ApiResult();

            try
            {
                // paymentIndex is bound from the query string, and a missing value fails binding
                // before this method runs.
                apiResult = Program.cashRegisterProvider.ReloadTransaction(paymentIndex);
               
            }
            catch (Exception err)
            {
                apiResult.status = HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation { value = "ERROR / CashRegisterReloadTransaction :" + err.Message });
                Config.log("ERROR / CashRegisterReloadTransaction :" + err.Message);
            }

            return apiResult;
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterCancelPaymentItem")]
        [HttpGet]
        public ApiResult CashRegisterCancelPaymentItem(int paymentSequenceNo, string order_id)
        {
            ApiResult apiResult = new ApiResult();

            try
            {
                // The same provider call that CashRegisterVoidLastReceipt loops over, made here
                // for a single sequence number.
                apiResult = Program.cashRegisterProvider.CancelPaymentItem(paymentSequenceNo, order_id);
              
            }
            catch (Exception err)
            {
                apiResult.status = HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation { value = "ERROR / CashRegisterCancelPaymentItem :" + err.Message });
                Config.log("ERROR / CashRegisterCancelPaymentItem :" + err.Message);
            }

            return apiResult;
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterCloseReceipt")]
        [HttpPost]
        public ApiResult CashRegisterCloseReceipt(closeReceipt closeReceipt)
        {
            ApiResult apiResult = new ApiResult();

            // This and the next two actions check for a missing provider up front and return the
            // message without going through a catch.
            if (Program.cashRegisterProvider == null)
            {
                apiResult.valid.Add(new Validation { value = "Bağlı cihaz bulunamadı." });
                return apiResult;
            }
            // A missing body passes null for both remarks and order_id. Exceptions from
            // CloseReceipt are not caught in this method.
            return Program.cashRegisterProvider.CloseReceipt(closeReceipt?.remarks, closeReceipt?.order_id);
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterCloseLastReceipt")]
        [HttpGet]
        public ApiResult CashRegisterCloseLastReceipt()
        {
            ApiResult apiResult = new ApiResult();

            // Read before the provider check; only its order_id is used.
            CashRegisterInterface.Conf.CashRegister cashRegister = Config.get();

            if (Program.cashRegisterProvider == null)
            {
                apiResult.valid.Add(new Validation { value = "Bağlı cihaz bulunamadı." });
                return apiResult;
            }
            // Closes the receipt with no remark lines.
            string[] remarks = new string[0];
            // order_id is null when no config is saved.
            return Program.cashRegisterProvider.CloseReceipt(remarks, cashRegister?.order_id);
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("CashRegisterIdleStatus")]
        [HttpGet]
        public ApiResult CashRegisterIdleStatus()
        {
            ApiResult apiResult = new ApiResult();

            if (Program.cashRegisterProvider == null)
            {
                apiResult.valid.Add(new Validation { value = "Bağlı cihaz bulunamadı." });
                return apiResult;
            }
            // The provider's reply is returned as it is, and exceptions are not caught here.
            return Program.cashRegisterProvider.IdleStatus();
        }
        #endregion 

        #region Connection & Default Config

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("health_check")]
        [HttpGet]
        public ApiResult health_check()
        {
            // Does not contact the device, so it only shows that the HTTP host is answering.
            return new ApiResult { };
        }

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "ObdeNex-CashRegister-PrinoNo")]
        [Route("exit")]
        [HttpGet]
        public ApiResult exit()
        {
            ApiResult result = new ApiResult();

            // The exit runs on a separate task so that this method can return its result before
            // the process ends.
            new Task(() => { exit_app(); }).Start();

            return result;
        }

        public async Task exit_app()
        {
            // The short pause gives the response time to be sent before Environment.Exit(0) ends
            // the whole process.
            System.Threading.Thread.Sleep(100);
            Environment.Exit(0);
        }



        #endregion


        #region Bağlantı
        /// <summary>
        /// Redials the saved connection only when needed. It returns result "true" for PrinoNo, an
        /// empty result when nothing is saved or already connected, and the device reply otherwise.
        /// </summary>
        public ApiResult CashRegister_Connection()
        {
            ApiResult apiResult = new ApiResult();
            CashRegisterInterface.Conf.CashRegister cashRegister = Config.get();

            // For a saved PrinoNo connection it reports success at once, without checking or
            // dialing the device.
            if (cashRegister?.connection?.providerID == CashRegisterProvider.PrinoNo)
            {
                apiResult.result = "true";
                return apiResult;
            }

            // With no saved connection there is nothing to dial, and the empty result is returned.
            if (cashRegister?.connection == null || cashRegister.connection.providerID == CashRegisterProvider.PrinoNo)
            {
                return apiResult;
            }

            // Redials only when the saved state says disconnected or no provider is installed.
            // Otherwise the empty result is returned unchanged.
            if (cashRegister.isConnected == false || Program.cashRegisterProvider == null)
            {
                Config.log("Yazarkasaya bağlantı kuruluyor. " + cashRegister.connection.ipAddress);

                try
                {
                    // Cleared first so that a failed attempt is saved as disconnected.
                    cashRegister.isConnected = false;

                    // The shared provider is replaced before dialing, as in
                    // CashRegisterConnection.
                    Program.cashRegisterProvider = new CashRegisterProviderFactory(cashRegister.connection.providerID).Create();

                    //Bağlantı kurualmadığında 4 kere deneyecek şekilde düzenlendi.
                    for (int i = 0; i < 4; i++)
                    {
                        // Allows up to four tries: Connection is called on each pass whose latest
                        // status is not OK, and the passes after an OK reply skip it.
                        if (apiResult.status != HttpStatusCode.OK)
                        {
                            apiResult = Program.cashRegisterProvider.Connection(cashRegister.connection);
                        }
                    }

                    if (cashRegister == null)
                    {
                        cashRegister = new CashRegisterInterface.Conf.CashRegister();
                    }


                    if (apiResult.valid.Count == 0)
                    {
                        // The cast needs result to hold a bool. A null or non-bool value throws,
                        // so the catch records the error and Config.set is skipped.
                        cashRegister.isConnected = (bool)apiResult.result;
                    }
                    else
                    {
                        cashRegister.isConnected = false;
                    }

                    if (cashRegister.isConnected == true) Config.log("Yazarkasaya bağlantısı kuruldu ");
                    else Config.log("Yazarkasaya bağlantısı kurulamadı. ");



                    // Saves the connected flag so the next call can skip redialing while a
                    // provider is installed.
                    Config.set(cashRegister);

                }
                catch (Exception err)
                {
                    // isConnected may already be false in memory here, but it is not saved.
                    apiResult.valid.Add(new Validation { value = "ERROR / CashRegister_Connection :" + err.Message });
                }
            }


            return apiResult;
        }


      

        #endregion 

    }
}
