/*
 * Exposes two local HTTP endpoints: a POST that replaces the shared display model that
 * MainWindow's timer polls and renders, and a GET that reports the names of connected monitors.
 */
using System;
using System.Net.Http;
using System.Windows;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Threading.Tasks;

namespace ZenbeNo
{
    [RoutePrefix("api/Service")]
    public class ApiServiceController : ApiController
    {
        [EnableCors("*", "*", "*", "X-My-Header")]
        [Route("update")]
        [HttpPost]
        public async Task<string> update([FromBody] model model)
        {
            // Swaps in the posted object; the page is rendered on the next timer tick.
            MainWindow.GlobalClass.model = model;


            return "";
        }

        [EnableCors("*", "*", "*", "X-My-Header")]
        [Route("display")]
        [HttpGet]
        public async Task<string> display()
        {
            string displays = "";
            foreach (var item in System.Windows.Forms.Screen.AllScreens)
            {
                displays += item.DeviceName.Replace(@"\", "");
            }
            return displays;
        }
    }
}
