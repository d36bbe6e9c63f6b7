/*
 * Application start hook that applies the Web API configuration from WebApiConfig.Register to the
 * global configuration.
 */
using System.Web;
using System.Web.Http;
using System.Web.Routing;

namespace MelraDex.RapidApi
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
