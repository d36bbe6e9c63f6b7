using Dapper;
using MelraDex.Core.Services;

namespace MelraDex.Core.Web
{
    /// <summary>
    /// Gives the URLs of sites.
    /// </summary>
    public static class UrlProvider
    {
        /// <summary>
        /// The URL of the site, or null.
        /// </summary>
        public static string GetSiteUrl(int siteId)
        {
            using (var connection = Database.Open())
            {
                return connection.ExecuteScalar<string>("SELECT url FROM sites WHERE id = @siteId", new { siteId });
            }
        }
    }
}
