using Nop.Core;
using Nop.Data;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Domain
{
    /// <summary>
    /// Represents a weight range to calculate the shipping rates
    /// </summary>
    public partial class ShippingByZoneAndWeightRange : BaseEntity
    {
        /// <summary>
        /// Gets or sets the shipping method identifier
        /// </summary>
        public int ShippingMethodId { get; set; }

        /// <summary>
        /// Gets or sets the higher weight limit for the weight range
        /// </summary>
        public decimal HigherLimit { get; set; }
    }
}
