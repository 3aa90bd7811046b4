/*
 * Starts the web server; the accessor lets CVControllerBase read the request in its constructor,
 * and EnumNamesFilter runs on every controller result.
 */
using GALLANIX.WebServer.Filters;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Services.AddHttpContextAccessor();
builder.Services.AddControllers(options => options.Filters.Add(new EnumNamesFilter()));
WebApplication app = builder.Build();
app.MapControllers();
app.Run();
