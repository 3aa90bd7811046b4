using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace GALLANIX.WebServer.Controllers
{
    /// <summary>
    /// Base of the web server's controllers. It makes the current HttpContext usable from a
    /// derived controller's constructor, before MVC sets the controller's context.
    /// </summary>
    public abstract class CVControllerBase : ControllerBase
    {
        protected CVControllerBase(IServiceProvider serviceProvider)
        {
            ControllerContext = new ControllerContext
            {
                HttpContext = serviceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext
            };
        }

        /// <summary>Sets props to the request's query parameters, name to value.</summary>
        /// <returns>True when the request has no query parameters.</returns>
        protected bool GetEntityCacheFilterParams(ref Dictionary<string, object> props)
        {
            props = Request.Query.ToDictionary(param => param.Key, param => (object)param.Value.ToString());
            return props.Count == 0;
        }
    }
}
