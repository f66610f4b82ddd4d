/*
 * Posted general settings for the plugin, copied field by field into the stored settings by
 * SaveGeneralSettings.
 */
namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    /// <summary>
    /// Represents plugin settings model
    /// </summary>
    public partial class SettingsModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether limit shipping methods to configured ones
        /// </summary>
        public bool LimitMethodsToCreated { get; set; }

        public bool ZipPostalCodeOnCheckout { get; set; }

        public int PrimaryWeightId { get; set; }
        public bool AllowedWeightId { get; set; }

        /// <summary>
        /// 0 means no auxiliary unit and is saved as null.
        /// </summary>
        public int AuxiliaryWeightId { get; set; }
        public bool AllowedAuxiliaryWeight { get; set; }

        public decimal ConversionRate { get; set; }
    }
}
