/*
 * Grid row for one country entry of a zone, with country and state names looked up and postcodes
 * joined into one comma-separated string.
 */
using Nop.Web.Framework.Models;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    /// <summary>
    /// Represents zone country model
    /// </summary>
    public partial class ZoneCountryModel : BaseNopEntityModel
    {
        public int ShippingMethodId { get; set; }

        public string CountryName { get; set; }

        public string StateProvinceName { get; set; }

        public string Zip { get; set; }
    }
}
