using System;
using System.Collections.Concurrent;
using ValleLia.Tools;
using ValleLia.Web.OAuth;

namespace ValleLia.Web
{
    /// <summary>
    /// Keeps one client of each web service for the whole program. A client that signs in with
    /// OAuth 2.0 gets the token saved in the settings when it is made.
    /// </summary>
    public static class ServiceManager
    {
        private static readonly ConcurrentDictionary<Type, Lazy<IService>> Services =
            new ConcurrentDictionary<Type, Lazy<IService>>();

        public static T GetService<T>(SettingsProvider settings) where T : class, IService, new()
        {
            var lazy = Services.GetOrAdd(typeof(T), _ => new Lazy<IService>(() =>
            {
                var service = new T();
                (service as IOAuth2Client)?.LoadToken(settings);
                return service;
            }));
            return (T)lazy.Value;
        }
    }
}
