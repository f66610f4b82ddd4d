/*
 * Declares a check that reports whether a license string is valid.
 */
namespace Nop.Plugin.Shipping.ByZoneAndWeight.Infrastructure
{
    public interface ILicenseValidator
    {
        bool IsValid(string license);
    }
}
