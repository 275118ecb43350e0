/*
 * Configures the self-hosted Web API with CORS support, attribute routes for ApiServiceController
 * and a conventional route. Setup errors are caught and logged instead of thrown.
 */
using System;
using System.Web.Http;
using Owin;
using Microsoft.Owin;
using System.Diagnostics;

namespace ZenbeNo
{
    //'http://127.0.0.1:9001/
    class Startup
    {
        private Type valuesControllerType = typeof(ApiServiceController);

        public void Configuration(IAppBuilder appBuilder)
        {
            var config = new HttpConfiguration();

            // Needed for the controller's EnableCors attributes to take effect.
            config.EnableCors();
            config.MapHttpAttributeRoutes();


            try
            {
                config.Routes.MapHttpRoute(
                  name: "DefaultApi",
                  routeTemplate: "api/{controller}/{id}",
                  defaults: new { id = RouteParameter.Optional }
                );

                appBuilder.UseWebApi(config);
            }
            catch (Exception ex)
            {
                // The error goes to the debug output and the event log, and startup continues.
                Debug.WriteLine(ex.ToString());
                System.Diagnostics.EventLog.WriteEntry("ObdeNex.WindowsService", "Startup:" + ex.Message);
            }

        }
    }
}
