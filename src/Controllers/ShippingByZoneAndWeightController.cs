/*
 * Admin-only endpoints for the plugin's configuration screen. Most actions return models or JSON
 * for client-side grids and popups rather than full pages. General settings are saved as one
 * settings object. Zones, zone countries, weight ranges and rates are read, created, changed and
 * deleted through the plugin's shipping service. Zones and weight ranges belong to a shipping
 * method id, and zone countries belong to a zone id. Each rate is keyed by a zone id plus a weight
 * range id, so RatesTable draws one row per zone and one column per range, and SetRate writes or
 * clears a single cell of that grid.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Domain.Directory;
using Nop.Plugin.Shipping.ByZoneAndWeight.Domain;
using Nop.Plugin.Shipping.ByZoneAndWeight.Models;
using Nop.Plugin.Shipping.ByZoneAndWeight.Services;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Shipping;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Mvc.Filters;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Controllers
{
    [AuthorizeAdmin]
    [Area(AreaNames.Admin)]
    public partial class ShippingByZoneAndWeightController : BasePluginController
    {
        #region Methods

        /// <summary>
        /// Returns the configuration view with a new, empty model; no stored settings are loaded
        /// here, so LimitMethodsToCreated always starts as false.
        /// </summary>
        [HttpGet]
        public ActionResult Configure()
        {
            var model = new ConfigurationModel();
            return View("~/Plugins/Shipping.ByZoneAndWeight/Views/Configure.cshtml", model);
        }

        /// <summary>
        /// Builds a new settings object from the posted values and saves it without merging it with
        /// the stored one. An AuxiliaryWeightId of 0 is taken as no auxiliary unit and is stored as
        /// null, so 0 becomes null and 3 stays 3.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> SaveGeneralSettings(SettingsModel model)
        {
            //save settings
            var settings = new ShippingByZoneAndWeightSettings
            {
                LimitMethodsToCreated = model.LimitMethodsToCreated,
                ZipPostalCodeOnCheckout = model.ZipPostalCodeOnCheckout,
                PrimaryWeightId = model.PrimaryWeightId,
                AuxiliaryWeightId = model.AuxiliaryWeightId == 0 ? null : model.AuxiliaryWeightId,
                ConversionRate = model.ConversionRate
            };

            await _settingService.SaveSettingAsync(settings);

            // Success is an empty 200 response with no data.
            return Ok();
        }

        /// <summary>
        /// Returns the shipping methods from the plugin service inside a search model, so the grid
        /// reads them from AvailableShippingMethods.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ShippingMethodList()
        {
            //prepare model
            var model = new ShippingMethodSearchModel
            {
                AvailableShippingMethods = await _shippingByZoneAndWeightService.GetAllShippingMethodsAsync(null)
            };

            return Ok(model);
        }

        /// <summary>
        /// Loads one shipping method for editing, and an unknown id redirects to the admin shipping
        /// method list. The PrimaryWeightId in the plugin settings must resolve to a measure
        /// weight, otherwise the user is sent to Configure. General settings therefore need a valid
        /// primary weight saved before a method can be configured here.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult> ConfigureShippingMethod(int id)
        {
            var shippingMethod = await _shippingService.GetShippingMethodByIdAsync(id);
            if (shippingMethod == null)
                return RedirectToAction("List", "ShippingMethod", new { area = AreaNames.Admin });

            var settings = await _settingService.LoadSettingAsync<ShippingByZoneAndWeightSettings>();

            var model = new ShippingMethodModel
            {
                ShippingMethodId = shippingMethod.Id,
                Name = shippingMethod.Name
            };

            //prepare available delivery dates
            model.AvailableDeliveryDates = await PrepareAvailableDeliveryDatesAsync();

            var measureWeight = await _measureService.GetMeasureWeightByIdAsync(settings.PrimaryWeightId);
            if (measureWeight == null)
                return RedirectToAction("Configure", "ShippingByZoneAndWeight");

            model.WeightUnitName = measureWeight.Name;

            return Ok(model);
        }

        /// <summary>
        /// Only checks the posted model and shows a success notification; no field of the model is
        /// stored. Invalid input returns the serialized ModelState errors as JSON.
        /// </summary>
        [HttpPost]
        public ActionResult ConfigureShippingMethod(ShippingMethodModel model)
        {
            if (!ModelState.IsValid)
                return ErrorJson(ModelState.SerializeErrors());

            //notification
            _notificationService.SuccessNotification(_localizationService.GetResourceAsync("Admin.Plugins.Saved").Result);

            // An empty object is returned so the client still gets a JSON body on success.
            return Ok(new {});
        }

        /// <summary>
        /// Maps each stored zone of the shipping method to a ZoneModel for the grid; the number box
        /// and currency fields are left unset.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ZoneList(int shippingMethodId)
        {
            //prepare model
            var zones = await _shippingByZoneAndWeightService.GetZonesAsync(shippingMethodId);
            var model = zones.Select(zone => new ZoneModel
            {
                Id = zone.Id,
                ShippingMethodId = zone.ShippingMethodId,
                LowerWeightLimit = zone.LowerWeightLimit,
                UpperWeightLimit = zone.UpperWeightLimit,
                BasePrice = zone.BasePrice,
                PricePerUnit = zone.PricePerUnit,
                FreeShippingOverXEnabled = zone.FreeShippingOverXEnabled,
                FreeShippingOverXValue = zone.FreeShippingOverXValue,
                ProductOverridesEnabled = zone.ProductOverridesEnabled,
                ExcludeShippableItems = zone.ExcludeShippableItems
            }).ToList();

            return Ok(model);
        }

        /// <summary>
        /// Prepares a blank zone form for the given shipping method. Two sets of number box
        /// settings are built from the primary store currency: one with the defaults, and one with
        /// smallestAllowedZero set to decimal.Zero. Only the lower weight limit uses the second
        /// set; the other three inputs share the first.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult> AddZonePopup(int shippingMethodId)
        {
            //prepare nullable number boxes
            var zeroBoxes = _shippingByZoneAndWeightService.PrepareNullableTextBoxes(
                await _currencyService.GetCurrencyByIdAsync(_currencySettings.PrimaryStoreCurrencyId));
            var nonZeroBoxes = _shippingByZoneAndWeightService.PrepareNullableTextBoxes(
                await _currencyService.GetCurrencyByIdAsync(_currencySettings.PrimaryStoreCurrencyId),
                smallestAllowedZero: decimal.Zero);

            var model = new ZoneModel
            {
                ShippingMethodId = shippingMethodId,
                BasePriceTextBox = zeroBoxes,
                PricePerUnitTextBox = zeroBoxes,
                LowerWeightLimitTextBox = nonZeroBoxes,
                UpperWeightLimitTextBox = zeroBoxes
            };

            //prepare available currencies
            var currencies = await _currencyService.GetAllCurrenciesAsync();
            // Lists all currencies by their localized names and preselects the primary store
            // currency.
            model.AvailableCurrencies = await currencies.SelectAwait(async currency => new SelectListItem
            {
                Value = currency.Id.ToString(),
                Text = await _localizationService.GetLocalizedAsync(currency, p => p.Name),
                Selected = currency.Id == _currencySettings.PrimaryStoreCurrencyId
            }).ToListAsync();

            return Ok(model);
        }

        /// <summary>
        /// On valid input, each nullable number goes through NormalizeInputedZeroBoxes. An empty
        /// value, or a value whose text box settings were not posted back, becomes 0 before the
        /// zone is built.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> AddZonePopup(ZoneModel model)
        {
            if (ModelState.IsValid)
            {
                model.LowerWeightLimit = NormalizeInputedZeroBoxes(model.LowerWeightLimit, model.LowerWeightLimitTextBox);
                model.UpperWeightLimit = NormalizeInputedZeroBoxes(model.UpperWeightLimit, model.UpperWeightLimitTextBox);
                model.BasePrice = NormalizeInputedZeroBoxes(model.BasePrice, model.BasePriceTextBox);
                model.PricePerUnit = NormalizeInputedZeroBoxes(model.PricePerUnit, model.PricePerUnitTextBox);

                var shippingZone = new ShippingByZoneAndWeightZone
                {
                    ShippingMethodId = model.ShippingMethodId,
                    LowerWeightLimit = model.LowerWeightLimit,
                    UpperWeightLimit = model.UpperWeightLimit,
                    BasePrice = model.BasePrice ?? 0,
                    PricePerUnit = model.PricePerUnit ?? 0,
                    FreeShippingOverXEnabled = model.FreeShippingOverXEnabled,
                    ProductOverridesEnabled = model.ProductOverridesEnabled,
                    ExcludeShippableItems = model.ExcludeShippableItems
                };

                // FreeShippingOverXValue is copied only when the option is on, so a new zone
                // without it keeps a null value.
                if (model.FreeShippingOverXEnabled)
                    shippingZone.FreeShippingOverXValue = model.FreeShippingOverXValue;

                await _shippingByZoneAndWeightService.InsertZoneAsync(shippingZone);

                // Result = true marks success. The error branch below also answers with status
                // 200, returning the posted model and the serialized errors, so the client tells
                // the two apart by the body.
                return Ok(new { Result = true });
            }

            //prepare model if the error occured
            return Ok(new
            {
                model,
                Errors = ModelState.SerializeErrors()
            });
        }

        /// <summary>
        /// Loads a zone for editing, and a missing zone redirects to the shipping method list. The
        /// form gets the same two number box sets as AddZonePopup, but its currency list has no
        /// preselected item.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult> EditZonePopup(int zoneId)
        {
            var zone = await _shippingByZoneAndWeightService.GetZoneByIdAsync(zoneId);
            if (zone == null)
                return RedirectToAction("List", "ShippingMethod", new { area = AreaNames.Admin });

            //prepare nullable number boxes
            var zeroBoxes = _shippingByZoneAndWeightService.PrepareNullableTextBoxes(
                await _currencyService.GetCurrencyByIdAsync(_currencySettings.PrimaryStoreCurrencyId));
            var nonZeroBoxes = _shippingByZoneAndWeightService.PrepareNullableTextBoxes(
                await _currencyService.GetCurrencyByIdAsync(_currencySettings.PrimaryStoreCurrencyId),
                smallestAllowedZero: decimal.Zero);

            //prepare available currencies
            var currencies = await _currencyService.GetAllCurrenciesAsync();
            var model = new ZoneModel
            {
                Id = zone.Id,
                ShippingMethodId = zone.ShippingMethodId,
                AvailableCurrencies = await currencies.SelectAwait(async currency => new SelectListItem
                {
                    Value = currency.Id.ToString(),
                    Text = await _localizationService.GetLocalizedAsync(currency, p => p.Name)
                }).ToListAsync(),
                BasePriceTextBox = zeroBoxes,
                PricePerUnitTextBox = zeroBoxes,
                LowerWeightLimitTextBox = nonZeroBoxes,
                UpperWeightLimitTextBox = zeroBoxes
            };

            // Copies the stored zone values onto the model, including null for weight limits or a
            // free shipping value that were never set.
            model.LowerWeightLimit = zone.LowerWeightLimit;
            model.UpperWeightLimit = zone.UpperWeightLimit;
            model.BasePrice = zone.BasePrice;
            model.PricePerUnit = zone.PricePerUnit;
            model.FreeShippingOverXEnabled = zone.FreeShippingOverXEnabled;
            model.FreeShippingOverXValue = zone.FreeShippingOverXValue;
            model.ProductOverridesEnabled = zone.ProductOverridesEnabled;
            model.ExcludeShippableItems = zone.ExcludeShippableItems;

            return Ok(model);
        }

        /// <summary>
        /// Updates an existing zone in place. If the id no longer exists, nothing is saved, but the
        /// response still reports Result = true.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> EditZonePopup(ZoneModel model)
        {
            if (ModelState.IsValid)
            {
                var shippingZone = await _shippingByZoneAndWeightService.GetZoneByIdAsync(model.Id);
                if (shippingZone != null)
                {
                    // Weight limits and prices are normalized as in AddZonePopup, so a cleared
                    // input is stored as 0 rather than null; an empty upper limit becomes 0.
                    shippingZone.LowerWeightLimit =
                        NormalizeInputedZeroBoxes(model.LowerWeightLimit, model.LowerWeightLimitTextBox);

                    shippingZone.UpperWeightLimit =
                        NormalizeInputedZeroBoxes(model.UpperWeightLimit, model.UpperWeightLimitTextBox);

                    shippingZone.BasePrice = NormalizeInputedZeroBoxes(model.BasePrice, model.BasePriceTextBox);
                    shippingZone.PricePerUnit = NormalizeInputedZeroBoxes(model.PricePerUnit, model.PricePerUnitTextBox);

                    shippingZone.FreeShippingOverXEnabled = model.FreeShippingOverXEnabled;
                    // When free shipping is turned off, the FreeShippingOverXValue stored before
                    // is kept unchanged.
                    if (model.FreeShippingOverXEnabled)
                        shippingZone.FreeShippingOverXValue = model.FreeShippingOverXValue;

                    shippingZone.ProductOverridesEnabled = model.ProductOverridesEnabled;

                    shippingZone.ExcludeShippableItems = model.ExcludeShippableItems;

                    await _shippingByZoneAndWeightService.UpdateZoneAsync(shippingZone);
                }

                return Ok(new { Result = true });
            }

            //prepare available currencies
            var currencies = await _currencyService.GetAllCurrenciesAsync();
            // The currency list is rebuilt for the returned model, since only the posted values
            // were bound, and the primary store currency is preselected.
            model.AvailableCurrencies = await currencies.SelectAwait(async c => new SelectListItem
            {
                Value = c.Id.ToString(),
                Text = await _localizationService.GetLocalizedAsync(c, p => p.Name),
                Selected = c.Id == _currencySettings.PrimaryStoreCurrencyId
            }).ToListAsync();

            //prepare model if the error occured
            return Ok(new
            {
                model,
                Errors = ModelState.SerializeErrors()
            });
        }

        /// <summary>
        /// Deletes the zone if it exists and ignores unknown ids. It calls the service without
        /// awaiting and returns no body.
        /// </summary>
        [HttpPost]
        public void DeleteZone(int zoneId)
        {
            var zone = _shippingByZoneAndWeightService.GetZoneByIdAsync(zoneId).Result;
            if (zone != null)
                _shippingByZoneAndWeightService.DeleteZone(zone);
        }

        /// <summary>
        /// Lists a zone's country entries and looks up country and state names by id; an id that
        /// matches nothing gives a null name. The postcodes are joined with ", ", so ["1000",
        /// "2000"] becomes "1000, 2000", and an empty list becomes an empty string.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> ZoneCountryList(int zoneId)
        {
            //prepare model
            var model = await (await _shippingByZoneAndWeightService.GetZoneCountriesByZoneIdAsync(zoneId)).SelectAwait(async x => new ZoneCountryModel
            {
                Id = x.Id,
                CountryName = (await _countryService.GetCountryByIdAsync(x.CountryId))?.Name,
                StateProvinceName = (await _stateProvinceService.GetStateProvinceByIdAsync(x.StateProvinceId))?.Name,
                Zip = x.Zip.Any() ? string.Join(", ", x.Zip) : string.Empty
            }).ToListAsync();

            return Ok(model);
        }

        /// <summary>
        /// Returns the states of one country as select items, with the id as value and the name as
        /// text.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetAvailableStateProvinces(int countryId)
        {
            var result = (await _stateProvinceService.GetStateProvincesByCountryIdAsync(countryId)).Select(p => new SelectListItem
            {
                Text = p.Name,
                Value = p.Id.ToString()
            }).ToList();

            return Json(result);
        }

        /// <summary>
        /// Stores a country entry for a zone. The zip text is split on commas and each part is
        /// trimmed, so "1000, 2000 " gives ["1000", "2000"], while null or empty text gives an
        /// empty list. The stateProvinceId is stored as received, including 0.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> AddZoneCountry(int zoneId, int countryId, int stateProvinceId, string zip)
        {
            await _shippingByZoneAndWeightService.InsertZoneCountryAsync(new ShippingByZoneAndWeightZoneCountry
            {
                ZoneId = zoneId,
                CountryId = countryId,
                StateProvinceId = stateProvinceId,
                Zip = string.IsNullOrEmpty(zip) ? new List<string>() : zip.Split(',').Select(z => z.Trim()).ToList()
            });

            return Json(new { Result = true });
        }

        /// <summary>
        /// Deletes a zone country entry if it is found; unknown ids are ignored.
        /// </summary>
        [HttpPost]
        public async Task DeleteZoneCountry(int zoneCountryId)
        {
            var zoneCountry = await _shippingByZoneAndWeightService.GetZoneCountryByIdAsync(zoneCountryId);
            if (zoneCountry != null)
                await _shippingByZoneAndWeightService.DeleteZoneCountryAsync(zoneCountry);
        }

        /// <summary>
        /// Lists the weight ranges of a method, each upper limit formatted by FormatWeightValue.
        /// The measure weight is fetched again for every range.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> WeightRangeList(int shippingMethodId)
        {
            //prepare model
            var weightRanges = await _shippingByZoneAndWeightService.GetWeightRangesAsync(shippingMethodId);
            var model = await weightRanges.SelectAwait(async x => new WeightRangeModel
            {
                Id = x.Id,
                HigherLimit = x.HigherLimit,
                HigherLimitStr = FormatWeightValue(x.HigherLimit, await _shippingByZoneAndWeightService.GetMeasureWeightByIdAsync())
            }).ToListAsync();

            return Ok(model);
        }

        /// <summary>
        /// A range is stored with only its upper limit and its shipping method id.
        /// </summary>
        [HttpPost]
        public async Task AddWeightRange(int shippingMethodId, decimal higherLimit)
        {
            await _shippingByZoneAndWeightService.InsertWeightRangeAsync(new ShippingByZoneAndWeightRange
            {
                ShippingMethodId = shippingMethodId,
                HigherLimit = higherLimit
            });
        }

        /// <summary>
        /// Deletes the weight range if it is found; unknown ids are ignored.
        /// </summary>
        [HttpPost]
        public async Task DeleteWeightRange(int weightRangeId)
        {
            var weightRange = await _shippingByZoneAndWeightService.GetWeightRangeByIdAsync(weightRangeId);
            if (weightRange != null)
                await _shippingByZoneAndWeightService.DeleteWeightRangeAsync(weightRange);
        }

        /// <summary>
        /// Builds the rates grid as an HTML fragment of thead and tbody and returns it as a plain
        /// string instead of a view.
        /// </summary>
        [HttpPost]
        public async Task<string> RatesTable(int shippingMethodId)
        {
            var model = new RatesModel();

            //default rate
            var currency = await _currencyService.GetCurrencyByIdAsync(_currencySettings.PrimaryStoreCurrencyId);
            // The top-left header cell shows the primary currency code, or stays empty when that
            // currency is not found.
            if (currency != null)
                model.DefaultRateValue = currency.CurrencyCode;

            //prepare rate zones
            var zones = await _shippingByZoneAndWeightService.GetZonesAsync(shippingMethodId);

            //prepare rate weight ranges
            var weightRanges = await _shippingByZoneAndWeightService.GetWeightRangesAsync(shippingMethodId);
            // Keeps only the id and formatted limit of each range; the order of this list sets the
            // column order used below.
            foreach (var weightRange in weightRanges)
            {
                model.WeightRanges.Add(new WeightRangeModel
                {
                    Id = weightRange.Id,
                    HigherLimitStr = FormatWeightValue(weightRange.HigherLimit, await _shippingByZoneAndWeightService.GetMeasureWeightByIdAsync())
                });
            }

            await using var writer = new StringWriter();
            writer.WriteLine("<thead>");

            // Every column gets an equal share of the width, counting the zone column: 3 ranges
            // give 100 / 4 = 25%, and no ranges give 100%.
            var width = 100.0 / (model.WeightRanges.Count + 1);
            writer.WriteLine("<tr>");
            // The width is written with the invariant culture, so the CSS gets a dot as decimal
            // separator, as in 33.3333333333333%.
            writer.WriteLine($"<th style=\"width:{width.ToString(CultureInfo.InvariantCulture)}%;\">{model.DefaultRateValue}</th>");
            foreach (var weightRange in model.WeightRanges)
                writer.WriteLine($"<th style=\"width:{width.ToString(CultureInfo.InvariantCulture)}%;\">{weightRange.HigherLimitStr}</th>");

            writer.WriteLine("</tr>");
            writer.WriteLine("</thead>");
            writer.WriteLine("<tbody>");

            // One row per zone, headed by its base price and price per unit as "base + perUnit",
            // for example "5 + 1.5".
            foreach (var zone in zones)
            {
                writer.WriteLine("<tr>");
                var priceStr = $"{zone.BasePrice.ToString(CultureInfo.InvariantCulture)} + {zone.PricePerUnit.ToString(CultureInfo.InvariantCulture)}";
                writer.WriteLine($"<th class=\"grid-breakpoint\">{priceStr}</th>");

                //prepare rates
                foreach (var weightRange in model.WeightRanges)
                {
                    // Each zone and range pair is looked up with its own service call, so the grid
                    // makes one call per cell. With no stored rate, a new default rate stands in.
                    var rates = await _shippingByZoneAndWeightService.GetRatesAsync(zone.Id, weightRange.Id);
                    var rate = rates.FirstOrDefault() ?? new ShippingByZoneAndWeightRate();
                    var formattedAmount = rate.IsRateAmountSet ? rate.RateAmount.ToString(CultureInfo.InvariantCulture) : string.Empty;
                    writer.WriteLine($"<td class=\"grid-breakpoint\">{formattedAmount}</td>");
                }

                writer.WriteLine("</tr>");
            }

            writer.WriteLine("</tbody>");

            return writer.ToString();
        }

        /// <summary>
        /// A null rate clears the cell by deleting the stored rates for that zone and range pair.
        /// Any value, including 0, is added or updated instead.
        /// </summary>
        [HttpPost]
        public async Task SetRate(int zoneId, int weightRangeId, decimal? rate)
        {
            await _shippingByZoneAndWeightService.SetRate(zoneId, weightRangeId, rate);
        }

        #endregion
    }
}
