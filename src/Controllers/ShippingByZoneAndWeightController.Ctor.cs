/*
 * Constructor and injected services of the admin controller, kept in their own part of the partial
 * class. Services arrive through constructor injection and are held in read-only fields for the
 * actions in the other parts.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Plugin.Shipping.ByZoneAndWeight.Services;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Shipping;
using Nop.Services.Shipping.Date;
using Nop.Services.Shipping.Pickup;
using Nop.Core.Domain.Directory;
using Nop.Plugin.Shipping.ByZoneAndWeight.Domain;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Controllers
{
    public partial class ShippingByZoneAndWeightController
    {
        #region Fields

        /// <summary>
        /// Supplies PrimaryStoreCurrencyId, which picks the currency for the number box settings,
        /// the preselected currency and the rates grid header.
        /// </summary>
        private readonly CurrencySettings _currencySettings;
        private readonly ICurrencyService _currencyService;
        private readonly ICountryService _countryService;
        private readonly IDateRangeService _dateRangeService;
        private readonly ILocalizationService _localizationService;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Used for zone, zone country, weight range and rate storage, number box preparation and
        /// the measure weight in range labels.
        /// </summary>
        private readonly IShippingByZoneAndWeightService _shippingByZoneAndWeightService;
        /// <summary>
        /// Looks up the primary weight unit from the settings in ConfigureShippingMethod.
        /// </summary>
        private readonly IMeasureService _measureService;
        private readonly IPickupPluginManager _pickupPluginManager;
        private readonly IPriceFormatter _priceFormatter;
        /// <summary>
        /// Loads and saves the plugin's general settings as one object.
        /// </summary>
        private readonly ISettingService _settingService;
        private readonly IShippingService _shippingService;
        private readonly IStateProvinceService _stateProvinceService;

        #endregion Fields

        #region Ctor

        /// <summary>
        /// Each parameter is stored as received, without null checks.
        /// </summary>
        public ShippingByZoneAndWeightController(CurrencySettings currencySettings,
            ICurrencyService currencyService,
            ICountryService countryService,
            IDateRangeService dateRangeService,
            ILocalizationService localizationService,
            INotificationService notificationService,
            IShippingByZoneAndWeightService shippingByZoneAndWeightService,
            IMeasureService measureService,
            IPickupPluginManager pickupPluginManager,
            IPriceFormatter priceFormatter,
            ISettingService settingService,
            IShippingService shippingService,
            IStateProvinceService stateProvinceService)
        {
            _currencySettings = currencySettings;
            _currencyService = currencyService;
            _countryService = countryService;
            _dateRangeService = dateRangeService;
            _localizationService = localizationService;
            _notificationService = notificationService;
            _shippingByZoneAndWeightService = shippingByZoneAndWeightService;
            _measureService = measureService;
            _pickupPluginManager = pickupPluginManager;
            _priceFormatter = priceFormatter;
            _settingService = settingService;
            _shippingService = shippingService;
            _stateProvinceService = stateProvinceService;
        }

        #endregion Ctor
    }
}
