/*
 * Column data for the rates grid: the weight ranges in column order and the currency code shown in
 * the top-left header cell.
 */
using System.Collections.Generic;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    /// <summary>
    /// Represents rates model
    /// </summary>
    public partial class RatesModel
    {
        #region Ctor

        public RatesModel()
        {
            WeightRanges = new List<WeightRangeModel>();
        }

        #endregion

        #region Properties

        public List<WeightRangeModel> WeightRanges { get; set; }

        public string DefaultRateValue { get; set; }

        #endregion
    }
}
