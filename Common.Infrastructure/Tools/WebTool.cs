using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Common.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Common.Infrastructure.Tools
{
    public static class WebTool
    {
        public static string GetJsonFromObject(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T GetObjectFromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Online when this machine has a network connection.
        /// </summary>
        public static bool IsOnline()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public static bool IsEmailValid(string email)
        {
            return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// Posts the JSON data; a failure is swallowed, since nothing waits for the answer.
        /// </summary>
        public static async Task PostRequest(string url, string data = "")
        {
            try
            {
                await SendAsync(url, data, "application/json");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Posts the login as JSON; the answer is the error text, or the licence's web hash.
        /// </summary>
        public static async Task<Tuple<string, string>> LoginJsonRequestAsync(string url, object data)
        {
            try
            {
                JObject answer = JObject.Parse(await SendAsync(url, data.GetJsonFromObject(), "application/json"));
                return Tuple.Create((string)answer["error"], (string)answer["hash"]);
            }
            catch
            {
                return Tuple.Create("Connection to the server failed. Please try again later.".Translate(), (string)null);
            }
        }

        /// <summary>
        /// Posts form data and gives the answer, or an empty string where there is none.
        /// </summary>
        public static async Task<string> RequestUserDataPostAsync(string url, string data)
        {
            try
            {
                return await SendAsync(url, data, "application/x-www-form-urlencoded");
            }
            catch
            {
                return string.Empty;
            }
        }

        private static async Task<string> SendAsync(string url, string data, string contentType)
        {
            var request = WebRequest.CreateHttp(url);
            request.Method = "POST";
            request.ContentType = contentType;
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            using (Stream stream = await request.GetRequestStreamAsync())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            using (WebResponse response = await request.GetResponseAsync())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
