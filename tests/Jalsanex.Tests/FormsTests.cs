/*
 * Drives the forms feature end to end against the shared site. CreateForm builds and publishes a
 * form with a required name, a message and an upload field as block-list JSON. Upload posts a file
 * to the upload endpoint, and Submit posts the field values with an encrypted auth code to
 * submitform. The tests then check the saved child submissions, the .eml files in the mail folder,
 * the form's submission count, the rendered markup and the JSON messages. The field GUIDs
 * CreateForm returns are the block keys, and both Upload and Submit must quote them so the server
 * can match each posted value to its field.
 */
using System.Globalization;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Routing;
using Umbraco.Cms.Core.Web;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Jalsanex.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Tests;

[Collection(SiteCollection.Name)]
public class FormsTests(SiteFactory site)
{
    private IContentService ContentService => site.Services.GetRequiredService<IContentService>();

    [Fact]
    public async Task GoodSubmissionIsSavedMailedAndCountedAndTrashingItUncounts()
    {
        // The random suffix keeps form names unique among tests that share the site.
        var (form, fields) = CreateForm("Contact " + Guid.NewGuid().ToString("N")[..6]);
        var mail = Path.Combine(site.ContentRoot, "umbraco", "Data", "Mail");
        // Other tests write mail to the same folder, so the count is taken first and the test
        // later expects exactly one more.
        var mailsBefore = Directory.Exists(mail) ? Directory.GetFiles(mail, "*.eml").Length : 0;

        // The returned media id is later passed as the attachments value, wrapped in a JSON array.
        var mediaId = await Upload(form, fields, Guid.NewGuid().ToString("N"));
        // A file type that is not on the upload list, such as a web page, is refused.
        using var page = new MultipartFormDataContent { { new ByteArrayContent("<p>Hi</p>"u8.ToArray()), "files", "page.html" } };
        // Same form and field as a valid upload but an .html file, so only the file type can cause
        // the refusal.
        var refused = await site.CreateClient().PostAsync($"/umbraco/api/form/uploadfiles?key={Guid.NewGuid():N}&formId={form.Key}&fieldId={fields["attachments"]}", page);
        Assert.Equal("One or more file types are not allowed", JsonNode.Parse(await refused.Content.ReadAsStringAsync())!["error"]!.GetValue<string>());

        var body = await Submit(form, fields, "Ann", "Hello there", attachments: $"[{mediaId}]");

        Assert.Equal("OK", body["details"]!.GetValue<string>());
        // Exactly one child node under the form: the submission just sent.
        var submission = Assert.Single(ContentService.GetPagedChildren(form.Id, 0, 10, out _));
        // The submission takes its name from the name field, because that block sets
        // useForSubmissionName.
        Assert.Equal("Ann", submission.Name);
        Assert.Contains("Hello there", submission.GetValue<string>("formContent"));
        var media = site.Services.GetRequiredService<IMediaService>().GetById(mediaId)!;
        // The attachment is stored as a media UDI that holds the media key in N format.
        Assert.Equal($"umb://media/{media.Key:N}", submission.GetValue<string>("uploadedAttachments"));
        Assert.Equal(mailsBefore + 1, Directory.GetFiles(mail, "*.eml").Length);
        // submissionCount is kept on the form node and drops back to 0 once the submission goes to
        // the recycle bin.
        Assert.Equal(1, ContentService.GetById(form.Id)!.GetValue<int>("submissionCount"));

        ContentService.MoveToRecycleBin(submission);

        Assert.Equal(0, ContentService.GetById(form.Id)!.GetValue<int>("submissionCount"));
    }

    [Fact]
    public async Task MailOfAFormThatSavesNoSubmissionsLinksItsUploads()
    {
        // With saveSubmissions off, no child node is stored, but the mail is still sent.
        var (form, fields) = CreateForm("Mail only " + Guid.NewGuid().ToString("N")[..6], saveSubmissions: false);
        var mail = Path.Combine(site.ContentRoot, "umbraco", "Data", "Mail");
        // A snapshot of the file names, so that Except finds exactly the mail this submission
        // wrote.
        var mailsBefore = Directory.Exists(mail) ? Directory.GetFiles(mail, "*.eml") : [];

        var mediaId = await Upload(form, fields, Guid.NewGuid().ToString("N"));
        Assert.Equal("OK", (await Submit(form, fields, "Bo", "See attached", attachments: $"[{mediaId}]"))["details"]!.GetValue<string>());

        Assert.Empty(ContentService.GetPagedChildren(form.Id, 0, 10, out _));
        var sent = Assert.Single(Directory.GetFiles(mail, "*.eml").Except(mailsBefore));
        // The upload appears in the mail as a link whose text is the file name.
        Assert.Contains(">notes.txt</a>", System.IO.File.ReadAllText(sent));
    }

    [Fact]
    public async Task FormViewRendersWhatSubmitFormAccepts()
    {
        var (form, fields) = CreateForm("View " + Guid.NewGuid().ToString("N")[..6]);
        // Fixes the current culture, so the view writes en-US into the formculture field.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        using var scope = site.Services.CreateScope();
        // The view component reads published content through an Umbraco context; form.Key resolves
        // because CreateForm published the form.
        using var umbracoContext = scope.ServiceProvider.GetRequiredService<IUmbracoContextFactory>().EnsureUmbracoContext();
        var model = new Jalsanex.Models.JalsanexFormModel
        {
            GlobalStateService = scope.ServiceProvider.GetRequiredService<Jalsanex.Services.GlobalStateService>(),
            UmbracoContext = umbracoContext.UmbracoContext,
            Form = umbracoContext.UmbracoContext.Content!.GetById(form.Key)!,
        };

        // A minimal HTTP and view context around a view that renders nothing; only the component's
        // own output, written to writer, is inspected.
        var httpContext = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
        var writer = new StringWriter();
        var viewContext = new ViewContext(new ActionContext(httpContext, new RouteData(), new ActionDescriptor()), new FakeView(),
            new ViewDataDictionary(new EmptyModelMetadataProvider(), new ModelStateDictionary()), new TempDataDictionary(httpContext, new SessionStateTempDataProvider(null!)), writer, new HtmlHelperOptions());
        // The helper must be contextualized with the ViewContext before InvokeAsync can render a
        // component.
        var helper = scope.ServiceProvider.GetRequiredService<IViewComponentHelper>();
        ((IViewContextAware)helper).Contextualize(viewContext);
        (await helper.InvokeAsync("JalsanexForm", model)).WriteTo(writer, System.Text.Encodings.Web.HtmlEncoder.Default);
        var html = writer.ToString();

        // The honeypot input is rendered because CreateForm turns includeHoneypot on.
        Assert.Contains("name=\"hp_contact\"", html);
        Assert.Contains("name=\"formculture\" value=\"en-US\"", html);
        Assert.Contains($"name=\"name\" data-field-id=\"{fields["name"]}\"", html);
        Assert.Contains($"data-upload-for=\"attachments\" data-field-id=\"{fields["attachments"]}\"", html);
        // Takes the auth code the view issued and HTML-decodes it; submitting with it shows the
        // server accepts the code the view renders.
        var authCode = System.Net.WebUtility.HtmlDecode(Regex.Match(html, "name=\"formauthcode\" value=\"([^\"]+)\"").Groups[1].Value);

        var body = await Submit(form, fields, "Ann", "From the view", authCode: authCode);

        Assert.Equal("OK", body["details"]!.GetValue<string>());
        Assert.Single(ContentService.GetPagedChildren(form.Id, 0, 10, out _));

        // Without a form (an empty form picker) the view renders nothing.
        model.Form = null!;
        // A second writer, so the check sees only the output of this second render.
        var empty = new StringWriter();
        (await helper.InvokeAsync("JalsanexForm", model)).WriteTo(empty, System.Text.Encodings.Web.HtmlEncoder.Default);
        Assert.Equal(string.Empty, empty.ToString().Trim());
    }

    /// <summary>
    /// ViewContext requires an IView; this one has no path and renders nothing.
    /// </summary>
    private sealed class FakeView : IView
    {
        public string Path => string.Empty;

        public Task RenderAsync(ViewContext context) => Task.CompletedTask;
    }

    /// <summary>
    /// Rows: an empty name fails the required rule with its message; a filled honeypot or a bad
    /// auth code is refused without any field message. Nothing is saved in any row.
    /// </summary>
    [Theory]
    [InlineData("", "", false, "Name please")]
    [InlineData("Ann", "bot@example.com", false, null)]
    [InlineData("Ann", "", true, null)]
    public async Task RefusedSubmissionsAreNotSaved(string name, string honeypot, bool badAuthCode, string? nameMessage)
    {
        var (form, fields) = CreateForm("Refused " + Guid.NewGuid().ToString("N")[..6]);

        // Passing null lets Submit create a valid auth code, so only the honeypot or the name can
        // cause the refusal.
        var body = await Submit(form, fields, name, "Hi", honeypot, badAuthCode ? "not-a-code" : null);

        var messages = body["fields"]!.AsArray();
        if (nameMessage != null)
        {
            // The first field message belongs to the name field.
            Assert.Equal("name", messages[0]!["key"]!.GetValue<string>());
            Assert.Equal(nameMessage, messages[0]!["value"]!.GetValue<string>());
        }
        else
        {
            Assert.Empty(messages);
        }

        Assert.Empty(ContentService.GetPagedChildren(form.Id, 0, 10, out _));
    }

    [Fact]
    public async Task JunkFilterAsksAkismetAndFlaggedSpamIsReportedWithTheFormsNodeKey()
    {
        // The Akismet stand-in answers on the test site itself; the site's client is pointed at it.
        var formsNode = ContentService.GetRootContent().SelectMany(r => ContentService.GetPagedDescendants(r.Id, 0, 1000, out _)).First(c => c.ContentType.Alias == "jalsanexForms");
        // The Akismet key lives on the forms node, which is published so the running site reads
        // the new value.
        formsNode.SetValue("akismetAPIKey", "test-key");
        ContentService.Save(formsNode);
        ContentService.Publish(formsNode, ["*"]);
        var configuration = site.Services.GetRequiredService<IConfiguration>();
        var globalStateService = site.Services.GetRequiredService<Jalsanex.Services.GlobalStateService>();
        var httpClient = globalStateService.HttpClient;
        // Both the Akismet URL and the shared HttpClient are swapped, because the test server
        // answers only through a client it created; the finally block restores both.
        configuration["Jalsanex:Forms:AkismetUrl"] = "http://localhost/akismet-stand-in";
        globalStateService.HttpClient = site.CreateClient();
        try
        {
            var (form, fields) = CreateForm("Junk " + Guid.NewGuid().ToString("N")[..6], filterJunk: true);

            // A submission with this author name is judged spam, so no child node is saved.
            await Submit(form, fields, "akismet-guaranteed-spam", "Buy now");
            Assert.Empty(ContentService.GetPagedChildren(form.Id, 0, 10, out _));

            var author = "Bob " + Guid.NewGuid().ToString("N")[..6];
            await Submit(form, fields, author, "Hello");
            var submission = Assert.Single(ContentService.GetPagedChildren(form.Id, 0, 10, out _));
            // The stored raw content does not include the Akismet API key.
            Assert.DoesNotContain("api_key", submission.GetValue<string>("rawContent"));

            // Flagged as spam: the publish reports it with the forms node's key, and Akismet then
            // knows the author.
            submission.SetValue("flagSpam", true);
            // The flag is saved and then published, since the report is made on publish.
            ContentService.Save(submission);
            ContentService.Publish(submission, ["*"]);
            // Sent by the same author after the report; the count below stays at one, so this
            // submission is not saved.
            await Submit(form, fields, author, "Hello again");

            Assert.Single(ContentService.GetPagedChildren(form.Id, 0, 10, out _));
        }
        finally
        {
            globalStateService.HttpClient = httpClient;
            configuration["Jalsanex:Forms:AkismetUrl"] = null;
        }
    }

    [Fact]
    public async Task UploadThenProgressThenRemove()
    {
        // Upload, progress and remove all use the same key, which ties the calls together.
        var (form, fields) = CreateForm("Upload " + Guid.NewGuid().ToString("N")[..6]);
        var client = site.CreateClient();
        var key = Guid.NewGuid().ToString("N");

        var mediaId = await Upload(form, fields, key);
        var media = site.Services.GetRequiredService<IMediaService>();
        // The media item takes the uploaded file's name.
        Assert.Equal("notes.txt", media.GetById(mediaId)!.Name);

        var progress = JsonNode.Parse(await (await client.PostAsync($"/umbraco/api/form/uploadprogress?key={key}", null)).Content.ReadAsStringAsync())!;
        Assert.True(progress["success"]!.GetValue<bool>());

        // Removal needs both the key and the media id; the media is moved to the trash, not
        // deleted.
        var removed = JsonNode.Parse(await (await client.PostAsync($"/umbraco/api/form/removefile?key={key}&mediaId={mediaId}", null)).Content.ReadAsStringAsync())!;
        Assert.True(removed["success"]!.GetValue<bool>());
        Assert.True(media.GetById(mediaId)!.Trashed);

        // A second removal of the same pair is refused with an error in details.
        var again = JsonNode.Parse(await (await client.PostAsync($"/umbraco/api/form/removefile?key={key}&mediaId={mediaId}", null)).Content.ReadAsStringAsync())!;
        Assert.Equal("Invalid media id or key", again["details"]!.GetValue<string>());
    }

    /// <summary>
    /// Posts a single text/plain file named notes.txt under the "files" part to the attachments
    /// field, and returns the new media id from the JSON answer.
    /// </summary>
    private async Task<int> Upload(IContent form, Dictionary<string, Guid> fields, string key)
    {
        using var content = new MultipartFormDataContent();
        var file = new ByteArrayContent("hello"u8.ToArray());
        file.Headers.ContentType = new MediaTypeHeaderValue("text/plain");
        content.Add(file, "files", "notes.txt");
        var response = await site.CreateClient().PostAsync($"/umbraco/api/form/uploadfiles?key={key}&formId={form.Key}&fieldId={fields["attachments"]}", content);
        var upload = JsonNode.Parse(await response.Content.ReadAsStringAsync())!;

        // The full JSON answer is the assertion message, so a failure shows why the upload was
        // refused.
        Assert.True(upload["success"]?.GetValue<bool>(), upload.ToJsonString());
        // Only the first file entry is read, since exactly one file was sent.
        return upload["files"]![0]!["mediaId"]!.GetValue<int>();
    }

    /// <summary>
    /// Posts one submission and returns the parsed JSON answer. Without an explicit auth code it
    /// builds one from the form key and a time five seconds back, encrypted with the site secret.
    /// </summary>
    private async Task<JsonNode> Submit(IContent form, Dictionary<string, Guid> fields, string name, string message, string honeypot = "", string? authCode = null, string attachments = "[]")
    {
        // The same secret the site uses, so the site can decrypt the auth code.
        var secret = site.Services.GetRequiredService<IConfiguration>().GetValue<string>("Jalsanex:Security:Secret128BytesBase64")!;
        authCode ??= $"{form.Key}|{DateTimeOffset.UtcNow.AddSeconds(-5):O}".Encrypt(secret);
        // formculture, formauthcode and hp_contact carry no Id; the other three carry their block
        // keys.
        var request = new
        {
            FormId = form.Key,
            Fields = new object[]
            {
                new { FieldName = "formculture", Value = "en-US" },
                new { FieldName = "formauthcode", Value = authCode },
                new { FieldName = "hp_contact", Value = honeypot },
                new { Id = fields["name"], FieldName = "name", Value = name },
                new { Id = fields["message"], FieldName = "message", Value = message },
                new { Id = fields["attachments"], FieldName = "attachments", Value = attachments },
            },
        };

        // Sent with the names as the controller reads them (FormId, Fields, FieldName, ...).
        var response = await site.CreateClient().PostAsJsonAsync("/umbraco/api/form/submitform", request, new JsonSerializerOptions());
        return JsonNode.Parse(await response.Content.ReadAsStringAsync())!;
    }

    /// <summary>
    /// A form under the installed forms node: a required name, a message and a file upload field,
    /// with the honeypot on and an e-mail recipient.
    /// </summary>
    private (IContent Form, Dictionary<string, Guid> Fields) CreateForm(string name, bool filterJunk = false, bool saveSubmissions = true)
    {
        var types = site.Services.GetRequiredService<IContentTypeService>();
        // The first jalsanexForms node found below any root.
        var formsNode = ContentService.GetRootContent().SelectMany(r => ContentService.GetPagedDescendants(r.Id, 0, 1000, out _))
            .First(c => c.ContentType.Alias == "jalsanexForms");

        // Fresh GUIDs for every form, used both as block keys and as the field ids posted with
        // uploads and submissions.
        var fields = new Dictionary<string, Guid> { ["name"] = Guid.NewGuid(), ["message"] = Guid.NewGuid(), ["attachments"] = Guid.NewGuid() };
        // Builds one contentData entry keyed by the field's GUID, with fieldName set to the
        // field's own name ahead of the other values given.
        JsonObject Block(string field, string type, params (string Alias, object Value)[] values) => new()
        {
            ["contentTypeKey"] = types.Get(type)!.Key,
            ["key"] = fields[field],
            ["values"] = new JsonArray(values.Prepend(("fieldName", field)).Select(v => (JsonNode)new JsonObject { ["alias"] = v.Alias, ["value"] = JsonValue.Create(v.Value) }).ToArray()),
        };
        // Layout and expose both list every field key, so all three blocks are placed and visible
        // for the invariant culture and segment.
        var blocks = new JsonObject
        {
            ["layout"] = new JsonObject { ["Umbraco.BlockList"] = new JsonArray(fields.Values.Select(k => (JsonNode)new JsonObject { ["contentKey"] = k }).ToArray()) },
            ["contentData"] = new JsonArray(
                Block("name", "jalsanexFormTextField", ("required", true), ("requiredMessage", "Name please"), ("useForSubmissionName", true), ("dataType", "[\"Full Name\"]")),
                Block("message", "jalsanexFormTextField", ("dataType", "[\"Message\"]")),
                Block("attachments", "jalsanexFormFileUploadField")),
            ["settingsData"] = new JsonArray(),
            ["expose"] = new JsonArray(fields.Values.Select(k => (JsonNode)new JsonObject { ["contentKey"] = k, ["culture"] = null, ["segment"] = null }).ToArray()),
        };

        var form = ContentService.Create(name, formsNode.Key, "jalsanexForm");
        form.SetCultureName(name, "en-US");
        // The field list is set for en-US, while the switches below are set without a culture.
        form.SetValue("formFields", blocks.ToJsonString(), "en-US");
        form.SetValue("emailRecipients", "office@example.com", "en-US");
        form.SetValue("includeHoneypot", true);
        form.SetValue("saveSubmissions", saveSubmissions);
        form.SetValue("filterJunk", filterJunk);
        ContentService.Save(form);
        // Published so the view and the form endpoints, which read published content, can find the
        // form.
        ContentService.Publish(form, ["*"]);
        return (form, fields);
    }
}
