/*
 * Turns on Swagger documentation and its UI for the Web API; the assembly attribute makes ASP.NET
 * run Register before the application starts.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web.Http;
using MelraDex.RapidApi;
using Swashbuckle.Application;

[assembly: System.Web.PreApplicationStartMethod(typeof(SwaggerConfig), "Register")]

namespace MelraDex.RapidApi
{
    /// <summary>
    /// SwaggerConfig
    /// </summary>
    public class SwaggerConfig
    {
        /// <summary>
        /// Register
        /// </summary>
        public static void Register()
        {
            var thisAssembly = typeof(SwaggerConfig).Assembly;

            GlobalConfiguration.Configuration
                .EnableSwagger(c =>
                {
                    c.SingleApiVersion("v1", "MelraDex.RapidApi");
                    // XML comments are read from MelraDex.RapidApi.xml in the bin folder under the
                    // application base directory.
                    c.IncludeXmlComments(string.Format(@"{0}\bin\MelraDex.RapidApi.xml", AppDomain.CurrentDomain.BaseDirectory));
                    // When two actions share a route, only the first description is documented.
                    c.ResolveConflictingActions(apiDescriptions => apiDescriptions.First());
                })
                .EnableSwaggerUi(c =>
                {
                });
        }
    }
}
