/*
 * Private helpers of the same admin controller. One builds the delivery date choices with a blank
 * first entry, one turns a weight into display text with a unit, and one reduces a posted nullable
 * number to a plain decimal.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Shipping;
using Nop.Plugin.Shipping.ByZoneAndWeight.Domain;
using Nop.Plugin.Shipping.ByZoneAndWeight.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Controllers
{
    public partial class ShippingByZoneAndWeightController
    {
        /// <summary>
        /// Prepare available delivery dates
        /// </summary>
        /// <returns>List of delivery date items</returns>
        private async Task<List<SelectListItem>> PrepareAvailableDeliveryDatesAsync()
        {
            // A new DeliveryDate with Id 0 is inserted first so the list starts with a blank
            // choice. Items with Id 0 get empty text.
            var deliveryDates = await _dateRangeService.GetAllDeliveryDatesAsync();
            deliveryDates.Insert(0, new DeliveryDate());

            return deliveryDates.Select(deliveryDate => new SelectListItem
            {
                Value = deliveryDate.Id.ToString(),
                Text = deliveryDate.Id == 0 ? string.Empty : deliveryDate.Name
            }).ToList();
        }

        /// <summary>
        /// Format weight value
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="measureWeight">Measure weight</param>
        /// <returns>Formatted weight value string</returns>
        private string FormatWeightValue(decimal value, MeasureWeight measureWeight)
        {
            // The default text is the value followed by the unit's display name, so 2.5 with a
            // unit named X gives "2.5 X".
            var formattedValue = $"{value} {measureWeight.Name}";

            // Matches on the lowercased system keyword. For the three matched keywords, the value
            // is converted and paired with another keyword constant instead of the unit name; 2
            // with the tonne keyword gives 2000 followed by the kg keyword, and 32 ounces give
            // 2 lb. Any other keyword keeps the default text.
            switch (measureWeight.SystemKeyword.ToLowerInvariant())
            {
                //tonne
                case PluginShippingByZoneAndWeightDefaults.TonneSystemKeyword:
                    formattedValue = $"{value * 1000} {PluginShippingByZoneAndWeightDefaults.KgSystemKeyword}";
                    break;
                //ounce
                case PluginShippingByZoneAndWeightDefaults.OunceSystemKeyword:
                    formattedValue = $"{value / 16} {PluginShippingByZoneAndWeightDefaults.LbSystemKeyword}";
                    break;
                //grams
                case PluginShippingByZoneAndWeightDefaults.GramsSystemKeyword:
                    formattedValue = $"{value * 1000} {PluginShippingByZoneAndWeightDefaults.MgSystemKeyword}";
                    break;
            }

            return formattedValue;
        }

        /// <summary>
        /// Normalize inputed zero boxes
        /// </summary>
        /// <param name="input">Input value</param>
        /// <param name="textBox">Textbox of the value</param>
        /// <returns>Normalized decimal</returns>
        private decimal NormalizeInputedZeroBoxes(decimal? input, NullableNumberBox textBox)
        {
            // Returns 0 when the value is empty or when no text box settings were bound. A posted
            // value counts only if its text box came back with the form, so input 7 with a null
            // textBox gives 0.
            if (textBox == null || !input.HasValue)
                return 0;

            return input.Value;
        }
    }
}
