// Stand-in for Swashbuckle.Core, which NuGet here does not serve: the members SwaggerConfig and
// Startup call. The Swagger 2.0 description is built from the configuration's ApiExplorer and the
// XML comments file; /swagger serves a page listing the same operations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Description;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Swashbuckle.Application
{
    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration config, Action<SwaggerDocsConfig> configure)
        {
            var docs = new SwaggerDocsConfig();
            configure(docs);
            config.Routes.MapHttpRoute("swagger_docs", "swagger/docs/{apiVersion}", null, null, new SwaggerHandler(config, docs, false));
            return new SwaggerEnabledConfiguration(config, docs);
        }
    }

    public class SwaggerDocsConfig
    {
        internal string Version { get; private set; }
        internal string Title { get; private set; }
        internal List<string> XmlCommentsPaths { get; } = new List<string>();

        public void SingleApiVersion(string version, string title)
        {
            Version = version;
            Title = title;
        }

        public void IncludeXmlComments(string path)
        {
            XmlCommentsPaths.Add(path);
        }

        /// <summary>
        /// Builds the Swagger 2.0 document for the configuration's controllers.
        /// </summary>
        internal JObject Describe(HttpConfiguration config, Uri requestUri)
        {
            var summaries = XmlCommentsPaths.Where(File.Exists)
                .SelectMany(p => XDocument.Load(p).Descendants("member"))
                .ToDictionary(m => (string)m.Attribute("name"), m => System.Text.RegularExpressions.Regex.Replace(((string)m.Element("summary") ?? "").Trim(), @"\s+", " "));
            var paths = new JObject();
            foreach (var api in config.Services.GetApiExplorer().ApiDescriptions)
            {
                var action = api.ActionDescriptor as ReflectedHttpActionDescriptor;
                if (action == null)
                {
                    continue;
                }
                string path = "/" + api.RelativePath.Split('?')[0];
                var pathItem = (JObject)(paths[path] ?? (paths[path] = new JObject()));
                summaries.TryGetValue(MemberName(action), out var summary);
                // Every operation is given a single 200 response described as OK with no schema;
                // Swashbuckle instead derives the response schema from the action's return type or
                // ResponseType attribute.
                pathItem[api.HttpMethod.Method.ToLowerInvariant()] = new JObject
                {
                    ["tags"] = new JArray(action.ControllerDescriptor.ControllerName),
                    ["summary"] = summary ?? "",
                    ["operationId"] = action.ControllerDescriptor.ControllerName + "_" + action.ActionName,
                    ["consumes"] = new JArray(api.SupportedRequestBodyFormatters.SelectMany(f => f.SupportedMediaTypes).Select(m => m.MediaType).Distinct()),
                    ["produces"] = new JArray(api.SupportedResponseFormatters.SelectMany(f => f.SupportedMediaTypes).Select(m => m.MediaType).Distinct()),
                    ["parameters"] = new JArray(api.ParameterDescriptions.Select(p => Parameter(p, path))),
                    ["responses"] = new JObject { ["200"] = new JObject { ["description"] = "OK" } }
                };
            }
            return new JObject
            {
                ["swagger"] = "2.0",
                ["info"] = new JObject { ["version"] = Version, ["title"] = Title },
                ["host"] = requestUri.Authority,
                ["schemes"] = new JArray(requestUri.Scheme),
                ["paths"] = paths
            };
        }

        private static string MemberName(ReflectedHttpActionDescriptor action)
        {
            var parameters = action.MethodInfo.GetParameters().Select(p => p.ParameterType.FullName).ToArray();
            string name = "M:" + action.MethodInfo.DeclaringType.FullName + "." + action.MethodInfo.Name;
            return parameters.Length == 0 ? name : name + "(" + string.Join(",", parameters) + ")";
        }

        private static JObject Parameter(ApiParameterDescription parameter, string path)
        {
            var type = new JObject { ["type"] = SchemaType(parameter.ParameterDescriptor?.ParameterType) };
            var result = new JObject { ["name"] = parameter.Name };
            if (parameter.Source == ApiParameterSource.FromBody)
            {
                result["in"] = "body";
                result["required"] = true;
                result["schema"] = type;
                return result;
            }
            result["in"] = path.Contains("{" + parameter.Name + "}") ? "path" : "query";
            result["required"] = !(parameter.ParameterDescriptor?.IsOptional ?? false);
            result.Merge(type);
            return result;
        }

        /// <summary>
        /// Any other type, including nullable and collection types, maps to a bare object, and the
        /// document has no definitions section; Swashbuckle gives arrays with their item types and
        /// builds definitions, referenced through $ref, for complex types.
        /// </summary>
        private static string SchemaType(Type type)
        {
            if (type == typeof(string)) return "string";
            if (type == typeof(bool)) return "boolean";
            if (type == typeof(int) || type == typeof(long)) return "integer";
            if (type == typeof(decimal) || type == typeof(double) || type == typeof(float)) return "number";
            return "object";
        }
    }

    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration _config;
        private readonly SwaggerDocsConfig _docs;

        internal SwaggerEnabledConfiguration(HttpConfiguration config, SwaggerDocsConfig docs)
        {
            _config = config;
            _docs = docs;
        }

        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure)
        {
            configure(new SwaggerUiConfig());
            // Here the page is served at swagger itself, and nothing is served under swagger/ui;
            // Swashbuckle serves swagger-ui from swagger/ui/index and routes swagger to a redirect
            // there.
            _config.Routes.MapHttpRoute("swagger_ui", "swagger", null, null, new SwaggerHandler(_config, _docs, true));
        }
    }

    public class SwaggerUiConfig
    {
        /// <summary>
        /// The page has no external schema validator, so there is nothing to turn off.
        /// </summary>
        public void DisableValidator()
        {
        }
    }

    /// <summary>
    /// Answers with a redirect to redirectPath under the root url that rootUrlResolver gives.
    /// </summary>
    public class RedirectHandler : HttpMessageHandler
    {
        private readonly Func<HttpRequestMessage, string> _rootUrlResolver;
        private readonly string _redirectPath;

        public RedirectHandler(Func<HttpRequestMessage, string> rootUrlResolver, string redirectPath)
        {
            _rootUrlResolver = rootUrlResolver;
            _redirectPath = redirectPath;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = request.CreateResponse(HttpStatusCode.MovedPermanently);
            response.Headers.Location = new Uri(_rootUrlResolver(request).TrimEnd('/') + "/" + _redirectPath.TrimStart('/'));
            return Task.FromResult(response);
        }
    }

    /// <summary>
    /// Serves the description as JSON (swagger/docs/{apiVersion}) or as a page listing the
    /// operations (swagger).
    /// </summary>
    internal class SwaggerHandler : HttpMessageHandler
    {
        private readonly HttpConfiguration _config;
        private readonly SwaggerDocsConfig _docs;
        private readonly bool _page;

        public SwaggerHandler(HttpConfiguration config, SwaggerDocsConfig docs, bool page)
        {
            _config = config;
            _docs = docs;
            _page = page;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!_page && (string)request.GetRouteData().Values["apiVersion"] != _docs.Version)
            {
                return Task.FromResult(request.CreateResponse(HttpStatusCode.NotFound));
            }
            var description = _docs.Describe(_config, request.RequestUri);
            var response = request.CreateResponse(HttpStatusCode.OK);
            response.Content = _page
                ? new StringContent(Page(description), Encoding.UTF8, "text/html")
                : new StringContent(description.ToString(), Encoding.UTF8, "application/json");
            return Task.FromResult(response);
        }

        private string Page(JObject description)
        {
            var page = new StringBuilder();
            page.Append($"<!DOCTYPE html><html><head><title>{WebUtility.HtmlEncode(_docs.Title)}</title></head><body>");
            page.Append($"<h1>{WebUtility.HtmlEncode(_docs.Title)} {WebUtility.HtmlEncode(_docs.Version)}</h1><ul>");
            foreach (var path in (JObject)description["paths"])
            {
                foreach (var operation in (JObject)path.Value)
                {
                    page.Append($"<li><b>{operation.Key.ToUpperInvariant()}</b> {WebUtility.HtmlEncode(path.Key)}: {WebUtility.HtmlEncode((string)operation.Value["summary"])}</li>");
                }
            }
            page.Append($"</ul><p><a href=\"swagger/docs/{_docs.Version}\">swagger/docs/{_docs.Version}</a></p></body></html>");
            return page.ToString();
        }
    }
}
