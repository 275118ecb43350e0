/*
 * Configures the OWIN pipeline for Web API: CORS support, the attribute routes
 * ApiServiceController uses, and a conventional api/{controller}/{id} route. A failure while
 * mapping or attaching is logged, not thrown.
 */
using CashRegisterInterface.Conf;
using Microsoft.Owin.Hosting;
using Owin;
using System;
using System.Web.Http;

namespace ObdeNex.CashRegister.Hugin
{
    class Startup
    {
        Type valuesControllerType = typeof(ApiServiceController);

        // This code configures Web API. The Startup class is specified as a type
        // parameter in the WebApp.Start method.
        public void Configuration(IAppBuilder appBuilder)
        {

            HttpConfiguration config = new HttpConfiguration();
            // Needed for the EnableCors attributes on the controller actions to take effect.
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
            catch (Exception e)
            {
                // An exception here is only logged, so startup continues even if UseWebApi was
                // never reached.
                Config.log("Startup:" + e.Message);
            }

        }
    }
}
