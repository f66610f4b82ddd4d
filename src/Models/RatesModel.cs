/*
 * Bundles zones, weight ranges, prices in a dictionary nested two levels deep by integer key, and
 * a currency string.
 */
using System.Collections.Generic;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Models
{
    public partial class RatesModel
    {
        public List<ZoneModel> Zones { get; set; }

        public Dictionary<int, Dictionary<int, decimal>> Rates { get; set; }

        public string Currency { get; set; }
    }
}
