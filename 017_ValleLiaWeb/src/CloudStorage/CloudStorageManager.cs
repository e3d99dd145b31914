/*
 * Maps cloud storage keys, URLs and entries to a matching service, a display name or a cached
 * client. A key has the form "service", "service:param" or "service:param1//param2".
 * TryParseCloudStorageKey splits the key, GetService picks a service by its service part, and
 * CreateClient calls the GetCloudStorageClient overload that fits the service's layering and the
 * number of parameters. Created clients are cached per exact key string in one concurrent
 * dictionary shared by all callers. Clients that cannot look up by path are wrapped in
 * CompatibleCloudStorageClient before they are cached.
 */
using ValleLia.Tools;
using ValleLia.Web.ACC;
using ValleLia.Web.Box;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ValleLia.Web.CloudStorage
{
    public static class CloudStorageManager
    {
        #region Constants
        /// <summary>
        /// Group 1 is the service part, group 2 the first parameter after ':', and group 3 the
        /// second parameter after "//"; no part may contain ':' or '/'. For example "Acc:h1//p1"
        /// matches with three groups, while "Acc:h1/p1" and keys with three parameters fail to
        /// match.
        /// </summary>
        private static readonly Regex CloudStorageKeyRegex =
            new Regex(@"^([^:/]+)(?::([^:/]+)(?://([^:/]+))?)?$");
        #endregion

        #region Variables
        /// <summary>
        /// Uses the default ordinal, case-sensitive string comparison, so keys that differ only in
        /// case get separate entries, even though GetService matches the service part ignoring
        /// case.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ICloudStorageClient> Clients =
            new ConcurrentDictionary<string, ICloudStorageClient>();
        #endregion

        #region Get
        public static ICloudStorageClient GetClient(string key, SettingsProvider settings) =>
            GetOrCreateClient(key, settings);

        /// <summary>
        /// Only Box and Dropbox shared links are recognised here; any other URL gives null.
        /// </summary>
        public static ICloudStorageClient GetClient(Uri url, SettingsProvider settings)
        {
            if (url == null)
            {
                return null;
            }
            else if (BoxClient.IsSharedLink(url))
            {
                return GetOrCreateClient(BoxClient.Key, settings);
            }
            else if (Dropbox.DropboxClient.IsSharedLink(url))
            {
                return GetOrCreateClient(Dropbox.DropboxClient.Key, settings);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Entry types for which GetCloudStorageKey returns null end at the empty-key check in
        /// GetOrCreateClient and give null.
        /// </summary>
        public static ICloudStorageClient GetClient(IEntry entry, SettingsProvider settings) =>
            GetOrCreateClient(GetCloudStorageKey(entry), settings);

        /// <summary>
        /// Check, create and add are separate steps, so two threads can both create a client for
        /// the same key. The thread that loses TryAdd disposes its own client if it is disposable
        /// and returns the cached one, so every caller ends up with the same instance.
        /// </summary>
        private static ICloudStorageClient GetOrCreateClient(string key, SettingsProvider settings)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            if (Clients.TryGetValue(key, out var client))
            {
                return client;
            }

            // A null result (bad key, unknown service, wrong parameter count) is not cached, so a
            // later call with the same key tries again.
            var newClient = CreateClient(key, settings);
            if (newClient == null)
            {
                return null;
            }

            if (Clients.TryAdd(key, newClient))
            {
                return newClient;
            }
            else
            {
                (newClient as IDisposable)?.Dispose();
                return Clients[key];
            }
        }

        private static ICloudStorageClient CreateClient(string key, SettingsProvider settings)
        {
            if (!TryParseCloudStorageKey(key, out var serviceKey, out var parameters))
            {
                return null;
            }

            // An unknown service key gives a null service, and then null is returned.
            var service = GetService(serviceKey, settings);
            if (service == null)
            {
                return null;
            }

            // The double-layered test runs before the layered one, so a service that implements
            // both interfaces is treated as double-layered. For example "Acc:h1//p1" passes ("h1",
            // "p1"), and any other parameter count returns null.
            if (service is ICloudStorageDoubleLayeredService doubleLayeredService)
            {
                if (parameters.Length != 2)
                {
                    return null;
                }

                return doubleLayeredService.GetCloudStorageClient(parameters[0], parameters[1])
                    .AsCompatible();
            }
            else if (service is ICloudStorageLayeredService layeredService)
            {
                if (parameters.Length != 1)
                {
                    return null;
                }

                return layeredService.GetCloudStorageClient(parameters[0])
                    .AsCompatible();
            }
            else
            {
                // A service with no layering accepts only a bare service key; a key with any
                // parameters returns null.
                if (parameters.Length != 0)
                {
                    return null;
                }

                return service.GetCloudStorageClient()
                    .AsCompatible();
            }
        }

        /// <summary>
        /// A lookup by full path that is not cancelled (FindFileAsync with CancellationToken.None).
        /// </summary>
        public static System.Threading.Tasks.Task<IFile> FindFileAsync(this ICloudStorageClient client, string path)
        {
            return client.FindFileAsync(path, System.Threading.CancellationToken.None);
        }

        private static ICloudStorageClient AsCompatible(this ICloudStorageClient client)
        {
            // Only clients that report no path lookup are wrapped; all others are returned
            // unchanged.
            if (!client.SupportsFindPath)
            {
                return new CompatibleCloudStorageClient(client);
            }

            return client;
        }

        /// <summary>
        /// Only the service part decides the result: the parameters are parsed and then discarded,
        /// so "X:a//b" and "X" give the same service. The match ignores case.
        /// </summary>
        public static ICloudStorageService GetService(string key, SettingsProvider settings)
        {
            if (!TryParseCloudStorageKey(key, out var serviceKey, out _))
            {
                return null;
            }

            if (string.Equals(serviceKey, BoxClient.Key, StringComparison.OrdinalIgnoreCase))
            {
                return ServiceManager.GetService<BoxClient>(settings);
            }
            else if (string.Equals(serviceKey, AccClient.Key, StringComparison.OrdinalIgnoreCase))
            {
                return ServiceManager.GetService<AccClient>(settings);
            }
            else if (string.Equals(serviceKey, CatendaHub.CatendaHubClient.Key, StringComparison.OrdinalIgnoreCase))
            {
                return ServiceManager.GetService<CatendaHub.CatendaHubClient>(settings);
            }
            else if (string.Equals(serviceKey, Dropbox.DropboxClient.Key, StringComparison.OrdinalIgnoreCase))
            {
                return ServiceManager.GetService<Dropbox.DropboxClient>(settings);
            }
            else
            {
                return null;
            }
        }

        public static ICloudStorageService GetService(Uri url, SettingsProvider settings)
        {
            if (url == null)
            {
                return null;
            }
            else if (BoxClient.IsSharedLink(url))
            {
                return ServiceManager.GetService<BoxClient>(settings);
            }
            else if (Dropbox.DropboxClient.IsSharedLink(url))
            {
                return ServiceManager.GetService<Dropbox.DropboxClient>(settings);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Chooses by the runtime type of the entry; null and any other type give null.
        /// </summary>
        public static ICloudStorageService GetService(IEntry entry, SettingsProvider settings)
        {
            if (entry is BoxEntry)
            {
                return ServiceManager.GetService<BoxClient>(settings);
            }
            else if (entry is AccEntry)
            {
                return ServiceManager.GetService<AccClient>(settings);
            }
            else if (entry is CatendaHub.CatendaHubEntry)
            {
                return ServiceManager.GetService<CatendaHub.CatendaHubClient>(settings);
            }
            else if (entry is Dropbox.DropboxEntry)
            {
                return ServiceManager.GetService<Dropbox.DropboxClient>(settings);
            }
            else
            {
                return null;
            }
        }

        public static string GetServiceName(string key)
        {
            if (!TryParseCloudStorageKey(key, out var serviceKey, out _))
            {
                return null;
            }

            if (string.Equals(serviceKey, BoxClient.Key, StringComparison.OrdinalIgnoreCase))
            {
                return BoxClient.Name;
            }
            else if (string.Equals(serviceKey, AccClient.Key, StringComparison.OrdinalIgnoreCase))
            {
                return AccClient.Name;
            }
            else if (string.Equals(serviceKey, CatendaHub.CatendaHubClient.Key, StringComparison.OrdinalIgnoreCase))
            {
                return CatendaHub.CatendaHubClient.Name;
            }
            else if (string.Equals(serviceKey, Dropbox.DropboxClient.Key, StringComparison.OrdinalIgnoreCase))
            {
                return Dropbox.DropboxClient.Name;
            }
            else
            {
                return null;
            }
        }

        public static string GetServiceName(Uri url)
        {
            if (BoxClient.IsSharedLink(url))
            {
                return BoxClient.Name;
            }
            else if (Dropbox.DropboxClient.IsSharedLink(url))
            {
                return Dropbox.DropboxClient.Name;
            }
            else
            {
                return null;
            }
        }

        public static string GetServiceName(IEntry entry)
        {
            if (entry is BoxEntry)
            {
                return BoxClient.Name;
            }
            else if (entry is AccEntry)
            {
                return AccClient.Name;
            }
            else if (entry is CatendaHub.CatendaHubEntry)
            {
                return CatendaHub.CatendaHubClient.Name;
            }
            else if (entry is Dropbox.DropboxEntry)
            {
                return Dropbox.DropboxClient.Name;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Yields the four service keys in the same order GetService and GetServiceName test them.
        /// </summary>
        public static IEnumerable<string> GetServiceKeys()
        {
            yield return BoxClient.Key;
            yield return AccClient.Key;
            yield return Web.CatendaHub.CatendaHubClient.Key;
            yield return Dropbox.DropboxClient.Key;
        }

        /// <summary>
        /// For example ("Acc", "h1", "p1") gives "Acc:h1//p1", and no parameters give the service
        /// key alone. More than two parameters build a key that TryParseCloudStorageKey rejects.
        /// </summary>
        public static string GetCloudStorageKey(
            string serviceKey,
            params string[] serviceParams)
        {
            if (serviceParams == null || serviceParams.Length == 0)
            {
                return serviceKey;
            }

            return serviceKey + ":" + string.Join("//", serviceParams);
        }

        /// <summary>
        /// Builds keys in the format that TryParseCloudStorageKey reads back. Acc keys carry the
        /// hub and project ids, CatendaHub keys carry the project id, and Box and Dropbox keys
        /// carry no parameters.
        /// </summary>
        public static string GetCloudStorageKey(IEntry entry)
        {
            if (entry is BoxEntry)
            {
                return BoxClient.Key;
            }
            else if (entry is AccEntry accEntry)
            {
                return AccClient.Key +
                    ":" + accEntry.HubId +
                    "//" + accEntry.ProjectId;
            }
            else if (entry is CatendaHub.CatendaHubEntry catendaHubEntry)
            {
                return CatendaHub.CatendaHubClient.Key +
                    ":" + catendaHubEntry.ProjectId;
            }
            else if (entry is Dropbox.DropboxEntry)
            {
                return Dropbox.DropboxClient.Key;
            }
            else
            {
                return null;
            }
        }

        public static bool TryParseCloudStorageKey(
            string key,
            out string serviceKey,
            out string[] serviceParams)
        {
            // The out values are set to null before any early return, so callers see null on
            // failure.
            serviceKey = null;
            serviceParams = null;

            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            var match = CloudStorageKeyRegex.Match(key);
            if (match.Success)
            {
                serviceKey = match.Groups[1].Value;
                // Skip(2) drops group 0 (the whole match) and group 1 (the service). Groups for
                // absent optional parts are empty and are filtered out by length, so "X" gives an
                // empty array and "X:a" gives ["a"].
                serviceParams = match.Groups.Cast<Group>()
                    .Skip(2)
                    .Where(group => group.Length >= 1)
                    .Select(group => group.Value)
                    .ToArray();
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
