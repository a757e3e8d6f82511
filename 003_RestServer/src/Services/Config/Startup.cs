/*
 * Sets up the self-hosted Web API: action-based routes under api/{controller}/{action}, a redirect
 * from the root URL to the Swagger UI, and Swagger registration before the configuration joins the
 * OWIN pipeline.
 */
using Newtonsoft.Json.Serialization;
using Owin;
using Swashbuckle.Application;
using System.Net.Http;
using System.Web.Http;

namespace RestServer.Services.Config
{
    public class Startup
    {
        // This code configures Web API.
        public void Configuration(IAppBuilder appBuilder)
        {
            // Configure Web API for self-host. 
            var config = new HttpConfiguration();
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}",
                defaults: new { id = RouteParameter.Optional }
            );
            // The empty template matches only the root URL; RedirectHandler sends those requests
            // on to /swagger, resolved against the request URI.
            config.Routes.MapHttpRoute(
                name: "swagger_root",
                routeTemplate: "",
                defaults: null,
                constraints: null,
                handler: new RedirectHandler(message => message.RequestUri.ToString(), "/swagger"));

            //Swagger
            SwaggerConfig.Register(config);
            // Attached last, so the routes and Swagger setup above are already on the
            // configuration.
            appBuilder.UseWebApi(config);
        }
    }
}
