/*
 * Renders HTML pages in a browser control from a shared model. A WinForms timer checks the static
 * model every 200 ms, and when its template is set, the UI thread loads the matching page from the
 * Template folder beside the executable. It fills in the JSON data, navigates to the page and
 * clears the template so the page renders once. The window's Loaded handler also starts the local
 * Web API, whose update call replaces the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

using Microsoft.Owin;
using Owin;
using Microsoft.Owin.Hosting;

using System.Web.Http;
using System.Windows.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;


namespace ZenbeNo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        System.Windows.Forms.Timer timer;
        public static class GlobalClass
        {
            public static model model = new model();
        }
        public MainWindow()
        {
            timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(change_html);
            timer.Interval = 200;
            timer.Start();
            // "SliderInit" matches no branch, so the first render shows Main.html.
            GlobalClass.model = new model();
            GlobalClass.model.template = "SliderInit";
            this.ShowInTaskbar = false;
            InitializeComponent();
        }

        public void change_html(Object sender, EventArgs e)
        {
            if (GlobalClass.model.template != "" && GlobalClass.model.template != null)
            {
                this.Dispatcher.BeginInvoke((Action)(async () =>
                {
                    // Holds the object itself, so if update swaps in a new model while this runs,
                    // clearing this one's template below leaves the new one to render on a later
                    // tick.
                    model shown = GlobalClass.model;
                    string html = "";
                    if (shown.template == "NewOrder")
                    {
                        html = System.IO.File.ReadAllText(path + @"\Template\NewOrder.html");

                        string body_html = "";

                        var rows = JsonConvert.DeserializeObject<List<OrderRow>>(shown.data);
                        foreach (var item in rows)
                        {

                            // Each row becomes three cells: the encoded name, the quantity x
                            // service type, and the right-aligned amount.
                            body_html += "<tr>";
                            body_html += "<td>" + System.Net.WebUtility.HtmlEncode(item.name) + "</td>";
                            body_html += "<td>" + System.Net.WebUtility.HtmlEncode(item.quantity) + " x " + System.Net.WebUtility.HtmlEncode(item.servicetype) + "</td>";
                            body_html += "<td style='text-align:right'>" + item.amount.ToString() + " ₺</td>";
                            body_html += "</tr>";

                        }
                        html = html.Replace("{TEMPLATE}", body_html);
                        html = html.Replace("{TOTAL}", string.Format("{0:0.0,0}", rows.Sum(p => p.amount)));
                    }
                    else if (shown.template == "Slider")
                    {
                        html = System.IO.File.ReadAllText(path + @"\Template\Slider.html");
                        string body_html = "";
                        var rows = JsonConvert.DeserializeObject<List<Slider>>(shown.data);
                        foreach (var item in rows)
                        {
                            // Each file name becomes a single-quoted, HTML-escaped string, so
                            // a.jpg and b.jpg give ['a.jpg','b.jpg',] with a trailing comma.
                            body_html += JsonConvert.ToString(item.fileName, '\'', StringEscapeHandling.EscapeHtml) + ",";
                        }
                        html = html.Replace("{SLIDER}", "[" + body_html + "]");
                    }
                    else if (shown.template == "Exit")
                    {
                        Environment.Exit(0);
                    }
                    else
                    {
                        html = System.IO.File.ReadAllText(path + @"\Template\Main.html");
                    }
                    myBrowser.NavigateToString(html);
                    // Clearing it stops later ticks from re-rendering until the next update.
                    shown.template = "";
                })).Wait();
            }
        }

        private string path = "";



        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.ShowInTaskbar = false;

            // Template paths are built from this folder, so it is empty until the window has
            // loaded.
            path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            WebApp.Start<Startup>(url: "http://127.0.0.1:9001/");

        }
    }
}
