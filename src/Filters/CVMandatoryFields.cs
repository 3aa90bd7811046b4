using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace GALLANIX.WebServer.Filters
{
    /// <summary>
    /// Refuses, before the action runs, a request body that is missing or lacks a member marked
    /// [Required], with HTTP 400 and a GenericResp that names the field.
    /// </summary>
    public class CVMandatoryFields : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            foreach (var parameter in context.ActionDescriptor.Parameters.Where(p => p.BindingInfo?.BindingSource == BindingSource.Body))
            {
                context.ActionArguments.TryGetValue(parameter.Name, out object body);
                string missing = body == null ? parameter.Name : MissingField(body);
                if (missing != null)
                {
                    context.Result = new BadRequestObjectResult(new CVModels.GenericResp
                    {
                        errorCode = 400,
                        errorMessage = $"Mandatory field [{missing}] is missing."
                    });
                    return;
                }
            }
        }

        /// <summary>Names the first member marked [Required] that the model or an item of its lists lacks, or null.</summary>
        private static string MissingField(object model)
        {
            foreach (PropertyInfo property in model.GetType().GetProperties())
            {
                object value = property.GetValue(model);
                string missing = property.GetCustomAttribute<RequiredAttribute>()?.IsValid(value) == false ? property.Name
                    : (value as IList)?.Cast<object>().Select(MissingField).FirstOrDefault(name => name != null);
                if (missing != null)
                {
                    return missing;
                }
            }
            return null;
        }
    }
}
