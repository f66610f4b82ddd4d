/*
 * Wraps a list of shipping method models with a zone-limit flag and a default rate.
 */
using System.Collections.Generic;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    public class ShippingMethodListModel
    {
        public bool LimitToExistingZones { get; set; }
        public decimal DefaultRate { get; set; }
        public List<ShippingMethodModel> ShippingMethods { get; set; }
    }
}
