/*
 * View model for configuring one shipping method. The controller fills its id and name, the
 * delivery date choices with a blank first entry, and the display name of the primary weight unit.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    /// <summary>
    /// Represents shipping method model
    /// </summary>
    public partial class ShippingMethodModel : BaseNopEntityModel
    {
        #region Ctor

        public ShippingMethodModel()
        {
            // Starts as an empty list so it can be enumerated before any dates are added.
            AvailableDeliveryDates = new List<SelectListItem>();
        }

        #endregion

        #region Properties

        public int ShippingMethodId { get; set; }

        public string Name { get; set; }

        public int DeliveryDateId { get; set; }
        public IList<SelectListItem> AvailableDeliveryDates { get; set; }

        public string WeightUnitName { get; set; }

        #endregion
    }
}
