/*
 * Sets up Web API on the OWIN pipeline with CORS, attribute routes and then the
 * api/{controller}/{id} convention route. If mapping or mounting fails, the error is logged rather
 * than thrown, and the host runs without Web API.
 */
using CashRegisterInterface.Conf;
using Owin;
using System;
using System.Web.Http;

namespace ObdeNex.CashRegister.Ingenico
{
    class Startup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            HttpConfiguration config = new HttpConfiguration();
            config.EnableCors();
            config.MapHttpAttributeRoutes();
            try
            {
                config.Routes.MapHttpRoute(
                    name: "DefaultApi",
                    routeTemplate: "api/{controller}/{id}",
                    defaults: new { id = RouteParameter.Optional });
                appBuilder.UseWebApi(config);
            }
            catch (Exception e)
            {
                Config.log("Startup:" + e.Message);
            }
        }
    }
}
