/*
 * Posts a data model's Data text to each enabled REST output whose patterns accept it. The
 * constructor reads the output list once from RunConfig and falls back to an empty list, so a
 * missing config section means nothing is sent. Send builds a new HttpClient for each matching
 * output, posts a form-encoded body, logs the outcome and disposes the client. A failure on one
 * output is logged and the loop moves on to the next.
 */
using RestServer.Models.Entities.Server;
using RestServer.Services.Config;
using RestServer.Services.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace RestServer.Services.Senders.RestSender
{
    public class RestSender
    {
        private readonly ConfigModel _config;
        private readonly List<RestOutput> _outputs;
        private readonly IPatternChecker _patternChecker;

        public RestSender()
        {
            _config = RunConfig.GetConfig();
            _outputs = _config?.Outputs?.RestOutputList?.RestOutputs ?? new List<RestOutput>();
            _patternChecker = new OutputPatternChecker();
        }

        /// <summary>
        /// Outputs are handled one after another, each send awaited before the next starts. As an
        /// async void method its callers cannot await it, so errors are caught and logged inside.
        /// </summary>
        internal async void Send(IXVEVO360DataModel ez360Model)
        {
            var enabledOutputs = _outputs.FindAll(o => o.Enabled);

            foreach (var output in enabledOutputs)
            {
                if (_patternChecker.CheckRestPattern(ez360Model, output))
                {
                    HttpClient client = null;
                    try
                    {
                        // The base address is built from the output's IP and Port over plain http.
                        // A malformed value makes the Uri constructor throw, which the catch below
                        // logs.
                        client = new HttpClient()
                        {
                            BaseAddress = new Uri($"http://{output?.IP}:{output?.Port}")
                        };

                        var httpRequestMessage = PrepareMessage(ez360Model);

                        // With confirmation required, the status code decides between an Info and
                        // a Warn log. Without it the response is ignored, and success is logged
                        // whenever SendAsync does not throw.
                        if (output.ReceiveConfirmationRequired)
                        {
                            var serverResponse = await client.SendAsync(httpRequestMessage);

                            if (serverResponse.IsSuccessStatusCode)
                            {
                                Logger.Info($"HTTP request succesfully sent to {client.BaseAddress} | Status: {(int)serverResponse.StatusCode} {serverResponse.StatusCode}");
                            }
                            else
                            {
                                Logger.Warn($"HTTP request succesfully sent to {client.BaseAddress}, but has been rejected on server end | Status : {(int)serverResponse.StatusCode} {serverResponse.StatusCode}");
                            }
                        }
                        else
                        {
                            await client.SendAsync(httpRequestMessage);

                            Logger.Info($"Message succesfully sent to {client.BaseAddress}");
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e.ToString());
                    }
                    finally
                    {
                        // Runs in finally, so the client is released whether the send succeeded,
                        // was rejected or threw.
                        client?.Dispose();
                    }
                }
                else
                {
                    Logger.Trace($"Message didn't match accepted patterns for output: {output.Name}");
                }
            }
        }

        private HttpRequestMessage PrepareMessage(IXVEVO360DataModel ez360Model)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "api/data/savedata");
            // The leading "=" sends the URL-encoded data as a form body with an empty key, the shape
            // Web API binds to a simple [FromBody] string.
            request.Content = new StringContent("=" + WebUtility.UrlEncode(ez360Model.Data));
            // Replaces the text/plain media type that StringContent sets by default.
            request.Content.Headers.ContentType.MediaType = "application/x-www-form-urlencoded";
            return request;
        }
    }
}
