/*
 * When the store starts, this registers the plug-in's rate service as scoped, so each request
 * scope resolves its own instance for the rate computation method and admin pages.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;
using Nop.Plugin.Shipping.ByZoneAndWeight.Services;

namespace Nop.Plugin.Shipping.ByZoneAndWeight.Infrastructure
{
    /// <summary>
    /// Registers the plugin services when the store starts
    /// </summary>
    public class NopStartup : INopStartup
    {
        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddScoped<IShippingByZoneAndWeightService, ShippingByZoneAndWeightService>();
        }
    }
}
