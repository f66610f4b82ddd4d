/*
 * These tests check the plug-in end to end, with each test building its own StoreHost. The first
 * checks that installation leaves the plug-in's tables, its settings rows and its configuration
 * link. The second builds zones, zone countries, weight ranges and rates through admin posts. It
 * then reads the JSON options that the checkout endpoint returns for several destinations and
 * weights.
 */
using LinqToDB;
using LinqToDB.Data;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Configuration;
using Nop.Data;
using Nop.Services.Shipping;
using Xunit;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Tests
{
    /// <summary>
    /// The plug-in class as the host installs it and asks it for rates at checkout
    /// </summary>
    public class CheckoutTests
    {
        [Fact]
        public void The_host_installs_the_plugin_tables_and_settings_and_links_its_configuration_page()
        {
            using var host = new StoreHost();
            using var scope = host.Services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<NopDataConnection>();

            // There must be four tables prefixed ShippingByZoneAndWeight, which the embedded
            // schema script creates during InstallAsync.
            Assert.Equal(4, db.Execute<int>("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name LIKE 'ShippingByZoneAndWeight%'"));
            Assert.Contains(db.GetTable<Setting>(), setting => setting.Name.StartsWith("shippingbyzoneandweightsettings."));
            // Exactly one rate computation method is registered, so the host picked up only this
            // plug-in.
            var plugin = Assert.Single(scope.ServiceProvider.GetServices<IShippingRateComputationMethod>());
            Assert.Equal("/Admin/ShippingByZoneAndWeight/Configure", plugin.GetConfigurationPageUrl());
        }

        [Fact]
        public async Task Checkout_gets_the_rate_of_the_destination_zone_and_the_weight_band()
        {
            using var host = new StoreHost();
            // Zones 1 and 2 go to Ground (method 1) and zone 3 to Next Day Air (method 2), taking
            // ids from 1 in the order they are added.
            await host.Post("AddZonePopup", "ShippingMethodId=1");
            await host.Post("AddZonePopup", "ShippingMethodId=1");
            await host.Post("AddZonePopup", "ShippingMethodId=2");
            // Countries and states are numbered in seed order: United States 1, Germany 2, France
            // 3, and California 1, New York 2, Bavaria 3, Berlin 4. Zone 1 is California with zip
            // 1000, zone 2 all of Germany (state 0), and zone 3 Berlin.
            await host.Post("AddZoneCountry", "zoneId=1&countryId=1&stateProvinceId=1&zip=1000");
            await host.Post("AddZoneCountry", "zoneId=2&countryId=2&stateProvinceId=0");
            await host.Post("AddZoneCountry", "zoneId=3&countryId=2&stateProvinceId=4");
            // Ground gets bands up to 2, 5 and 10 (ranges 1 to 3), and Next Day Air one up to 5
            // (range 4).
            foreach (var (method, limit) in new[] { (1, 2), (1, 5), (1, 10), (2, 5) })
                await host.Post("AddWeightRange", $"shippingMethodId={method}&higherLimit={limit}");
            foreach (var (zone, range, rate) in new[] { (1, 1, 10), (1, 2, 20), (1, 3, 30), (2, 1, 40), (2, 2, 50), (3, 4, 60) })
                await host.Post("SetRate", $"zoneId={zone}&weightRangeId={range}&rate={rate}");

            // In California, weight 1.5 falls in range 1 (rate 10) and weight 3 in range 2 (rate
            // 20). Bavaria matches only the all-Germany zone 2. Berlin at weight 3 matches zone 2
            // for Ground (rate 50) and zone 3 for Next Day Air (rate 60).
            Assert.Equal("[{\"name\":\"Ground\",\"rate\":10}]", await Checkout(host, 1, 1, 1.5m));
            Assert.Equal("[{\"name\":\"Ground\",\"rate\":20}]", await Checkout(host, 1, 1, 3));
            Assert.Equal("[{\"name\":\"Ground\",\"rate\":40}]", await Checkout(host, 2, 3, 1.5m));
            Assert.Equal("[{\"name\":\"Ground\",\"rate\":50},{\"name\":\"Next Day Air\",\"rate\":60}]", await Checkout(host, 2, 4, 3));
            // New York and France lie in no zone, so no options come back.
            Assert.Equal("[]", await Checkout(host, 1, 2, 1.5m));
            Assert.Equal("[]", await Checkout(host, 3, 0, 1.5m));
        }

        private static Task<string> Checkout(StoreHost host, int countryId, int stateProvinceId, decimal weight) =>
            host.Client.GetStringAsync($"/checkout/shipping-options?countryId={countryId}&stateProvinceId={stateProvinceId}&zip=1000&weight={weight}");
    }
}
