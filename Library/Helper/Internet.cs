/*
 * Network helpers: a connectivity check, reverse geocoding of a position, reading a JSON field,
 * and HttpClient creation from the Proxy settings. GetAddressFromGeoCoding reads the service URL
 * from the common ini named by the Proxy and adds the query. It fetches through a client from
 * CreateHttpClient and returns the raw JSON for OpenStreetMap, or display_name extracted by
 * GetValueFromJson for the other providers.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text.Json;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Helper
{
    public static class Internet
    {
        /// <summary>Reverse geocoding service; common ini [MAPS] GeoCodingUrl points elsewhere.</summary>
        public const string GEOCODING_URL = "https://nominatim.openstreetmap.org/reverse";

        /// <summary>True when a network other than loopback is up. Never throws.</summary>
        public static bool IsConnectedToInternet()
        {
            try
            {
                // This only reports whether some interface is up, not whether the internet
                // answers; any exception counts as offline.
                return NetworkInterface.GetIsNetworkAvailable();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Address at the position: the service's JSON for OpenStreetMap (the caller picks "name"
        /// or "display_name"), the plain address text for the other providers. "" when the
        /// service can't be reached; an answer with an error status throws.
        /// </summary>
        public static string GetAddressFromGeoCoding(string mapProvider, LatLon latLon, Proxy proxy)
        {
            if (latLon == null)
            {
                return string.Empty;
            }

            string url = IniFile.ReadFromIni(proxy?.IniFileCommon, IniFile.INI_SECTION.MAPS, "GeoCodingUrl", string.Empty);
            if (string.IsNullOrEmpty(url))
            {
                url = GEOCODING_URL;
            }
            // Invariant culture keeps the decimal point: latitude 52.5 and longitude 13.4 give
            // ...?format=jsonv2&lat=52.5&lon=13.4, never 52,5.
            url = string.Format(CultureInfo.InvariantCulture, "{0}?format=jsonv2&lat={1}&lon={2}", url, latLon.Latitude, latLon.Longitude);

            string json;
            try
            {
                using (HttpClient client = CreateHttpClient(proxy))
                {
                    // This blocks on the async call, and the client, with its handler, is disposed
                    // after each request.
                    json = client.GetStringAsync(url).GetAwaiter().GetResult();
                }
            }
            catch (HttpRequestException ex) when (ex.StatusCode == null)
            {
                // A null StatusCode means no HTTP response arrived. HTTP error statuses carry a
                // code, fail the filter and propagate, as do exceptions other than
                // HttpRequestException.
                return string.Empty;
            }

            // This comparison is ordinal and case-sensitive, so the provider text must match
            // OPENSTREETMAP exactly to get the raw JSON.
            return string.Equals(mapProvider, IniFile.MAP_PROVIDER.OPENSTREETMAP) ? json : GetValueFromJson(json, "display_name");
        }

        /// <summary>Top-level string value of the key, or "" when missing or not JSON.</summary>
        public static string GetValueFromJson(string json, string key)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    // A root that is not an object, a missing key, or a non-string value such as a
                    // number or null all fall through to "".
                    if (document.RootElement.ValueKind == JsonValueKind.Object &&
                        document.RootElement.TryGetProperty(key, out JsonElement element) &&
                        element.ValueKind == JsonValueKind.String)
                    {
                        return element.GetString();
                    }
                }
            }
            catch (JsonException)
            {
            }
            return string.Empty;
        }

        public static HttpClient CreateHttpClient(Proxy proxy)
        {
            HttpClientHandler handler = new HttpClientHandler();
            // A null proxy gives a null switch value and takes the default branch, so no proxy is
            // used.
            switch (proxy?.KindOfProxy)
            {
                case Proxy.KIND_OF_PROXY.PROXY_DEFAULT:
                    handler.UseDefaultCredentials = true;
                    handler.DefaultProxyCredentials = CredentialCache.DefaultCredentials;
                    break;
                case Proxy.KIND_OF_PROXY.PROXY_SERVER:
                    // The port text goes through Convert.ToInt32, so a non-numeric port throws a
                    // FormatException here.
                    handler.Proxy = string.IsNullOrEmpty(proxy.Port) ? new WebProxy(proxy.Host) : new WebProxy(proxy.Host, Convert.ToInt32(proxy.Port));
                    handler.Proxy.Credentials = new NetworkCredential(proxy.User, proxy.Password);
                    break;
                case Proxy.KIND_OF_PROXY.NETWORK:
                    // NETWORK sends the credentials to the target server itself and bypasses any
                    // proxy.
                    handler.Credentials = new NetworkCredential(proxy.User, proxy.Password);
                    handler.UseProxy = false;
                    break;
                default:
                    handler.UseProxy = false;
                    break;
            }
            // Each request is limited to ten seconds.
            HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
            // The OpenStreetMap service refuses requests without a user agent.
            client.DefaultRequestHeaders.UserAgent.ParseAdd("Jalnolin-WaterCom/1.0");
            return client;
        }
    }
}
