// Stands in for IAppBuilder (package Owin) and UseWebApi (package Microsoft.AspNet.WebApi.Owin):
// the builder only keeps the Web API configuration that WebApp.Start serves.
using System.Web.Http;

namespace Owin
{
    public interface IAppBuilder
    {
    }

    class AppBuilder : IAppBuilder
    {
        public HttpConfiguration Configuration { get; set; }
    }

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            ((AppBuilder)builder).Configuration = configuration;
            return builder;
        }
    }
}
