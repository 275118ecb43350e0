/*
 * Starts the application. It exits if another process with the same name is running, then connects
 * the PrinoNo provider with the saved address, port and terminal ID. It then runs the tray window
 * with an OWIN Web API host on loopback port 9000. The provider kept in the static field is the
 * one every API action and tray item uses until a connect or disconnect action replaces it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Owin.Hosting;
using Owin;
using System.Web.Http;
using System.Web.Http.Dispatcher;

using CashRegisterInterface;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Conf;
using CashRegisterInterface.Types;

namespace ObdeNex.CashRegister.PrinoNo
{
    static class Program
    {
        /// <summary>
        /// Yazarkasa cihaz sınıfı
        /// </summary>
        public static ICashRegisterProvider cashRegisterProvider = null;


        [STAThread]
        static void Main()
        {
            



            // The count includes this process, so more than one means another copy is already
            // running; this copy exits with code 1.
            if (System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                System.Environment.Exit(1);
            }

            CashRegisterInterface.Conf.CashRegister cashRegister = Config.get();

            cashRegisterProvider = new CashRegisterProviderFactory(CashRegisterProvider.PrinoNo).Create();
            // providerID is forced to PrinoNo whatever the saved config holds; only the address
            // fields come from the config.
            ApiResult connectionResult = cashRegisterProvider.Connection(new Connection
            {
                providerID = CashRegisterProvider.PrinoNo,
                ipAddress = cashRegister.connection.ipAddress,
                port = cashRegister.connection.port,
                terminalID = cashRegister.connection.terminalID
            });
            // Any validation message is fatal: it is shown, and the process exits before the API
            // starts.
            if (connectionResult.valid.Count > 0)
            {
                System.Windows.Forms.MessageBox.Show("PrinoNo Yazarkasaya bağlanılamıyor. "+ connectionResult.valid[0].value);
                System.Environment.Exit(1);
                
            }


            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainWindow(WebApp.Start<Startup>(url: "http://127.0.0.1:9000/")));

        }


    }

   
    class Startup
    {
        Type valuesControllerType = typeof(ApiServiceController);

        public void Configuration(IAppBuilder appBuilder)
        {
            var config = new HttpConfiguration();
            config.EnableCors();

            // Attribute routes serve the api/Service actions, and the conventional route below is
            // mapped as well.
            config.MapHttpAttributeRoutes();
            try
            {
                config.Routes.MapHttpRoute(
                      name: "DefaultApi",
                      routeTemplate: "api/{controller}/{id}",
                      defaults: new { id = RouteParameter.Optional});

                appBuilder.UseWebApi(config);
            }
            catch (Exception err)
            {
                // A failure here is only logged, so the host can start without the Web API.
                Config.log("Startup:" + err.Message);
            }
        }

    }

}
