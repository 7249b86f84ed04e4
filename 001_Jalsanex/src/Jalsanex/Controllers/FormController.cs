/*
 * Handles anonymous form submissions and file uploads for forms stored as published content, where
 * each form holds a block list of configured fields. SubmitForm parses a JSON body, checks it
 * against the form's field configuration, and applies honeypot, timed auth-code and optional
 * Akismet junk checks. It then saves the submission as a child content node and/or emails it as
 * HTML. The upload actions form a separate flow. UploadFiles streams files to a temp folder, turns
 * them into media and records progress and ownership in the runtime cache under keys built from
 * the client-supplied key. UploadProgress and RemoveFile read those cache keys, and SubmitForm
 * later receives the resulting media ids as a JSON array in the upload field's value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Jalsanex.Models;
using Jalsanex.Services;
using Umbraco.Cms.Api.Management.Controllers;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Mail;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.Email;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PublishedCache;
using Umbraco.Cms.Core.Security;
using Umbraco.Extensions;

namespace Jalsanex.Controllers
{
    /// <summary>
    /// The route resolves to umbraco/api/Form/{action}. Every action is marked AllowAnonymous, so
    /// each one checks its own input before touching content, media or the cache.
    /// </summary>
    [Route("umbraco/api/[controller]/[action]")]
    public sealed class FormController(GlobalStateService globalStateService,
        IConfiguration configuration,
        IEmailSender emailSender,
        IMemberManager memberManager) : ManagementApiControllerBase
    {
        /// <summary>
        /// The primary-constructor parameters are copied into readonly fields, and the methods
        /// below use these fields. The static helpers take the state service or configuration as
        /// arguments instead.
        /// </summary>
        private readonly GlobalStateService globalStateService = globalStateService;
        private readonly IConfiguration configuration = configuration;
        private readonly IEmailSender emailSender = emailSender;
        private readonly IMemberManager memberManager = memberManager;

        /// <summary>
        /// File types that an anonymous visitor may upload to a form, where they become publicly
        /// served media: the documents, audio, images and video that SaveTempFileAsMediaAndDelete
        /// files by type (svg left out, as it can carry script) and plain office files.
        /// </summary>
        private static readonly string[] AllowedUploadExtensions = ["pdf", "doc", "docx", "xls", "xlsx", "ppt", "pptx", "odt", "ods", "odp", "rtf", "txt", "csv", "zip",
            "mp3", "weba", "oga", "opus", "gif", "jpg", "jpeg", "png", "webp", "mp4", "webm", "ogv"];

        /// <summary>
        /// Returns a JSON FormResponse. When checks fail silently (bad culture, honeypot, auth
        /// code, Akismet spam), it returns the same empty response as a real success, so those
        /// cases look the same to the client.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public async ValueTask<IActionResult> SubmitForm()
        {
            // Only field errors or the "Invalid" details are ever added to this response. On every
            // quiet exit it goes back empty.
            FormResponse response = new();

            // An empty or missing body becomes an empty string. JsonSerializer then throws on it
            // instead of returning null, so only a literal JSON null reaches the null check below.
            var json = await Request.GetRawBodyStringAsync() ?? string.Empty;
            FormRequestModel? request = JsonSerializer.Deserialize<FormRequestModel>(json);

            if (request == null)
            {
                return RestHelpers.BadRequestContentResult($"Invalid request", HttpStatusCode.BadRequest);
            }

            // A form id is required because it is the only way to find the form's content node.
            if (request.FormId == Guid.Empty)
            {
                return RestHelpers.BadRequestContentResult($"Invalid request", HttpStatusCode.BadRequest);
            }

            // Requires exactly one formculture field whose value matches a configured language.
            // Otherwise the empty response is returned with no error details.
            if (!await CultureValid(request, globalStateService))
            {
                return new ContentResult
                {
                    Content = JsonSerializer.Serialize(response, FormResponseJsonSerializerContext.Default.FormResponse),
                    ContentType = "application/json"
                };
            }

            // CultureValid has just proven there is exactly one formculture field, so
            // FirstOrDefault here always finds it.
            string culture = request.Fields.FirstOrDefault(f => f.FieldName.InvariantEquals("formculture"))?.Value ?? string.Empty;

            // Sets the ambient variation context so that property reads which pass no culture,
            // such as the fieldName lookup in ValidateAllFieldsExistInRequest, resolve against the
            // submitted culture.
            globalStateService.VariationContextAccessor.VariationContext = new VariationContext(culture);

            // An API request may have no Umbraco context, so one is ensured here. It is disposed
            // when the using block ends, and all content and media lookups below rely on it.
            using (var contextRef = globalStateService.UmbracoContextFactory.EnsureUmbracoContext())
            {
                var form = contextRef.UmbracoContext.Content?.GetById(request.FormId);
                // Only a non-null but empty formFields list counts as "no fields" here, because a
                // null list makes the Any() comparison evaluate to false.
                if (form == null || form.Value<IEnumerable<BlockListItem>>("formFields", culture)?.Any() == false)
                {
                    return RestHelpers.BadRequestContentResult($"Form object not found", HttpStatusCode.BadRequest);
                }

                // Make sure every field in the DB exists in the request
                var exists = ValidateAllFieldsExistInRequest(request, form, culture);
                // A non-null result is the ready-made 400 response from the helper, returned as
                // is.
                if (exists != null)
                {
                    return exists;
                }

                // Validation keeps going after the first error, so the response lists every
                // failing field by name with its message.
                bool hasErrors = false;

                // Validate request against DB
                foreach (var field in request.Fields)
                {
                    // Request fields with no Id, such as culture, honeypot or auth-code fields, do
                    // not map to a configured block and skip per-field validation.
                    if (field.Id == Guid.Empty)
                    {
                        continue;
                    }

                    // FieldIsValid returns the literal "OK" on success and a user-facing message
                    // otherwise. That message becomes the error value for the field.
                    var result = FieldIsValid(form, field.Id, field.Value, culture);
                    // Any value other than "OK" is treated as an error, including an empty
                    // configured message string.
                    if (result != "OK")
                    {
                        hasErrors = true;
                        response.Fields.Add(new FormResponseItemModel() { Key = field.FieldName, Value = result });
                    }
                }

                // All validated now process request if no errors
                if (!hasErrors)
                {
                    // First check honeypot
                    if (form.Value<bool>("includeHoneyPot", culture) && HoneypotTriggered(request))
                    {
                        return new ContentResult
                        {
                            Content = JsonSerializer.Serialize(response, FormResponseJsonSerializerContext.Default.FormResponse),
                            ContentType = "application/json"
                        };
                    }

                    // Then check form auth code
                    if (FormAuthCodeTriggered(request, form, configuration, culture))
                    {
                        return new ContentResult
                        {
                            Content = JsonSerializer.Serialize(response, FormResponseJsonSerializerContext.Default.FormResponse),
                            ContentType = "application/json"
                        };
                    }

                    // Stays empty unless the Akismet check runs. It is still stored on the
                    // submission later, so a blank value means junk filtering was off or had no
                    // message text.
                    string rawContent = string.Empty;

                    // Processing filter junk?
                    if (form.Value<bool>("filterJunk", culture))
                    {
                        // Uses the first non-empty value among configured fields whose dataType
                        // contains "Message". If no such field exists, or every such field is
                        // empty, Akismet is not called.
                        string junkFieldContent = GetFieldValueByDataType(request, form, "Message", culture);
                        if (!string.IsNullOrEmpty(junkFieldContent))
                        {
                            // Builds Akismet's blog_lang list from all configured languages. For
                            // example, cultures en-US and da-DK become "en_us,da_dk".
                            string langs = string.Empty;
                            foreach (var language in await globalStateService.LanguageService.GetAllAsync())
                            {
                                if (langs != string.Empty)
                                {
                                    langs += ",";
                                }

                                langs += language.CultureInfo?.Name.ToLower().Replace("-", "_");
                            }

                            string? remoteIpv6 = HttpContext.Connection.RemoteIpAddress?.MapToIPv4().ToString();
                            // Only when there is no usable connection address, the whole
                            // X-Forwarded-For header text is used as the client IP, including
                            // every address if the header lists several.
                            if ((remoteIpv6 == null || remoteIpv6 == "0.0.0.1") && HttpContext.Request.Headers.TryGetValue("X-Forwarded-For", out StringValues xForwardedFor))
                            {
                                remoteIpv6 = xForwardedFor.ToString();
                            }

                            if (remoteIpv6 == null || remoteIpv6 == "0.0.0.1")
                            {
                                remoteIpv6 = "127.0.0.1";
                            }

                            // These form-encoded parameters follow the Akismet comment-check API.
                            // The API key comes from the forms settings node and becomes an empty
                            // string when that node or value is missing.
                            Dictionary<string, string> data = new()
                            {
                                { "api_key", WebAppHelper.GetFormsNode(contextRef.UmbracoContext, globalStateService)?.Value<string>("AkismetApikey", culture, fallback: Fallback.ToDefaultValue) ?? "" },
                                { "blog", "http://" + Request.Host.Host },
                                { "user_ip", remoteIpv6 },
                                { "user_agent", HttpContext.Request.Headers.UserAgent.ToString() ?? "" },
                                { "referrer", HttpContext.Request.Headers.Referer.ToString() ?? "" },
                                { "server_software", "Microsoft-IIS/10.0" },
                                { "server_protocol", HttpContext.Request.Protocol ?? "" },
                                { "comment_type", GetAkismetCommentType(form, culture) },
                                { "comment_author", GetFullName(request, form) },
                                { "comment_author_email", GetEmailAddress(request, form) },
                                { "comment_content", junkFieldContent },
                                { "blog_lang", langs }
                            };

                            // Keeps a copy of the Akismet payload without the API key so it can be
                            // saved with the submission as rawContent.
                            rawContent = data.Where(d => d.Key != "api_key").ToDictionary(d => d.Key, d => d.Value).Serialize() ?? string.Empty;

                            var content = new FormUrlEncodedContent(data);
                            // Posts to the configured Akismet base URL plus the comment-check
                            // path. The reply body is the plain text "true" for spam or "false"
                            // for not spam.
                            var akismetResponse = await globalStateService.HttpClient.PostAsync(RestHelpers.AkismetUrl(configuration) + "/1.1/comment-check", content);
                            var result = await akismetResponse.Content.ReadAsStringAsync();

                            // When the submission is judged spam, it is dropped with the normal
                            // empty response, so nothing is saved or emailed.
                            if (result.InvariantEquals("true"))
                            {
                                return new ContentResult
                                {
                                    Content = JsonSerializer.Serialize(response, FormResponseJsonSerializerContext.Default.FormResponse),
                                    ContentType = "application/json"
                                };
                            }
                        }
                    }

                    // Determine if we need to send an email
                    bool sendEmail = form.HasValue("emailRecipients", culture)
                        || form.HasValue("emailRecipientsCC", culture)
                        || form.HasValue("emailRecipientsBcc", culture);

                    // Process it for storage
                    StringBuilder submissionData = new();

                    // Maps each upload field's name to the media ids the client reported for it.
                    // uploadedMedia below then replaces those ids with the details of media items
                    // that actually exist.
                    var uploadedMediaIds = new Dictionary<string, List<int>>();
                    var uploadedMedia = new Dictionary<string, List<UploadedFileInfo>>();

                    // To prepare for email and/or database storage
                    StringBuilder submissionName = new();

                    // Saving and emailing are independent. Either one needs the submission name
                    // and upload details built inside the block that follows.
                    bool saveSubmissions = form.Value<bool>("saveSubmissions", culture);

                    // Uploaded files are collected for database storage and for the email
                    if (saveSubmissions || sendEmail)
                    {
                        submissionName = new();

                        // A single pass over the configured fields builds the submission name and
                        // collects upload ids.
                        foreach (var item in form.Value<IEnumerable<BlockListItem>>("formFields", culture) ?? [])
                        {
                            // Each flagged field adds a part to the submission name, and the parts
                            // are joined with " - ". For example, two flagged fields with values
                            // "Sales" and "Quote" give "Sales - Quote".
                            if (item.Content.Value<bool>("useForSubmissionName", culture))
                            {
                                submissionName.Append(submissionName.Length > 0 ? " - " : string.Empty);

                                // The member-name field takes its value from the logged-in member,
                                // not from the request. An anonymous visitor contributes "N/A".
                                if (item.Content.ContentType.Alias.InvariantEquals("jalsanexFormMemberNameField"))
                                {
                                    MemberIdentityUser? member = memberManager.IsLoggedIn() ? await memberManager.GetCurrentMemberAsync() : null;
                                    submissionName.Append(member?.Name ?? "N/A");
                                }
                                else
                                {
                                    // Matches the configured fieldName to a request field
                                    // case-insensitively. A missing field contributes an empty
                                    // part but still adds its separator.
                                    submissionName.Append(request.Fields.FirstOrDefault(f => f.FieldName.InvariantEquals(item.Content.Value<string>("fieldName", culture)))?.Value ?? string.Empty);
                                }
                            }

                            // An upload field's request value is expected to be a JSON array of
                            // media ids returned by UploadFiles. A missing field is treated as
                            // "[]".
                            if (item.Content.ContentType.Alias.InvariantEquals("jalsanexFormFileUploadField"))
                            {
                                // Check if our file upload field was in the request
                                string mediaIds = request.Fields.FirstOrDefault(f => f.FieldName.InvariantEquals(item.Content.Value<string>("fieldName", culture)))?.Value ?? "[]";
                                // Dictionary.Add throws if two upload fields share a fieldName.
                                // Text that is not a JSON int array makes Deserialize throw as
                                // well.
                                uploadedMediaIds.Add(item.Content.Value<string>("fieldName", culture) ?? string.Empty, JsonSerializer.Deserialize<List<int>>(mediaIds) ?? new());
                            }
                        }

                        // Ids that no longer resolve to published media, for example after
                        // RemoveFile, are skipped. Such an id appears in neither the stored record
                        // nor the email.
                        foreach (var uploadedMediaInfo in uploadedMediaIds)
                        {
                            uploadedMedia.Add(uploadedMediaInfo.Key, new List<UploadedFileInfo>());
                            foreach (int mediaId in uploadedMediaInfo.Value)
                            {
                                // Each UploadedFileInfo records name, id, media UDI, byte size and
                                // absolute URL. GetAllFieldData uses these for links, and the
                                // submission uses them for its attachment list.
                                var m = contextRef.UmbracoContext.Media.GetById(mediaId);
                                if (m != null)
                                {
                                    uploadedMedia[uploadedMediaInfo.Key].Add(new UploadedFileInfo()
                                    {
                                        Filename = m.Name,
                                        MediaId = m.Id,
                                        MediaUdi = Udi.Create(Constants.UdiEntityType.Media, m.Key).ToString(),
                                        Size = m.Value<long>("umbracoBytes"),
                                        Url = m.Url(mode: UrlMode.Absolute),
                                    });
                                }
                            }
                        }

                        // Process it for database storage?
                        if (saveSubmissions)
                        {
                            // Removes a trailing separator. The result falls back to "Untitled"
                            // when no flagged field produced any text.
                            submissionName.TrimEnd(" - ", StringComparison.Ordinal);
                            if (submissionName.Length < 1)
                            {
                                submissionName.Append("Untitled");
                            }

                            // Stores the full HTML field listing (forEmail false), so fields
                            // excluded from email are still kept in the saved record.
                            submissionData.Append(await GetAllFieldData(form, request, uploadedMedia, memberManager, false, culture));

                            // Save to database
                            var submission = globalStateService.ContentService.Create(submissionName.ToString(), form.Key, "jalsanexFormSubmission");
                            // The submission is created as a child of the form node with content
                            // type jalsanexFormSubmission before these values are set.
                            submission.SetValue("formContent", submissionData.ToString());
                            // Strips the outer braces from the serialized Akismet payload, leaving
                            // only its key/value text.
                            submission.SetValue("rawContent", rawContent.Trim().Trim('{').Trim('}'));
                            if (uploadedMedia.Any())
                            {
                                // Stores every resolved upload across all fields as one
                                // comma-separated list of media UDIs.
                                submission.SetValue("uploadedAttachments", string.Join(",", uploadedMedia.Values.SelectMany(x => x).Select(x => x.MediaUdi)));
                            }

                            globalStateService.ContentService.Save(submission);
                            // The "*" culture argument publishes the submission for all cultures.
                            globalStateService.ContentService.Publish(submission, ["*"]);
                        }
                    }

                    // When no recipients are configured in To, CC or BCC, the request ends here
                    // after the optional save.
                    if (!sendEmail)
                    {
                        // Nothing left to do so return
                        return new ContentResult
                        {
                            Content = JsonSerializer.Serialize(response, FormResponseJsonSerializerContext.Default.FormResponse),
                            ContentType = "application/json"
                        };
                    }
                    else
                    {
                        // Process it for emailing
                        submissionData.Clear();
                        // Rebuilds the listing with forEmail true, so any field marked
                        // excludeFromEmail is left out of the message.
                        submissionData.Append(await GetAllFieldData(form, request, uploadedMedia, memberManager, true, culture));

                        // The sender comes from Umbraco's SMTP From setting and is also used below
                        // as the reply-to address.
                        string fromAddress = globalStateService.Configuration.GetValue<string>("Umbraco:CMS:Global:Smtp:From")!;

                        // Without an emailSubject value, the subject is built from the form name,
                        // for example "Form Submission (Contact)".
                        string subject = !form.HasValue("emailSubject", culture)
                            ? "Form Submission (" + form.Name + ")"
                            : form.Value<string>("emailSubject", culture) ?? string.Empty;

                        string body = submissionData.ToString();

                        // Each recipient list is a comma-separated string split as is, with no
                        // trimming. The arguments after the subject are the HTML body, true to
                        // mark it as HTML, and no attachments, so uploads appear only as links.
                        EmailMessage message = new(
                            fromAddress,
                            form.Value<string>("emailRecipients", culture, fallback: Fallback.ToDefaultValue)?.Split(',') ?? [],
                            form.Value<string>("emailRecipientsCC", culture, fallback: Fallback.ToDefaultValue)?.Split(',') ?? [],
                            form.Value<string>("emailRecipientsBcc", culture, fallback: Fallback.ToDefaultValue)?.Split(',') ?? [],
                            fromAddress?.Split(','),
                            subject,
                            body,
                            true,
                            null);

                        // The second argument labels the message type with the form name. Errors
                        // from the sender are not caught here.
                        await emailSender.SendAsync(message, "Form (" + form.Name + ")");
                    }
                }
                else
                {
                    // Bad request
                    response.Details = $"Invalid";
                }
            }

            // Reached after a successful email send or after validation errors, and serializes
            // whatever the response collected.
            return new ContentResult
            {
                Content = JsonSerializer.Serialize(response, FormResponseJsonSerializerContext.Default.FormResponse),
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// Takes multipart files together with the client's key and the form and field ids. It
        /// returns JSON with success and file details, or an error message. Failures that throw are
        /// also reported as JSON errors, not as error status codes.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        [RequestSizeLimit(614400000)]
        public async ValueTask<ActionResult> UploadFiles(
            [FromForm]
            IList<IFormFile> files,
            [FromQuery]
            string key,
            [FromQuery]
            string formId,
            [FromQuery]
            string fieldId)
        {
            try
            {
                Guid formGuid;
                // Both ids must parse as GUIDs before any lookup. A bad id returns an error
                // object, not a 400 status.
                if (!Guid.TryParse(formId, out formGuid))
                {
                    return new JsonResult(new { error = "Invalid formId" });
                }

                Guid fieldGuid;
                if (!Guid.TryParse(fieldId, out fieldGuid))
                {
                    return new JsonResult(new { error = "Invalid fieldId" });
                }

                var uploadedFiles = new List<UploadedFileInfo>();

                // A fresh DI scope supplies IPublishedContentQuery for this request, and the scope
                // is disposed when the action returns.
                using var scope = globalStateService.ServiceProvider.CreateScope();

                var contentQuery = scope.ServiceProvider.GetRequiredService<IPublishedContentQuery>();
                var form = contentQuery.Content(formGuid);
                if (form == null)
                {
                    return new JsonResult(new { error = "Invalid formGuid" });
                }

                // The upload field is found by its block content key. If it is not found, size
                // checks use defaults and the files are never turned into media.
                var formField = form.SafeBlocklistValue("formFields").FirstOrDefault(x => x.Content.Key.Equals(fieldGuid))?.Content;
                // Uses the field's maxFileSizeBytes only when it is positive. Otherwise the limit
                // is 5,000,000 bytes per file.
                long maxSizeBytes = (formField != null && formField.SafeValue<long>("maxFileSizeBytes") > 0) ? formField.SafeValue<long>("maxFileSizeBytes") : 5000000;
                string? fileTooLargeMessage = formField?.SafeValue("fileTooLargeMessage", "One or more files are too large, please reduce size of attachment(s) and try again.");

                // Validate all files have data, at least just extension and one or more characters, and are within requirements
                foreach (var file in files)
                {
                    // The filename comes from the part's Content-Disposition header with its
                    // quotes removed. A name without an extension fails the check below.
                    var fileName = ContentDispositionHeaderValue.Parse(file.ContentDisposition).FileName?.Trim('"');
                    if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(StringExtensions.GetFileExtension(fileName)))
                    {
                        return new JsonResult(new { error = "One or more filenames are empty" });
                    }

                    // The extension is compared case-insensitively against the allow list without
                    // its leading dot, so "Report.PDF" passes.
                    if (!AllowedUploadExtensions.InvariantContains(StringExtensions.GetFileExtension(fileName).Trim('.')))
                    {
                        return new JsonResult(new { error = "One or more file types are not allowed" });
                    }

                    // The whole batch is rejected if any single file exceeds the limit. All checks
                    // run before anything is written.
                    if (file.Length > maxSizeBytes)
                    {
                        return new JsonResult(new { error = fileTooLargeMessage });
                    }
                }

                // Every upload is staged under /temp in the web root before it becomes media.
                string tempFilePath = Storage.MapPath("/temp", globalStateService.WebHostEnvironment, false);

                // Sometimes Directory.Exists returns false because race condition, so we want to verify the directory exists - but we may also need to create it
                Stopwatch stopwatch = new();
                // Retries directory creation for up to three seconds. The check after the loop
                // decides whether the request can go on.
                stopwatch.Start();
                while (!Directory.Exists(tempFilePath) && stopwatch.ElapsedMilliseconds < 3000)
                {
                    Directory.CreateDirectory(tempFilePath);
                }

                if (!Directory.Exists(tempFilePath))
                {
                    return new JsonResult(new { error = "Could not establish storage location" });
                }

                // Total bytes across all files is the denominator for the shared progress
                // percentage.
                var uploadRequest = new
                {
                    totalBytes = files.Sum(f => f.Length)
                };

                long totalBytesRead = 0;

                // A single 102,400-byte buffer is reused for each file and cleared after every
                // file is written.
                var largeFileBuffer = new byte[12800 * 8];
                foreach (var file in files)
                {
                    // The filename is made safe through the short-string helper. A file whose safe
                    // name is empty is skipped without adding an error.
                    string? filename = ContentDispositionHeaderValue.Parse(file.ContentDisposition).FileName?.Trim('"').ToSafeFileName(globalStateService.ShortStringHelper);
                    if (string.IsNullOrEmpty(filename))
                    {
                        // Silently skip
                        continue;
                    }

                    // The temp name is the client key, a dash and the safe filename.
                    // SaveTempFileAsMediaAndDelete removes that prefix again.
                    string tempFilename = key + "-" + filename;

                    // A trailing separator is added so that the StartsWith check below cannot
                    // match a sibling folder that merely shares the same name prefix.
                    string tempRoot = Path.GetFullPath(tempFilePath);
                    if (!tempRoot.EndsWith(Path.DirectorySeparatorChar))
                    {
                        tempRoot += Path.DirectorySeparatorChar;
                    }

                    // The full path is resolved and must stay inside the temp root. A key carrying
                    // path segments that lead elsewhere gets an error response.
                    string tempFileFullPath = Path.GetFullPath(Path.Combine(tempRoot, tempFilename));
                    if (!tempFileFullPath.StartsWith(tempRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        return new JsonResult(new { error = "Invalid upload request key" });
                    }

                    using (var outputStream = System.IO.File.Create(tempFileFullPath))
                    {
                        using (var inputStream = file.OpenReadStream())
                        {
                            int bytesRead;
                            // Copies in chunks. After each chunk, progress is stored as a whole
                            // percentage across the batch, for example 51,200 of 204,800 total
                            // bytes gives 25.
                            while ((bytesRead = await inputStream.ReadAsync(largeFileBuffer)) > 0)
                            {
                                await outputStream.WriteAsync(largeFileBuffer.AsMemory(0, bytesRead));
                                totalBytesRead += bytesRead;
                                // key = `formfileupload~progress~${key}`
                                globalStateService.RuntimeCache.InsertCacheItem($"formfileupload~progress~{key}", () => (int)(((double)totalBytesRead / (double)uploadRequest.totalBytes) * 100));
                            }
                        }
                    }

                    // Cleanup our largeFileBuffer so nothing  sticks around
                    Array.Clear(largeFileBuffer, 0, largeFileBuffer.Length);

                    // The size is taken from the written temp file, not from the form part.
                    long fileSize = new FileInfo(tempFileFullPath).Length;

                    // Without a matched field, the temp file stays on disk and nothing is added to
                    // the result list.
                    if (formField != null)
                    {
                        // Moves file to media folder and deletes the temp file
                        var mediaItem = await SaveTempFileAsMediaAndDelete(key, form, formField, tempFilename);

                        // Records that this key owns this media id. RemoveFile checks this cache
                        // entry before recycling the media.
                        if (mediaItem != null)
                        {
                            // Save uploaded key to cache
                            // key = `formfileupload~${key}~${id}`
                            globalStateService.RuntimeCache.InsertCacheItem($"formfileupload~{key}~{mediaItem.Id}", () => true);

                            // The returned MediaId is what the client later sends back as the
                            // upload field's JSON array in SubmitForm.
                            uploadedFiles.Add(new UploadedFileInfo()
                            {
                                Filename = filename,
                                Size = fileSize,
                                Url = mediaItem.Url(mode: UrlMode.Absolute),
                                MediaId = mediaItem.Id,
                                Key = key
                            });
                        }
                    }
                }

                // The progress entry is removed only when the loop completes. After that,
                // UploadProgress reports 0 for this key.
                globalStateService.RuntimeCache.ClearByKey($"formfileupload~progress~{key}");

                return new JsonResult(new { success = true, files = uploadedFiles });
            }
            catch (Exception e)
            {
                // Any exception, including ones rethrown by SaveTempFileAsMediaAndDelete, is
                // returned as a JSON error message.
                return new JsonResult(new { error = e.Message });
            }
        }

        /// <summary>
        /// Lets the client poll the percentage that UploadFiles writes while it copies a batch for
        /// the same key.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public ActionResult UploadProgress(string key)
        {
            // An empty key is rejected before any cache lookup.
            if (string.IsNullOrEmpty(key))
            {
                return new JsonResult(new { error = "Invalid upload request key" });
            }

            int progress = 0;
            // A missing entry, whether the upload has not started or has already finished, reads
            // as progress 0.
            if (CacheHelpers.ItemExists(globalStateService.RuntimeCache, $"formfileupload~progress~{key}"))
            {
                progress = CacheHelpers.SafeGetCacheItem<int>(globalStateService.RuntimeCache, $"formfileupload~progress~{key}", 0);
            }

            return new JsonResult(new { success = true, progress });
        }

        /// <summary>
        /// Recycles a media item only if this key uploaded it, which is proven by the
        /// formfileupload~key~id cache entry written in UploadFiles.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public async ValueTask<ActionResult> RemoveFile(
            [FromQuery]
            string key,
            [FromQuery]
            int mediaId)
        {
            // Errors from the media service are returned as a JSON error object, not as a failure
            // status.
            try
            {
                // Check cache to validate key and mediaId supplied
                if (!CacheHelpers.ItemExists(globalStateService.RuntimeCache, $"formfileupload~{key}~{mediaId}"))
                {
                    return new JsonResult(new { success = false, details = "Invalid media id or key" });
                }

                // Move to recycle bin
                var media = globalStateService.MediaService.GetById(mediaId);
                // The cache entry can outlive the media item, so a missing item is reported with
                // the same message as a bad key.
                if (media == null)
                {
                    return new JsonResult(new { success = false, details = "Invalid media id or key" });
                }

                // The item is moved to the recycle bin, not deleted permanently.
                globalStateService.MediaService.MoveToRecycleBin(media);

                // Delete from cache
                // key = `formfileupload~${key}~${id}`
                globalStateService.RuntimeCache.ClearByKey($"formfileupload~{key}~{mediaId}");

                // Clearing the cache entry means a second removal with the same key and id is
                // rejected.
                return new JsonResult(new { success = true });
            }
            catch (Exception e)
            {
                return new JsonResult(new { error = e.Message });
            }
        }

        /// <summary>
        /// Turns one staged temp file into a saved media item inside the field's folder, deletes
        /// the temp file, and returns the published media or null. UploadFiles always calls it
        /// without a culture.
        /// </summary>
        private async ValueTask<IPublishedContent?> SaveTempFileAsMediaAndDelete(string key, IPublishedContent form, IPublishedElement fileUploadField, string filename, string? culture = null)
        {
            // Extensions that match none of the lists below keep the generic File media type.
            string mediaType = "File";
            string tempFilePath = Storage.MapPath("/temp/" + filename, globalStateService.WebHostEnvironment, false);
            // A null or empty mapped path gives null, and UploadFiles then leaves the file out of
            // its results.
            if (string.IsNullOrEmpty(tempFilePath))
            {
                return null;
            }

            // A null folder id, for example when a picked media folder cannot be resolved, places
            // the item at the media root (-1).
            var folder = CreateOrGetFolderPath(form, fileUploadField, culture);
            int parentFolderId = folder ?? -1;

            try
            {
                // The extension is compared case-insensitively. For example, "scan.JPG" becomes
                // Image and "notes.docx" becomes umbracoMediaArticle.
                string extension = filename.GetFileExtension().Trim('.');
                if (new[] { "pdf", "docx", "doc" }.InvariantContains(extension))
                {
                    mediaType = "umbracoMediaArticle";
                }

                if (new[] { "mp3", "weba", "oga", "opus" }.InvariantContains(extension))
                {
                    mediaType = "umbracoMediaAudio";
                }

                if (new[] { "gif", "jpg", "jpeg", "png", "svg", "webp" }.InvariantContains(extension))
                {
                    mediaType = "Image";
                }

                if (new[] { "mp4", "webm", "ogv" }.InvariantContains(extension))
                {
                    mediaType = "umbracoMediaVideo";
                }

                // Removes the "key-" prefix added in UploadFiles. Replace removes every
                // occurrence, so the same text inside the name is removed too.
                string mediaFilename = filename.Replace(key + "-", string.Empty);

                // The media is created under the parent folder before its file property is set
                // from the temp file's bytes.
                var media = globalStateService.MediaService.CreateMedia(mediaFilename, parentFolderId, mediaType);

                // Reads the whole temp file into memory and writes it to the media item's standard
                // file property under the name with the prefix removed.
                using (MemoryStream mediaStream = new(await System.IO.File.ReadAllBytesAsync(tempFilePath)))
                {
                    media.SetValue(globalStateService.MediaFileManager, globalStateService.MediaUrlGeneratorCollection, globalStateService.ShortStringHelper, globalStateService.ContentTypeBaseServiceProvider, Constants.Conventions.Media.File, mediaFilename, mediaStream);
                }

                // The temp file is deleted only after the save succeeds. If an earlier step
                // throws, it stays in /temp.
                globalStateService.MediaService.Save(media);

                System.IO.File.Delete(tempFilePath);

                // A new context is ensured so the published media can be looked up by key right
                // after saving.
                using (var contextRef = globalStateService.UmbracoContextFactory.EnsureUmbracoContext())
                {
                    return contextRef.UmbracoContext.Media?.GetById(media.Key);
                }
            }
            catch (Exception exception)
            {
                // Rethrows as a plain Exception carrying only the message, which UploadFiles turns
                // into a JSON error.
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Resolves the media folder id for an upload field. It uses a picked folder when one is
        /// set, and otherwise finds or creates the path form name / field name.
        /// </summary>
        private int? CreateOrGetFolderPath(IPublishedContent form, IPublishedElement formField, string? culture = null)
        {
            string path;
            if (formField.HasValue("mediaFolderPath", culture))
            {
                // A picked mediaFolderPath wins outright. Its Id is used with no folder creation.
                return formField.Value<IPublishedContent?>("mediaFolderPath", culture, fallback: Fallback.ToDefaultValue)?.Id;
            }
            else
            {
                // The default path is the form name and the field name. For example, form
                // "Contact" and field "attachments" give "Contact/attachments".
                path = form.Name + "/" + formField.Value<string>("fieldName", culture, fallback: Fallback.ToDefaultValue);
            }

            string[] splitPath = path.Trim("/").Split("/");

            // The first segment matches a root media item by name and by a content type named
            // "Folder", case-insensitively. If none matches, that folder is created and saved.
            var parentFolder = globalStateService.MediaService.GetRootMedia()?.FirstOrDefault(x => x.Name?.InvariantEquals(splitPath[0]) == true && x.ContentType.Name?.InvariantEquals("Folder") == true);
            if (parentFolder == null)
            {
                parentFolder = globalStateService.MediaService.CreateMedia(splitPath[0], -1, Constants.Conventions.MediaTypes.Folder);
                globalStateService.MediaService.Save(parentFolder);
            }

            var folder = parentFolder;

            // Each later segment is searched among the current folder's children and created if
            // missing, so repeated uploads reuse the same folders.
            foreach (var folderName in splitPath.Skip(1))
            {
                // Reads all children in one page of Int32.MaxValue items. totalCount is not used.
                var media = globalStateService.MediaService.GetPagedChildren(folder.Id, 0, Int32.MaxValue, out long totalCount).FirstOrDefault(x => x.Name?.InvariantEquals(folderName) == true && x.ContentType.Name?.InvariantEquals("Folder") == true);
                if (media == null)
                {
                    media = globalStateService.MediaService.CreateMedia(folderName, folder.Id, Constants.Conventions.MediaTypes.Folder);
                    globalStateService.MediaService.Save(media);
                }

                folder = media;
            }

            // Returns the deepest folder's id, which becomes the parent of the new media item.
            return folder.Id;
        }

        /// <summary>
        /// Maps the form's formType text to an Akismet comment_type value. Unmatched or empty text
        /// gives "contact-form".
        /// </summary>
        private static string GetAkismetCommentType(IPublishedContent form, string? culture = null)
        {
            // The checks run in a fixed order and use case-insensitive substring tests. For
            // example, formType "Forum Comment" gives "comment", because "comment" is tested
            // before "forum".
            string commentType = "contact-form";
            if (form.Value<string>("formType", culture, null, Fallback.ToDefaultValue, string.Empty)?.InvariantContains("article") is true)
            {
                commentType = "blog-post";
            }
            else if (form.Value<string>("formType", culture, null, Fallback.ToDefaultValue, string.Empty)?.InvariantContains("comment") is true)
            {
                commentType = "comment";
            }
            else if (form.Value<string>("formType", culture, null, Fallback.ToDefaultValue, string.Empty)?.InvariantContains("reply") is true)
            {
                commentType = "reply";
            }
            else if (form.Value<string>("formType", culture, null, Fallback.ToDefaultValue, string.Empty)?.InvariantContains("forum") is true)
            {
                commentType = "forum-post";
            }
            else if (form.Value<string>("formType", culture, null, Fallback.ToDefaultValue, string.Empty)?.InvariantContains("private") is true)
            {
                commentType = "message";
            }
            else if (form.Value<string>("formType", culture, null, Fallback.ToDefaultValue, string.Empty)?.InvariantContains("signup") is true)
            {
                commentType = "signup";
            }

            return commentType;
        }

        /// <summary>
        /// Finds configured fields whose dataType contains the given text, case-insensitively. It
        /// returns the request value of the first such field, in configured order, that has a
        /// non-empty value.
        /// </summary>
        private static string GetFieldValueByDataType(FormRequestModel request, IPublishedContent form, string dataType, string? culture = null)
        {
            string returnValue = string.Empty;

            // The match is a substring test, so asking for "name" would also match "first name" or
            // "last name". The callers pass fuller phrases for that reason.
            var formFields = form.Value<IEnumerable<BlockListItem>>("formFields", culture)?.Where(f => f.Content.Value<string>("dataType", culture, null, Fallback.ToDefaultValue, string.Empty)?.InvariantContains(dataType) ?? false) ?? [];

            // Only the value is returned, so when several configured fields match, which field
            // supplied it depends on their order.
            foreach (var item in formFields)
            {
                foreach (var field in request.Fields)
                {
                    if (field.FieldName.InvariantEquals(item.Content.Value<string>("fieldName", culture, null, Fallback.ToDefaultValue, string.Empty)))
                    {
                        // Stops at the first matching request field with a value, and the outer
                        // check then ends the search across config fields.
                        if (returnValue == string.Empty && field.Value != string.Empty)
                        {
                            returnValue = field.Value;
                            break;
                        }
                    }
                }

                // If every matching field is empty, the result is an empty string and callers
                // treat that as not provided.
                if (returnValue != string.Empty)
                {
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the address from whichever field has an "email" data type. This goes to Akismet as
        /// comment_author_email and may be empty.
        /// </summary>
        private static string GetEmailAddress(FormRequestModel request, IPublishedContent form)
        {
            return GetFieldValueByDataType(request, form, "email");
        }

        /// <summary>
        /// Prefers a single "full name" field. Otherwise it builds the name from separate parts in
        /// the order prefix, first, middle, last, suffix.
        /// </summary>
        private static string GetFullName(FormRequestModel request, IPublishedContent form)
        {
            string returnValue = GetFieldValueByDataType(request, form, "full name");
            // The parts are used only when no full-name value was submitted.
            if (returnValue == string.Empty)
            {
                var prefix = GetFieldValueByDataType(request, form, "prefix");
                var suffix = GetFieldValueByDataType(request, form, "suffix");
                var firstName = GetFieldValueByDataType(request, form, "first name");
                var middleName = GetFieldValueByDataType(request, form, "middle name");
                var lastName = GetFieldValueByDataType(request, form, "last name");

                // Each non-empty part is followed by one space. For example, prefix "Dr", first
                // "A" and last "B" build "Dr A B " before the trim.
                returnValue += prefix != string.Empty ? prefix + " " : string.Empty;
                returnValue += firstName != string.Empty ? firstName + " " : string.Empty;
                returnValue += middleName != string.Empty ? middleName + " " : string.Empty;
                returnValue += lastName != string.Empty ? lastName + " " : string.Empty;
                returnValue += suffix != string.Empty ? suffix + " " : string.Empty;
                // The trim removes the final space. The result is empty when no part had a value.
                returnValue = returnValue.Trim();
            }

            return returnValue;
        }

        /// <summary>
        /// Passes only if the request has exactly one formculture field and its value equals a
        /// configured language's culture name, compared case-insensitively.
        /// </summary>
        private static async Task<bool> CultureValid(FormRequestModel request, GlobalStateService globalStateService)
        {
            // The formculture name match is case-insensitive, so "FormCulture" counts toward the
            // required single field.
            var cultureFields = request.Fields.Where(f => f.FieldName.InvariantEquals("formculture")).ToList();
            if (cultureFields.Count != 1)
            {
                return false;
            }

            bool returnValue = false;

            // Language names come from the language service. For example, "EN-us" matches a
            // language whose culture is "en-US".
            foreach (var language in await globalStateService.LanguageService.GetAllAsync())
            {
                if (cultureFields.First().Value.InvariantEquals(language.CultureInfo?.Name))
                {
                    returnValue = true;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Reports a bot when any field named exactly "hp_contact" (case-sensitive) has non-blank
        /// content. Without such a field it never triggers.
        /// </summary>
        private static bool HoneypotTriggered(FormRequestModel request)
        {
            return request.Fields.Where(f => f.FieldName == "hp_contact").ToList().Any(h => !string.IsNullOrWhiteSpace(h.Value));
        }

        /// <summary>
        /// Returns true, meaning reject, unless the request carries a valid timed auth code. The
        /// code must decrypt to two '|'-separated parts whose second part is a past timestamp
        /// inside the form's allowed age window.
        /// </summary>
        private static bool FormAuthCodeTriggered(FormRequestModel request, IPublishedContent form, IConfiguration config, string? culture = null)
        {
            var returnValue = false;

            var authCodes = request.Fields.Where(f => f.FieldName == "formauthcode").ToList();
            // A missing auth-code field rejects the submission, even though the honeypot check is
            // optional.
            if (authCodes.Count == 0)
            {
                return true;
            }

            else if (authCodes.All(i => string.IsNullOrWhiteSpace(i.Value)))
            {
                return true;
            }
            // Only the first auth-code field is decoded. The All check above already ensures at
            // least one has content.
            var encryptedDate = authCodes.First().Value;

            if (string.IsNullOrEmpty(encryptedDate))
            {
                return true;
            }

            // Decrypts with the Base64 secret from configuration. A null result or a part count
            // other than two means reject.
            var decryptedDate = encryptedDate.Decrypt<string>(config.GetValue<string>("Jalsanex:Security:Secret128BytesBase64") ?? string.Empty)?.Split('|');
            if (decryptedDate is null || decryptedDate.Length != 2)
            {
                return true;
            }

            // DateTimeOffset.Parse throws on an unparseable timestamp, and SubmitForm does not
            // catch that exception.
            var parsedDate = DateTimeOffset.Parse(decryptedDate[1]);
            // A timestamp at or after the current UTC time is rejected.
            if (parsedDate >= DateTimeOffset.UtcNow)
            {
                return true;
            }

            // lifetimeMinutes is read twice. A value of 0 (unset) means a 60-minute lifetime.
            var minsToTimeout = (form.Value<int>("lifetimeMinutes", culture, null, Fallback.ToDefaultValue, 0) != 0) ? form.Value<int>("lifetimeMinutes", culture, null, Fallback.ToDefaultValue, 0) : 60;
            // The age must be at least minimumSecondsToSubmit and at most the lifetime. For
            // example, a code issued 2 s earlier with minimum 5 s is rejected, while one issued 10
            // minutes earlier with lifetime 60 passes.
            if ((DateTimeOffset.UtcNow - parsedDate < TimeSpan.FromSeconds(form.Value<int>("minimumSecondsToSubmit", culture, null, Fallback.ToDefaultValue, 0))) || (DateTimeOffset.UtcNow - parsedDate > TimeSpan.FromMinutes(minsToTimeout)))
            {
                return true;
            }

            return returnValue;
        }

        /// <summary>
        /// Checks that every configured fieldName appears in the request. It returns the 400 result
        /// to send, or null when all are present.
        /// </summary>
        private static ContentResult? ValidateAllFieldsExistInRequest(FormRequestModel request, IPublishedContent form, string? culture = null)
        {
            List<string> fieldNames = [];
            // fieldName is read without an explicit culture, so it resolves through the variation
            // context that SubmitForm set.
            fieldNames.AddRange(form.Value<IEnumerable<BlockListItem>>("formFields", culture)?.Select(f => f.Content.Value<string>("fieldName") ?? string.Empty) ?? []);
            foreach (var field in request.Fields)
            {
                // Removes one list entry per request field with an exact, case-sensitive name
                // match. A name configured twice needs two request fields with that name.
                fieldNames.Remove(field.FieldName);
            }

            // Extra request fields not in the configuration are allowed. Only configured names
            // left unmatched cause the error.
            if (fieldNames.Any())
            {
                // One or fields retrieved from DB were not in the request so throw an error
                return RestHelpers.BadRequestContentResult($"Form fields invalid (0x06)", HttpStatusCode.BadRequest);
            }

            return null;
        }

        /// <summary>
        /// Validates one submitted value against its configured field block and returns "OK" or an
        /// error message. Field types not listed below always pass.
        /// </summary>
        private static string FieldIsValid(IPublishedContent form, Guid fieldId, string value, string? culture = null)
        {
            // An empty fields list gives "Invalid form". An Id with no matching block gives
            // "Invalid form field".
            if (form.Value<IEnumerable<BlockListItem>>("formFields", culture, null, Fallback.ToDefaultValue, Array.Empty<BlockListItem>())?.Any() == false)
            {
                return "Invalid form";
            }

            var item = form.Value<IEnumerable<BlockListItem>>("formFields", culture)?.FirstOrDefault(f => f.Content.Key == fieldId);
            if (item == null)
            {
                return "Invalid form field";
            }

            // Validate value based on form field setup
            if (item.Content.ContentType.Alias.InvariantEquals("jalsanexFormCheckboxField"))
            {
                // Checkbox: a required box must have a non-empty value, and the value must equal
                // "true" case-insensitively.
                var field = item.Content;

                // Required field value check
                if (field.Value<bool>("required", culture) && string.IsNullOrEmpty(value))
                {
                    if (!string.IsNullOrEmpty(field.Value<string>("requiredMessage", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty))
                    {
                        return field.Value<string>("requiredMessage", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty;
                    }
                    else
                    {
                        return "Required";
                    }
                }

                // Required field value check
                if (field.Value<bool>("required", culture) && !value.InvariantEquals("true"))
                {
                    // A required checkbox posted with any value other than "true", such as
                    // "false", fails here with the same required message.
                    if (!string.IsNullOrEmpty(field.Value<string>("requiredMessage", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty))
                    {
                        return field.Value<string>("requiredMessage", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty;
                    }
                    else
                    {
                        return "Required";
                    }
                }
            }

            else if (item.Content.ContentType.Alias.InvariantEquals("jalsanexFormRadioField"))
            {
                // Radio: required applies first, and an empty optional value is accepted before
                // any choice checks.
                var field = item.Content;

                // Required field value check
                if (field.Value<bool>("required", culture) && string.IsNullOrEmpty(value))
                {
                    if (!string.IsNullOrEmpty(field.Value<string>("requiredMessage", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty))
                    {
                        return field.Value<string>("requiredMessage", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty;
                    }
                    else
                    {
                        return "Required";
                    }
                }

                if (string.IsNullOrEmpty(value))
                {
                    return "OK";
                }

                bool validChoice = false;
                // Single-choice mode needs an exact, case-sensitive match against one choice's
                // value.
                if (field.IsFalse("selectMultipleChoices", true))
                {
                    foreach (var choice in field.Value<IEnumerable<BlockListItem>>("choices", culture) ?? [])
                    {
                        if (choice.Content.Value<string>("value", culture, null, Fallback.ToDefaultValue, string.Empty) == value)
                        {
                            validChoice = true;
                        }
                    }

                    if (!validChoice)
                    {
                        return "Invalid choice";
                    }
                }
                else
                {
                    // Check for multiple values
                    var multiValues = value.Split('|');

                    // Multi-choice values arrive joined by '|'. Each part must exactly equal a
                    // configured choice value, so "a|b" passes only if both "a" and "b" are
                    // choices.
                    var choices = field.Value<IEnumerable<BlockListItem>>("choices", culture)?.Select(c => c.Content.Value<string>("value", culture, null, Fallback.ToDefaultValue, string.Empty)).ToList() ?? [];

                    validChoice = true;
                    foreach (var multiValue in multiValues)
                    {
                        // An empty part, as in "a||b", fails unless some choice has an empty
                        // value.
                        if (!choices.Contains(multiValue))
                        {
                            validChoice = false;
                        }
                    }

                    if (!validChoice)
                    {
                        return "Invalid choice(s)";
                    }
                }
            }

            // Value must match choice
            else if (item.Content.ContentType.Alias.InvariantEquals("jalsanexFormSelectField"))
            {
                // Select: the same required and empty rules as radio, followed by a single exact
                // match against the choice values.
                var field = item.Content;

                // Required field value check
                if (field.Value<bool>("required", culture) && string.IsNullOrEmpty(value))
                {
                    if (!string.IsNullOrEmpty(field.Value<string>("requiredMessage", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty))
                    {
                        return field.Value<string>("requiredMessage", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty;
                    }
                    else
                    {
                        return "Required";
                    }
                }

                if (string.IsNullOrEmpty(value))
                {
                    return "OK";
                }

                bool validChoice = false;
                foreach (var choice in field.Value<IEnumerable<BlockListItem>>("choices", culture) ?? [])
                {
                    if (choice.Content.Value<string>("value", culture, null, Fallback.ToDefaultValue, string.Empty) == value)
                    {
                        validChoice = true;
                    }
                }

                if (!validChoice)
                {
                    return "Invalid choice";
                }
            }

            // Value length must be between minimumLength and maximumLength and match validationExpression
            else if (item.Content.ContentType.Alias.InvariantEquals("jalsanexFormTextField"))
            {
                // Text: the order is required, then empty-optional passes, then minimum length,
                // maximum length and regex. A length of 0 turns that length check off.
                var field = item.Content;

                // Required field value check
                if (field.Value<bool>("required", culture) && string.IsNullOrEmpty(value))
                {
                    if (!string.IsNullOrEmpty(field.Value<string>("requiredMessage", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty))
                    {
                        return field.Value<string>("requiredMessage", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty;
                    }
                    else
                    {
                        return "Required";
                    }
                }

                if (string.IsNullOrEmpty(value))
                {
                    return "OK";
                }

                // Min length validation
                if (field.Value<int>("minimumLength", culture, null, Fallback.ToDefaultValue, 0) > 0)
                {
                    // Length is counted in UTF-16 characters. With minimumLength 3, "ab" returns
                    // "Must be at least 3 characters".
                    if (value.Length < field.Value<int>("minimumLength", culture, null, Fallback.ToDefaultValue, 0))
                    {
                        return $"Must be at least {field.Value<int>("minimumLength", culture, null, Fallback.ToDefaultValue, 0)} characters";
                    }
                }

                // Max length validation
                if (field.Value<int>("maximumLength", culture, null, Fallback.ToDefaultValue, 0) > 0)
                {
                    // With maximumLength 5, "abcdef" returns "Must be 5 characters or less".
                    if (value.Length > field.Value<int>("maximumLength", culture, null, Fallback.ToDefaultValue, 0))
                    {
                        return $"Must be {field.Value<int>("maximumLength", culture, null, Fallback.ToDefaultValue, 0)} characters or less";
                    }
                }

                // No more validation to be done
                if (string.IsNullOrEmpty(field.Value<string>("validationExpression", culture, null, Fallback.ToDefaultValue, string.Empty)))
                {
                    // Without a validationExpression, a value that passed the length checks is
                    // valid.
                    return "OK";
                }

                // Regex validation
                if (!value.MatchesPattern(field.Value<string>("validationExpression", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty))
                {
                    // When the pattern does not match, the configured validationErrorMessage is
                    // used if present, and "Invalid format" otherwise.
                    if (!string.IsNullOrEmpty(field.Value<string>("validationErrorMessage", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty))
                    {
                        return field.Value<string>("validationErrorMessage", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty;
                    }
                    else
                    {
                        return "Invalid format";
                    }
                }
            }

            // Reached after every check in the field's branch has passed, or for field types
            // without rules.
            return "OK";
        }

        /// <summary>
        /// Builds an HTML listing of each configured field as a paragraph with a bold label and its
        /// value. SubmitForm uses it for the stored record (forEmail false) and the email body
        /// (forEmail true).
        /// </summary>
        private static async ValueTask<string> GetAllFieldData(IPublishedContent form, FormRequestModel request, IReadOnlyDictionary<string, List<UploadedFileInfo>>? uploadedMedia, IMemberManager memberManager, bool forEmail = false, string? culture = null)
        {
            // Process it for emailing
            StringBuilder submissionData = new();

            // Fields are listed in configured order. Request fields without a configured block
            // never appear.
            foreach (var item in form.Value<IEnumerable<BlockListItem>>("formFields", culture) ?? [])
            {
                // Only the email variant skips fields marked excludeFromEmail, so the stored
                // record always lists them.
                if (forEmail && item.Content.Value<bool>("excludeFromEmail", culture))
                {
                    // Skip
                    continue;
                }

                // Label, description and placeholder have HTML stripped because they are used as
                // the heading text.
                string label = (item.Content.Value<string>("label", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty).StripHtml(true, false, true);
                string description = (item.Content.Value<string>("description", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty).StripHtml(true, false, true);
                string placeholder = (item.Content.Value<string>("placeholder", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty).StripHtml(true, false, true);
                string fieldName = item.Content.Value<string>("fieldName", culture, null, Fallback.ToDefaultValue, string.Empty) ?? string.Empty;

                // The request value is found by a case-insensitive fieldName match. A missing or
                // empty value becomes "n/a".
                var submittedField = request.Fields.FirstOrDefault(f => f.FieldName.InvariantEquals(item.Content.Value<string>("fieldName", culture, null, Fallback.ToDefaultValue, string.Empty)));
                string value = submittedField?.Value ?? string.Empty;

                value = !string.IsNullOrEmpty(value) ? value : "n/a";

                // Multi-select radio values are shown comma-separated. For example, "red|blue"
                // becomes "red, blue".
                if (item.Content.ContentType.Alias.InvariantEquals("jalsanexFormRadioField") && item.Content.IsTrue("selectMultipleChoices", false))
                {
                    value = value.Replace("|", ", ");
                }

                // The heading uses the first non-blank of label, description and placeholder, and
                // falls back to the raw fieldName.
                submissionData.Append(@"<p><strong>" + (!string.IsNullOrEmpty(label?.Trim()) ? label.Trim() : !string.IsNullOrEmpty(description?.Trim()) ? description.Trim() : !string.IsNullOrEmpty(placeholder?.Trim()) ? placeholder.Trim() : fieldName) + ":</strong><br />");

                // String together all files uploaded with a new line in between each one
                if (uploadedMedia != null && item.Content.ContentType.Alias.InvariantEquals("jalsanexFormFileUploadField"))
                {
                    // An upload field with resolved files lists one link per file using its
                    // absolute URL and name. Otherwise it shows "n/a", even if ids were submitted.
                    if (uploadedMedia.ContainsKey(fieldName) && uploadedMedia[fieldName].Count != 0)
                    {
                        // The submitted JSON id array is replaced by the links and is never shown
                        // itself.
                        value = string.Empty;
                        foreach (var uploadInfo in uploadedMedia[fieldName])
                        {
                            value += $@"<a href='{uploadInfo.Url}'>{uploadInfo.Filename}</a>" + "<br />";
                        }

                        // An extra break follows the last link, so the listing ends with a blank
                        // line before the paragraph closes.
                        value += "<br />";
                    }
                    else
                    {
                        value = "n/a";
                    }

                    submissionData.Append(value + "</p>");
                }
                else if (item.Content.ContentType.Alias.InvariantEquals("jalsanexFormMemberNameField"))
                {
                    // The member-name field shows the logged-in member's name at send time and
                    // ignores any submitted value.
                    MemberIdentityUser? member = memberManager.IsLoggedIn() ? await memberManager.GetCurrentMemberAsync() : null;
                    if (member != null)
                    {
                        submissionData.Append(member.Name + "</p>");
                    }
                    else
                    {
                        submissionData.Append("N/A</p>");
                    }
                }
                else
                {
                    // Other values have HTML stripped before they are embedded, unlike the upload
                    // links built above.
                    submissionData.Append(value.StripHtml(true, false, true) + "</p>");
                }
            }

            // Returns one HTML string. SubmitForm appends it to an empty builder before saving or
            // sending.
            return submissionData.ToString();
        }
    }
}
