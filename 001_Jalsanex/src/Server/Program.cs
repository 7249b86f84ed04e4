using Jalsanex.Helpers;

var builder = WebApplication.CreateBuilder(args);

builder.CreateUmbracoBuilder()
    .AddBackOffice()
    .AddWebsite()
    .AddDeliveryApi()
    .AddComposers()
    .AddJalsanex()
    .Build();

// The mail pickup folder in appsettings is relative to the content root; Umbraco's sender writes
// there as it stands, so it is made absolute and created.
builder.Services.PostConfigure<Umbraco.Cms.Core.Configuration.Models.GlobalSettings>(settings =>
{
    if (!string.IsNullOrEmpty(settings.Smtp?.PickupDirectoryLocation))
    {
        settings.Smtp.PickupDirectoryLocation = Path.Combine(builder.Environment.ContentRootPath, settings.Smtp.PickupDirectoryLocation);
        Directory.CreateDirectory(settings.Smtp.PickupDirectoryLocation);
    }
});

var app = builder.Build();

// The appsettings defaults are written before Umbraco boots, as the install at its start reads them.
app.EnsureAppSettings();
await app.BootUmbracoAsync();

// Forwarded headers, appsettings defaults, robots.txt and the Jalsanex endpoints come before
// Umbraco's pipeline, the static files at its start after the image processor; the domain and
// path redirects run before Umbraco routes a page.
app.UseJalsanex();
app.UseJalsanexRouting();

app.UseUmbraco()
    .WithMiddleware(u =>
    {
        u.UseBackOffice();
        u.UseWebsite();
    })
    .WithEndpoints(u =>
    {
        u.UseBackOfficeEndpoints();
        u.UseWebsiteEndpoints();
    });

await app.RunAsync();
