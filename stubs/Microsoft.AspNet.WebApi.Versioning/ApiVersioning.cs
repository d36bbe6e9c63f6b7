// Stand-in for Microsoft.AspNet.WebApi.Versioning, which is not served here: just the members that
// MelraDex.RapidApi uses. It matches {version:apiVersion} in routes, refuses with 400 a version that
// the controller does not declare, and reports the supported versions in api-supported-versions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Web.Http.Routing;
using Microsoft.Web.Http.Versioning;

namespace Microsoft.Web.Http
{
    public class ApiVersion
    {
        private readonly int _majorVersion;
        private readonly int _minorVersion;

        public ApiVersion(int majorVersion, int minorVersion)
        {
            _majorVersion = majorVersion;
            _minorVersion = minorVersion;
        }

        /// <summary>
        /// Reads "1" or "1.0"; null for anything else.
        /// </summary>
        public static ApiVersion Parse(object text)
        {
            // The library's ApiVersion also reads date group versions and status suffixes such as
            // 1.0-beta, and its Parse throws FormatException on bad text. This stub accepts only
            // digits with an optional minor part.
            var match = Regex.Match(text as string ?? string.Empty, @"^(\d+)(?:\.(\d+))?$");
            return match.Success ? new ApiVersion(int.Parse(match.Groups[1].Value), match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0) : null;
        }

        public override string ToString() => $"{_majorVersion}.{_minorVersion}";
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ApiVersionAttribute : Attribute
    {
        public ApiVersionAttribute(string version)
        {
            Version = ApiVersion.Parse(version);
        }

        public ApiVersion Version { get; }
    }
}

namespace Microsoft.Web.Http.Routing
{
    public class ApiVersionRouteConstraint : IHttpRouteConstraint
    {
        public bool Match(HttpRequestMessage request, IHttpRoute route, string parameterName, IDictionary<string, object> values, HttpRouteDirection routeDirection)
        {
            return values.TryGetValue(parameterName, out var value) && ApiVersion.Parse(value) != null;
        }
    }
}

namespace Microsoft.Web.Http.Versioning
{
    public class ApiVersioningOptions
    {
        /// <summary>
        /// The stub filter never reads this or DefaultApiVersion. In the library, they supply the
        /// version when a request gives none.
        /// </summary>
        public bool AssumeDefaultVersionWhenUnspecified { get; set; }
        public ApiVersion DefaultApiVersion { get; set; }
        public bool ReportApiVersions { get; set; }
    }

    internal class ApiVersionFilter : ActionFilterAttribute
    {
        private readonly ApiVersioningOptions _options;

        public ApiVersionFilter(ApiVersioningOptions options)
        {
            _options = options;
        }

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var supported = SupportedVersions(actionContext);
            if (supported.Any() && actionContext.ControllerContext.RouteData.Values.TryGetValue("version", out var requested)
                && !supported.Contains(ApiVersion.Parse(requested)?.ToString()))
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest,
                    $"API version '{requested}' is not supported here. Supported versions: {string.Join(", ", supported)}.");
                Report(actionContext.Response, supported);
            }
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            Report(actionExecutedContext.Response, SupportedVersions(actionExecutedContext.ActionContext));
        }

        private static List<string> SupportedVersions(HttpActionContext actionContext)
        {
            return actionContext.ControllerContext.ControllerDescriptor.GetCustomAttributes<ApiVersionAttribute>()
                .Select(a => a.Version.ToString()).Distinct().ToList();
        }

        private void Report(HttpResponseMessage response, List<string> supported)
        {
            if (_options.ReportApiVersions && response != null && supported.Any())
            {
                response.Headers.Remove("api-supported-versions");
                response.Headers.Add("api-supported-versions", string.Join(", ", supported));
            }
        }
    }
}

namespace System.Web.Http
{
    public static class ApiVersioningConfigurationExtensions
    {
        public static void AddApiVersioning(this HttpConfiguration configuration, Action<ApiVersioningOptions> setupAction)
        {
            var options = new ApiVersioningOptions();
            setupAction(options);
            configuration.Filters.Add(new ApiVersionFilter(options));
        }
    }
}
