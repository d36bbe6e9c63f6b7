using System.Web.Http;

namespace MelraDex.Core.Web
{
    /// <summary>
    /// The base of the API controllers.
    /// </summary>
    public abstract class ApiControllerBase : ApiController
    {
    }
}
