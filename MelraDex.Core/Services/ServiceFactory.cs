namespace MelraDex.Core.Services
{
    /// <summary>
    /// Creates services.
    /// </summary>
    public static class ServiceFactory
    {
        /// <summary>
        /// Creates a new instance of the service T.
        /// </summary>
        public static T CreateService<T>() where T : new()
        {
            return new T();
        }
    }
}
