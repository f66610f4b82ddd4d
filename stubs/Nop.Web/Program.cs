// Stand-in for the store that loads the plug-in: a short host that keeps the store's data in
// SQLite, loads the plug-ins listed under Plugins/, installs them with a new database, serves
// their admin pages and hands them a checkout request.
using System.Reflection;
using System.Text.Json;
using LinqToDB;
using LinqToDB.Data;
using Microsoft.Extensions.FileProviders;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Shipping;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Shipping;
using Nop.Services.Shipping.Date;
using Nop.Services.Shipping.Pickup;

var builder = WebApplication.CreateBuilder(args);
var connectionString = builder.Configuration.GetConnectionString("Nop") ?? "Data Source=nop.db";
var services = builder.Services;

services.AddScoped(_ => new NopDataConnection(connectionString));
services.AddScoped<INopDataProvider>(provider => provider.GetRequiredService<NopDataConnection>());
services.AddScoped(typeof(IRepository<>), typeof(EntityRepository<>));
services.AddScoped<ISettingService, SettingService>();
services.AddScoped<StoreDataService>();
foreach (var type in new[] { typeof(ICurrencyService), typeof(ICountryService), typeof(IStateProvinceService), typeof(IMeasureService),
    typeof(IShippingService), typeof(IDateRangeService), typeof(IPickupPluginManager), typeof(IPriceFormatter) })
    services.AddScoped(type, provider => provider.GetRequiredService<StoreDataService>());
services.AddSingleton<ILocalizationService, LocalizationService>();
services.AddSingleton<NotificationService>();
services.AddSingleton<INotificationService>(provider => provider.GetRequiredService<NotificationService>());
// Only CurrencySettings is put in the container, loaded for store 0. nopCommerce registers every
// ISettings type, loaded for the current store.
services.AddScoped(provider => provider.GetRequiredService<ISettingService>().LoadSettingAsync<CurrencySettings>().Result);

var mvc = services.AddControllersWithViews().AddRazorRuntimeCompilation(options =>
    options.FileProviders.Add(new PhysicalFileProvider(AppContext.BaseDirectory)));

// Plug-ins: each Plugins/<SystemName>/plugin.json names the assembly of one plug-in.
var pluginsPath = Path.Combine(AppContext.BaseDirectory, "Plugins");
foreach (var descriptionFile in Directory.Exists(pluginsPath) ? Directory.GetFiles(pluginsPath, "plugin.json", SearchOption.AllDirectories) : [])
{
    var fileName = JsonDocument.Parse(File.ReadAllText(descriptionFile)).RootElement.GetProperty("FileName").GetString();
    var assembly = Assembly.Load(Path.GetFileNameWithoutExtension(fileName));
    mvc.AddApplicationPart(assembly);
    foreach (var type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract))
    {
        if (typeof(INopStartup).IsAssignableFrom(type))
            ((INopStartup)Activator.CreateInstance(type)).ConfigureServices(services, builder.Configuration);
        if (typeof(IShippingRateComputationMethod).IsAssignableFrom(type))
            services.AddScoped(typeof(IShippingRateComputationMethod), type);
    }
}

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    var db = scope.ServiceProvider.GetRequiredService<NopDataConnection>();
    // Tables, sample rows and plug-in installs happen only while the Setting table is missing, so
    // an existing database keeps its data and its plug-ins are not installed again. nopCommerce
    // instead installs plug-ins on request from its admin.
    if (db.Execute<int>("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = 'Setting'") == 0)
    {
        db.CreateTable<Setting>();
        db.CreateTable<Country>();
        db.CreateTable<StateProvince>();
        db.CreateTable<Currency>();
        db.CreateTable<MeasureWeight>();
        db.CreateTable<ShippingMethod>();
        db.CreateTable<DeliveryDate>();

        foreach (var (country, states) in new[] { ("United States", new[] { "California", "New York" }), ("Germany", new[] { "Bavaria", "Berlin" }), ("France", new string[0]) })
        {
            var countryId = db.InsertWithInt32Identity(new Country { Name = country });
            foreach (var state in states)
                db.Insert(new StateProvince { CountryId = countryId, Name = state });
        }

        var primaryCurrencyId = db.InsertWithInt32Identity(new Currency { Name = "US Dollar", CurrencyCode = "USD" });
        db.Insert(new Currency { Name = "Euro", CurrencyCode = "EUR" });
        foreach (var (name, keyword) in new[] { ("gram(s)", "grams"), ("ounce(s)", "ounce"), ("lb(s)", "lb"), ("kg(s)", "kg") })
            db.Insert(new MeasureWeight { Name = name, SystemKeyword = keyword });
        db.Insert(new ShippingMethod { Name = "Ground" });
        db.Insert(new ShippingMethod { Name = "Next Day Air" });
        db.Insert(new DeliveryDate { Name = "1-2 days" });
        db.Insert(new DeliveryDate { Name = "3-5 days" });

        await scope.ServiceProvider.GetRequiredService<ISettingService>()
            .SaveSettingAsync(new CurrencySettings { PrimaryStoreCurrencyId = primaryCurrencyId });
        foreach (var plugin in scope.ServiceProvider.GetServices<IShippingRateComputationMethod>())
            await plugin.InstallAsync();
    }
}

app.MapControllerRoute("areas", "{area:exists}/{controller}/{action}/{id?}");

app.MapGet("/", (IServiceProvider provider, NotificationService notifications) => Results.Content(
    "<h1>Store (stand-in)</h1><ul><li><a href=\"/Admin/ShippingMethod/List\">Shipping methods</a></li>"
    + string.Concat(provider.GetServices<IShippingRateComputationMethod>().Select(plugin => $"<li><a href=\"{plugin.GetConfigurationPageUrl()}\">Configure {plugin.GetType().Name}</a></li>"))
    + "</ul><h2>Notifications</h2><ul>" + string.Concat(notifications.Messages.Select(message => $"<li>{message}</li>")) + "</ul>",
    "text/html"));

// Checkout: the shipping options that the plug-ins give for a destination and a cart.
app.MapGet("/checkout/shipping-options", async (int countryId, int? stateProvinceId, string zip, decimal weight, decimal? subTotal,
    IEnumerable<IShippingRateComputationMethod> plugins) =>
{
    // A missing subtotal becomes 0. Every registered plug-in is asked, with no check that it is
    // active as nopCommerce makes, and only the options' names and rates are returned.
    var request = new GetShippingOptionRequest { CountryId = countryId, StateProvinceId = stateProvinceId, ZipPostalCode = zip, Weight = weight, SubTotal = subTotal ?? 0 };
    var options = new List<ShippingOption>();
    foreach (var plugin in plugins)
        options.AddRange((await plugin.GetShippingOptionsAsync(request)).ShippingOptions);

    return options;
});

app.Run();

public partial class Program { }
