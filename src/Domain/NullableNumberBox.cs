namespace Nop.Plugin.Shipping.ByZoneAndWeight.Domain
{
    /// <summary>
    /// Represents the input settings of a number box that may be left empty
    /// </summary>
    public class NullableNumberBox
    {
        public string CurrencyCode { get; set; }

        public decimal? SmallestAllowed { get; set; }
    }
}
