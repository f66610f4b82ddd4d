/*
 * Enumerates five rate kinds; NotAllowed, as value 0, is the default.
 */
namespace Nop.Plugin.Shipping.ByZoneAndWeight.Domain
{
    public enum RateType
    {
        NotAllowed,
        Fixed,
        Percentage,
        PerMeasureUnit,
        PerExceedingMeasureUnit
    }
}
