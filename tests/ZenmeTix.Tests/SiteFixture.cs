using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ZenmeTix.Tests
{
    /// <summary>
    /// Spustí web tak, jak říká README (./run.sh), na vlastním portu s čerstvou databází, a na konci ho zastaví.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        public int Port { get; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
        public string DataDirectory { get; }
        public string SiteDirectory { get; }
        private readonly Process site;

        public SiteFixture()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "run.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            SiteDirectory = Path.Combine(root, "src");
            DataDirectory = Path.Combine(Path.GetTempPath(), "zenmetix-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDirectory);

            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var start = new ProcessStartInfo("bash", "\"" + Path.Combine(root, "run.sh") + "\"") { UseShellExecute = false };
            start.EnvironmentVariables["PORT"] = Port.ToString();
            start.EnvironmentVariables["ZENMETIX_DATA"] = DataDirectory;
            site = Process.Start(start);

            using (var client = NewClient())
            {
                var deadline = DateTime.Now.AddMinutes(5);
                while (true)
                {
                    try
                    {
                        if ((int)client.GetAsync("/Error/NotFound").Result.StatusCode == 404) break;
                    }
                    catch (AggregateException) { }
                    if (site.HasExited || DateTime.Now > deadline) throw new Exception("Web se nespustil.");
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// Klient s vlastními cookies, bez automatického přesměrování
        /// </summary>
        public HttpClient NewClient()
        {
            var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() };
            return new HttpClient(handler) { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromMinutes(3) };
        }

        public void Dispose()
        {
            Process.Start("kill", "-TERM " + site.Id).WaitForExit();
            site.WaitForExit(30000);
            Directory.Delete(DataDirectory, true);
        }
    }

    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    public static class HttpClientExtensions
    {
        public static HttpResponseMessage Get(this HttpClient client, string url)
        {
            return client.GetAsync(url).Result;
        }

        public static string Text(this HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        public static HttpResponseMessage Post(this HttpClient client, string url, params string[] fields)
        {
            var values = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < fields.Length; i += 2)
                values.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return client.PostAsync(url, new FormUrlEncodedContent(values)).Result;
        }
    }
}
