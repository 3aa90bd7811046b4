using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Formatters;

namespace GALLANIX.WebServer.Filters
{
    /// <summary>
    /// Reads the "EnumNames" flag that a controller sets in HttpContext.Items: the JSON of such a
    /// response writes enums by name, and a value that no member declares stays a number.
    /// </summary>
    public class EnumNamesFilter : ResultFilterAttribute
    {
        private static readonly SystemTextJsonOutputFormatter formatter = new SystemTextJsonOutputFormatter(
            new JsonSerializerOptions(JsonSerializerOptions.Default) { Converters = { new JsonStringEnumConverter() } });

        public override void OnResultExecuting(ResultExecutingContext context)
        {
            if (context.HttpContext.Items.TryGetValue("EnumNames", out object flag) && flag is true && context.Result is ObjectResult result)
            {
                result.Formatters.Add(formatter);
            }
        }
    }
}
