using Microsoft.Owin.Hosting;
using System;
using System.Windows.Forms;
using CashRegisterInterface.Conf;
using CashRegisterInterface;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Types;

namespace ObdeNex.CashRegister.Hugin
{
    using CashRegister = CashRegisterInterface.Conf.CashRegister;

    static class Program
    {

        /// <summary>
        /// Shared by the API controller and the window; the controller's connect actions replace
        /// it, and the disconnect action sets it to null.
        /// </summary>
        public static ICashRegisterProvider cashRegisterProvider;

        [STAThread]
        static void Main()
        {
            

            // The count includes the current process, so any value above one means another
            // instance is already running.
            if (System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                System.Environment.Exit(1);
            }
            CashRegister sys_CashRegister = Config.get();
            // Always uses the Hugin provider here; only the IP address, port and terminal id come
            // from the saved connection.
            cashRegisterProvider = new CashRegisterProviderFactory(CashRegisterProvider.Hugin).Create();
            ApiResult  apiResult = Program.cashRegisterProvider.Connection(new Connection()
            {
                providerID = CashRegisterProvider.Hugin,
                ipAddress = sys_CashRegister.connection.ipAddress,
                port = sys_CashRegister.connection.port,
                terminalID = sys_CashRegister.connection.terminalID
            });
            if (apiResult.valid.Count > 0)
            {
                MessageBox.Show("Hugin Yazarkasaya bağlanılamıyor.");
                System.Environment.Exit(1);
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainWindow(WebApp.Start<Startup>("http://127.0.0.1:9000/")));
        }
    }
}
