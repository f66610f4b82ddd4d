using Nop.Core;
using Nop.Data;
using LinqToDB.Mapping;
using Nop.Plugin.Shipping.ByZoneAndWeight.Data;
using System.Collections.Generic;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Domain
{
    /// <summary>
    /// Represents a country of the shipping zone
    /// </summary>
    public partial class ShippingByZoneAndWeightZoneCountry : BaseEntity
    {
        /// <summary>
        /// Gets or sets the zone identifier
        /// </summary>
        public int ZoneId { get; set; }

        /// <summary>
        /// Gets or sets the country identifier
        /// </summary>
        public int CountryId { get; set; }

        /// <summary>
        /// Gets or sets the state/province identifier
        /// </summary>
        public int StateProvinceId { get; set; }

        /// <summary>
        /// Gets or sets a list of ZIP or postcodes
        /// </summary>
        [Column, ValueConverter(ConverterType = typeof(ZipListConverter))]
        public List<string> Zip { get; set; }
    }
}
