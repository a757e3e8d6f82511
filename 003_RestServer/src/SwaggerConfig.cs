/*
 * Enables Swagger docs for API version v1 titled RestEventGrabber, with XML comments read from
 * RestServer.xml in the application base folder. The UI is served with its validator turned off.
 */
using System.Web.Http;
using RestServer;
using Swashbuckle.Application;

namespace RestServer
{
    public class SwaggerConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.EnableSwagger(c =>
            {
                c.SingleApiVersion("v1", "RestEventGrabber");
                c.IncludeXmlComments(string.Format(@"{0}\RestServer.xml", System.AppDomain.CurrentDomain.BaseDirectory));
            })
            .EnableSwaggerUi(c =>
            {
                c.DisableValidator();
            });
        }
    }
}
