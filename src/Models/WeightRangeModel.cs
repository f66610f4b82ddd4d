/*
 * Grid row for one weight range: the raw upper limit and its text with a unit from
 * FormatWeightValue.
 */
using Nop.Web.Framework.Models;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    /// <summary>
    /// Represents weight range model
    /// </summary>
    public partial class WeightRangeModel : BaseNopEntityModel
    {
        public decimal HigherLimit { get; set; }

        public string HigherLimitStr { get; set; }
    }
}
