/*
 * Declares the storage and lookup operations behind zone-and-weight shipping. Settings, zones and
 * weight ranges are fetched by shipping method id, while zone countries and rates are fetched by
 * zone id. Apart from GetRate and PrepareNullableTextBoxes, every member is asynchronous.
 */
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Shipping;
using Nop.Plugin.Shipping.ByZoneAndWeight.Domain;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Services
{
    public interface IShippingByZoneAndWeightService
    {
        Task<ShippingByZoneAndWeightSettings> GetSettings(int shippingMethodId);
        Task<ShippingByZoneAndWeightSettings> UpdateSettings(ShippingByZoneAndWeightSettings newSettings);

        Task<IList<ShippingMethod>> GetAllShippingMethodsAsync(int? filterByCountryId);
        Task<MeasureWeight> GetMeasureWeightByIdAsync();
        NullableNumberBox PrepareNullableTextBoxes(Currency currency, decimal? smallestAllowedZero = null);

        Task<ICollection<ShippingByZoneAndWeightZone>> GetZonesAsync(int shippingMethodId);
        Task<ShippingByZoneAndWeightZone> GetZoneByIdAsync(int zoneId);
        Task InsertZoneAsync(ShippingByZoneAndWeightZone zone);
        Task UpdateZoneAsync(ShippingByZoneAndWeightZone zone);
        Task DeleteZone(ShippingByZoneAndWeightZone zone);

        Task<ICollection<ShippingByZoneAndWeightZoneCountry>> GetZoneCountriesByZoneIdAsync(int zoneId);
        Task<ShippingByZoneAndWeightZoneCountry> GetZoneCountryByIdAsync(int zoneCountryId);
        Task InsertZoneCountryAsync(ShippingByZoneAndWeightZoneCountry zoneCountry);
        Task DeleteZoneCountryAsync(ShippingByZoneAndWeightZoneCountry zoneCountry);

        Task<ICollection<ShippingByZoneAndWeightRange>> GetWeightRangesAsync(int shippingMethodId);
        Task<ShippingByZoneAndWeightRange> GetWeightRangeByIdAsync(int weightRangeId);
        Task InsertWeightRangeAsync(ShippingByZoneAndWeightRange weightRange);
        Task DeleteWeightRangeAsync(ShippingByZoneAndWeightRange weightRange);

        Task<ICollection<ShippingByZoneAndWeightRate>> GetRatesAsync(int zoneId, int? weightRangeId = null);
        /// <summary>
        /// Addresses a rate by a zone id and a weight range id together, and the rate value passed
        /// in is nullable.
        /// </summary>
        Task SetRate(int zoneId, int weightRangeId, decimal? rate);

        /// <summary>
        /// Besides the rate, returns the matched zone and weight range through out parameters.
        /// </summary>
        ShippingByZoneAndWeightRate GetRate(int shippingMethodId, int countryId, int? stateProvinceId, string zip, decimal weight,
            decimal subTotal, out ShippingByZoneAndWeightZone zone, out ShippingByZoneAndWeightRange weightRange);
    }
}
