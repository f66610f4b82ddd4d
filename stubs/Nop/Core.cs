// Stand-in for the store that loads the plug-in: the host's core types that the plug-in uses.
using LinqToDB.Mapping;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Nop.Core
{
    public abstract class BaseEntity
    {
        [PrimaryKey, Identity]
        public int Id { get; set; }
    }
}

namespace Nop.Core.Configuration
{
    public interface ISettings { }
}

namespace Nop.Core.Infrastructure
{
    /// <summary>
    /// This carries only ConfigureServices. nopCommerce's INopStartup also has Configure for the
    /// request pipeline and an Order that sorts startups.
    /// </summary>
    public interface INopStartup
    {
        void ConfigureServices(IServiceCollection services, IConfiguration configuration);
    }
}

namespace Nop.Core.Domain.Configuration
{
    public class Setting : BaseEntity
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public int StoreId { get; set; }
    }
}

namespace Nop.Core.Domain.Directory
{
    public class Country : BaseEntity
    {
        public string Name { get; set; }
    }

    public class StateProvince : BaseEntity
    {
        public int CountryId { get; set; }
        public string Name { get; set; }
    }

    public class Currency : BaseEntity
    {
        public string Name { get; set; }
        public string CurrencyCode { get; set; }
    }

    public class CurrencySettings : Nop.Core.Configuration.ISettings
    {
        public int PrimaryStoreCurrencyId { get; set; }
    }

    public class MeasureWeight : BaseEntity
    {
        public string Name { get; set; }
        public string SystemKeyword { get; set; }
    }
}

namespace Nop.Core.Domain.Shipping
{
    public class ShippingMethod : BaseEntity
    {
        public string Name { get; set; }
    }

    public class DeliveryDate : BaseEntity
    {
        public string Name { get; set; }
    }
}

namespace System.Linq
{
    // The host's async helpers over queries and lists.
    public static class NopAsyncExtensions
    {
        public static Task<List<T>> ToListAsync<T>(this IQueryable<T> source) =>
            LinqToDB.Async.AsyncExtensions.ToListAsync(source);

        public static async IAsyncEnumerable<TResult> SelectAwait<T, TResult>(this IEnumerable<T> source, Func<T, Task<TResult>> selector)
        {
            foreach (var item in source)
                yield return await selector(item);
        }
    }
}
