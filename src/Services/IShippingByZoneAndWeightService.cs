/*
 * Declares the storage and lookup operations behind zone-and-weight shipping. Settings, zones and
 * weight ranges are fetched by shipping method id, while zone countries and rates are fetched by
 * zone id. Apart from GetRate, every member is asynchronous.
 */
using Nop.Plugin.Shipping.ByZoneAndWeight.Domain;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Services
{
    public interface IShippingByZoneAndWeightService
    {
        Task<ShippingByZoneAndWeightSettings> GetSettings(int shippingMethodId);
        Task<ShippingByZoneAndWeightSettings> UpdateSettings(ShippingByZoneAndWeightSettings newSettings);

        Task<ICollection<ShippingByZoneAndWeightZone>> GetAllZones(int shippingMethodId);
        Task<ShippingByZoneAndWeightZone> GetZone(int zoneId);
        Task InsertZone(ShippingByZoneAndWeightZone zone);
        Task UpdateZone(ShippingByZoneAndWeightZone zone);
        Task DeleteZone(int zoneId);

        Task<ICollection<ShippingByZoneAndWeightZoneCountry>> GetZoneCountries(int zoneId);
        Task InsertZoneCountry(ShippingByZoneAndWeightZoneCountry zoneCountry);
        Task DeleteZoneCountry(int zoneCountryId);

        Task<ICollection<ShippingByZoneAndWeightRange>> GetWeightRanges(int shippingMethodId);
        Task InsertWeightRange(ShippingByZoneAndWeightRange weightRange);
        Task DeleteWeightRange(int weightRangeId);

        Task<ICollection<ShippingByZoneAndWeightRate>> GetRates(int zoneId);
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
