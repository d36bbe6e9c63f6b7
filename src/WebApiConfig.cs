/*
 * Registers API versioning and attribute routing on the given configuration. The apiVersion
 * constraint lets route templates such as v{version:apiVersion} match a version segment.
 */
using System.Web.Http;
using System.Web.Http.Routing;
using Microsoft.Web.Http;
using Microsoft.Web.Http.Routing;
using Microsoft.Web.Http.Versioning;

namespace MelraDex.RapidApi
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Versioning
            config.AddApiVersioning(o =>
            {
                // Requests that name no version are served as version 1.0.
                o.AssumeDefaultVersionWhenUnspecified = true;
                o.DefaultApiVersion = new ApiVersion(1, 0);
                o.ReportApiVersions = true;
            });

            // Web API routes
            // {version:apiVersion} in the route prefixes needs the apiVersion constraint.
            config.MapHttpAttributeRoutes(new DefaultInlineConstraintResolver { ConstraintMap = { ["apiVersion"] = typeof(ApiVersionRouteConstraint) } });
        }
    }
}
