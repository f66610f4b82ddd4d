/*
 * Holds one shipping method's configuration: id and name, a measure string, fallback rates with
 * integer rate types for unconfigured zones and weight ranges, a per-item weight flag, and an
 * optional delivery date id with its choices.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    public partial class ShippingMethodModel
    {
        public string ShippingMethodName { get; set; }

        public string Measure { get; set; }

        public decimal UnconfiguredZoneRate { get; set; }

        public int UnconfiguredZoneRateType { get; set; }

        public decimal UnconfiguredWeightRangeRate { get; set; }

        public int UnconfiguredWeightRangeRateType { get; set; }

        public IList<SelectListItem> RateTypes { get; set; }

        public bool ConsiderWeightPerItem { get; set; }

        /// <summary>
        /// Nullable, so a method can have no delivery date range chosen.
        /// </summary>
        public int? UnconfiguredZoneEstimatedDeliveryDateId { get; set; }

        public IList<SelectListItem> AvailableDateRanges { get; set; }
    }
}
