/*
 * Stores and reads the plugin's data: per-method settings through the settings service, and zones,
 * zone-country assignments, weight ranges and rates through four repositories. The data is built
 * up in steps: zones and their country assignments, weight ranges per shipping method, then a
 * price for each zone and range pair through SetRate. GetRate reads all of it back in one query.
 * That query picks visible zones matching the destination, joins their rates to the method's
 * weight ranges, and returns the first match in zone display order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Data;
using Nop.Data;
using Nop.Plugin.Shipping.ByZoneAndWeight.Domain;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Shipping;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Shipping;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Services
{
    /// <summary>
    /// Shipping by weight and/or subtotal and/or number of items in the cart and destination zone service
    /// </summary>
    public partial class ShippingByZoneAndWeightService : IShippingByZoneAndWeightService
    {
        #region Fields

        private readonly ISettingService _settingService;
        private readonly IShippingService _shippingService;
        private readonly IMeasureService _measureService;
        private readonly IRepository<ShippingByZoneAndWeightZone> _shippingByZoneAndWeightZoneRecordRepository;
        private readonly IRepository<ShippingByZoneAndWeightZoneCountry> _shippingByZoneAndWeightCountryRecordRepository;
        private readonly IRepository<ShippingByZoneAndWeightRange> _shippingByZoneAndWeightRangeRecordRepository;
        private readonly IRepository<ShippingByZoneAndWeightRate> _shippingByZoneAndWeightRateRecordRepository;
        private static readonly object _bulkCopyManagerLock = new object();

        #endregion

        #region Ctor

        public ShippingByZoneAndWeightService(ISettingService settingService,
            IShippingService shippingService,
            IMeasureService measureService,
            IRepository<ShippingByZoneAndWeightZone> shippingByZoneAndWeightZoneRecordRepository,
            IRepository<ShippingByZoneAndWeightZoneCountry> shippingByZoneAndWeightCountryRecordRepository,
            IRepository<ShippingByZoneAndWeightRange> shippingByZoneAndWeightRangeRecordRepository,
            IRepository<ShippingByZoneAndWeightRate> shippingByZoneAndWeightRateRecordRepository)
        {
            _settingService = settingService;
            _shippingService = shippingService;
            _measureService = measureService;
            _shippingByZoneAndWeightZoneRecordRepository = shippingByZoneAndWeightZoneRecordRepository;
            _shippingByZoneAndWeightCountryRecordRepository = shippingByZoneAndWeightCountryRecordRepository;
            _shippingByZoneAndWeightRangeRecordRepository = shippingByZoneAndWeightRangeRecordRepository;
            _shippingByZoneAndWeightRateRecordRepository = shippingByZoneAndWeightRateRecordRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the store's shipping methods
        /// </summary>
        /// <param name="filterByCountryId">Country identifier to filter by, or null for all</param>
        /// <returns>List of shipping methods</returns>
        public async Task<IList<ShippingMethod>> GetAllShippingMethodsAsync(int? filterByCountryId)
        {
            return await _shippingService.GetAllShippingMethodsAsync(filterByCountryId);
        }

        /// <summary>
        /// Gets the primary weight unit of the general settings
        /// </summary>
        /// <returns>MeasureWeight, or null when none is set</returns>
        public async Task<MeasureWeight> GetMeasureWeightByIdAsync()
        {
            var settings = await _settingService.LoadSettingAsync<ShippingByZoneAndWeightSettings>();

            return await _measureService.GetMeasureWeightByIdAsync(settings.PrimaryWeightId);
        }

        /// <summary>
        /// Prepares the input settings of a number box that may be left empty
        /// </summary>
        /// <param name="currency">Currency of the box</param>
        /// <param name="smallestAllowedZero">Smallest value allowed, or null for no limit</param>
        /// <returns>NullableNumberBox</returns>
        public NullableNumberBox PrepareNullableTextBoxes(Currency currency, decimal? smallestAllowedZero = null)
        {
            return new NullableNumberBox
            {
                CurrencyCode = currency?.CurrencyCode,
                SmallestAllowed = smallestAllowedZero
            };
        }

        /// <summary>
        /// Gets the settings for the provided shipping method
        /// </summary>
        /// <param name="shippingMethodId">ID of the shipping method</param>
        /// <returns>ShippingByZoneAndWeightSettings</returns>
        public async Task<ShippingByZoneAndWeightSettings> GetSettings(int shippingMethodId)
        {
            // The shipping method id is passed as LoadSettingAsync's scope argument, so each
            // method reads the values stored under its own id rather than a store's.
            return await _settingService.LoadSettingAsync<ShippingByZoneAndWeightSettings>(shippingMethodId);
        }

        /// <summary>
        /// Updates the general settings and saves for each shipping method the associated settings
        /// </summary>
        /// <param name="newSettings">The settings that should be saved</param>
        /// <returns>ShippingByZoneAndWeightSettings</returns>
        public async Task<ShippingByZoneAndWeightSettings> UpdateSettings(ShippingByZoneAndWeightSettings newSettings)
        {
            // The caller's values are written first at the default scope, before the loop below
            // overwrites two properties on this same object.
            await _settingService.SaveSettingAsync(newSettings);

            // With no shipping methods defined the loop does nothing, and newSettings is returned
            // exactly as it was passed in.
            foreach (var shippingMethod in await _shippingService.GetAllShippingMethodsAsync())
            {
                var currentSettings = await _settingService.LoadSettingAsync<ShippingByZoneAndWeightSettings>(shippingMethod.Id);

                // Copying the method's current values in means the two saves below write back what
                // that method already had, so these two keys keep their per-method values while
                // every other property is written only at the default scope above.
                newSettings.MeasureWeightSystemKeyword = currentSettings.MeasureWeightSystemKeyword;
                newSettings.LimitMethodsToCreated = currentSettings.LimitMethodsToCreated;

                // Each call saves one property under the method's id; the trailing false tells the
                // settings service not to clear its cache for these writes.
                await _settingService.SaveSettingAsync(newSettings, settings => settings.MeasureWeightSystemKeyword, shippingMethod.Id, false);
                await _settingService.SaveSettingAsync(newSettings, settings => settings.LimitMethodsToCreated, shippingMethod.Id, false);
            }

            // What comes back is newSettings itself, so after the loop its two copied properties
            // hold the values of the last shipping method visited.
            return newSettings;
        }

        /// <summary>
        /// Gets all zones
        /// </summary>
        /// <param name="shippingMethodId">ID of the shipping method</param>
        /// <returns>ICollection of ShippingByZoneAndWeightZone</returns>
        public async Task<ICollection<ShippingByZoneAndWeightZone>> GetZonesAsync(int shippingMethodId)
        {
            // The zones of this shipping method are read, hidden zones included and in table
            // order; sorting by DisplayOrder and skipping hidden zones happen only in GetRate.
            return await _shippingByZoneAndWeightZoneRecordRepository.Table
                .Where(record => record.ShippingMethodId == shippingMethodId)
                .ToListAsync();
        }

        /// <summary>
        /// Gets a zone
        /// </summary>
        /// <param name="zoneId">Zone identifier</param>
        /// <returns>ShippingByZoneAndWeightZone</returns>
        public async Task<ShippingByZoneAndWeightZone> GetZoneByIdAsync(int zoneId)
        {
            return await _shippingByZoneAndWeightZoneRecordRepository.GetByIdAsync(zoneId);
        }

        /// <summary>
        /// Inserts a zone
        /// </summary>
        /// <param name="zone">Zone</param>
        public async Task InsertZoneAsync(ShippingByZoneAndWeightZone zone)
        {
            await _shippingByZoneAndWeightZoneRecordRepository.InsertAsync(zone);
        }

        /// <summary>
        /// Updates the zone
        /// </summary>
        /// <param name="zone">Zone</param>
        public async Task UpdateZoneAsync(ShippingByZoneAndWeightZone zone)
        {
            await _shippingByZoneAndWeightZoneRecordRepository.UpdateAsync(zone);
        }

        /// <summary>
        /// Deletes a zone
        /// </summary>
        /// <param name="zone">Zone</param>
        public async Task DeleteZone(ShippingByZoneAndWeightZone zone)
        {
            // Only the zone row is removed, and nothing here touches its country assignments or
            // rates.
            await _shippingByZoneAndWeightZoneRecordRepository.DeleteAsync(zone);
        }

        /// <summary>
        /// Gets all zones by zone identifier
        /// </summary>
        /// <param name="zoneId">Zone identifier</param>
        /// <returns>ICollection of ShippingByZoneAndWeightZoneCountry</returns>
        public async Task<ICollection<ShippingByZoneAndWeightZoneCountry>> GetZoneCountriesByZoneIdAsync(int zoneId)
        {
            // ZoneId holds the owning zone's id, so this returns every country and state assignment
            // of that zone.
            return await _shippingByZoneAndWeightCountryRecordRepository.Table
                .Where(record => record.ZoneId == zoneId)
                .ToListAsync();
        }

        /// <summary>
        /// Adds a country to a zone
        /// </summary>
        /// <param name="zoneCountry">Zone assignment for provided country</param>
        public async Task InsertZoneCountryAsync(ShippingByZoneAndWeightZoneCountry zoneCountry)
        {
            await _shippingByZoneAndWeightCountryRecordRepository.InsertAsync(zoneCountry);
        }

        /// <summary>
        /// Deletes the country` assigning
        /// </summary>
        /// <param name="zoneCountry">Zone assignment</param>
        public async Task DeleteZoneCountryAsync(ShippingByZoneAndWeightZoneCountry zoneCountry)
        {
            await _shippingByZoneAndWeightCountryRecordRepository.DeleteAsync(zoneCountry);
        }

        /// <summary>
        /// Gets all weight ranges for the provided shipping method
        /// </summary>
        /// <param name="shippingMethodId">ID of the shipping method</param>
        /// <returns>ICollection of ShippingByZoneAndWeightRange</returns>
        public async Task<ICollection<ShippingByZoneAndWeightRange>> GetWeightRangesAsync(int shippingMethodId)
        {
            // Only rows for this method with both subtotal bounds null count as weight ranges, the
            // same filter GetRate applies, so any range listed here is one the checkout lookup can
            // match against.
            var weightRanges = await _shippingByZoneAndWeightRangeRecordRepository.Table
                .Where(record => record.ShippingMethodId == shippingMethodId)
                .Where(record => record.SubTotalFrom == null && record.Subtotalto == null)
                .ToListAsync();

            // Sorting by From runs in memory after the fetch, so callers get the bands by
            // ascending lower bound, for example 0–2, then 2–5, then 5–10.
            return weightRanges.OrderBy(weightRange => weightRange.From).ToList();
        }

        /// <summary>
        /// Inserts a weight range
        /// </summary>
        /// <param name="weightRange">Weight range</param>
        public async Task InsertWeightRangeAsync(ShippingByZoneAndWeightRange weightRange)
        {
            await _shippingByZoneAndWeightRangeRecordRepository.InsertAsync(weightRange);
            await UpdateLowerLimitsAsync(weightRange.ShippingMethodId);
        }

        /// <summary>
        /// Deletes a weight range
        /// </summary>
        /// <param name="weightRange">Weight range</param>
        public async Task DeleteWeightRangeAsync(ShippingByZoneAndWeightRange weightRange)
        {
            await _shippingByZoneAndWeightRangeRecordRepository.DeleteAsync(weightRange);
            await UpdateLowerLimitsAsync(weightRange.ShippingMethodId);
        }

        /// <summary>
        /// Sets each weight range's From to the higher limit of the method's range below it, so
        /// ranges up to 2, 5 and 10 make the bands 0–2, 2–5 and 5–10
        /// </summary>
        /// <param name="shippingMethodId">ID of the shipping method</param>
        private async Task UpdateLowerLimitsAsync(int shippingMethodId)
        {
            var weightRanges = await _shippingByZoneAndWeightRangeRecordRepository.Table
                .Where(record => record.ShippingMethodId == shippingMethodId)
                .OrderBy(record => record.HigherLimit)
                .ToListAsync();

            var from = decimal.Zero;
            foreach (var weightRange in weightRanges)
            {
                if (weightRange.From != from)
                {
                    weightRange.From = from;
                    await _shippingByZoneAndWeightRangeRecordRepository.UpdateAsync(weightRange);
                }

                from = weightRange.HigherLimit;
            }
        }

        /// <summary>
        /// Gets a zone assignment
        /// </summary>
        /// <param name="zoneCountryId">Zone assignment identifier</param>
        /// <returns>ShippingByZoneAndWeightZoneCountry</returns>
        public async Task<ShippingByZoneAndWeightZoneCountry> GetZoneCountryByIdAsync(int zoneCountryId)
        {
            return await _shippingByZoneAndWeightCountryRecordRepository.GetByIdAsync(zoneCountryId);
        }

        /// <summary>
        /// Gets a weight range
        /// </summary>
        /// <param name="weightRangeId">Weight range identifier</param>
        /// <returns>ShippingByZoneAndWeightRange</returns>
        public async Task<ShippingByZoneAndWeightRange> GetWeightRangeByIdAsync(int weightRangeId)
        {
            return await _shippingByZoneAndWeightRangeRecordRepository.GetByIdAsync(weightRangeId);
        }

        /// <summary>
        /// Gets all rates by zone identifier, and by weight range identifier when one is given
        /// </summary>
        /// <param name="zoneId">Zone identifier</param>
        /// <param name="weightRangeId">Weight range identifier, or null for every range</param>
        /// <returns>ICollection of ShippingByZoneAndWeightRate</returns>
        public async Task<ICollection<ShippingByZoneAndWeightRate>> GetRatesAsync(int zoneId, int? weightRangeId = null)
        {
            // No shipping method filter applies here, so without a weight range the list holds
            // the zone's rates for the ranges of every method.
            return await _shippingByZoneAndWeightRateRecordRepository.Table
                .Where(record => record.ZoneId == zoneId)
                .Where(record => weightRangeId == null || record.WeightRangeId == weightRangeId)
                .ToListAsync();
        }

        /// <summary>
        /// Sets the rate by zone and weight range identifier
        /// </summary>
        /// <param name="zoneId">Zone identifier</param>
        /// <param name="weightRangeId">Weight range identifier</param>
        /// <param name="rate">Rate</param>
        public async Task SetRate(int zoneId, int weightRangeId, decimal? rate)
        {
            // The existing rate for this zone and range is picked in memory out of the zone's full
            // rate list; if there were several, FirstOrDefault would take the first.
            var previousRate = (await GetRatesAsync(zoneId))
                .FirstOrDefault(t => t.WeightRangeId == weightRangeId);

            // A value updates or creates, null removes: for zone 3 and range 7, SetRate(3, 7,
            // 4.50m) inserts a row when none exists, a later SetRate(3, 7, 6m) changes that row to
            // 6, and SetRate(3, 7, null) deletes it.
            if (rate.HasValue)
            {
                if (previousRate != null)
                {
                    previousRate.RateAmount = rate.Value;

                    await _shippingByZoneAndWeightRateRecordRepository.UpdateAsync(previousRate);
                }
                else
                {
                    var newRate = new ShippingByZoneAndWeightRate
                    {
                        RateAmount = rate.Value,
                        IsRateAmountSet = true,
                        ZoneId = zoneId,
                        WeightRangeId = weightRangeId
                    };

                    await _shippingByZoneAndWeightRateRecordRepository.InsertAsync(newRate);
                }
            }
            else
            {
                // A null rate with no existing row leaves the table unchanged.
                if (previousRate != null) await _shippingByZoneAndWeightRateRecordRepository.DeleteAsync(previousRate);
            }
        }

        /// <summary>
        /// Gets the assigned rate by country, shipping method, state, zip, weight, and subtotal
        /// </summary>
        /// <param name="shippingMethodId">ID of the shipping method</param>
        /// <param name="countryId">Country identifier</param>
        /// <param name="stateProvinceId">State or province identifier</param>
        /// <param name="zip">Zip code</param>
        /// <param name="weight">Weight</param>
        /// <param name="subTotal">Subtotal</param>
        /// <param name="zone">Zone</param>
        /// <param name="weightRange">Weight range</param>
        /// <returns>ShippingByZoneAndWeightRate</returns>
        public ShippingByZoneAndWeightRate GetRate(int shippingMethodId, int countryId, int? stateProvinceId, string zip,
            decimal weight, decimal subTotal, out ShippingByZoneAndWeightZone zone, out ShippingByZoneAndWeightRange weightRange)
        {
            zone = null;
            weightRange = null;

            // The current BulkCopyManager is kept here and a StubbedBulkCopyManager is put in its
            // place only while the query runs; one lookup at a time swaps it, and the kept value
            // is put back when the query returns or throws.
            TempRecord rate;
            lock (_bulkCopyManagerLock)
            {
                var previousBulkCopyManager = DataSettingsManager.BulkCopyManager;
                DataSettingsManager.BulkCopyManager = new StubbedBulkCopyManager();
                try
                {
                    // Zones are taken in DisplayOrder, skipping those whose Hidden is true, with null
                    // counting as visible. The first where clause admits a zone that has an assignment for
                    // countryId, or one with a CountryId 0 assignment and no assignment for countryId; the
                    // second where clause applies the same pattern to stateProvinceId and StateProvinceId
                    // 0, so an assignment with state 0 covers every state.
                    rate = (from zoneRecord in _shippingByZoneAndWeightZoneRecordRepository.Table
                           orderby zoneRecord.DisplayOrder
                           where

                           (zoneRecord.Hidden == false || zoneRecord.Hidden == null) &&

                           (zoneRecord.Id == (from zoneCountry in _shippingByZoneAndWeightCountryRecordRepository.Table
                                              where zoneCountry.ZoneId == zoneRecord.Id
                                              where zoneCountry.CountryId == countryId
                                              select zoneCountry.ZoneId).FirstOrDefault() ||

                           zoneRecord.Id == (from zoneCountry in _shippingByZoneAndWeightCountryRecordRepository.Table
                                             where zoneCountry.ZoneId == zoneRecord.Id
                                             where zoneCountry.CountryId == 0
                                             select zoneCountry.ZoneId).FirstOrDefault() && !(

                           from zoneCountry in _shippingByZoneAndWeightCountryRecordRepository.Table
                            where zoneCountry.ZoneId == zoneRecord.Id
                            where zoneCountry.CountryId == countryId
                            select zoneCountry.ZoneId).Any())

                           where (zoneRecord.Id == (from zoneCountry in _shippingByZoneAndWeightCountryRecordRepository.Table
                                                   where zoneCountry.ZoneId == zoneRecord.Id
                                                   where zoneCountry.StateProvinceId == stateProvinceId
                                                   select zoneCountry.ZoneId).FirstOrDefault() ||

                           zoneRecord.Id == (from zoneCountry in _shippingByZoneAndWeightCountryRecordRepository.Table
                                             where zoneCountry.ZoneId == zoneRecord.Id
                                             where zoneCountry.StateProvinceId == 0
                                             select zoneCountry.ZoneId).FirstOrDefault() && !(

                           from zoneCountry in _shippingByZoneAndWeightCountryRecordRepository.Table
                            where zoneCountry.ZoneId == zoneRecord.Id
                            where zoneCountry.StateProvinceId == stateProvinceId
                            select zoneCountry.ZoneId).Any())

                           join rateRecord in _shippingByZoneAndWeightRateRecordRepository.Table on zoneRecord.Id equals rateRecord.ZoneId

                           join rangeRecord in _shippingByZoneAndWeightRangeRecordRepository.Table on rateRecord.WeightRangeId equals rangeRecord.Id

                           where rangeRecord.ShippingMethodId == shippingMethodId
                           where rangeRecord.SubTotalFrom == null && rangeRecord.Subtotalto == null
                           where weight >= rangeRecord.From && weight <= rangeRecord.HigherLimit

                           select new TempRecord
                           {
                               // Each result row pairs the zone with its rate, joined on ZoneId, and
                               // the rate's range, joined on WeightRangeId; the range must belong to
                               // the shipping method, have both subtotal bounds null and hold the
                               // weight with both bounds inclusive, so with bands 0–2 and 2–5 a weight
                               // of 2 fits both, and the ordering, by zone DisplayOrder only, decides
                               // between zones but not between bands of one zone.
                               Zone = zoneRecord,
                               WeightRange = rangeRecord,
                               Rate = rateRecord
                           }).FirstOrDefault();
                }
                finally
                {
                    DataSettingsManager.BulkCopyManager = previousBulkCopyManager;
                }
            }

            // Joins and filters run before FirstOrDefault, so a zone early in display order with
            // no rate for this weight is passed over for the next zone that has one; with no match
            // at all, zone, weightRange and the returned rate are all null.
            zone = rate?.Zone;
            weightRange = rate?.WeightRange;

            return rate?.Rate;
        }

        #endregion

        #region Nested classes

        /// <summary>
        /// One result row of the rate lookup: a zone, its weight range and its rate
        /// </summary>
        public class TempRecord
        {
            public ShippingByZoneAndWeightZone Zone { get; set; }
            public ShippingByZoneAndWeightRange WeightRange { get; set; }
            public ShippingByZoneAndWeightRate Rate { get; set; }
        }

        #endregion
    }
}
