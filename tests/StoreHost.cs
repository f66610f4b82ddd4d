/*
 * Runs the web host under test against a database file of its own in the temp folder, and deletes
 * that file when the host is disposed. Helpers send URL-encoded forms to the admin
 * shipping-by-zone route. A non-success status makes a call throw; otherwise the helper returns
 * the response, its text or its parsed JSON.
 */
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Tests
{
    /// <summary>
    /// The host from stubs/Nop.Web, started on a new database of its own
    /// </summary>
    public class StoreHost : WebApplicationFactory<Program>
    {
        /// <summary>
        /// A new GUID for each instance gives every test its own file, so tests never see each
        /// other's rows.
        /// </summary>
        private readonly string _databaseFile = Path.Combine(Path.GetTempPath(), $"nop-test-{Guid.NewGuid():N}.db");
        private HttpClient _client;

        public const string Admin = "/Admin/ShippingByZoneAndWeight/";

        /// <summary>
        /// Pooling=False keeps no pooled connections holding the file when Dispose deletes it.
        /// </summary>
        protected override void ConfigureWebHost(IWebHostBuilder builder) =>
            builder.UseSetting("ConnectionStrings:Nop", $"Data Source={_databaseFile};Pooling=False");

        /// <summary>
        /// Created once per host. Redirects are not followed, so tests can assert a Redirect status
        /// directly.
        /// </summary>
        public HttpClient Client => _client ??= CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        public async Task<HttpResponseMessage> Post(string action, string form = "")
        {
            var response = await Client.PostAsync(Admin + action, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded"));
            response.EnsureSuccessStatusCode();
            return response;
        }

        public async Task<string> PostText(string action, string form = "") =>
            await (await Post(action, form)).Content.ReadAsStringAsync();

        public async Task<JsonElement> PostJson(string action, string form = "") =>
            JsonDocument.Parse(await PostText(action, form)).RootElement;

        public async Task<JsonElement> GetJson(string path) =>
            JsonDocument.Parse(await Client.GetStringAsync(path)).RootElement;

        protected override void Dispose(bool disposing)
        {
            // The base disposal runs first so the server stops before its database file is
            // deleted.
            base.Dispose(disposing);
            File.Delete(_databaseFile);
        }
    }
}
