/*
 * Answers the store's checkout requests for shipping rates, and installs the plug-in's tables and
 * default settings. At checkout, the host lists shipping methods for the destination country. Each
 * one is passed to the injected rate service with the address, weight and subtotal. A method whose
 * rate comes back null is left out, and every other method becomes an option named after it.
 * Installation runs an SQL script embedded in the assembly through the data provider, then saves a
 * new settings object.
 */
using System.IO;
using System.Threading.Tasks;
using Nop.Data;
using Nop.Plugin.Shipping.ByZoneAndWeight.Services;
using Nop.Services.Configuration;
using Nop.Services.Shipping;

namespace Nop.Plugin.Shipping.ByZoneAndWeight
{
    /// <summary>
    /// Shipping by zone and weight computation method: the plugin class that the store installs and
    /// asks for rates at checkout
    /// </summary>
    public class ShippingByZoneAndWeightComputationMethod : IShippingRateComputationMethod
    {
        private readonly INopDataProvider _dataProvider;
        private readonly ISettingService _settingService;
        private readonly IShippingService _shippingService;
        private readonly IShippingByZoneAndWeightService _shippingByZoneAndWeightService;

        public ShippingByZoneAndWeightComputationMethod(INopDataProvider dataProvider,
            ISettingService settingService,
            IShippingService shippingService,
            IShippingByZoneAndWeightService shippingByZoneAndWeightService)
        {
            _dataProvider = dataProvider;
            _settingService = settingService;
            _shippingService = shippingService;
            _shippingByZoneAndWeightService = shippingByZoneAndWeightService;
        }

        /// <summary>
        /// Gets a shipping option for each shipping method that has a rate for the destination and weight
        /// </summary>
        public async Task<GetShippingOptionResponse> GetShippingOptionsAsync(GetShippingOptionRequest getShippingOptionRequest)
        {
            var response = new GetShippingOptionResponse();

            foreach (var shippingMethod in await _shippingService.GetAllShippingMethodsAsync(getShippingOptionRequest.CountryId))
            {
                // A request without a country is looked up as country 0, and the two out values of
                // the rate lookup are discarded here.
                var rate = _shippingByZoneAndWeightService.GetRate(shippingMethod.Id, getShippingOptionRequest.CountryId ?? 0,
                    getShippingOptionRequest.StateProvinceId, getShippingOptionRequest.ZipPostalCode,
                    getShippingOptionRequest.Weight, getShippingOptionRequest.SubTotal, out _, out _);

                // A null rate leaves the method out of the options rather than offering it at
                // zero.
                if (rate != null)
                    response.ShippingOptions.Add(new ShippingOption { Name = shippingMethod.Name, Rate = rate.RateAmount });
            }

            return response;
        }

        public string GetConfigurationPageUrl()
        {
            return "/Admin/ShippingByZoneAndWeight/Configure";
        }

        /// <summary>
        /// Creates the plugin tables and saves the default settings
        /// </summary>
        public async Task InstallAsync()
        {
            // The script is an embedded resource. If it is missing, GetManifestResourceStream
            // gives null and the StreamReader constructor throws, so no settings are saved.
            using var schema = new StreamReader(GetType().Assembly.GetManifestResourceStream(
                "Nop.Plugin.Shipping.ByZoneAndWeight.Data.schema.sql"));
            await _dataProvider.ExecuteNonQueryAsync(await schema.ReadToEndAsync());

            // Each property is saved at its C# default (false, 0 or null), so the administrator
            // must still choose a primary weight unit.
            await _settingService.SaveSettingAsync(new ShippingByZoneAndWeightSettings());
        }
    }
}
