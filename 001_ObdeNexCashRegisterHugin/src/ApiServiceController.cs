/*
 * Exposes the cash register as a local HTTP API in which every action returns an ApiResult whose
 * valid list carries error messages, so an empty list counts as success throughout. The connect
 * actions build a provider through CashRegisterProviderFactory from the saved configuration, store
 * it in the shared Program.cashRegisterProvider, connect it, and write the outcome back through
 * Config.set as isConnected. Receipt actions such as Header, ProductItem, PaymentItem,
 * CloseReceipt and VoidReceipt each make one call on that shared provider, so any state between
 * requests lives in the provider and in the saved order_id that the "last receipt" actions read.
 * Most device actions turn exceptions into a validation entry rather than an HTTP error.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Cors;
using CashRegisterInterface;
using CashRegisterInterface.Conf;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Types;

namespace ObdeNex.CashRegister.Hugin
{
    using CashRegister = CashRegisterInterface.Conf.CashRegister;

    /// <summary>
    /// Every Route below sits under this prefix, so CashRegisterSale is served at
    /// api/Service/CashRegisterSale; these attribute routes only work because Startup calls
    /// MapHttpAttributeRoutes.
    /// </summary>
    [RoutePrefix("api/Service")]
    public class ApiServiceController : ApiController
    {
        /// <summary>
        /// Allows cross-origin calls from any origin with any header and method, and exposedHeaders
        /// names a response header that browser scripts may read; the same attribute is repeated on
        /// each action.
        /// </summary>
        [EnableCors(
           origins: "*",
           headers: "*",
           methods: "*",
           exposedHeaders: "ObdeNex-CashRegister-Hugin"
           )]
        [Route("CashRegisterHeader")]
        [HttpPost]
        public ApiResult CashRegisterHeader(header header)
        {

            // Starts empty so that a missing provider or an exception still yields a result with
            // the message in valid.
            ApiResult apiResult = new ApiResult();
            Config.log("Yazarkasaya fiş/fatura başlatılıyor. " + header.order_id);

            if (Program.cashRegisterProvider != null)
            {
                try
                {
                    // Header's result is returned as is when it reports any validation; only a
                    // clean header is replaced by sale_info's result, so a successful call answers
                    // with sale information rather than the header outcome.
                    apiResult = Program.cashRegisterProvider.Header(header);

                    if (apiResult.valid.Count == 0)
                    {
                        apiResult = Program.cashRegisterProvider.sale_info();
                    }

                }
                catch (System.Exception e)
                {
                    // If Header threw, this entry lands on the empty starting result; if sale_info
                    // threw, it is appended to Header's result instead.
                    apiResult.valid.Add(new Validation() { value = e.Message });
                    Config.log("Yazarkasaya fiş/fatura başlatılırken bir hata alındı. " + e.Message);
                }

            }
            else
            {
                apiResult.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı." });
            }

            return apiResult;
        }
        [EnableCors(
          origins: "*",
          headers: "*",
          methods: "*",
          exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
          )]
        [Route("CashRegisterConnection")]
        [HttpPost]
        public ApiResult CashRegisterConnection()
        {

            ApiResult apiResult = new ApiResult();
            CashRegister cashRegister = Config.get();

            // With nothing saved, a default CashRegister is used; if its connection is null, the
            // providerID access below throws and the catch reports it.
            if(cashRegister == null)
            {
                cashRegister = new CashRegister();
            }
            Config.log("Yazarkasaya bağlantı kuruluyor. "+ cashRegister.connection?.ipAddress);

            try
            {
                // Reset before connecting so that, when the attempt finishes without an exception,
                // the saved flag reflects only this attempt.
                cashRegister.isConnected = false;
                // The shared provider is replaced before Connection runs, so after a failed
                // connect the program holds the new unconnected provider, not the previous one;
                // only a throwing factory leaves the old provider in place.
                Program.cashRegisterProvider = new CashRegisterProviderFactory(cashRegister.connection.providerID).Create();
                apiResult = Program.cashRegisterProvider.Connection(cashRegister.connection);


                if (cashRegister == null)
                {
                    cashRegister = new CashRegister();
                }
               
                if (apiResult.valid.Count == 0)
                {
                    // Connection is expected to put a bool in result on success; any other type
                    // throws InvalidCastException, which the catch reports.
                    cashRegister.isConnected = (bool)apiResult.result;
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
                // Persists the flag, and a default CashRegister when none was saved; this is
                // skipped when an exception occurs above.
                Config.set(cashRegister);

            }
            catch (System.Exception e)
            {
                Config.log("Yazarkasaya bağlantısında hata. " +e.Message);
                apiResult.valid.Add(new Validation() { value = e.Message });
            }
            return apiResult;
        }
        [EnableCors(
          origins: "*",
          headers: "*",
          methods: "*",
          exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
          )]
        [Route("CashRegisterReConnection")]
        [HttpGet]
        public ApiResult CashRegisterReConnection()
        {

            ApiResult apiResult = new ApiResult();
            CashRegister cashRegister = Config.get();

            // Unlike CashRegisterConnection, nothing happens without a saved configuration: the
            // caller gets an empty ApiResult with no validation entries.
            if (cashRegister != null)
            {

                Config.log("Yazarkasaya bağlantı kuruluyor. IP:"+ cashRegister.connection?.ipAddress);
                try
                {
                    cashRegister.isConnected = false;
                    // Same steps as CashRegisterConnection: replace the shared provider, connect,
                    // take the bool result as isConnected, log and save.
                    Program.cashRegisterProvider = new CashRegisterProviderFactory(cashRegister.connection.providerID).Create();
                    apiResult = Program.cashRegisterProvider.Connection(cashRegister.connection);


                    if (cashRegister == null)
                    {
                        cashRegister = new CashRegister();
                    }
                    if (apiResult.valid.Count == 0)
                    {
                        cashRegister.isConnected = (bool)apiResult.result;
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
                catch (System.Exception e)
                {
                    Config.log("Yazarkasaya bağlantısında hata. " + e.Message);
                    apiResult.valid.Add(new Validation() { value = e.Message });
                }
            }
            return apiResult;
        }
        
       
        [EnableCors(
          origins: "*",
          headers: "*",
          methods: "*",
          exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
          )]
        [Route("CashRegisterUpdateParameter")]
        [HttpGet]
        public ApiResult CashRegisterUpdateParameter()
        {

            ApiResult apiResult = new ApiResult();
            Config.log("Yazarkasaya parametreleri güncelleniyor. ");
            if (Program.cashRegisterProvider != null)
            {
                try
                {
                    // Uses whatever provider is current; nothing here reconnects it first.
                    apiResult = Program.cashRegisterProvider.SetDefaultConfig();
                }
                catch (System.Exception e)
                {
                    apiResult.valid.Add(new Validation() { value = e.Message });
                    Config.log("Yazarkasaya parametreleri güncellenirken bir hata alındı. " + e.Message);
                }

            }
            else
            {
                apiResult.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı. Parametreler yüklenemedi." });
            }

            return apiResult;
        }
        [EnableCors(
        origins: "*",
        headers: "*",
        methods: "*",
        exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
        )]
        [Route("CashRegisterDisConnection")]
        [HttpGet]
        public ApiResult CashRegisterDisConnection()
        {
            ApiResult apiResult = new ApiResult();
            CashRegister cashRegister = Config.get();
            if (cashRegister == null)
            {
                cashRegister = new CashRegister();
            }
            // Clearing connection makes CashRegister_Connection return early, and it makes
            // CashRegisterReConnection throw on connection.providerID, which its catch reports;
            // clearing the provider makes the guarded actions answer "Bağlı cihaz bulunamadı.".
            cashRegister.connection = null;
            Program.cashRegisterProvider = null;
            // Always reports success; nothing is sent to the device.
            apiResult.result = true;
            Config.set(cashRegister);
            Config.log("Yazarkasaya bağlantısı kesildi");
            return apiResult;

        }
        [EnableCors(
         origins: "*",
         headers: "*",
         methods: "*",
         exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
         )]
        [Route("CashRegisterVoidReceipt")]
        [HttpGet]
        public ApiResult CashRegisterVoidReceipt(string order_id)
        {
            Config.log("Yazarkasaya fiş/fatura iptal edildi."+ order_id);
            ApiResult apiResult = new ApiResult();

            try
            {
                // There is no null check on the provider here. When none is set, the call throws
                // NullReferenceException and the catch turns it into status 500 with a generic
                // connection message, without the exception text. The report, sale and period
                // actions below follow the same pattern.
                apiResult = Program.cashRegisterProvider.VoidReceipt(order_id);
            }
            catch (System.Exception e)
            {
                apiResult.status = System.Net.HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation() { value = "Yazarkasa bağlantısını kontrol ediniz" });
            }
            return apiResult;
        }
        [EnableCors(
         origins: "*",
         headers: "*",
         methods: "*",
         exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
         )]
        [Route("CashRegisterVoidLastReceipt")]
        [HttpGet]
        public ApiResult CashRegisterVoidLastReceipt()
        {
            ApiResult apiResult = new ApiResult();
            // The receipt to cancel is the order_id held in the saved configuration, not a request
            // parameter; a null configuration throws and ends in the catch.
            CashRegister cashRegister = Config.get();
            try
            {
                // Cancels payment sequence numbers 0 to 19 in order for that order_id and stops at
                // the first call that returns a validation entry. For example, if 0 and 1 succeed
                // and 2 returns an error, three calls are made and the loop breaks at i = 3.
                for ( int i =0 ; i<20; i++)
                {
                    if (apiResult.valid.Count == 0)
                    {
                        apiResult = Program.cashRegisterProvider.CancelPaymentItem(i, cashRegister.order_id);
                    }
                    else 
                    {
                        break;  
                    }
                }
                // Runs whether or not the cancels failed and overwrites their result, so the
                // caller sees only VoidReceipt's outcome.
                apiResult = Program.cashRegisterProvider.VoidReceipt(cashRegister.order_id);

                if (apiResult.valid.Count == 0)
                {
                    Config.log("Yazarkasaya fiş/fatura iptal edildi." + cashRegister.order_id);
                }
                else
                {
                    Config.log("Yazarkasaya fiş/fatura iptal edilemedi." + cashRegister.order_id);
                }
            }
            catch (System.Exception e)
            {
                apiResult.status = System.Net.HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation() { value = "Yazarkasa bağlantısını kontrol ediniz" });
            }
            return apiResult;
        }
        [EnableCors(
        origins: "*",
        headers: "*",
        methods: "*",
        exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
        )]
        [Route("CashRegisterXReport")]
        [HttpGet]
        public ApiResult CashRegisterXReport()
        {
            Config.log("Yazarkasaya XRaporu alınıyor.");
            ApiResult apiResult = new ApiResult();

            try
            {
                apiResult = Program.cashRegisterProvider.XReport();
            }
            catch (System.Exception e)
            {
                apiResult.status = System.Net.HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation() { value = "Yazarkasa bağlantısını kontrol ediniz" });
            }
            return apiResult;
        }
        [EnableCors(
         origins: "*",
         headers: "*",
         methods: "*",
         exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
         )]
        [Route("CashRegisterGetSale")]
        [HttpGet]
        public ApiResult CashRegisterGetSale()
        {
            
            ApiResult apiResult = new ApiResult();

            try
            {
                apiResult = Program.cashRegisterProvider.GetSale();
            }
            catch (System.Exception e)
            {
                apiResult.status = System.Net.HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation() { value = "Yazarkasa bağlantısını kontrol ediniz" });
            }
            return apiResult;
        }
        [EnableCors(
        origins: "*",
        headers: "*",
        methods: "*",
        exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
        )]
        [Route("CashRegisterZReport")]
        [HttpGet]
        public ApiResult CashRegisterZReport()
        {
            Config.log("Yazarkasaya ZRaporu alınıyor");

            ApiResult apiResult = new ApiResult();

            try
            {
                apiResult = Program.cashRegisterProvider.ZReport();
            }
            catch (System.Exception e)
            {
                apiResult.status = System.Net.HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation() { value = "Yazarkasa bağlantısını kontrol ediniz" });
            }
            return apiResult;
        }
        [EnableCors(
        origins: "*",
        headers: "*",
        methods: "*",
        exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
        )]
        [Route("CashRegisterPeriodicDateReport")]
        [HttpPost]
        public ApiResult CashRegisterPeriodicDateReport(PeriodicDateReport periodicDateReport)
        {

            ApiResult apiResult = new ApiResult();

            try
            {
                apiResult = Program.cashRegisterProvider.PeriodicDateReport(periodicDateReport);
            }
            catch (System.Exception e)
            {
                apiResult.status = System.Net.HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation() { value = "Yazarkasa bağlantısını kontrol ediniz" });
            }
            return apiResult;
        }
        [EnableCors(
        origins: "*",
        headers: "*",
        methods: "*",
        exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
        )]
        [Route("CashRegisterSale")]
        [HttpPost]
        public ApiResult CashRegisterSale(Sale sales)
        {

            ApiResult apiResult = new ApiResult();

            try
            {
                apiResult = Program.cashRegisterProvider.Sale(sales);
            }
            catch (System.Exception e)
            {
                apiResult.status = System.Net.HttpStatusCode.InternalServerError;
                apiResult.valid.Add(new Validation() { value = "Yazarkasa bağlantısını kontrol ediniz" });
                // This catch also logs the exception text, which the reply leaves out.
                Config.log("ERROR / CashRegisterSale :"+e.Message);
            }
            return apiResult;
        }
        [EnableCors(
        origins: "*",
        headers: "*",
        methods: "*",
        exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
        )]
        [Route("CashRegisterProductItem")]
        [HttpPost]
        public ApiResult CashRegisterProductItem(List<ProductItem> saleItems)
        {

            ApiResult apiResult = new ApiResult();
            // Tries a reconnect for a saved non-Hugin connection before sending items. Its
            // returned ApiResult is discarded, so only its effect on Program.cashRegisterProvider
            // and the saved flag carries over.
            CashRegister_Connection();
            try
            {
                apiResult = Program.cashRegisterProvider.ProductItem(saleItems);
            }
            catch (System.Exception e)
            {
                apiResult.status = System.Net.HttpStatusCode.InternalServerError;
                // Unlike the other catches, this one appends the exception message to the generic
                // text.
                apiResult.valid.Add(new Validation() { value = "Yazarkasa bağlantısını kontrol ediniz. "+e.Message });
                Config.log("ERROR / CashRegisterProductItem :" + e.Message);
            }
            return apiResult;
        }
        [EnableCors(
        origins: "*",
        headers: "*",
        methods: "*",
        exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
        )]
        [Route("CashRegisterPaymentItem")]
        [HttpPost]
        public ApiResult CashRegisterPaymentItem(PaymentItem paymentItems)
        {
            ApiResult apiResult = new ApiResult();
            if (Program.cashRegisterProvider == null)
            {
                apiResult.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı." });
                return apiResult;
            }

            // Only a missing provider is checked, and exceptions from the provider are not caught,
            // so they reach Web API's own error handling; CancelPaymentItem, CloseReceipt and
            // IdleStatus below behave the same way.
            return Program.cashRegisterProvider.PaymentItem(paymentItems);
        }
        [EnableCors(
         origins: "*",
         headers: "*",
         methods: "*",
         exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
         )]
        [Route("CashRegisterCancelPaymentItem")]
        [HttpGet]
        public ApiResult CashRegisterCancelPaymentItem(int paymentSequenceNo, string order_id)
        {
            ApiResult apiResult = new ApiResult();
            if (Program.cashRegisterProvider == null)
            {
                apiResult.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı." });
                return apiResult;
            }
            return Program.cashRegisterProvider.CancelPaymentItem(paymentSequenceNo, order_id);
        }
        [EnableCors(
        origins: "*",
        headers: "*",
        methods: "*",
        exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
        )]
        [Route("CashRegisterCloseReceipt")]
        [HttpPost]
        public ApiResult CashRegisterCloseReceipt(closeReceipt closeReceipt)
        {
            ApiResult apiResult = new ApiResult();
            if (Program.cashRegisterProvider == null)
            {
                apiResult.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı." });
                return apiResult;
            }

            // Needs a request body: without one, closeReceipt is null and this access throws
            // outside any catch.
            return Program.cashRegisterProvider.CloseReceipt(closeReceipt.remarks, closeReceipt.order_id);
        }
        [EnableCors(
        origins: "*",
        headers: "*",
        methods: "*",
        exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
        )]
        [Route("CashRegisterCloseLastReceipt")]
        [HttpGet]
        public ApiResult CashRegisterCloseLastReceipt()
        {
            ApiResult apiResult = new ApiResult();
            CashRegister cashRegister = Config.get();
            // The reconnect runs before the guard, so a provider it creates passes the check;
            // cashRegister was read before the reconnect, but only its order_id is used.
            CashRegister_Connection();
            if (cashRegister == null || Program.cashRegisterProvider == null)
            {
                apiResult.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı." });
                return apiResult;
            }
            // Closes the receipt for the saved order_id with no remark lines.
            string[] remarks = new string[0];
            return Program.cashRegisterProvider.CloseReceipt(remarks, cashRegister.order_id);
        }
        [EnableCors(
        origins: "*",
        headers: "*",
        methods: "*",
        exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
        )]
        [Route("CashRegisterIdleStatus")]
        [HttpGet]
        public ApiResult CashRegisterIdleStatus()
        {
            ApiResult apiResult = new ApiResult();
            if (Program.cashRegisterProvider == null)
            {
                apiResult.valid.Add(new Validation() { value = "Bağlı cihaz bulunamadı." });
                return apiResult;
            }

            return Program.cashRegisterProvider.IdleStatus();
        }


        [EnableCors(
       origins: "*",
       headers: "*",
       methods: "*",
       exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
       )]
        [Route("health_check")]
        [HttpGet]
        public ApiResult health_check()
        {
            // Makes no device call and returns an empty ApiResult, so it only shows that the HTTP
            // host answers.
            return new ApiResult();
        }
        [EnableCors(
        origins: "*",
        headers: "*",
        methods: "*",
        exposedHeaders: "ObdeNex-CashRegister-HuginT300_TCIP"
        )]
        [Route("exit")]
        [HttpGet]
        public ApiResult exit()
        {
            ApiResult apiResult = new ApiResult();

            // Runs the shutdown on a separate task so this action can return its reply first.
            var task = new Task(()=> 
            {
                exit_app();
            });
            task.Start();
            return apiResult;
        }

        public async Task exit_app()
        {
            // The 100 ms pause gives the pending response time to be sent before
            // Environment.Exit(0) ends the process; nothing is awaited, so the method runs
            // synchronously on the task's thread.
            Thread.Sleep(100);
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Reconnects the shared provider only for a saved non-Hugin connection that is marked
        /// disconnected or has no provider. A saved Hugin connection returns at once with result
        /// "true" as a string and no device call, and a missing connection returns an empty
        /// ApiResult. Because the Hugin case is taken first, the second check in effect catches
        /// only a null connection.
        /// </summary>
        public ApiResult CashRegister_Connection()
        {

            ApiResult apiResult = new ApiResult();
            CashRegister cashRegister = Config.get();

            if(cashRegister?.connection?.providerID == CashRegisterProvider.Hugin)
            {
                apiResult.result = "true";
                return apiResult;
            }

            if (cashRegister?.connection == null || cashRegister.connection.providerID == CashRegisterProvider.Hugin)
            {
                return apiResult;
            }
            if (cashRegister.isConnected == false || Program.cashRegisterProvider == null)
            {

                Config.log("Yazarkasaya bağlantı kuruluyor. " + cashRegister.connection.ipAddress);
                try
                {
                    cashRegister.isConnected = false;
                    Program.cashRegisterProvider = new CashRegisterProviderFactory(cashRegister.connection.providerID).Create();
                    // Calls Connection while the last result's status is not OK, at most four
                    // times; once a call returns OK, the remaining iterations do nothing. For
                    // example, if the starting status is not OK and tries 1 and 2 fail, an OK on
                    // try 3 stops the calls at three.
                    for ( int i =0 ; i< 4; i++)
                    {
                        if (apiResult.status != System.Net.HttpStatusCode.OK)
                        {
                            apiResult = Program.cashRegisterProvider.Connection(cashRegister.connection);
                        }
                    }
                    
                   

                    if (cashRegister == null)
                    {
                        cashRegister = new CashRegister();
                    }
                    // Only the last attempt decides isConnected; the results of earlier failures
                    // are overwritten.
                    if (apiResult.valid.Count == 0)
                    {
                        cashRegister.isConnected = (bool)apiResult.result;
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
                catch (System.Exception e)
                {
                    Config.log("Yazarkasaya bağlantısında hata. " + e.Message);
                    apiResult.valid.Add(new Validation() { value = e.Message });
                }
            }

            return apiResult;
        }

    }
}
