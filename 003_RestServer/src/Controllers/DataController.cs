using System;
using System.Web.Http;
using RestServer.Models.Entities.Server;
using RestServer.Services.Config;
using RestServer.Services.Process;

namespace RestServer.Controllers
{
    public class DataController : ApiController
    {
        /// <summary>
        /// Receives one point-of-sale message (a form body "=data") and queues it once for each
        /// enabled output.
        /// </summary>
        /// <param name="data">The message, XML or JSON.</param>
        [HttpPost]
        public IHttpActionResult SaveData([FromBody] string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return BadRequest("No data received.");
            }

            var model = new IXVEVO360DataModel
            {
                Data = data,
                ActualPort = Request.RequestUri.Port,
                Source = Request.RequestUri.GetLeftPart(UriPartial.Authority)
            };
            var queues = Queues.GetInstance();
            foreach (var type in new OutputConfigurator().GetOutputs(RunConfig.GetConfig()))
            {
                queues.Enqueue(model, type);
            }
            return Ok();
        }
    }
}
