using Nop.Core.Configuration;

namespace Nop.Plugin.Shipping.ByZoneAndWeight
{
    /// <summary>
    /// Represents the plugin settings, kept at the default scope and per shipping method
    /// </summary>
    public class ShippingByZoneAndWeightSettings : ISettings
    {
        public bool LimitMethodsToCreated { get; set; }

        public bool ZipPostalCodeOnCheckout { get; set; }

        public int PrimaryWeightId { get; set; }

        public int? AuxiliaryWeightId { get; set; }

        public decimal ConversionRate { get; set; }

        public string MeasureWeightSystemKeyword { get; set; }
    }
}
