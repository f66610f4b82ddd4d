/*
 * Stored shipping zone of one shipping method, with optional order weight bounds, a base charge
 * and per-unit charge, a free shipping threshold and two product flags. The admin controller
 * writes 0 rather than null into the weight limits when their inputs are left empty.
 */
using Nop.Core;
using Nop.Data;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Domain
{
    /// <summary>
    /// Represents the shipping zone
    /// </summary>
    public partial class ShippingByZoneAndWeightZone : BaseEntity
    {
        /// <summary>
        /// Gets or sets the shipping method identifier
        /// </summary>
        public int ShippingMethodId { get; set; }

        /// <summary>
        /// Gets or sets the lower order weight limit for the shipping zone
        /// </summary>
        public decimal? LowerWeightLimit { get; set; }

        /// <summary>
        /// Gets or sets the upper order weight limit for the shipping zone
        /// </summary>
        public decimal? UpperWeightLimit { get; set; }

        /// <summary>
        /// Gets or sets the shipping base charge for the zone
        /// </summary>
        public decimal BasePrice { get; set; }

        /// <summary>
        /// Gets or sets the shipping charge per weight unit for the zone
        /// </summary>
        public decimal PricePerUnit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether free shipping if over some value is enabled for the zone
        /// </summary>
        public bool FreeShippingOverXEnabled { get; set; }

        /// <summary>
        /// Meaningful with FreeShippingOverXEnabled set. The controller copies it only in that
        /// case, so it can keep an older value after the option is switched off.
        /// </summary>
        public decimal? FreeShippingOverXValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether product overrides filter is enabled and applied for the zone
        /// </summary>
        public bool ProductOverridesEnabled { get; set; }

        /// <summary>
        /// Saved as posted from the zone form.
        /// </summary>
        public bool ExcludeShippableItems { get; set; }

        /// <summary>
        /// Gets or sets the display order; the rate lookup tries zones in this order
        /// </summary>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the zone is hidden from the rate lookup; null counts as visible
        /// </summary>
        public bool? Hidden { get; set; }
    }
}
