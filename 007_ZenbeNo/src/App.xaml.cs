/*
 * Starts the app on one chosen monitor. It records the monitor names to a file, allows only one
 * running instance, reads the target display from the first argument and places a borderless
 * maximized MainWindow there, exiting in every other case.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;

namespace ZenbeNo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static System.Threading.Mutex mutex;

        private void App_Startup(object sender, StartupEventArgs e)
        {
            string data = "";
            foreach (var item in System.Windows.Forms.Screen.AllScreens)
            {
                // Backslashes are stripped, so a device name like \\.\DISPLAY2 becomes .DISPLAY2;
                // every entry is followed by a comma, including the last.
                data += item.DeviceName.Replace(@"\", "") + ",";
            }
            System.IO.File.WriteAllText(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\display.txt", data);


            string displayName = "";
            bool createdNew;
            // A second launch finds the named mutex already owned and quits at once.
            mutex = new System.Threading.Mutex(true, "ZenbeNo", out createdNew);
            if (!createdNew)
            {
                Environment.Exit(0);
            }

            if (e.Args.Length > 0)
            {

                if (e.Args[0].Contains(":"))
                {
                    // For an argument such as "screen:.DISPLAY2", the text after the first colon
                    // is used.
                    displayName = e.Args[0].Split(':')[1];
                }
                else
                {
                    displayName = e.Args[0];
                }
            }
            if (displayName != "")
            {
                if (System.Windows.Forms.Screen.AllScreens.Length > 1 && System.Windows.Forms.Screen.AllScreens.Any(x => x.DeviceName.Replace(@"\", "") == displayName))
                {
                    var secondWindow = new MainWindow();
                    secondWindow.WindowState = WindowState.Minimized;
                    secondWindow.Show();
                    // Converts the corner of the target monitor's working area into window
                    // coordinates; adding them to Left and Top moves the window onto that monitor
                    // before it is maximized there.
                    System.Windows.Point XY = secondWindow.PointFromScreen(new Point(System.Windows.Forms.Screen.AllScreens.Where(x => x.DeviceName.Replace(@"\", "") == displayName).FirstOrDefault().WorkingArea.X, System.Windows.Forms.Screen.AllScreens.Where(x => x.DeviceName.Replace(@"\", "") == displayName).FirstOrDefault().WorkingArea.Y));

                    secondWindow.Left += XY.X;
                    secondWindow.Top += XY.Y;
                    secondWindow.WindowStyle = WindowStyle.None;
                    secondWindow.WindowState = WindowState.Maximized;
                }
                else
                {
                    Environment.Exit(0);
                }

            }
            else
            { Environment.Exit(0); }


        }
    }
}
