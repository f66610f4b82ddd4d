// Stand-in for the store that loads the plug-in: its admin list of shipping methods.
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Shipping;

namespace Nop.Web.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class ShippingMethodController(IShippingService shippingService) : Controller
    {
        public async Task<IActionResult> List() => Ok(await shippingService.GetAllShippingMethodsAsync());
    }
}
