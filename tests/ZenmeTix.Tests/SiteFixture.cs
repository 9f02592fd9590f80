/*
 * Runs the web site as a child process for the test collection and gives tests HTTP clients and
 * direct database access. The constructor finds the source directory and makes a fresh temporary
 * data directory. Start then launches run.sh with PORT and ZENMETIX_DATA set and polls until the
 * site answers, and Dispose stops the process and deletes the data. Clients come from NewClient
 * with their own cookies and no redirect following, and the extension methods block on each
 * request and add the antiforgery token that form posts need.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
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
        /// <summary>
        /// Port of the process started by the constructor; processes from later Start calls use
        /// their own ports.
        /// </summary>
        public int Port { get; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
        /// <summary>
        /// Holds the site's SQLite file, so Query and every site process started here share one
        /// database.
        /// </summary>
        public string DataDirectory { get; }
        public string SiteDirectory { get; }
        private readonly Process site;

        public SiteFixture()
        {
            // CallerFilePath gives the compile-time path of this source file, so two levels up
            // from its folder and then "src" is the site's source directory.
            SiteDirectory = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "src"));
            // A new Guid per fixture gives each run an empty directory for the site to create its
            // database in.
            DataDirectory = Path.Combine(Path.GetTempPath(), "zenmetix-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDirectory);

            site = Start(out int port);
            Port = port;
        }

        private static string ThisFile([System.Runtime.CompilerServices.CallerFilePath] string path = "")
        {
            return path;
        }

        /// <summary>
        /// Další běh webu nad stejnou databází, na volném portu
        /// </summary>
        public Process Start(out int port)
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding port 0 lets the OS pick a free loopback port, which is released again for
            // the site to take.
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // run.sh is expected in the parent of the src directory.
            var start = new ProcessStartInfo("bash", "\"" + Path.Combine(Path.GetDirectoryName(SiteDirectory), "run.sh") + "\"") { UseShellExecute = false };
            start.EnvironmentVariables["PORT"] = port.ToString();
            start.EnvironmentVariables["ZENMETIX_DATA"] = DataDirectory;
            var process = Process.Start(start);

            using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port) })
            {
                var deadline = DateTime.Now.AddMinutes(5);
                while (true)
                {
                    try
                    {
                        // The not-found page answering 404 means the site is up. A refused
                        // connection surfaces through Result as an AggregateException and is
                        // retried.
                        if ((int)client.GetAsync("/Error/NotFound").Result.StatusCode == 404) return process;
                    }
                    catch (AggregateException) { }
                    // Gives up when the script exits early or five minutes pass, checking every
                    // half second.
                    if (process.HasExited || DateTime.Now > deadline) throw new Exception("Web se nespustil.");
                    Thread.Sleep(500);
                }
            }
        }

        public static void Stop(Process process)
        {
            // Sends SIGTERM through kill so the site can shut down, then waits up to 30 seconds
            // for the process to exit.
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit(30000);
        }

        /// <summary>
        /// Klient s vlastními cookies, bez automatického přesměrování
        /// </summary>
        public HttpClient NewClient()
        {
            // Redirects are left unfollowed so tests can assert 302 and Location. The private
            // cookie container keeps each client's sign-in separate.
            var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() };
            return new HttpClient(handler) { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromMinutes(3) };
        }

        /// <summary>
        /// Přihlášený klient
        /// </summary>
        public HttpClient SignIn(string userName, string password)
        {
            var client = NewClient();
            var response = client.Post("/Account/Login", "UserName", userName, "Password", password);
            // Login redirects on success; any other status means the form was rejected.
            if ((int)response.StatusCode != 302) throw new Exception("Přihlášení " + userName + " selhalo.");
            return client;
        }

        /// <summary>
        /// Nově registrovaný a přihlášený uživatel
        /// </summary>
        public HttpClient Register(string userName)
        {
            var client = NewClient();
            var response = client.Post("/Account/Register", "UserName", userName, "Email", userName + "@example.cz", "Password", "heslo123", "ConfirmPassword", "heslo123");
            if ((int)response.StatusCode != 302) throw new Exception("Registrace " + userName + " selhala.");
            return client;
        }

        /// <summary>
        /// Správce z výchozích dat (jméno a heslo z Web.config)
        /// </summary>
        public HttpClient Admin()
        {
            return SignIn("admin", "ZmenTo-123");
        }

        /// <summary>
        /// První hodnota dotazu nad databází webu
        /// </summary>
        public string Query(string sql)
        {
            using (var connection = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(DataDirectory, "ZenmeTix.sqlite")))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                // ExecuteScalar gives the first column of the first row. Convert.ToString turns no
                // row (null) or DBNull into "", which tests compare against.
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        public void Dispose()
        {
            Stop(site);
            // Runs after Stop, so the site process no longer uses the directory.
            Directory.Delete(DataDirectory, true);
        }
    }

    /// <summary>
    /// Test classes in the "Site" collection share the one SiteFixture, and xUnit runs them one
    /// after another, not in parallel.
    /// </summary>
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

        /// <summary>
        /// Token formulářů (__RequestVerificationToken) pro aktuálního uživatele klienta
        /// </summary>
        public static string[] Token(this HttpClient client, string[] fields)
        {
            // A caller that already supplies the token keeps its fields unchanged.
            if (Array.IndexOf(fields, "__RequestVerificationToken") >= 0) return fields;
            // The token is scraped from the login page with this client's cookies, so it matches
            // the cookie the site checks it against.
            var token = Regex.Match(client.Get("/Account/Login").Text(), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value;
            return new[] { "__RequestVerificationToken", token }.Concat(fields).ToArray();
        }

        /// <summary>
        /// Formulář multipart/form-data se souborem v poli fileField
        /// </summary>
        public static HttpResponseMessage PostFile(this HttpClient client, string url, string fileField, string fileName, byte[] file, params string[] fields)
        {
            var content = new MultipartFormDataContent();
            // Fields are flat name/value pairs, with the token pair put in front.
            fields = client.Token(fields);
            for (int i = 0; i < fields.Length; i += 2)
                content.Add(new StringContent(fields[i + 1]), fields[i]);
            // A null file sends the form with no file part at all, as the tests do when a picture
            // is omitted.
            if (file != null)
                content.Add(new ByteArrayContent(file), fileField, fileName);
            return client.PostAsync(url, content).Result;
        }

        public static HttpResponseMessage Post(this HttpClient client, string url, params string[] fields)
        {
            var values = new List<KeyValuePair<string, string>>();
            fields = client.Token(fields);
            for (int i = 0; i < fields.Length; i += 2)
                values.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return client.PostAsync(url, new FormUrlEncodedContent(values)).Result;
        }
    }
}
