/*
 * Carries a single string property, a license key.
 */
namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    public class SettingsModel
    {
        public string LicenseKey { get; set; }
    }
}
