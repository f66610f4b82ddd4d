// Stand-in for the store that loads the plug-in: the web framework types that the plug-in uses.
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Nop.Web.Framework
{
    public static class AreaNames
    {
        public const string Admin = "Admin";
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract class BasePluginController : Controller
    {
        protected JsonResult ErrorJson(object errors) => Json(new { error = errors });
    }
}

namespace Nop.Web.Framework.Extensions
{
    public static class ModelStateExtensions
    {
        public static object SerializeErrors(this ModelStateDictionary modelState) =>
            modelState.Where(entry => entry.Value.Errors.Any())
                .ToDictionary(entry => entry.Key, entry => entry.Value.Errors.Select(error => error.ErrorMessage).ToList());
    }
}

namespace Nop.Web.Framework.Mvc.Filters
{
    /// <summary>
    /// The host has no sign-in, so this marks admin actions and checks nothing.
    /// </summary>
    public class AuthorizeAdminAttribute : Attribute { }
}

namespace Nop.Web.Framework.Models
{
    public class BaseNopModel { }

    public class BaseNopEntityModel : BaseNopModel
    {
        public int Id { get; set; }
    }

    public class BaseSearchModel : BaseNopModel { }
}
