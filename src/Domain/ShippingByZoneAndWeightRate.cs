using Nop.Core;
using Nop.Data;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Domain
{
    /// <summary>
    /// Represents the shipping method rate depends on weight
    /// </summary>
    public partial class ShippingByZoneAndWeightRate : BaseEntity
    {
        /// <summary>
        /// Gets or sets the shipping zone identifier
        /// </summary>
        public int ZoneId { get; set; }

        /// <summary>
        /// Gets or sets the weight range identifier
        /// </summary>
        public int WeightRangeId { get; set; }

        /// <summary>
        /// Gets or sets the shipping rate amount
        /// </summary>
        public decimal RateAmount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the rate amount is set for the shipping weight zone
        /// </summary>
        public bool IsRateAmountSet { get; set; }
    }
}
