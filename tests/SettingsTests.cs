/*
 * These tests drive the plug-in's admin endpoints through a StoreHost and read back what they
 * store. They cover the shipping method list, the configuration form, saving general settings, the
 * per-method page and its post. They also cover how per-method values kept under store id 2
 * combine with shared values under store id 0. Stored values are read through the host's
 * ISettingService, and notifications through the singleton NotificationService.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Nop.Plugin.Shipping.ByZoneAndWeight.Services;
using Nop.Services.Configuration;
using Nop.Services.Messages;
using Xunit;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Tests
{
    /// <summary>
    /// The configuration page, the general settings, the shipping method screen and the per-method settings
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public async Task ShippingMethodList_answers_the_methods_of_the_host_database()
        {
            using var host = new StoreHost();
            // The names come from the host's seeded shipping method rows, in Id order.
            var methods = (await host.PostJson("ShippingMethodList")).GetProperty("availableShippingMethods");

            Assert.Equal(["Ground", "Next Day Air"], methods.EnumerateArray().Select(method => method.GetProperty("name").GetString()));
        }

        [Fact]
        public async Task Configure_renders_a_form_that_posts_the_general_settings()
        {
            using var host = new StoreHost();
            var page = await host.Client.GetStringAsync(StoreHost.Admin + "Configure");

            Assert.Contains("action=\"/Admin/ShippingByZoneAndWeight/SaveGeneralSettings\"", page);
            Assert.Contains("name=\"PrimaryWeightId\"", page);
        }

        [Fact]
        public async Task SaveGeneralSettings_stores_the_posted_values_and_auxiliary_weight_zero_as_none()
        {
            using var host = new StoreHost();
            // AuxiliaryWeightId 0 is posted to mean no auxiliary unit and is read back as null,
            // while ConversionRate 2.5 comes back as the decimal 2.5.
            await host.Post("SaveGeneralSettings", "LimitMethodsToCreated=true&PrimaryWeightId=3&AuxiliaryWeightId=0&ConversionRate=2.5");
            var settings = await LoadSettings(host);
            Assert.True(settings.LimitMethodsToCreated);
            Assert.Equal(3, settings.PrimaryWeightId);
            Assert.Null(settings.AuxiliaryWeightId);
            Assert.Equal(2.5m, settings.ConversionRate);

            // A nonzero auxiliary id is stored as posted.
            await host.Post("SaveGeneralSettings", "PrimaryWeightId=3&AuxiliaryWeightId=4");
            Assert.Equal(4, (await LoadSettings(host)).AuxiliaryWeightId);
        }

        [Fact]
        public async Task ConfigureShippingMethod_shows_the_method_with_its_delivery_dates_and_primary_weight()
        {
            using var host = new StoreHost();
            // With the installed defaults, where PrimaryWeightId is 0, the method page sends the
            // admin back to the general configuration page.
            var unset = await host.Client.GetAsync(StoreHost.Admin + "ConfigureShippingMethod/1");
            Assert.Equal("/Admin/ShippingByZoneAndWeight/Configure", unset.Headers.Location?.OriginalString);

            await host.Post("SaveGeneralSettings", "PrimaryWeightId=2");
            // Once a primary unit is set, an unknown method id redirects to the host's shipping
            // method list.
            var unknown = await host.Client.GetAsync(StoreHost.Admin + "ConfigureShippingMethod/99");
            Assert.Equal(HttpStatusCode.Redirect, unknown.StatusCode);
            Assert.Equal("/Admin/ShippingMethod/List", unknown.Headers.Location?.OriginalString);

            var model = await host.GetJson(StoreHost.Admin + "ConfigureShippingMethod/2");
            Assert.Equal(2, model.GetProperty("shippingMethodId").GetInt32());
            Assert.Equal("Next Day Air", model.GetProperty("name").GetString());
            // PrimaryWeightId 2 is the second seeded weight, ounce(s), whose name the page shows
            // as the unit.
            Assert.Equal("ounce(s)", model.GetProperty("weightUnitName").GetString());
            // The delivery date list starts with an empty entry ahead of the two seeded dates.
            Assert.Equal(["", "1-2 days", "3-5 days"],
                model.GetProperty("availableDeliveryDates").EnumerateArray().Select(date => date.GetProperty("text").GetString()));
        }

        [Fact]
        public async Task ConfigureShippingMethod_post_notifies_success_or_answers_the_errors()
        {
            using var host = new StoreHost();
            // A valid post answers an empty JSON object and adds one success notification.
            Assert.Equal("{}", await host.PostText("ConfigureShippingMethod", "ShippingMethodId=1&UnconfiguredWeightRangeRate=5"));
            Assert.Single(host.Services.GetRequiredService<NotificationService>().Messages);

            // A rate that is not a number answers its model error under the field name and adds no
            // notification, so the count stays at one.
            var invalid = await host.PostJson("ConfigureShippingMethod", "ShippingMethodId=1&UnconfiguredWeightRangeRate=abc");
            Assert.True(invalid.GetProperty("error").TryGetProperty("UnconfiguredWeightRangeRate", out _));
            Assert.Single(host.Services.GetRequiredService<NotificationService>().Messages);
        }

        [Fact]
        public async Task UpdateSettings_keeps_each_method_keyword_and_GetSettings_reads_it_back()
        {
            using var host = new StoreHost();
            using var scope = host.Services.CreateScope();
            var settingService = scope.ServiceProvider.GetRequiredService<ISettingService>();
            var service = scope.ServiceProvider.GetRequiredService<IShippingByZoneAndWeightService>();
            // Method 2's keyword kg and LimitMethodsToCreated true are stored under store id 2,
            // one row per property.
            var method = new ShippingByZoneAndWeightSettings { MeasureWeightSystemKeyword = "kg", LimitMethodsToCreated = true };
            await settingService.SaveSettingAsync(method, settings => settings.MeasureWeightSystemKeyword, 2, false);
            await settingService.SaveSettingAsync(method, settings => settings.LimitMethodsToCreated, 2, false);

            // UpdateSettings receives the shared values: keyword lb and PrimaryWeightId 3.
            await service.UpdateSettings(new ShippingByZoneAndWeightSettings { MeasureWeightSystemKeyword = "lb", PrimaryWeightId = 3 });

            Assert.Equal("lb", (await settingService.LoadSettingAsync<ShippingByZoneAndWeightSettings>()).MeasureWeightSystemKeyword);
            // GetSettings(2) takes kg and true from the rows under store id 2. It takes
            // PrimaryWeightId 3 from store id 0, because the setting service falls back to store
            // id 0 for keys missing under the store asked for.
            var second = await service.GetSettings(2);
            Assert.Equal("kg", second.MeasureWeightSystemKeyword);
            Assert.True(second.LimitMethodsToCreated);
            Assert.Equal(3, second.PrimaryWeightId);
        }

        private static async Task<ShippingByZoneAndWeightSettings> LoadSettings(StoreHost host)
        {
            // Settings are loaded in a scope of their own, apart from the requests that posted
            // them.
            using var scope = host.Services.CreateScope();
            return await scope.ServiceProvider.GetRequiredService<ISettingService>().LoadSettingAsync<ShippingByZoneAndWeightSettings>();
        }
    }
}
