/*
 * Checks zones, zone countries, weight ranges and the rates table by calling the admin actions
 * over HTTP and reading results back through the list endpoints. Each test starts its own
 * StoreHost, so ids start from 1 and the tests can use literal ids such as zoneId=1. The
 * assertions also rely on the currencies, countries and states the host provides.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Tests
{
    /// <summary>
    /// Zones, zone countries, weight ranges and the rates grid, through the admin endpoints
    /// </summary>
    public class ZoneTests
    {
        [Fact]
        public async Task AddZonePopup_prepares_the_form_and_inserts_the_zone_of_its_method()
        {
            // Disposing the host at the end of the test stops the server and removes its database.
            using var host = new StoreHost();
            var form = await host.GetJson(StoreHost.Admin + "AddZonePopup?shippingMethodId=1");
            Assert.Equal(1, form.GetProperty("shippingMethodId").GetInt32());
            // basePriceTextBox must be filled in so the form can show a price input with a
            // currency.
            Assert.NotEqual(JsonValueKind.Null, form.GetProperty("basePriceTextBox").ValueKind);
            var currencies = form.GetProperty("availableCurrencies").EnumerateArray().ToList();
            Assert.Equal(["US Dollar", "Euro"], currencies.Select(currency => currency.GetProperty("text").GetString()));
            // The first currency, US Dollar, comes preselected.
            Assert.True(currencies[0].GetProperty("selected").GetBoolean());

            // An empty BasePrice is accepted and stored as 0, as shown below. Because
            // FreeShippingOverXEnabled is absent, the value 50 is stored as null.
            Assert.True((await host.PostJson("AddZonePopup", "ShippingMethodId=1&BasePrice=&PricePerUnit=1.5&FreeShippingOverXValue=50")).GetProperty("result").GetBoolean());
            await host.Post("AddZonePopup", "ShippingMethodId=1&BasePrice=7&BasePriceTextBox.CurrencyCode=USD&FreeShippingOverXEnabled=true&FreeShippingOverXValue=50");
            // This zone belongs to method 2, so method 1's list must still hold only two zones.
            await host.Post("AddZonePopup", "ShippingMethodId=2&BasePrice=9");

            var zones = (await host.PostJson("ZoneList", "shippingMethodId=1")).EnumerateArray().ToList();
            Assert.Equal([0m, 7m], zones.Select(zone => zone.GetProperty("basePrice").GetDecimal()));
            Assert.Equal(JsonValueKind.Null, zones[0].GetProperty("freeShippingOverXValue").ValueKind);
            Assert.Equal(50m, zones[1].GetProperty("freeShippingOverXValue").GetDecimal());
            Assert.Single((await host.PostJson("ZoneList", "shippingMethodId=2")).EnumerateArray());

            // A non-numeric BasePrice returns errors keyed by field name and inserts nothing, so
            // the count stays at 2.
            var invalid = await host.PostJson("AddZonePopup", "ShippingMethodId=1&BasePrice=abc");
            Assert.True(invalid.GetProperty("errors").TryGetProperty("BasePrice", out _));
            Assert.Equal(2, (await host.PostJson("ZoneList", "shippingMethodId=1")).GetArrayLength());
        }

        [Fact]
        public async Task EditZonePopup_updates_the_zone_and_DeleteZone_removes_it()
        {
            using var host = new StoreHost();
            // An unknown zone id gives a redirect rather than an error. It can only be seen
            // because the client does not follow redirects.
            Assert.Equal(HttpStatusCode.Redirect, (await host.Client.GetAsync(StoreHost.Admin + "EditZonePopup?zoneId=5")).StatusCode);
            await host.Post("AddZonePopup", "ShippingMethodId=1&BasePrice=7&BasePriceTextBox.CurrencyCode=USD&PricePerUnit=2&PricePerUnitTextBox.CurrencyCode=USD");
            var zoneId = (await host.PostJson("ZoneList", "shippingMethodId=1"))[0].GetProperty("id").GetInt32();
            Assert.Equal(7m, (await host.GetJson(StoreHost.Admin + $"EditZonePopup?zoneId={zoneId}")).GetProperty("basePrice").GetDecimal());

            // Clearing PricePerUnit saves it as 0 in place of the earlier 2.
            await host.Post("EditZonePopup", $"Id={zoneId}&ShippingMethodId=1&BasePrice=8&BasePriceTextBox.CurrencyCode=USD&PricePerUnit=&PricePerUnitTextBox.CurrencyCode=USD");
            var zone = (await host.PostJson("ZoneList", "shippingMethodId=1"))[0];
            Assert.Equal(8m, zone.GetProperty("basePrice").GetDecimal());
            Assert.Equal(0m, zone.GetProperty("pricePerUnit").GetDecimal());

            await host.Post("DeleteZone", $"zoneId={zoneId}");
            Assert.Equal(0, (await host.PostJson("ZoneList", "shippingMethodId=1")).GetArrayLength());
        }

        [Fact]
        public async Task Zone_countries_are_added_with_their_postcodes_listed_with_names_and_deleted()
        {
            using var host = new StoreHost();
            var states = await host.PostJson("GetAvailableStateProvinces", "countryId=2");
            Assert.Equal(["Bavaria", "Berlin"], states.EnumerateArray().Select(state => state.GetProperty("text").GetString()));

            // The trailing space in the zip is trimmed, so the list returns "1000, 2000".
            await host.Post("AddZoneCountry", "zoneId=1&countryId=1&stateProvinceId=2&zip=1000, 2000 ");
            // stateProvinceId=0 adds the whole country, and the list shows a null state name for
            // it.
            await host.Post("AddZoneCountry", "zoneId=1&countryId=2&stateProvinceId=0&zip=");
            var list = (await host.PostJson("ZoneCountryList", "zoneId=1")).EnumerateArray().ToList();
            Assert.Equal(["United States", "Germany"], list.Select(entry => entry.GetProperty("countryName").GetString()));
            Assert.Equal("New York", list[0].GetProperty("stateProvinceName").GetString());
            Assert.Equal(JsonValueKind.Null, list[1].GetProperty("stateProvinceName").ValueKind);
            Assert.Equal(["1000, 2000", ""], list.Select(entry => entry.GetProperty("zip").GetString()));

            // The first entry is deleted by the id read from the list, which leaves Germany as the
            // only entry.
            await host.Post("DeleteZoneCountry", $"zoneCountryId={list[0].GetProperty("id").GetInt32()}");
            Assert.Equal("Germany", (await host.PostJson("ZoneCountryList", "zoneId=1"))[0].GetProperty("countryName").GetString());
        }

        [Fact]
        public async Task Weight_ranges_are_listed_with_the_primary_weight_unit_and_deleted()
        {
            using var host = new StoreHost();
            // Weight unit 3 is made primary, so the limit of 2 is listed as "2 lb(s)".
            await host.Post("SaveGeneralSettings", "PrimaryWeightId=3");
            await host.Post("AddWeightRange", "shippingMethodId=1&higherLimit=2");
            await host.Post("AddWeightRange", "shippingMethodId=2&higherLimit=5");
            // Single proves that the range of method 2 is left out.
            var range = (await host.PostJson("WeightRangeList", "shippingMethodId=1")).EnumerateArray().Single();
            Assert.Equal("2 lb(s)", range.GetProperty("higherLimitStr").GetString());

            await host.Post("SaveGeneralSettings", "PrimaryWeightId=2");
            // After unit 2 becomes primary, the same stored limit is shown converted, as "0.125
            // lb".
            Assert.Equal("0.125 lb", (await host.PostJson("WeightRangeList", "shippingMethodId=1"))[0].GetProperty("higherLimitStr").GetString());

            await host.Post("DeleteWeightRange", $"weightRangeId={range.GetProperty("id").GetInt32()}");
            Assert.Equal(0, (await host.PostJson("WeightRangeList", "shippingMethodId=1")).GetArrayLength());
        }

        [Fact]
        public async Task SetRate_sets_changes_and_clears_a_cell_of_the_rates_table()
        {
            using var host = new StoreHost();
            await host.Post("SaveGeneralSettings", "PrimaryWeightId=3");
            // Zones 1 and 2 belong to method 1 and zone 3 to method 2. Ranges 1 and 2, with limits
            // 2 and 5, belong to method 1.
            await host.Post("AddZonePopup", "ShippingMethodId=1&BasePrice=1");
            await host.Post("AddZonePopup", "ShippingMethodId=1&BasePrice=2");
            await host.Post("AddZonePopup", "ShippingMethodId=2&BasePrice=3");
            await host.Post("AddWeightRange", "shippingMethodId=1&higherLimit=2");
            await host.Post("AddWeightRange", "shippingMethodId=1&higherLimit=5");

            await host.Post("SetRate", "zoneId=1&weightRangeId=1&rate=10");
            await host.Post("SetRate", "zoneId=1&weightRangeId=2&rate=20");
            await host.Post("SetRate", "zoneId=2&weightRangeId=2&rate=30");
            // A second SetRate on the same cell overwrites 20 with 25.
            await host.Post("SetRate", "zoneId=1&weightRangeId=2&rate=25");
            // With no rate given, the cell of zone 2 and range 2 is cleared.
            await host.Post("SetRate", "zoneId=2&weightRangeId=2");

            var table = await host.PostText("RatesTable", "shippingMethodId=1");
            // The header row must include a USD currency column.
            Assert.Contains("%;\">USD</th>", table);
            // Cells come row by row for each zone and then each range: zone 1 gives 10 and 25, and
            // zone 2 gives two blanks. Zone 3 is left out because it belongs to method 2.
            Assert.Equal(["10", "25", "", ""], Regex.Matches(table, "<td class=\"grid-breakpoint\">(.*)</td>").Select(cell => cell.Groups[1].Value));
        }
    }
}
