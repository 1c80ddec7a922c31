/*
 * Sets up and runs the Admin Blazor server app: it registers interactive server components, a
 * typed HttpClient for IApiService and AutoMapper, then adds static files, antiforgery and the
 * component endpoints.
 */
using Admin.Components;
using Admin.Service;
using Admin.Service.IService;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddRazorComponents()
    .AddInteractiveServerComponents();
// ApiUrl must be set in configuration, or new Uri throws when the client is built.
builder.Services.AddHttpClient<IApiService, ApiService>(client => client.BaseAddress = new Uri(builder.Configuration["ApiUrl"]!));
builder.Services.AddAutoMapper(cfg => { }, typeof(MappingProfile));

var app = builder.Build();

// Serves files from the content root's node_modules folder under the /lib request path.
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib"
});
app.UseAntiforgery();

app.MapStaticAssets();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode();

app.Run();
