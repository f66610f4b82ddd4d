/*
 * A model built on BaseNopEntityModel that flattens a destination (country, state, zip), a
 * shipping method, a From–To range, three cost figures and a weight limit into one object. Each id
 * sits beside its display name, and select lists supply the country, state and method choices.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    /// <summary>
    /// A class like the other models on the same base type, so two instances compare as references.
    /// </summary>
    public class ShippingByZoneAndWeightModel : BaseNopEntityModel
    {
        #region Properties

        public int CountryId { get; set; }

        public string CountryName { get; set; }

        public int StateProvinceId { get; set; }

        public string StateProvinceName { get; set; }

        public string Zip { get; set; }

        public int ShippingMethodId { get; set; }

        public string ShippingMethodName { get; set; }

        public decimal From { get; set; }

        public decimal To { get; set; }

        public decimal AdditionalFixedCost { get; set; }

        public decimal PercentageRateOfSubtotal { get; set; }

        public decimal RatePerWeightUnit { get; set; }

        public decimal HigherWeightLimit { get; set; }

        public string DataHtml { get; set; }

        public string PrimaryStoreCurrencyCode { get; set; }

        public string BaseWeightIn { get; set; }

        public IList<SelectListItem> AvailableCountries { get; set; }

        public IList<SelectListItem> AvailableStates { get; set; }

        public IList<SelectListItem> AvailableShippingMethods { get; set; }

        #endregion
    }
}
