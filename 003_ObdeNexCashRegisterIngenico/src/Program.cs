using System;
using System.Web.Http;
using Microsoft.Owin.Hosting;
using Owin;
using System.Web.Http.Cors;
using System.IO;
using CashRegisterInterface;
using CashRegisterInterface.Conf;
using CashRegisterInterface.Types;
using System.Reflection;
using CashRegisterInterface.Entities.Parameters;
using System.Diagnostics;


namespace ObdeNex.CashRegister.Ingenico
{
    using CashRegister = CashRegisterInterface.Conf.CashRegister;

    static class Program
    {

        public static uint CurrentInterface;

        /// <summary>
        /// Shared by the API controller and the window. The connection endpoints replace it, and
        /// CashRegisterDisConnection sets it to null.
        /// </summary>
        public static ICashRegisterProvider cashRegisterProvider;
        [STAThread]
        static void Main()
        {

            // Any other process with the same name counts as a running copy, so a second launch
            // exits with code 1 before touching the device.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                Environment.Exit(1);
            }

            // A saved config with a non-null connection is needed here; its IP address and port
            // fill the #IPADDRESS# and #PORT# placeholders.
            CashRegister config = Config.get();

            string str = File.ReadAllText(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\TEMPLATE_GMP.XML");
            str = str.Replace("#IPADDRESS#", config.connection.ipAddress);
            str = str.Replace("#PORT#", config.connection.port.ToString());

            // GMP.XML is written next to the executable before the GMP provider is created and
            // connected.
            File.WriteAllText(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\GMP.XML", str);

            cashRegisterProvider = new CashRegisterProviderFactory(CashRegisterProvider.GMP).Create();

            ApiResult result = cashRegisterProvider.Connection(new CashRegisterInterface.Entities.Parameters.Connection()
            {
                providerID = CashRegisterProvider.GMP,
                ipAddress = config.connection.ipAddress,
                port = config.connection.port,
                terminalID = config.connection.terminalID
            });
            // Any validation entry from the startup connection shows a message box and exits with
            // code 1, so the API never starts without a connected device.
            if (result.valid.Count > 0)
            {
                System.Windows.Forms.MessageBox.Show("Ingenico Yazarkasaya bağlanılamıyor.");
                Environment.Exit(1);
            }

            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            // WebApp.Start binds the Startup configuration to loopback port 9000. The returned
            // handle goes to MainWindow, which disposes it on exit, and Run blocks until the
            // application exits.
            System.Windows.Forms.Application.Run(new MainWindow(WebApp.Start<Startup>(url: "http://127.0.0.1:9000/")));
        }


    }
}
