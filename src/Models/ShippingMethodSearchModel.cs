/*
 * Search model that carries the shipping methods listed by the plugin service to the admin grid.
 */
using System.Collections.Generic;
using Nop.Core.Domain.Shipping;
using Nop.Web.Framework.Models;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    /// <summary>
    /// Represents shipping method search model
    /// </summary>
    public partial class ShippingMethodSearchModel : BaseSearchModel
    {
        public IList<ShippingMethod> AvailableShippingMethods { get; set; }
    }
}
