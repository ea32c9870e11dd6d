/*
 * Sends one file to a URL as a multipart form post and returns either the reply text or the error,
 * blocking the calling thread until the request finishes.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.WebApi
{
    public static class Upload
    {
        /// <summary>
        /// Posts one file as multipart/form-data field paramName. Returns { server reply, null } or
        /// { null, exception }; never throws.
        /// </summary>
        public static object[] HttpUploadFile(string url, string file, string paramName, string contentType)
        {
            try
            {
                // A new client is created for each call. When the five-minute timeout runs out,
                // the exception comes back in the second slot.
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) })
                using (FileStream stream = File.OpenRead(file))
                using (MultipartFormDataContent form = new MultipartFormDataContent())
                {
                    StreamContent part = new StreamContent(stream);
                    part.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                    // The part carries the file's bare name, without folders, as its file name.
                    form.Add(part, paramName, Path.GetFileName(file));
                    using (HttpResponseMessage response = client.PostAsync(url, form).GetAwaiter().GetResult())
                    {
                        // A status outside 2xx throws here, so only a successful reply reaches the
                        // caller as text.
                        response.EnsureSuccessStatusCode();
                        return new object[] { response.Content.ReadAsStringAsync().GetAwaiter().GetResult(), null };
                    }
                }
            }
            catch (Exception ex)
            {
                return new object[] { null, ex };
            }
        }
    }
}
