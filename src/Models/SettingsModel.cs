/*
 * Carries a single string property, a license key.
 */
namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    public partial class SettingsModel
    {
        public string LicenseKey { get; set; }
    }
}
