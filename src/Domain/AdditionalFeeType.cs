/*
 * Enumerates three additional fee kinds; Normal, as value 0, is the default.
 */
namespace Nop.Plugin.Shipping.ByZoneAndWeight.Domain
{
    /// <summary>
    /// Represents an additional fee type
    /// </summary>
    public enum AdditionalFeeType
    {
        Normal,
        PercentageOnTotal,
        PercentageOnShippingFee
    }
}
