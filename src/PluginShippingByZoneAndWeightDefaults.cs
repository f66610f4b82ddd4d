namespace Nop.Plugin.Shipping.ByZoneAndWeight
{
    /// <summary>
    /// Represents the plugin constants: the system keywords of the store's weight units
    /// </summary>
    public static class PluginShippingByZoneAndWeightDefaults
    {
        public const string TonneSystemKeyword = "tonne";
        public const string KgSystemKeyword = "kg";
        public const string OunceSystemKeyword = "ounce";
        public const string LbSystemKeyword = "lb";
        public const string GramsSystemKeyword = "grams";
        public const string MgSystemKeyword = "mg";
    }
}
