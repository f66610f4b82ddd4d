using System.Collections.Generic;
using Nop.Core.Domain.Shipping;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Domain
{
    /// <summary>
    /// Represents a shipping method - additional model for caching purposes
    /// </summary>
    public partial class ShippingByZoneAndWeightMethod : ShippingMethod
    {
        /// <summary>
        /// Gets or sets the list of zones applied to the method
        /// </summary>
        public ICollection<ShippingByZoneAndWeightZone> Zones { get; set; }

        /// <summary>
        /// Gets or sets the list of weight ranges applied to the method
        /// </summary>
        public ICollection<ShippingByZoneAndWeightRange> WeightRanges { get; set; }
    }
}
