/*
 * Handles anonymous form traffic for Umbraco forms. SubmitForm reads a JSON submission and checks
 * its culture, its field set and each field's rules against the published Form. It then runs
 * honeypot, timed auth-code and optional Akismet spam checks before saving a formSubmission
 * content node, sending an email, or both. File fields work in two steps: UploadFiles streams
 * files to a temp folder, turns them into media in a folder for the form, and returns their media
 * ids, which the client sends back as a JSON int list in the upload field's value. UploadProgress
 * and RemoveFile share the runtime cache with UploadFiles through the client-chosen upload key:
 * one entry holds percent progress, and one marker per media id records what that key created. The
 * static helpers near the end build the spam-check values and the stored or emailed text.
 */
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Models;
using Jalsanex.Core.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Mail;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.Email;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Security;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Web.Common.Controllers;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Extensions;

namespace Jalsanex.Core.Controllers;

/// <summary>
/// API controller whose actions all allow anonymous callers; every service comes in through the
/// constructor and is held in a read-only property.
/// </summary>
public class FormController : UmbracoApiController
{
    /// <summary>
    /// Gives access to the Umbraco context, content, media and localization services, the runtime
    /// cache, the HTTP client and the host environment used by the actions below.
    /// </summary>
    private IStateService StateService { get; }
    private IConfiguration Configuration { get; }
    private IEmailSender EmailSender { get; }
    private IMemberManager MemberManager { get; }
    public FormController(
        IStateService stateService,
        IConfiguration configuration,
        IEmailSender emailSender,
        IMemberManager memberManager
    )
    {
        StateService = stateService;
        Configuration = configuration;
        EmailSender = emailSender;
        MemberManager = memberManager;
    }

    [AllowAnonymous]
    [HttpPost]
    public async Task<IActionResult> SubmitForm()
    {
        // Culture and Akismet rejections return this response unchanged, so they produce the same
        // JSON as a successful submission with no field errors; only field validation adds entries
        // or Details.
        var response = new FormResponse();
        
        // Get request body
        var requestBody = RestHelpers.ReadRequestBodyAsString(Request);
        // A null result or an empty FormId ends the request with a 400 before any content lookup.
        var request = JsonSerializer.Deserialize<FormRequestModel>(requestBody);
        if (request == null || request.FormId == Guid.Empty)
            return RestHelpers.BadRequestContentResult("Invalid request");

        // Checks to ensure valid form submission (not spam)
        if (!CultureValid(request, StateService))
        {
            return new ContentResult
            {
                Content = JsonSerializer.Serialize(response, typeof(FormResponse), FormResponseJsonSerializerContext.Default),
                ContentType = "application/json"
            };
        }
        
        // The culture value, already checked by CultureValid, becomes the variation context, so
        // that the form fetched below reads its properties in the submitted language.
        var formField = request.Fields.FirstOrDefault(f => f.FieldName.Equals("formculture", StringComparison.InvariantCultureIgnoreCase))?.Value ?? string.Empty;
        StateService.VariationContextAccessor.VariationContext = new VariationContext(formField);

        // Get form content
        var form = StateService.UmbracoContext.Content?.GetById(request.FormId) as Form;
        // Fails when the id does not resolve to a published Form or the form has no field blocks.
        if (form is not {FormFields: not null} || form.FormFields.Any() == false)
            return RestHelpers.BadRequestContentResult("Form object not found");

        // A non-null result is a 400 naming missing fields; null means every configured field name
        // appeared in the request.
        var validationContentResult = ValidateAllFieldsExistInRequest(request, form);
        if (validationContentResult != null)
            return validationContentResult;

        var anyFieldsHaveValidationFailure = false;
        // Each request item that carries a field Id is checked against its block, and items with
        // an empty Id are skipped. Every failing field adds a FieldName and message pair, so the
        // client receives all errors in one response.
        foreach (var requestItem in request.Fields)
        {
            if (requestItem.Id == Guid.Empty)
                continue;
            
            var fieldIsValid = FieldIsValid(form, requestItem.Id, requestItem.Value);
            if (fieldIsValid != "OK")
            {
                anyFieldsHaveValidationFailure = true;
                response.Fields.Add(new FormResponseItemModel
                {
                    Key = requestItem.FieldName,
                    Value = fieldIsValid,
                });
            }
        }

        // Spam gates run only when every field passes: the honeypot first (only when enabled),
        // then the auth code, then Akismet if the form filters junk. A tripped honeypot or auth
        // code skips saving and email but still reaches the final return with no errors set.
        if (anyFieldsHaveValidationFailure == false)
        {
            if (form.IncludeHoneypot == false || (form.IncludeHoneypot && !HoneypotTriggered(request)))
            {
                if (!FormAuthCodeTriggered(request, form, Configuration))
                {
                    // Check content for junk
                    if (form.FilterJunk)
                    {
                        var junkFieldContent = GetJunkFieldContent(request, form);
                        if (junkFieldContent.HasValue())
                        {
                            // Builds a comma list of site culture names in lower case with
                            // underscores; for example, en-US and da-DK give "en_us,da_dk".
                            var languages = string.Empty;
                            foreach (var language in StateService.LocalizationService.GetAllLanguages())
                            {
                                if (languages != string.Empty) languages += ",";
                                languages += language.CultureInfo?.Name.ToLower().Replace("-", "_");
                            }
                
                            // The configured API key forms the subdomain of the Akismet
                            // comment-check endpoint, and the values below are posted
                            // form-urlencoded.
                            var akismetUrl = "https://" + StateService.Forms?.AkismetApikey + ".rest.akismet.com/1.1/comment-check";
                            var dataToSend = new Dictionary<string, string>()
                            {
                                {"blog", "http://" + Request.Host.Host},
                                {"user_ip", $"{HttpContext.Connection.RemoteIpAddress?.MapToIPv4()}"},
                                {"comment_type", GetAkismetCommentType(form)},
                                {"comment_author", GetFullName(request, form)},
                                {"comment_author_email", GetEmailAddress(request, form)},
                                {"comment_content", junkFieldContent},
                                {"blog_lang", languages},
                                {"is_test", StateService.WebHostEnvironment.IsProduction() ? "0" : "1"},
                            };

                            // Any environment other than production sends is_test=1, so Akismet
                            // treats those calls as tests.
                            var httpResponseMessage = await StateService.HttpClient.PostAsync(akismetUrl, new FormUrlEncodedContent(dataToSend));
                            var text = await httpResponseMessage.Content.ReadAsStringAsync();
                            
                            // Akismet answers with the literal text true for spam, and the request
                            // then ends with nothing saved or sent. Any other body lets processing
                            // continue.
                            if (text.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                            {
                                return new ContentResult
                                {
                                    Content = JsonSerializer.Serialize(response, typeof(FormResponse), FormResponseJsonSerializerContext.Default),
                                    ContentType = "application/json"
                                };
                            }
                        }
                    }

                    // Email is sent when any of To, CC or BCC is configured. The one StringBuilder
                    // holds the stored text first and the email text later.
                    var sendEmail = form.EmailRecipients.HasValue() || form.EmailRecipientsCC.HasValue() || form.EmailRecipientsBcc.HasValue();
                    var submissionData = new StringBuilder();

                    var uploadedMediaIds = new Dictionary<string, List<int>>();
                    var uploadedMedia = new Dictionary<string, List<UploadedFileInfo>>();

                    // The submission name and the resolved uploads are needed both for saving and
                    // for email, so this block runs when either is on.
                    if (form.SaveSubmissions || sendEmail)
                    {
                        // Each field flagged useForSubmissionName adds its value, joined by " - ";
                        // for example, Name=Ann and Topic=Sales give "Ann - Sales".
                        var submissionName = new StringBuilder();

                        // Get submission name
                        foreach (var item in form.FormFields)
                        {
                            if (item.Content.SafeValue<bool>("useForSubmissionName"))
                            {
                                submissionName.Append(submissionName.Length > 0 ? " - " : string.Empty);
                                
                                if (item.Content.ContentType.Alias.Equals("FormMemberNameField", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // A member-name field contributes the logged-in member's name,
                                    // or N/A for anonymous visitors.
                                    var memberIdentity = MemberManager.IsLoggedIn() ? await MemberManager.GetCurrentMemberAsync() : null;
                                    submissionName.Append(memberIdentity?.Name ?? "N/A");
                                }
                                else
                                    submissionName.Append(request.Fields.FirstOrDefault(f => f.FieldName.Equals(item.Content.SafeValue("fieldName")))?.Value ?? string.Empty);
                            }

                            // An upload field's value is the JSON array of media ids returned by
                            // UploadFiles, for example [1051,1052], and a missing field becomes an
                            // empty list. A value that is not a JSON int array makes Deserialize
                            // throw, and two upload fields with the same fieldName make Add throw.
                            if (item.Content.ContentType.Alias.Equals("FormFileUpload", StringComparison.InvariantCultureIgnoreCase))
                            {
                                var attachments = request.Fields.FirstOrDefault(f => f.FieldName.Equals(item.Content.SafeValue("fieldName")))?.Value ?? "[]";
                                uploadedMediaIds.Add(item.Content.SafeValue("fieldName"), JsonSerializer.Deserialize<List<int>>(attachments) ?? new List<int>());
                            }
                        }

                        foreach (var (key, value) in uploadedMediaIds)
                        {
                            uploadedMedia.Add(key, new List<UploadedFileInfo>());

                            foreach (var mediaId in value)
                            {
                                // Ids that do not resolve in the published media cache are
                                // dropped, so only existing media reach the stored text and the
                                // email.
                                var media = StateService.UmbracoContext.Media?.GetById(mediaId);

                                if (media != null)
                                {
                                    // The UDI built from the media key is what gets stored as the
                                    // submission's attachment reference.
                                    uploadedMedia[key].Add(new UploadedFileInfo
                                    {
                                        Filename = media.Name,
                                        MediaId = media.Id,
                                        MediaUdi = Udi.Create("media", media.Key).ToString(),
                                        Size = media.Value<long>("umbracoBytes", null, null, default, 0),
                                        Url = media.Url(mode: UrlMode.Absolute)
                                    });
                                }
                            }
                        }

                        if (form.SaveSubmissions)
                        {
                            // Falls back to "Untitled" when no flagged field added anything to the
                            // name.
                            submissionName.TrimEnd(" - ");

                            //If a submission name is indeterminable from the form submission, just call it Untitled.
                            if (submissionName.Length < 1)
                            {
                                submissionName.Append("Untitled");
                            }

                            // The stored form of the text is plain lines wrapped in pre tags
                            // (forEmail false).
                            submissionData.Append(await GetAllFieldData(form, request, uploadedMedia, MemberManager));

                            // The submission node is created as a child of the form itself,
                            // addressed by the form's key. Attachments are recorded as a
                            // comma-separated list of media UDIs.
                            var submissionContent = StateService.ContentService.Create(submissionName.ToString(), form.Key, "formSubmission");
                            submissionContent.SetValue("formContent", submissionData.ToString());
                            if (uploadedMedia.Any())
                            {
                                submissionContent.SetValue("uploadedAttachments", string.Join(",", uploadedMedia.Values.SelectMany(x => x).Select(x => x.MediaUdi)));
                            }

                            // Saving and publishing in one call means the submission appears in
                            // published content immediately.
                            StateService.ContentService.SaveAndPublish(submissionContent);
                        }
                    }

                    // Send email
                    if (sendEmail)
                    {
                        // Rebuilds the text as HTML for email, this time leaving out fields
                        // flagged excludeFromEmail.
                        submissionData.Clear();

                        submissionData.Append(await GetAllFieldData(form, request, uploadedMedia, MemberManager, true));

                        // The sender comes from Umbraco's SMTP From setting and is also used as
                        // the reply-to address; recipient settings are split on commas into lists.
                        var fromEmailAddress = StateService.Configuration.GetValue<string>("Umbraco:CMS:Global:Smtp:From");
                        var emailSubject = form.EmailSubject.HasValue() ? form.EmailSubject : "Form Submission (" + form.Name + ")";
                        var emailBody = submissionData.ToString();
                        var emailMessage = new EmailMessage(
                            fromEmailAddress,
                            form.EmailRecipients?.Split(",") ?? Array.Empty<string>(),
                            form.EmailRecipientsCC?.Split(",") ?? Array.Empty<string>(),
                            form.EmailRecipientsBcc?.Split(",") ?? Array.Empty<string>(),
                            replyTo: fromEmailAddress?.Split(","),
                            emailSubject,
                            emailBody,
                            true);

                        // The second argument is the email type label passed to the email sender.
                        await EmailSender.SendAsync(emailMessage, "Form (" + form.Name + ")");
                    }
                }
            }
        }
        else
        {
            // The field messages are already in response.Fields; Details marks the overall
            // failure.
            response.Details = "Invalid";
        }

        return new ContentResult
        {
            Content = JsonSerializer.Serialize(response, typeof(FormResponse), FormResponseJsonSerializerContext.Default),
            ContentType = "application/json"
        };
    }
    
    /// <summary>
    /// The request cap is 614,400,000 bytes (600 × 1024 × 1000) for the whole multipart body, and
    /// each file gets its own limit below. Every file is validated before any is written, so one
    /// bad file rejects the batch. All errors come back as JSON with a message and a normal 200
    /// status.
    /// </summary>
    [AllowAnonymous]
    [HttpPost]
    [RequestSizeLimit(614400000)]
    public async Task<ActionResult> UploadFiles([FromForm] IList<IFormFile> files, [FromQuery] string key, [FromQuery] string formId, [FromQuery] string fieldId)
    {
        var uploadedFiles = new List<UploadedFileInfo>();

        try
        {
            // formId selects the Form, and fieldId selects the upload block whose size limit and
            // media folder apply.
            if (Guid.TryParse(formId, out var formGuid) == false)
                return new JsonResult(new { message = "Invalid formId" });
            if (Guid.TryParse(fieldId, out var fieldGuid) == false)
                return new JsonResult(new { message = "Invalid fieldId" });

            // Get form content
            var form = StateService.UmbracoContext.Content?.GetById(formGuid) as Form;
            if (form == null)
                return new JsonResult(new { message = "Invalid formGuid" });

            // If fieldId matches no FormFileUpload block, the limit defaults to 5,000,000 bytes,
            // and the files are streamed to temp but not saved as media or listed in the result.
            var uploadField = form.FormFields?.FirstOrDefault(x => x.Content.Key.Equals(fieldGuid))?.Content as FormFileUpload;
            var maxFileSize = uploadField?.MaxFileSizeBytes > 0 ? uploadField.MaxFileSizeBytes : 5000000;
            var fileSizeMessage = uploadField?.FileTooLargeMessage?.SafeValue("One or more files are too large, please reduce size of attachment(s) and try again.");

            foreach (var file in files)
            {
                // The name comes from the part's Content-Disposition header with quotes removed.
                // Its extension, without the dot, must be in AllowedUploadExtensions, compared
                // ignoring case.
                var filename = ContentDispositionHeaderValue.Parse(file.ContentDisposition).FileName?.Trim('"');
                if (string.IsNullOrEmpty(filename) || filename.GetFileExtension().IsEmpty())
                    return new JsonResult(new { message = "One or more filenames are empty" });
                if (!AllowedUploadExtensions.InvariantContains(filename.GetFileExtension().Trim('.')))
                    return new JsonResult(new { message = "One or more file types are not allowed" });

                if (file.Length > maxFileSize)
                    return new JsonResult(new { message = fileSizeMessage });
            }

            // Directory creation is retried for up to 3 seconds, then checked once more before
            // anything is written.
            var tempFilesLocation = Storage.MapPath("/temp", StateService.WebHostEnvironment);

            // Ensure directory exists
            var sw = new Stopwatch();
            sw.Start();

            while (Directory.Exists(tempFilesLocation) == false && sw.ElapsedMilliseconds < 3000)
                Directory.CreateDirectory(tempFilesLocation);

            if (Directory.Exists(tempFilesLocation) == false)
                return new JsonResult(new { message = "Could not establish storage location" });

            // ref: https://www.learnrazorpages.com/razor-pages/forms/file-uploads
            var totalBytes = files.Sum(f => f.Length);
            var totalReadBytes = 0L;
            // One 100 KB buffer serves every file and is cleared after each one.
            var buffer = new byte[100 * 1024];

            foreach (var file in files)
            {
                // The client name is made filesystem-safe by the short-string helper and prefixed
                // with the upload key, so key abc gives "abc-" plus the safe name.
                var filename = ContentDispositionHeaderValue.Parse(file.ContentDisposition).FileName?.Trim('"').ToSafeFileName(StateService.ShortStringHelper);
                if (string.IsNullOrEmpty(filename))
                    continue;

                var tempFilename = $"{key}-{filename}";

                // The combined full path must stay under the temp root; a key whose path segments
                // would lead outside it ends the request.
                var tempRoot = Path.TrimEndingDirectorySeparator(Path.GetFullPath(tempFilesLocation));
                var tempFilePath = Path.GetFullPath(Path.Combine(tempRoot, tempFilename));
                if (!tempFilePath.StartsWith(tempRoot + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                    return new JsonResult(new { message = "Invalid upload request key" });

                await using (var output = System.IO.File.Create(tempFilePath))
                {
                    await using (var input = file.OpenReadStream())
                    {
                        int readBytes;
                        while ((readBytes = await input.ReadAsync(buffer, 0, 100 * 1024)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, readBytes);
                            totalReadBytes += readBytes;
                            // Progress is re-inserted after every chunk under
                            // formfileupload~progress~{key}; UploadProgress reads it and it is
                            // cleared once all files are done.
                            StateService.RuntimeCache.InsertCacheItem($"formfileupload~progress~{key}", () => (int) ((double) totalReadBytes / totalBytes * 100.0));
                        }
                    }
                }

                Array.Clear(buffer, 0, buffer.Length);

                // The size is read from disk here, because SaveTempFileAsMediaAndDelete removes
                // the temp file.
                var fileSizeOnDisk = new FileInfo(tempFilePath).Length;

                // Save file
                if (uploadField != null)
                {
                    var media = await SaveTempFileAsMediaAndDelete(key, form, uploadField, tempFilename);
                    if (media != null)
                    {
                        // Add to cache to use in deleting temp artifacts
                        StateService.RuntimeCache.InsertCacheItem($"formfileupload~{key}~{media.Id}", () => (bool) true);

                        uploadedFiles.Add(new UploadedFileInfo
                        {
                            Filename = filename,
                            Size = fileSizeOnDisk,
                            Url = media.Url(mode: UrlMode.Absolute),
                            MediaId = media.Id,
                            Key = key
                        });
                    }
                }
            }

            StateService.RuntimeCache.ClearByKey($"formfileupload~progress~{key}");

            return new JsonResult(new {success = true, files = uploadedFiles});
        }
        catch (Exception ex)
        {
            // Any exception, including one rethrown from media creation, returns its message in
            // the same shape as the validation errors.
            return new JsonResult(new {message = ex.Message});
        }
    }

    [AllowAnonymous]
    [HttpPost]
    public ActionResult UploadProgress(string key)
    {
        // Returns 0 when nothing is cached, for example before the first chunk arrives or after
        // UploadFiles has cleared the entry.
        if (key.IsEmpty())
            return new JsonResult(new {message = "Invalid upload request key"});

        var progress = 0;
        if (StateService.RuntimeCache.ItemExists("formfileupload~progress~" + key))
            progress = StateService.RuntimeCache.SafeGetCacheItem("formfileupload~progress~" + key, 0);

        return new JsonResult(new { success = true, progress });
    }

    [AllowAnonymous]
    [HttpPost]
    public async Task<ActionResult> RemoveFile([FromQuery] string key, [FromQuery] int mediaId)
    {
        try
        {
            // Only media recorded by UploadFiles under this exact key and id can be removed;
            // anything else gets the same generic message.
            if (StateService.RuntimeCache.ItemExists($"formfileupload~{key}~{mediaId}") == false)
                return new JsonResult(new { success = false, message = "Invalid media id or key" });

            var media = StateService.MediaService.GetById(mediaId);

            if (media == null)
                return new JsonResult(new {success = false, message = "Invalid media id or key"});

            // The media is moved to the recycle bin rather than deleted, and clearing the marker
            // makes a repeat call fail the check above.
            StateService.MediaService.MoveToRecycleBin(media);

            StateService.RuntimeCache.ClearByKey($"formfileupload~{key}~{mediaId}");

            return new JsonResult(new {success = true});
        }
        catch (Exception ex)
        {
            return new JsonResult(new {message = ex.Message});
        }
    }

    /// <summary>
    /// Saves the specified file to the Umbraco media section into a folder based on
    /// the current form which is being submitted against.
    /// The file is also deleted from the server.
    /// </summary>
    private async Task<IPublishedContent?> SaveTempFileAsMediaAndDelete(string key, Form form, FormFileUpload fileUploadField, string filename)
    {
        // filename is the key-prefixed temp name written by UploadFiles.
        var tempFilePath = Storage.MapPath("/temp/" + filename, StateService.WebHostEnvironment);
        if (string.IsNullOrEmpty(tempFilePath))
            return null;

        // -1 puts the media at the media root if no folder id comes back.
        var parentId = CreateOrGetFolderPath(form, fileUploadField) ?? -1;
        try
        {
            // Find media type
            var ext = filename.GetFileExtension().Trim('.');
            //Determine the media type we have here, being doc, media or image and change the type (don't use constants)
            var mediaTypeAlias = "File";

            // The extension picks the media type by checking each list in turn; types in none of
            // them, such as xlsx or zip, stay File.
            if (new[] { "pdf", "docx", "doc" }.InvariantContains(ext))
                mediaTypeAlias = "umbracoMediaArticle"; // Document
            if (new[] { "mp3", "weba", "oga", "opus" }.InvariantContains(ext))
                mediaTypeAlias = "umbracoMediaAudio"; // Audio
            if (new[] { "gif", "jpg", "jpeg", "png", "svg", "webp" }.InvariantContains(ext))
                mediaTypeAlias = "Image"; // Image
            if (new[] { "mp4", "webm", "ogv" }.InvariantContains(ext))
                mediaTypeAlias = "umbracoMediaVideo"; // Video
            
            // Removes the key prefix so the media item and its file carry the uploaded name; for
            // example, abc-report.pdf becomes report.pdf.
            var mediaFilename = filename.Replace(key + "-", string.Empty);

            // Create new media item
            var media= StateService.MediaService.CreateMedia(mediaFilename, parentId, mediaTypeAlias);

            // The whole file is read into memory and handed to Umbraco's media file manager under
            // the umbracoFile property.
            using (var fileInfo = new MemoryStream(await System.IO.File.ReadAllBytesAsync(tempFilePath)))
            {
                media.SetValue(StateService.MediaFileManager, StateService.MediaUrlGeneratorCollection, StateService.ShortStringHelper, StateService.ContentTypeBaseServiceProvider, Constants.Conventions.Media.File, mediaFilename,
                    fileInfo);
            }

            StateService.MediaService.Save(media);

            // The temp file is deleted only after a successful save; if any step throws, the file
            // stays and a new exception with the same message is thrown.
            System.IO.File.Delete(tempFilePath);

            // Returns the published cache entry, used by the caller for its absolute URL; the
            // result is null if the cache is unavailable or does not hold the item.
            var savedMedia = StateService.UmbracoContext.Media?.GetById(media.Key);

            return savedMedia;
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Uses the field's configured media folder when set. Otherwise it finds or creates Folder
    /// items named after the form and then the field, for example Contact/attachments, and returns
    /// the deepest id. A slash inside either name adds another level.
    /// </summary>
    private int? CreateOrGetFolderPath(Form form, FormFileUpload formField)
    {
        if (formField.MediaFolderPath is not null)
        {
            // save to a folder that already is saved in umbraco.
            return formField.MediaFolderPath.Id;
        }
        else
        {
            var path = $"{form.Name}/{formField.FieldName}";
            var splitPath = path.Trim("/").Split("/");

            // get root media by folderName
            var rootMedia = StateService.MediaService.GetRootMedia()?.FirstOrDefault(x => x.Name.Equals(splitPath[0]) && x.ContentType.Name.Equals("Folder"));

            if (rootMedia is null)
            {
                // rootfolder is missing create
                rootMedia = StateService.MediaService.CreateMedia(splitPath[0], -1, "Folder");
                StateService.MediaService.Save(rootMedia);
            }

            var parent = rootMedia;

            foreach (var folderName in splitPath.Skip(1))
            {
                // Lists every child in one page to look for a same-named Folder below the current
                // parent.
                var childFolderMedia = StateService.MediaService.GetPagedChildren(parent.Id, 0, int.MaxValue, out var _)?.FirstOrDefault(x => x.Name.Equals(folderName) && x.ContentType.Name.Equals("Folder"));
                if (childFolderMedia is null)
                {
                    // create folder
                    childFolderMedia = StateService.MediaService.CreateMedia(folderName, parent.Id, "Folder");
                    StateService.MediaService.Save(childFolderMedia);
                }
                parent = childFolderMedia;
            }

            return parent.Id;
        }
    }

    #region Submission Processing Helpers

    /// <summary>
    /// File types that an anonymous visitor may upload to a form, where they become publicly
    /// served media: the documents, audio, images and video that SaveTempFileAsMediaAndDelete
    /// files by type (svg left out, as it can carry script) and plain office files.
    /// </summary>
    private static readonly string[] AllowedUploadExtensions = ["pdf", "doc", "docx", "xls", "xlsx", "ppt", "pptx", "odt", "ods", "odp", "rtf", "txt", "csv", "zip",
        "mp3", "weba", "oga", "opus", "gif", "jpg", "jpeg", "png", "webp", "mp4", "webm", "ogv"];

    /// <summary>
    /// Maps FormType to an Akismet comment_type using the first keyword found, in the order shown,
    /// with contact-form as the default; for example, "Article comment" contains article, so it
    /// gives blog-post.
    /// </summary>
    private static string GetAkismetCommentType(Form form)
    {
        var thing = "contact-form";
        if (form.FormType?.Contains("article", StringComparison.InvariantCultureIgnoreCase) ?? false) thing = "blog-post";
        else if (form.FormType?.Contains("comment", StringComparison.InvariantCultureIgnoreCase) ?? false) thing = "comment";
        else if (form.FormType?.Contains("reply", StringComparison.InvariantCultureIgnoreCase) ?? false) thing = "reply";
        else if (form.FormType?.Contains("forum", StringComparison.InvariantCultureIgnoreCase) ?? false) thing = "forum-post";
        else if (form.FormType?.Contains("private", StringComparison.InvariantCultureIgnoreCase) ?? false) thing = "message";
        else if (form.FormType?.Contains("signup", StringComparison.InvariantCultureIgnoreCase) ?? false) thing = "signup";
        return thing;
    }

    /// <summary>
    /// Returns the first non-empty request value among fields whose dataType contains the given
    /// text, ignoring case, or an empty string if there is none.
    /// </summary>
    private static string GetFieldValueByDataType(FormRequestModel request, Form form, string dataType)
    {
        var result = string.Empty;

        foreach (var item in form.FormFields?.Where(f => f.Content.SafeValue("dataType", string.Empty).Contains(dataType, StringComparison.InvariantCultureIgnoreCase)) ?? new BlockListModel(new List<BlockListItem>()))
            foreach (var requestItem in request.Fields)
                if (requestItem.FieldName.Equals(item.Content.SafeValue("fieldName", string.Empty), StringComparison.InvariantCultureIgnoreCase) &&
                    result == string.Empty && requestItem.Value != string.Empty)
                {
                    result = requestItem.Value;
                    break;
                }

        return result;
    }

    private static string GetEmailAddress(FormRequestModel request, Form form)
    {
        return GetFieldValueByDataType(request, form, "email");
    }

    /// <summary>
    /// Prefers a full-name field. Otherwise it joins prefix, first, middle, last and suffix in that
    /// order with single spaces, so prefix Dr, first Ann and last Lee give "Dr Ann Lee".
    /// </summary>
    private static string GetFullName(FormRequestModel request, Form form)
    {
        var result = GetFieldValueByDataType(request, form, "full name");
        if (result == string.Empty)
        {
            var prefix = GetFieldValueByDataType(request, form, "prefix");
            var suffix = GetFieldValueByDataType(request, form, "suffix");
            var first = GetFieldValueByDataType(request, form, "first name");
            var middle = GetFieldValueByDataType(request, form, "middle name");
            var last = GetFieldValueByDataType(request, form, "last name");

            result += prefix != string.Empty ? prefix + " " : string.Empty;
            result += first != string.Empty ? first + " " : string.Empty;
            result += middle != string.Empty ? middle + " " : string.Empty;
            result += last != string.Empty ? last + " " : string.Empty;
            result += suffix != string.Empty ? suffix + " " : string.Empty;
            result = result.Trim();
        }

        return result;
    }

    /// <summary>
    /// Concatenates the values of request fields whose names match checkForJunk fields, separated
    /// by spaces and trimmed; an empty result means no Akismet call is made.
    /// </summary>
    private static string GetJunkFieldContent(FormRequestModel request, Form form)
    {
        var fieldContent = string.Empty;

        foreach (var item in form.FormFields?.Where(f => f.Content.SafeValue<bool>("checkForJunk")) ?? new BlockListModel(new List<BlockListItem>()))
        {
            foreach (var requestItem in request.Fields)
            {
                if (requestItem.FieldName.Equals(item.Content.SafeValue("fieldName", string.Empty), StringComparison.InvariantCultureIgnoreCase))
                    fieldContent = fieldContent + requestItem.Value + " ";
            }
        }

        return fieldContent.Trim();
    }

    /// <summary>
    /// The field must be named exactly formculture and appear exactly once. Its value must equal a
    /// configured language's culture name, ignoring case, such as en-US.
    /// </summary>
    private static bool CultureValid(FormRequestModel request, IStateService stateService)
    {
        var cultures = request.Fields.Where(f => f.FieldName == "formculture").ToList();
        if (cultures.Count != 1)
            return false;

        var result = false;
        foreach (var culture in stateService.LocalizationService.GetAllLanguages())
        {
            if (cultures.First().Value.Equals(culture.CultureInfo?.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// The confirmemail field must be present exactly once and empty; a missing, duplicated or
    /// filled field counts as triggered.
    /// </summary>
    private static bool HoneypotTriggered(FormRequestModel request)
    {
        var cultures = request.Fields.Where(f => f.FieldName == "confirmemail").ToList();
        if (cultures.Count != 1)
            return true;
        if (cultures.First().Value.HasValue())
            return true;

        return false;
    }

    /// <summary>
    /// Returns true, which blocks saving and email, unless formauthcode appears once and decrypts
    /// to two '|'-separated parts whose second part is a past timestamp. That timestamp must be at
    /// least MinimumSecondsToSubmit old and at most LifetimeMinutes old, with 60 used when the
    /// lifetime is zero. With 5 seconds and 60 minutes, a code issued 2 seconds ago or 2 hours ago
    /// is rejected.
    /// </summary>
    private static bool FormAuthCodeTriggered(FormRequestModel request, Form form, IConfiguration config)
    {
        // Get the auth code field
        var formAuthCodeFields = request.Fields.Where(f => f.FieldName == "formauthcode").ToList();
        if (formAuthCodeFields.Count != 1) return true;

        var formAuthCode = formAuthCodeFields.First().Value;
        if (formAuthCode.IsEmpty()) return true;

        // Decrypt the auth code
        var this_is_hash_vector_salt_value = config.GetValue<string>("Jalsanex:SecretBaseKey");
        var this_is_hash_passphrase_value = config.GetValue<string>("Jalsanex:SecretInitVector");
        var fkr = formAuthCode.Decrypt<string>(this_is_hash_vector_salt_value ?? string.Empty, this_is_hash_passphrase_value ?? string.Empty)?.Split('|');
        if (fkr is null || fkr.Length != 2) return true; // There definitely was 1 | in there

        // Extract original timestamp and reject it if it lies in the future
        if (DateTimeOffset.Parse(fkr[1]) >= DateTimeOffset.UtcNow) return true;

        // Check that required lifetime has passed
        var lifetime = form.LifetimeMinutes == 0 ? 60 : form.LifetimeMinutes;
        if (DateTimeOffset.UtcNow - DateTimeOffset.Parse(fkr[1]) < TimeSpan.FromSeconds(form.MinimumSecondsToSubmit)) return true;
        if (DateTimeOffset.UtcNow - DateTimeOffset.Parse(fkr[1]) > TimeSpan.FromMinutes(lifetime)) return true;

        return false;
    }

    /// <summary>
    /// Removes one occurrence of each request field name from the configured names; any name left
    /// over is a configured field missing from the request. Names compare exactly, and extra
    /// request fields are ignored.
    /// </summary>
    private static ContentResult? ValidateAllFieldsExistInRequest(FormRequestModel request, Form form)
    {
        // This checks that all fields are present in request submission

        var formFieldNames = new List<string>();
        formFieldNames.AddRange(form.FormFields?.Select(f => f.Content.SafeValue("fieldName", string.Empty)) ?? Array.Empty<string>());

        foreach (var item in request.Fields)
        {
            formFieldNames.Remove(item.FieldName);
        }

        if (formFieldNames.Any())
        {
            return RestHelpers.BadRequestContentResult("Form fields invalid (0x06)");
        }

        return null;
    }

    /// <summary>
    /// Returns "OK" or a message for the user. A required checkbox needs the value true, radio and
    /// select values must equal a choice's Value exactly, and text fields apply length limits (0
    /// means none) and an optional pattern. Any other field type passes once its block is found.
    /// </summary>
    private static string FieldIsValid(Form form, Guid fieldId, string value)
    {
        if (form.FormFields?.Any() != true)
            return "Invalid form";

        var field = form.FormFields?.FirstOrDefault(f => f.Content.Key == fieldId);
        if (field is null)
            return "Invalid form field";

        if (field.Content.ContentType.Alias.Equals("FormCheckboxField", StringComparison.InvariantCultureIgnoreCase))
        {
            var checkbox = (FormCheckboxField) field.Content;
            if (checkbox.Required && value.IsEmpty())
                return !string.IsNullOrEmpty(checkbox.RequiredMessage) ? checkbox.RequiredMessage : "Required";
            if (checkbox.Required && !value.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                return !string.IsNullOrEmpty(checkbox.RequiredMessage) ? checkbox.RequiredMessage : "Required";
        }

        else if (field.Content.ContentType.Alias.Equals("FormRadioField", StringComparison.InvariantCultureIgnoreCase))
        {
            var radio = (FormRadioField) field.Content;
            if (radio.Required && value.IsEmpty())
                return !string.IsNullOrEmpty(radio.RequiredMessage) ? radio.RequiredMessage : "Required";
            if (value.HasValue())
            {
                var found = (radio.Choices ?? BlockListModel.Empty).Any(choice => ((FormSelectItem) choice.Content).Value == value);
                if (!found)
                    return "Invalid choice";
            }
        }

        else if (field.Content.ContentType.Alias.Equals("FormSelectField", StringComparison.InvariantCultureIgnoreCase))
        {
            var select = (FormSelectField) field.Content;
            if (select.Required && value.IsEmpty())
                return !string.IsNullOrEmpty(select.RequiredMessage) ? select.RequiredMessage : "Required";
            if (value.HasValue())
            {
                var found = (select.Choices ?? BlockListModel.Empty).Any(choice => ((FormSelectItem) choice.Content).Value == value);
                if (!found)
                    return "Invalid choice";
            }
        }

        else if (field.Content.ContentType.Alias.Equals("FormTextField", StringComparison.InvariantCultureIgnoreCase))
        {
            var text = (FormTextField) field.Content;
            if (text.Required && value.IsEmpty())
                return !string.IsNullOrEmpty(text.RequiredMessage) ? text.RequiredMessage : "Required";
            if (value.HasValue())
            {
                // Length checks run only on non-empty values; with MinimumLength 3, "ab" gives
                // "Must be at least 3 characters".
                if (text.MinimumLength > 0 && value.Length < text.MinimumLength)
                    return $"Must be at least {text.MinimumLength} characters";
                if (text.MaximumLength > 0 && value.Length > text.MaximumLength)
                    return $"Must be {text.MaximumLength} characters or less";
                if (!string.IsNullOrEmpty(text.ValidationExpression) && !value.MatchesPattern(text.ValidationExpression))
                    return !string.IsNullOrEmpty(text.ValidationErrorMessage) ? text.ValidationErrorMessage : "Invalid format";
            }
        }

        return "OK";
    }

    /// <summary>
    /// Builds one block per form field. Stored text uses CRLF breaks inside pre tags with the
    /// trailing breaks trimmed; email text uses p and br tags and skips fields flagged
    /// excludeFromEmail.
    /// </summary>
    private static async Task<string> GetAllFieldData(Form form, FormRequestModel request, Dictionary<string, List<UploadedFileInfo>> uploadedMedia, IMemberManager memberManager, bool forEmail = false)
    {
        var linebreak = forEmail ? "<br />" : "\r\n";
        var fieldPrefix = forEmail ? "<p>" : string.Empty;
        var fieldSuffix = forEmail ? "</p>" : linebreak + linebreak;

        var submissionData = new StringBuilder();
        if (!forEmail)
            submissionData.Append("<pre>");

        foreach (var item in form.FormFields ?? new BlockListModel(new List<BlockListItem>()))
        {
            if (!forEmail || forEmail && !item.Content.SafeValue<bool>("excludeFromEmail"))
            {
                var label = Strings.StripHtml(item.Content.SafeValue("label", ""));
                var description = Strings.StripHtml(item.Content.SafeValue("description", ""));
                var placeholder = Strings.StripHtml(item.Content.SafeValue("placeholder", ""));
                var fieldName = item.Content.SafeValue("fieldName", "");
                var value = request.Fields.FirstOrDefault(f => f.FieldName.Equals(item.Content.SafeValue("fieldName", "")))?.Value ?? string.Empty;

                // Empty values show as n/a, so each field still produces a block.
                value = value.HasValue() ? value : "n/a";

                // The heading uses the first non-empty of label, description, placeholder and
                // field name.
                submissionData.Append(fieldPrefix + "<strong>" + (label != string.Empty ? label : description != string.Empty ? description : placeholder != string.Empty ? placeholder : fieldName) + ":</strong>" + linebreak);

                if (item.Content.ContentType.Alias.Equals("FormFileUpload", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Upload fields list one link per resolved media file, or n/a when none
                    // resolved; the request value itself is not shown.
                    if (uploadedMedia.ContainsKey(fieldName) && uploadedMedia[fieldName].Any())
                    {
                        value = string.Empty;
                        foreach (var file in uploadedMedia[fieldName])
                        {
                            value += $"<a href='{file.Url}'>{file.Filename}</a>" + linebreak;
                        }

                        value += linebreak;
                    }
                    else
                        value = "n/a";

                    submissionData.Append(value + fieldSuffix);
                }
                else if (item.Content.ContentType.Alias.Equals("FormMemberNameField", StringComparison.InvariantCultureIgnoreCase))
                {
                    var memberIdentity = memberManager.IsLoggedIn() ? await memberManager.GetCurrentMemberAsync() : null;
                    if (memberIdentity is not null)
                        submissionData.Append(memberIdentity.Name + fieldSuffix);
                    else
                        submissionData.Append("N/A" + fieldSuffix);
                }
                else
                    submissionData.Append(Strings.StripHtml(value) + fieldSuffix);
            }
        }

        // Only the stored form removes the trailing breaks before closing the pre block.
        if (!forEmail)
            submissionData.TrimEnd(linebreak);
        if (!forEmail)
            submissionData.Append("</pre>");

        return submissionData.ToString();
    }

    #endregion Submission Processing Helpers
}
