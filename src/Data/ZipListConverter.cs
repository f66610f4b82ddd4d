using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB.Mapping;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Data
{
    /// <summary>
    /// Stores a zone country's list of postcodes as one comma-separated text and reads it back
    /// </summary>
    public class ZipListConverter : ValueConverter<List<string>, string>
    {
        public ZipListConverter()
            : base(zip => zip == null ? string.Empty : string.Join(",", zip),
                text => string.IsNullOrEmpty(text) ? new List<string>() : text.Split(',', StringSplitOptions.None).ToList(),
                true)
        {
        }
    }
}
