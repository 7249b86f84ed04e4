// Stand-in for the Akismet service (rest.akismet.com), which can't be had here: comment-check and
// submit-spam answered on the site's own address under /akismet-stand-in, for loopback callers only.
// Served when the site runs in Development or when Jalsanex:Forms:AkismetUrl points at a loopback
// address (e.g. http://127.0.0.1:8080/akismet-stand-in); the forms code reads that setting.
using System.Collections.Concurrent;
using System.Net;
using Umbraco.Cms.Core.Composing;
using Umbraco.Cms.Core.DependencyInjection;

namespace Jalsanex.Stubs.Akismet;

public sealed class AkismetStandInComposer : IComposer
{
    public void Compose(IUmbracoBuilder builder)
    {
        builder.Services.AddTransient<IStartupFilter, AkismetStandIn>();
    }
}

public sealed class AkismetStandIn : IStartupFilter
{
    public const string Path = "/akismet-stand-in";

    // Authors and e-mail addresses reported through submit-spam; comment-check then flags them.
    private static readonly ConcurrentDictionary<string, bool> ReportedSpammers = new(StringComparer.OrdinalIgnoreCase);

    public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next)
    {
        return app =>
        {
            var environment = app.ApplicationServices.GetRequiredService<IWebHostEnvironment>();
            var url = app.ApplicationServices.GetRequiredService<IConfiguration>().GetValue<string>("Jalsanex:Forms:AkismetUrl");
            if (environment.IsDevelopment() || (Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsLoopback))
            {
                app.Map(Path + "/1.1", branch => branch.Run(HandleAsync));
            }

            next(app);
        };
    }

    private static async Task HandleAsync(HttpContext context)
    {
        var remote = context.Connection.RemoteIpAddress;
        if ((remote != null && !IPAddress.IsLoopback(remote)) || !HttpMethods.IsPost(context.Request.Method) || !context.Request.HasFormContentType)
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }

        var form = await context.Request.ReadFormAsync();
        context.Response.ContentType = "text/plain";

        // Like Akismet: without a key, blog and user IP the call is invalid.
        if (string.IsNullOrEmpty(form["api_key"]) || string.IsNullOrEmpty(form["blog"]) || string.IsNullOrEmpty(form["user_ip"]))
        {
            context.Response.Headers["X-akismet-debug-help"] = "Empty \"api_key\", \"blog\" or \"user_ip\" value";
            await context.Response.WriteAsync("invalid");
            return;
        }

        string author = form["comment_author"].ToString();
        string email = form["comment_author_email"].ToString();

        if (context.Request.Path.Equals("/comment-check", StringComparison.OrdinalIgnoreCase))
        {
            // Akismet's documented test values, and whatever was reported as spam before.
            bool spam = form["user_role"] != "administrator"
                && (author.Equals("akismet-guaranteed-spam", StringComparison.OrdinalIgnoreCase)
                    || email.Equals("akismet-guaranteed-spam@example.com", StringComparison.OrdinalIgnoreCase)
                    || (author.Length > 0 && ReportedSpammers.ContainsKey(author))
                    || (email.Length > 0 && ReportedSpammers.ContainsKey(email)));
            await context.Response.WriteAsync(spam ? "true" : "false");
        }
        else if (context.Request.Path.Equals("/submit-spam", StringComparison.OrdinalIgnoreCase))
        {
            if (author.Length > 0) ReportedSpammers[author] = true;
            if (email.Length > 0) ReportedSpammers[email] = true;
            await context.Response.WriteAsync("Thanks for making the web a better place.");
        }
        else
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
        }
    }
}
