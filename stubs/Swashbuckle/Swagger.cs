// Stand-in for Swashbuckle (Web API 2), which is not served here: just the members that SwaggerConfig
// calls. GET swagger/docs/{apiVersion} answers a Swagger 2.0 document built from the API explorer and
// the XML comments file; GET swagger/ui/index answers an HTML page listing its operations; GET swagger
// leads there.
using System;
using System.Collections.Generic;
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
    public static class SwaggerConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, Action<SwaggerDocsConfig> configure)
        {
            var docsConfig = new SwaggerDocsConfig { HttpConfig = httpConfig };
            configure(docsConfig);
            MapRoute(httpConfig, "swagger/docs/{apiVersion}", request => Answer(docsConfig.Document().ToString(), "application/json"));
            return new SwaggerEnabledConfiguration { DocsConfig = docsConfig };
        }

        internal static void MapRoute(HttpConfiguration httpConfig, string routeTemplate, Func<HttpRequestMessage, HttpResponseMessage> respond)
        {
            httpConfig.Routes.MapHttpRoute(routeTemplate, routeTemplate, null, null, new ResponseHandler { Respond = respond });
        }

        internal static HttpResponseMessage Answer(string content, string mediaType)
        {
            return new HttpResponseMessage { Content = new StringContent(content, Encoding.UTF8, mediaType) };
        }

        private class ResponseHandler : HttpMessageHandler
        {
            public Func<HttpRequestMessage, HttpResponseMessage> Respond;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                return Task.FromResult(Respond(request));
            }
        }
    }

    public class SwaggerDocsConfig
    {
        internal HttpConfiguration HttpConfig;
        private readonly JObject _info = new JObject();
        private readonly List<string> _xmlCommentsPaths = new List<string>();
        /// <summary>
        /// With no resolver set, conflicting actions here take the first description, unlike
        /// Swashbuckle, which throws when two actions share a path and HTTP method.
        /// </summary>
        private Func<IEnumerable<ApiDescription>, ApiDescription> _conflictingActionsResolver = descriptions => descriptions.First();

        public void SingleApiVersion(string version, string title)
        {
            _info["version"] = version;
            _info["title"] = title;
        }

        public void IncludeXmlComments(string filePath)
        {
            _xmlCommentsPaths.Add(filePath);
        }

        public void ResolveConflictingActions(Func<IEnumerable<ApiDescription>, ApiDescription> conflictingActionsResolver)
        {
            _conflictingActionsResolver = conflictingActionsResolver;
        }

        internal JObject Document()
        {
            // Summaries by member name, such as M:Namespace.Type.Method(System.Int32).
            var summaries = _xmlCommentsPaths.SelectMany(path => XDocument.Load(path).Descendants("member"))
                .ToDictionary(m => (string)m.Attribute("name"), m => string.Join(" ", ((string)m.Element("summary") ?? "").Split(new char[0], StringSplitOptions.RemoveEmptyEntries)));
            var paths = new JObject();
            foreach (var path in HttpConfig.Services.GetApiExplorer().ApiDescriptions.GroupBy(d => "/" + d.RelativePath.Split('?')[0]).OrderBy(g => g.Key))
            {
                paths[path.Key] = new JObject(path.GroupBy(d => d.HttpMethod.Method.ToLowerInvariant())
                    .Select(method => new JProperty(method.Key, Operation(_conflictingActionsResolver(method), path.Key, summaries))));
            }
            return new JObject { ["swagger"] = "2.0", ["info"] = _info, ["paths"] = paths };
        }

        private static JObject Operation(ApiDescription description, string path, Dictionary<string, string> summaries)
        {
            var method = ((ReflectedHttpActionDescriptor)description.ActionDescriptor).MethodInfo;
            var parameterTypes = string.Join(",", method.GetParameters().Select(p => p.ParameterType.FullName));
            summaries.TryGetValue($"M:{method.DeclaringType.FullName}.{method.Name}" + (parameterTypes.Length > 0 ? $"({parameterTypes})" : ""), out var summary);
            var parameters = description.ParameterDescriptions.Select(p => new JObject
            {
                ["name"] = p.Name,
                ["in"] = p.Source == ApiParameterSource.FromBody ? "body" : path.Contains("{" + p.Name + "}") ? "path" : "query",
                ["required"] = !(p.ParameterDescriptor?.IsOptional ?? false),
                [p.Source == ApiParameterSource.FromBody ? "schema" : "type"] = p.Source == ApiParameterSource.FromBody ? new JObject { ["type"] = "object" } : (JToken)"string"
            });
            return new JObject
            {
                ["summary"] = summary,
                ["parameters"] = new JArray(parameters),
                ["responses"] = new JObject { ["200"] = new JObject { ["description"] = "OK" } }
            };
        }
    }

    /// <summary>
    /// Has no settings here, unlike Swashbuckle's SwaggerUiConfig, so the configure callback passed
    /// to EnableSwaggerUi can set nothing.
    /// </summary>
    public class SwaggerUiConfig
    {
    }

    public class SwaggerEnabledConfiguration
    {
        internal SwaggerDocsConfig DocsConfig;

        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure)
        {
            configure(new SwaggerUiConfig());
            SwaggerConfigurationExtensions.MapRoute(DocsConfig.HttpConfig, "swagger/ui/index", request => SwaggerConfigurationExtensions.Answer(Page(), "text/html"));
            SwaggerConfigurationExtensions.MapRoute(DocsConfig.HttpConfig, "swagger", request =>
            {
                var response = new HttpResponseMessage(HttpStatusCode.Redirect);
                response.Headers.Location = new Uri(request.RequestUri, "swagger/ui/index");
                return response;
            });
        }

        private string Page()
        {
            var document = DocsConfig.Document();
            var html = new StringBuilder($"<!DOCTYPE html><html><body><h1>{WebUtility.HtmlEncode((string)document["info"]["title"])}</h1><table>");
            foreach (var path in (JObject)document["paths"])
            {
                foreach (var operation in (JObject)path.Value)
                {
                    html.Append($"<tr><td>{operation.Key.ToUpperInvariant()}</td><td>{WebUtility.HtmlEncode(path.Key)}</td><td>{WebUtility.HtmlEncode((string)operation.Value["summary"])}</td></tr>");
                }
            }
            return html.Append("</table></body></html>").ToString();
        }
    }
}
