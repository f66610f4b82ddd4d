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

        /// <summary>
        /// Gets or sets the lower weight limit: the higher limit of the method's range below, or 0
        /// </summary>
        public decimal From { get; set; }

        /// <summary>
        /// Gets or sets the lower subtotal limit; a weight range has none
        /// </summary>
        public decimal? SubTotalFrom { get; set; }

        /// <summary>
        /// Gets or sets the higher subtotal limit; a weight range has none
        /// </summary>
        public decimal? Subtotalto { get; set; }
    }
}
