using Nop.Plugin.Shipping.ByZoneAndWeight.Domain;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    /// <summary>
    /// Represents plugin configuration model
    /// </summary>
    public partial class ConfigurationModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether limit shipping methods to configured ones
        /// </summary>
        public bool LimitMethodsToCreated { get; set; }
    }
}
