// Stand-in for the OWIN self-host packages (Owin, Microsoft.Owin.Hosting,
// Microsoft.AspNet.WebApi.Owin), which NuGet here does not serve. WebApp.Start creates the startup
// class, calls its Configuration(IAppBuilder) and serves the url with System.Net.HttpListener,
// handing every request to the Web API HttpServer that UseWebApi registered.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace Owin
{
    public interface IAppBuilder
    {
        void Use(HttpMessageHandler handler);
    }

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            app.Use(new HttpServer(configuration));
            return app;
        }
    }
}

namespace Microsoft.Owin.Hosting
{
    using global::Owin;

    public static class WebApp
    {
        public static IDisposable Start<TStartup>(string url)
        {
            var app = new ListenerHost(url.EndsWith("/") ? url : url + "/");
            object startup = Activator.CreateInstance(typeof(TStartup));
            typeof(TStartup).GetMethod("Configuration", new[] { typeof(IAppBuilder) }).Invoke(startup, new object[] { app });
            app.Start();
            return app;
        }

        private class ListenerHost : IAppBuilder, IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private HttpMessageInvoker _invoker;

            public ListenerHost(string prefix)
            {
                _listener.Prefixes.Add(prefix);
            }

            /// <summary>
            /// Each call replaces the handler, so only the last one registered answers requests;
            /// OWIN's IAppBuilder.Use instead appends middleware to a pipeline that runs in order.
            /// </summary>
            public void Use(HttpMessageHandler handler)
            {
                _invoker = new HttpMessageInvoker(handler);
            }

            public void Start()
            {
                _listener.Start();
                Task.Run(Listen);
            }

            private async Task Listen()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    var ignored = Task.Run(() => Handle(context));
                }
            }

            private async Task Handle(HttpListenerContext context)
            {
                var listenerRequest = context.Request;
                var response = context.Response;
                try
                {
                    var request = new HttpRequestMessage(new HttpMethod(listenerRequest.HttpMethod), listenerRequest.Url)
                    {
                        Content = new StreamContent(listenerRequest.InputStream)
                    };
                    foreach (string name in listenerRequest.Headers)
                    {
                        var values = listenerRequest.Headers.GetValues(name);
                        if (!request.Headers.TryAddWithoutValidation(name, values))
                        {
                            request.Content.Headers.TryAddWithoutValidation(name, values);
                        }
                    }

                    using (var answer = await _invoker.SendAsync(request, System.Threading.CancellationToken.None))
                    {
                        response.StatusCode = (int)answer.StatusCode;
                        foreach (var header in answer.Headers)
                        {
                            response.Headers[header.Key] = string.Join(",", header.Value);
                        }
                        byte[] body = answer.Content == null ? new byte[0] : await answer.Content.ReadAsByteArrayAsync();
                        if (answer.Content != null)
                        {
                            foreach (var header in answer.Content.Headers.Where(h => h.Key != "Content-Length"))
                            {
                                response.Headers[header.Key] = string.Join(",", header.Value);
                            }
                        }
                        response.ContentLength64 = body.Length;
                        await response.OutputStream.WriteAsync(body, 0, body.Length);
                    }
                }
                catch (Exception)
                {
                    response.StatusCode = 500;
                }
                finally
                {
                    response.Close();
                }
            }

            public void Dispose()
            {
                _listener.Close();
            }
        }
    }
}
