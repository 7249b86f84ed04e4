using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Umbraco.Extensions;

namespace Jalsanex.Core.Halide;

/// <summary>
/// Class to create and maintain scss/sass sources
/// </summary>
public static class Scss
{
    /// <summary>
    /// Creates an import file of all scss/sass partials and either inserts this import file into the specified scssFile.scss or creates a new file containing only the imports
    /// </summary>
    /// <param name="absolutePath">Path relative to the root where paths scssPath and partialPaths can be found (from root = site root or Umbraco.WebsitePath for Umbraco pages and media _must_ start with /umbraco/)</param>
    /// <param name="scssPath">Target path for the file to insert the imports into</param>
    /// <param name="scssFilename">Filename of the file to insert the imports into</param>
    /// <param name="partialPaths">Paths that contain scss file partials to automatically import</param>
    public static async Task InjectScssPartials(string absolutePath, string scssPath, string scssFilename, IEnumerable<string> partialPaths)
    {
        try
        {
            // Notes:
            // - Scss/sass files are evaluated in sequence
            // - The partial path of a file can be used directly to import a file into another file
            // e.g. @import "content/buttons"; results in the file located and imported at ./content/_buttons.scss
            // - The double quotes can also be single quotes
            List<string> partials = new();
            List<string> oldList = new();
            // Make sure our absolute path starts with the platform path character and otherwise segment it into the correct way
            absolutePath = (Identify.GetOsPlatformName() == "Windows" ? String.Empty : Path.DirectorySeparatorChar.ToString()) + absolutePath.Trim('/').Replace("/", Path.DirectorySeparatorChar.ToString());

            // This reads from the normalised absolutePath, the same path that the write further down uses.
            string originalText = await File.ReadAllTextAsync(Path.Combine(absolutePath, scssFilename));
            // This is normalised to lowercase with exactly one leading and trailing slash, e.g.
            // "Css/Site" becomes "/css/site/". Later matches against folder paths rely on this
            // form.
            string newScssPath = "/" + scssPath.ToLower().Trim('/') + "/";
            // Our insertion markers; the insertion will be done inline between BEGIN and END
            string[] delims = { "// $HALIDE_PARTIALS:BEGIN", "// $HALIDE_PARTIALS:END" };
            

            // We can only insert when we find both markers, so...
            // Check if both markers are there and also correctly positioned
            if (originalText.Length > (delims[0].Length + delims[1].Length) && originalText.Contains(delims[0]) && originalText.Contains(delims[1]) && originalText.IndexOf(delims[0], StringComparison.Ordinal) < originalText.IndexOf(delims[1], StringComparison.Ordinal))
            {
                // Split the original text between the markers, so we separate the before, inserted, and after sections
                List<string> chunks = new(originalText.Split(delims, StringSplitOptions.None));
                // Empty pieces are kept, so the text before, between and after the markers gives
                // three chunks, any of which may be empty.
                if (chunks.Count == 3)
                {
                    // Save the partials that we injected previously as a fast way to determine if anything modified later on
                    string[] _ = chunks[1].Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    if (_.Length > 0)
                    {
                        // Splitting on both CR and LF with empty entries removed gives one entry
                        // per import line, the same shape as the partials list. SequenceEqual can
                        // then compare them line for line. A blank-looking line holding spaces
                        // would still count as an entry and force a rewrite.
                        oldList = _.ToList();
                    }
                    chunks.RemoveAt(1);
                }

                if (chunks.Count == 2)
                {
                    // Inject the imports of scss partials as 1 contiguous chunk between our two markers
                    foreach (string partialPath in partialPaths)
                    {
                        // The partial path is normalised like newScssPath. When it lies under the
                        // main file's folder, only the part after that folder is used relative to
                        // absolutePath.
                        string partPath = "/" + partialPath.ToLower().Trim('/') + "/";
                        List<string> partialFolders = await Storage.GetFolders(Path.Combine(absolutePath, (partPath.Right(newScssPath) ?? partPath).Replace("/", Path.DirectorySeparatorChar.ToString())), true);
                        foreach (string folder in partialFolders)
                        {
                            List<string> partialFiles = await Storage.GetFiles(folder, "*.scss");
                            if (partialFiles.Any())
                            {
                                // This sorts by the name without its last five characters, the
                                // length of ".scss". For example, "_btn.scss" and "_btn-x.scss"
                                // sort as "_btn" and "_btn-x", so the shorter prefix comes first.
                                // Import order matters because the partials are evaluated in
                                // sequence.
                                foreach (string file in partialFiles.OrderBy(f => f.Left(f.Length - 5)))
                                {
                                    // The folder is converted to forward slashes so it can be
                                    // matched against newScssPath, which is always
                                    // slash-delimited. Only the part after the main file's folder
                                    // goes into the import.
                                    partials.Add($"@import \"{folder.Replace(Path.DirectorySeparatorChar.ToString(), "/").Right(newScssPath)}{file}\";");
                                }
                            }
                        }
                    }
                    // Only if our partials have changed should we re-write our target
                    if (!partials.SequenceEqual(oldList))
                    {
                        // Rebuilds the file as before-text, BEGIN, one import per line, END,
                        // after-text, using CRLF endings. The text around the markers is kept byte
                        // for byte.
                        string newText = chunks[0] + delims[0] + "\r\n" + String.Join("\r\n", partials) + "\r\n" + delims[1] + chunks[1];
                        await File.WriteAllTextAsync(Path.Combine(absolutePath, scssFilename), newText);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Only the stack trace is logged here, not the message.
            if (ex.StackTrace != null)
            {
                await SysOut.WriteLineAsync($"Halide.Scss.InjectScssPartials() => {ex.StackTrace.Trim()}", true);
            }
        }
        // This completes synchronously and has no effect on the outcome.
        await Task.FromResult(string.Empty);
    }

    /// <summary>
    /// Transpiles SCSS/SASS to CSS via Dart SASS, providing source maps if required (requires Dart SASS to be installed on the machine!)
    /// </summary>
    /// <param name="scssInputPath">Location of the file containing the SCSS/SASS source</param>
    /// <param name="outputPath">Target location of the transpiled to file</param>
    /// <param name="debugMode">If true, no styling information is removed from the CSS and source maps will be enabled in the transpiled CSS</param>
    /// <param name="nixPaths">Paths to look for Dart SASS on Unix-like OSes if not on the command path to find SASS; if null hard-coded paths for MacOS will be used: /opt/homebrew/bin and /opt/homebrew/sbin</param>
    /// <param name="winPaths">Paths to look for Dart SASS on Windows if not on the command path to find SASS; if null hard-coded paths for Windows will be used: C:\ProgramData\chocolatey\bin</param>
    /// <returns>Returns the outcome of the process, including any errors that may have occurred during the process</returns>
    public static async Task<string> TranspileScss(string scssInputPath, string outputPath, bool debugMode = true, IEnumerable<string>? nixPaths = null, IEnumerable<string>? winPaths = null)
    {
        StringBuilder outputLog = new();
        try
        {
            List<string> arguments = new();
            #pragma warning disable CS8602
            outputLog.AppendLine("TranspileScss => Started");
            if (debugMode)
            {
                // Input and output are the last two positional arguments, in that order.
                arguments.AddRange(new[] { "--style=expanded", "--embed-sources", scssInputPath, outputPath });
            }
            else
            {
                // If the source maps exist and shouldn't -> delete them, the new CSS will reference these old css source maps
                if (File.Exists(Path.GetFullPath(outputPath) + ".map"))
                {
                    File.Delete(Path.GetFullPath(outputPath) + ".map");
                }

                arguments.AddRange(new[] { "--style=compressed", "--no-source-map", scssInputPath, outputPath });
            }

            try
            {
                // "sass" stays the file name only when none of the searched folders holds the
                // executable. The start then relies on the process's own lookup.
                ProcessStartInfo procInfo = new()
                {
                    FileName = "sass",
                    RedirectStandardError = true, // Besides stdout we also need stderr to verify that everything is ok on exit
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };
                foreach (string argument in arguments)
                {
                    procInfo.ArgumentList.Add(argument);
                }
                // Find the sass executable that we need, wherever it might be...
                // Even though PATH might exist, it still might be incomplete, so we patch it
                // To make sure that it contains the paths where we have most often seen
                // sass being installed
                nixPaths ??= new[] {"/opt/homebrew/bin", "/opt/homebrew/sbin"};
                winPaths ??= new[] {"C:\\ProgramData\\chocolatey\\bin"};
                if (Identify.GetOsPlatformName() != "Windows")
                {
                    string path = (Environment.GetEnvironmentVariable("PATH") ?? String.Empty);
                    foreach (string nixPath in nixPaths)
                    {
                        // A folder is added only when it is not already the whole PATH or its
                        // first or last entry. A copy in the middle is not detected, so a
                        // duplicate may be appended, which is harmless because the search stops at
                        // the first hit.
                        if (path != nixPath && !path.StartsWith(nixPath + ":") && !path.EndsWith(":" + nixPath))
                        {
                            path += ":" + nixPath;
                        }
                    }
                    // Trim the trailing : if we have one
                    path = path.TrimEnd(':');
                    // Now loop through the individual paths and see if we can find where sass is
                    foreach (string part in path.Split(":"))
                    {
                        // Entries are searched in PATH order, so an existing PATH entry wins over
                        // the appended defaults.
                        string potential = Path.GetFullPath(part).TrimEnd('/') + @"/sass";
                        if (File.Exists(potential))
                        {
                            outputLog.AppendLine("TranspileScss => Using " + potential);
                            procInfo.FileName = potential;
                            break;
                        }
                    }
                }
                else
                {
                    // Environment variable names are case-insensitive on Windows, so "path" finds
                    // PATH.
                    string path = (Environment.GetEnvironmentVariable("path") ?? String.Empty);
                    foreach (string winPath in winPaths)
                    {
                        // A folder is added only when it is not already the whole PATH or its
                        // first or last entry. A copy in the middle is not detected, so a
                        // duplicate may be appended, which is harmless because the search stops at
                        // the first hit.
                        if (path != winPath && !path.StartsWith(winPath + ";") && !path.EndsWith(";" + winPath))
                        {
                            path += ";" + winPath;
                        }
                    }

                    path = path.TrimEnd(';');
                    foreach (string part in path.Split(";"))
                    {
                        // Path.GetFullPath resolves relative PATH entries against the current
                        // directory.
                        string potential = Path.GetFullPath(part).TrimEnd('\\') + @"\sass.exe";
                        if (File.Exists(potential))
                        {
                            outputLog.AppendLine("TranspileScss => Using " + potential);
                            procInfo.FileName = potential;
                            break;
                        }
                    }
                }
                // Now process SASS converting from Scss to Css, provide the required output, and include all errors provided from SASS (simply included in full)
                Process gulp = new();
                gulp.StartInfo = procInfo;
                // Handlers are attached before Start, and the Begin…ReadLine calls come after it.
                // Draining both pipes asynchronously keeps the child process from blocking on a
                // full buffer.
                gulp.OutputDataReceived += new DataReceivedEventHandler((_, e) =>
                                                                        {
                                                                            // Blank and whitespace-only lines are left out of
                                                                            // the log. A null Data marks the end of the stream.
                                                                            if (e.Data != null && e.Data.Trim().HasValue())
                                                                            {
                                                                                outputLog.AppendLine(e.Data);
                                                                            }
                                                                        });

                gulp.ErrorDataReceived += new DataReceivedEventHandler((_, e) =>
                                                                       {
                                                                           if (e.Data != null && e.Data.Trim().HasValue())
                                                                           {
                                                                               outputLog.AppendLine(e.Data);
                                                                           }
                                                                       });
                gulp.Start();
                gulp.BeginOutputReadLine();
                gulp.BeginErrorReadLine();
                // The exit code is not recorded, so the returned log is the only record of success
                // or failure.
                await gulp.WaitForExitAsync();
            }
            catch (Exception ex)
            {
                // This catches failures starting or running sass, such as no executable being
                // found, and records them in the log instead of throwing.
                outputLog.AppendLine("TranspileScss => ERROR: " + ex.Message.Trim());
                outputLog.AppendLine(string.Empty);
                outputLog.AppendLine(ex.StackTrace?.Trim());
                outputLog.AppendLine(string.Empty);
            }
            #pragma warning restore CS8602
        }
        catch (AggregateException gex)
        {
            // Only AggregateException is caught out here. Any other exception, e.g. from deleting
            // the map file, leaves the method without the DONE line.
            foreach (Exception @in in gex.InnerExceptions)
            {
                outputLog.AppendLine("TranspileScss => ERROR: " + @in.Message.Trim());
                outputLog.AppendLine(string.Empty);
                outputLog.AppendLine(@in.StackTrace?.Trim());
                outputLog.AppendLine(string.Empty);
            }
        }

        outputLog.AppendLine("TranspileScss => DONE");
        return await Task.FromResult(outputLog.ToString());
    }

    /// <summary>
    /// Creates an import file of all scss/sass partials and either inserts this import file into the specified scssFile.scss or creates a new file containing only the imports
    /// </summary>
    /// <param name="scssPath">Target path for the file to insert the imports into</param>
    /// <param name="scssFilename">Filename of the file to insert the imports into</param>
    /// <param name="partialPaths">One more more paths that contain scss file partials to automatically import</param>
    /// <param name="context">HttpContext for resulting URLs to be relative to the current (aka requested) URL</param>
    /// <param name="useContentPath"><para>If set to true, paths are considered to be from the content path rather than the webroot (than in this case there is no scss path, it's the raw source)</para>
    /// <para>This is important for Umbraco media URLs and Umbraco Core URLs, which live under /umbraco/ and point to a non-web location, which must be mapped using the content root instead of the web root</para>
    /// <para>For Umbraco URLs that start with /umbraco/ (but not /umbraco/something-else/) this value is always forced to true and cannot be modified (call InjectScssPartials(absolutePath, scssPath, scssFilename, partialPaths) instead for more control)</para></param>
    public static async Task InjectScssPartials(string scssPath, string scssFilename, IEnumerable<string> partialPaths, HttpContext context, bool useContentPath = false)
    {
        try
        {
            // Notes:
            // - Scss/sass files are evaluated in sequence
            // - The partial path of a file can be used directly to import a file into another file
            // e.g. @import "content/buttons"; results in the file located and imported at ./content/_buttons.scss
            // - The double quotes can also be single quotes
            List<string> partials = new();
            List<string> oldList = new();
            // This is normalised to lowercase with exactly one leading and trailing slash, e.g.
            // "Css/Site" becomes "/css/site/". Later matches against folder paths rely on this
            // form.
            string newScssPath = "/" + scssPath.ToLower().Trim('/') + "/";
            // A null mapping becomes an empty path, which makes the read throw. The catch below
            // then logs it, and no file is written.
            string originalText = await File.ReadAllTextAsync(Storage.MapPath(newScssPath + scssFilename, context, useContentPath) ?? String.Empty);
            // Our insertion markers; the insertion will be done inline between BEGIN and END
            string[] delims = { "// $HALIDE_PARTIALS:BEGIN", "// $HALIDE_PARTIALS:END" };

            // We can only insert when we find both markers, so...
            // Check if both markers are there and also correctly positioned
            if (originalText.Length > (delims[0].Length + delims[1].Length) && originalText.Contains(delims[0]) && originalText.Contains(delims[1]) && originalText.IndexOf(delims[0], StringComparison.Ordinal) < originalText.IndexOf(delims[1], StringComparison.Ordinal))
            {
                // Split the original text between the markers, so we separate the before, inserted, and after sections
                List<string> chunks = new(originalText.Split(delims, StringSplitOptions.None));
                // Empty pieces are kept, so the text before, between and after the markers gives
                // three chunks, any of which may be empty.
                if (chunks.Count == 3)
                {
                    // Save the partials that we injected previously as a fast way to determine if anything modified later on
                    string[] _ = chunks[1].Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    if (_.Length > 0)
                    {
                        // Splitting on both CR and LF with empty entries removed gives one entry
                        // per import line, the same shape as the partials list. SequenceEqual can
                        // then compare them line for line. A blank-looking line holding spaces
                        // would still count as an entry and force a rewrite.
                        oldList = _.ToList();
                    }
                    chunks.RemoveAt(1);
                }

                if (chunks.Count == 2)
                {
                    // Inject the imports of scss partials as 1 contiguous chunk between our two markers
                    foreach (string partialPath in partialPaths)
                    {
                        string path = "/" + partialPath.ToLower().Trim('/') + "/";
                        // Removing the main file's folder turns e.g. partial "/css/parts/" with
                        // scss path "/css/" into "parts/". Prefixing newScssPath below then gives
                        // "/css/parts/" again.
                        path = path.Replace(newScssPath, String.Empty);
                        List<string> scssFolders = Storage.GetWebFolders(newScssPath + path, context, true);
                        foreach (string folder in scssFolders)
                        {
                            List<string> scssFiles = Storage.GetWebFiles(folder, "*.scss", context);
                            if (scssFiles.Any())
                            {
                                // This sorts by the name without its last five characters, the
                                // length of ".scss". For example, "_btn.scss" and "_btn-x.scss"
                                // sort as "_btn" and "_btn-x", so the shorter prefix comes first.
                                // Import order matters because the partials are evaluated in
                                // sequence.
                                foreach (string file in scssFiles.OrderBy(f => f.Left(f.Length - 5)))
                                {
                                    partials.Add($"@import \"{folder.Right(newScssPath)}{file}\";");
                                }
                            }
                        }
                    }
                    // Only if our partials have changed should we re-write our target
                    if (!partials.SequenceEqual(oldList))
                    {
                        // Rebuilds the file as before-text, BEGIN, one import per line, END,
                        // after-text, using CRLF endings. The text around the markers is kept byte
                        // for byte.
                        string newText = chunks[0] + delims[0] + "\r\n" + String.Join("\r\n", partials) + "\r\n" + delims[1] + chunks[1];
                        Storage.WriteWebFile(newScssPath + scssFilename, newText, context);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Only the message is logged here, not the stack trace.
            await SysOut.WriteLineAsync($"Halide.Scss.InjectScssPartials() => {ex.Message}", true);
        }
        // This completes synchronously and has no effect on the outcome.
        await Task.FromResult(string.Empty);
    }

    /// <summary>
    /// Creates an import file of a scss/sass partial and either inserts this import file into the specified scssFile.scss or creates a new file containing only the imports
    /// </summary>
    /// <param name="scssPath">Target path for the file to insert the imports into</param>
    /// <param name="scssFilename">Filename of the file to insert the imports into</param>
    /// <param name="partialPath">Path that contains scss file partial to automatically import</param>
    /// <param name="context">HttpContext for resulting URLs to be relative to the current (aka requested) URL</param>
    /// <param name="useContentPath"><para>If set to true, paths are considered to be from the content path rather than the webroot (than in this case there is no scss path, it's the raw source)</para>
    /// <para>This is important for Umbraco media URLs and Umbraco Core URLs, which live under /umbraco/ and point to a non-web location, which must be mapped using the content root instead of the web root</para>
    /// <para>For Umbraco URLs that start with /umbraco/ (but not /umbraco/something-else/) this value is always forced to true and cannot be modified (call InjectScssPartials(absolutePath, scssPath, scssFilename, partialPaths) instead for more control)</para></param>
    public static async Task InjectScssPartials(string scssPath, string scssFilename, string partialPath, HttpContext context, bool useContentPath = false)
    {
        // Wraps the single path in an array so both overloads share one implementation.
        await InjectScssPartials(scssPath, scssFilename, new[] { partialPath }, context, useContentPath);
    }
}
