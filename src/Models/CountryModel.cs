/*
 * Carries a country's id and display name as a simple pair.
 */
namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    public class CountryModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
