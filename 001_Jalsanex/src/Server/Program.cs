using Jalsanex.Helpers;

var builder = WebApplication.CreateBuilder(args);

builder.CreateUmbracoBuilder()
    .AddBackOffice()
    .AddWebsite()
    .AddDeliveryApi()
    .AddComposers()
    .AddJalsanex()
    .Build();

var app = builder.Build();

await app.BootUmbracoAsync();

// Forwarded headers, appsettings defaults, static files, robots.txt and the Jalsanex endpoints
// come before Umbraco's pipeline; the domain and path redirects run before Umbraco routes a page.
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
