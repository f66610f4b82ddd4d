// Stand-in for the store that loads the plug-in: the host services that the plug-in calls,
// reading and writing the host's SQLite database.
using System.ComponentModel;
using System.Linq.Expressions;
using LinqToDB;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Shipping;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Directory;
using Nop.Services.Shipping;
using Nop.Services.Shipping.Date;
using Nop.Services.Shipping.Pickup;

namespace Nop.Services.Configuration
{
    public interface ISettingService
    {
        Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new();
        Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new();
        Task SaveSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true) where T : ISettings, new();
    }

    /// <summary>
    /// Settings are kept one row a property, named "type.property" in lower case, for a store id;
    /// a value missing for a store id is read from store id 0.
    /// </summary>
    public class SettingService(IRepository<Setting> settingRepository) : ISettingService
    {
        private static string Key(Type type, string property) => $"{type.Name}.{property}".ToLowerInvariant();

        public async Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new()
        {
            var settings = new T();
            var stored = await settingRepository.Table.Where(s => s.StoreId == storeId || s.StoreId == 0).ToListAsync();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                var key = Key(typeof(T), property.Name);
                var setting = stored.FirstOrDefault(s => s.Name == key && s.StoreId == storeId)
                    ?? stored.FirstOrDefault(s => s.Name == key && s.StoreId == 0);
                if (setting != null)
                    property.SetValue(settings, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(setting.Value));
            }

            return settings;
        }

        public async Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new()
        {
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite))
                await SetSettingAsync(Key(typeof(T), property.Name), property.GetValue(settings), storeId);
        }

        /// <summary>
        /// clearCache is ignored because this stub keeps no settings cache, whereas nopCommerce
        /// clears its cached settings when it is true.
        /// </summary>
        public Task SaveSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true) where T : ISettings, new() =>
            SetSettingAsync(Key(typeof(T), ((MemberExpression)keySelector.Body).Member.Name), keySelector.Compile()(settings), storeId);

        private async Task SetSettingAsync(string key, object value, int storeId)
        {
            var text = value == null ? string.Empty : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
            var setting = (await settingRepository.Table.Where(s => s.Name == key && s.StoreId == storeId).ToListAsync()).FirstOrDefault();
            if (setting == null)
                await settingRepository.InsertAsync(new Setting { Name = key, Value = text, StoreId = storeId });
            else
            {
                setting.Value = text;
                await settingRepository.UpdateAsync(setting);
            }
        }
    }
}

namespace Nop.Services.Directory
{
    public interface ICurrencyService
    {
        Task<Currency> GetCurrencyByIdAsync(int currencyId);
        Task<IList<Currency>> GetAllCurrenciesAsync();
    }

    public interface ICountryService
    {
        Task<Country> GetCountryByIdAsync(int countryId);
    }

    public interface IStateProvinceService
    {
        Task<StateProvince> GetStateProvinceByIdAsync(int stateProvinceId);
        Task<IList<StateProvince>> GetStateProvincesByCountryIdAsync(int countryId);
    }

    public interface IMeasureService
    {
        Task<MeasureWeight> GetMeasureWeightByIdAsync(int measureWeightId);
    }
}

namespace Nop.Services.Shipping
{
    public interface IShippingService
    {
        Task<ShippingMethod> GetShippingMethodByIdAsync(int shippingMethodId);
        Task<IList<ShippingMethod>> GetAllShippingMethodsAsync(int? filterByCountryId = null);
    }

    /// <summary>
    /// What the store asks a shipping plug-in at checkout: the destination and the cart.
    /// </summary>
    public class GetShippingOptionRequest
    {
        public int? CountryId { get; set; }
        public int? StateProvinceId { get; set; }
        public string ZipPostalCode { get; set; }
        public decimal Weight { get; set; }
        public decimal SubTotal { get; set; }
    }

    public class ShippingOption
    {
        public string Name { get; set; }
        public decimal Rate { get; set; }
    }

    public class GetShippingOptionResponse
    {
        public List<ShippingOption> ShippingOptions { get; set; } = new();
    }

    public interface IShippingRateComputationMethod : Nop.Services.Plugins.IPlugin
    {
        Task<GetShippingOptionResponse> GetShippingOptionsAsync(GetShippingOptionRequest getShippingOptionRequest);
    }
}

namespace Nop.Services.Plugins
{
    public interface IPlugin
    {
        string GetConfigurationPageUrl();
        Task InstallAsync();
    }
}

namespace Nop.Services.Shipping.Date
{
    public interface IDateRangeService
    {
        Task<IList<DeliveryDate>> GetAllDeliveryDatesAsync();
    }
}

namespace Nop.Services.Shipping.Pickup
{
    /// <summary>
    /// Declares no members, unlike nopCommerce's pickup plug-in manager, so nothing here can load
    /// pickup points.
    /// </summary>
    public interface IPickupPluginManager { }
}

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Declares no members, unlike nopCommerce's price formatter.
    /// </summary>
    public interface IPriceFormatter { }
}

namespace Nop.Services.Localization
{
    public interface ILocalizationService
    {
        Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Func<TEntity, TPropType> keySelector);
        Task<string> GetResourceAsync(string resourceKey);
    }

    /// <summary>
    /// The host keeps one language and no resource texts: a value is its own text and a resource
    /// is shown by its key.
    /// </summary>
    public class LocalizationService : ILocalizationService
    {
        /// <summary>
        /// Returns the entity's own value, whereas nopCommerce returns the value stored for the
        /// working language and gives the entity's value only when none is found.
        /// </summary>
        public Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Func<TEntity, TPropType> keySelector) =>
            Task.FromResult(keySelector(entity));

        /// <summary>
        /// Returns the key itself, where nopCommerce returns the resource text for the working
        /// language.
        /// </summary>
        public Task<string> GetResourceAsync(string resourceKey) => Task.FromResult(resourceKey);
    }
}

namespace Nop.Services.Messages
{
    public interface INotificationService
    {
        void SuccessNotification(string message);
    }

    /// <summary>
    /// Keeps the notifications for the host to show.
    /// </summary>
    public class NotificationService : INotificationService
    {
        public List<string> Messages { get; } = new();

        /// <summary>
        /// Messages build up in a singleton list for as long as the host runs, whereas nopCommerce
        /// keeps them in TempData for the next page.
        /// </summary>
        public void SuccessNotification(string message) => Messages.Add(message);
    }
}

namespace Nop.Services
{
    /// <summary>
    /// The host's directory, measure, shipping and date services over its database; the host has
    /// no pickup points and formats no prices.
    /// </summary>
    public class StoreDataService(IRepository<Currency> currencies, IRepository<Country> countries,
        IRepository<StateProvince> stateProvinces, IRepository<MeasureWeight> measureWeights,
        IRepository<ShippingMethod> shippingMethods, IRepository<DeliveryDate> deliveryDates)
        : ICurrencyService, ICountryService, IStateProvinceService, IMeasureService, IShippingService,
        IDateRangeService, IPickupPluginManager, IPriceFormatter
    {
        public Task<Currency> GetCurrencyByIdAsync(int currencyId) => currencies.GetByIdAsync(currencyId);

        public async Task<IList<Currency>> GetAllCurrenciesAsync() => await currencies.Table.OrderBy(c => c.Id).ToListAsync();

        public Task<Country> GetCountryByIdAsync(int countryId) => countries.GetByIdAsync(countryId);

        public Task<StateProvince> GetStateProvinceByIdAsync(int stateProvinceId) => stateProvinces.GetByIdAsync(stateProvinceId);

        public async Task<IList<StateProvince>> GetStateProvincesByCountryIdAsync(int countryId) =>
            await stateProvinces.Table.Where(s => s.CountryId == countryId).OrderBy(s => s.Name).ToListAsync();

        public Task<MeasureWeight> GetMeasureWeightByIdAsync(int measureWeightId) => measureWeights.GetByIdAsync(measureWeightId);

        public Task<ShippingMethod> GetShippingMethodByIdAsync(int shippingMethodId) => shippingMethods.GetByIdAsync(shippingMethodId);

        /// <summary>
        /// filterByCountryId is ignored and all methods come back in Id order. nopCommerce leaves
        /// out methods restricted for that country and sorts by display order first.
        /// </summary>
        public async Task<IList<ShippingMethod>> GetAllShippingMethodsAsync(int? filterByCountryId = null) =>
            await shippingMethods.Table.OrderBy(m => m.Id).ToListAsync();

        public async Task<IList<DeliveryDate>> GetAllDeliveryDatesAsync() => await deliveryDates.Table.OrderBy(d => d.Id).ToListAsync();
    }
}
