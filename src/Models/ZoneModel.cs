/*
 * Form model for adding and editing a zone. Each weight or price value is paired with a
 * NullableNumberBox holding input settings built from the primary store currency. On post, the
 * controller keeps a value only when both the value and its box were bound, otherwise it becomes
 * 0.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Plugin.Shipping.ByZoneAndWeight.Domain;
using Nop.Web.Framework.Models;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    /// <summary>
    /// Represents zone model
    /// </summary>
    public partial class ZoneModel : BaseNopModel
    {
        #region Ctor

        public ZoneModel()
        {
            // Starts as an empty list so a posted model without currencies can still be
            // enumerated.
            AvailableCurrencies = new List<SelectListItem>();
        }

        #endregion

        #region Properties

        public int Id { get; set; }

        public int ShippingMethodId { get; set; }
        public decimal? LowerWeightLimit { get; set; }
        /// <summary>
        /// Only this box gets smallestAllowedZero set to zero by the controller.
        /// </summary>
        public NullableNumberBox LowerWeightLimitTextBox { get; set; }

        public decimal? UpperWeightLimit { get; set; }
        public NullableNumberBox UpperWeightLimitTextBox { get; set; }

        public decimal? BasePrice { get; set; }
        public NullableNumberBox BasePriceTextBox { get; set; }

        public decimal? PricePerUnit { get; set; }
        public NullableNumberBox PricePerUnitTextBox { get; set; }

        public bool FreeShippingOverXEnabled { get; set; }
        /// <summary>
        /// Uses the DecimalNullable editor template, so the value can be left empty.
        /// </summary>
        [UIHint("DecimalNullable")]
        public decimal? FreeShippingOverXValue { get; set; }

        public bool ProductOverridesEnabled { get; set; }

        public bool ExcludeShippableItems { get; set; }

        public string WeightUnitName { get; set; }

        public IList<SelectListItem> AvailableCurrencies { get; set; }

        #endregion
    }
}
