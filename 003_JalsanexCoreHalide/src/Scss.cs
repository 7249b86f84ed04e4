/*
 * Keeps a marked block of @import lines in an SCSS file in step with the .scss files found under
 * given partial folders, and runs the sass command-line compiler. Two InjectScssPartials variants
 * differ only in how paths are resolved and files written: one uses a plain file-system path, the
 * other maps through the web host environment. Both leave the file untouched unless the generated
 * import list differs from the one already there. TranspileScss works on its own, locating a sass
 * executable on PATH plus extra folders and returning a text log of the run instead of throwing.
 */
using System.Diagnostics;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Serilog;
using Jalsanex.Extensions;

namespace Jalsanex.Core.Halide;

public static class Scss
{
    /// <summary>
    /// The file must contain "// $HALIDE_PARTIALS:BEGIN" before "// $HALIDE_PARTIALS:END", each
    /// exactly once. Otherwise nothing is written. Errors are logged and swallowed.
    /// </summary>
    public static async Task InjectScssPartials(string absolutePath, string scssPath, string scssFilename, IEnumerable<string> partialPaths)
    {
        try
        {
            var partials = new List<string>();
            var oldList = new List<string>();

            // Normalize absolute path
            absolutePath = (Identify.GetOsPlatformName() == "Windows" ? string.Empty : Path.DirectorySeparatorChar.ToString()) + absolutePath.Trim('/').Replace("/", Path.DirectorySeparatorChar.ToString());

            // Read the requested SCSS file
            string scss = await File.ReadAllTextAsync(Path.Combine(absolutePath, scssFilename));
            // After normalization, "/var/www/site/" is "/var/www/site" on a non-Windows host and
            // "C:/site/" is "C:\site" on Windows. scssPath "Css/" becomes "/css/". Paths are
            // lowercased before use.
            string newScssPath = "/" + scssPath.ToLower().Trim('/') + "/";

            string[] delims =
            {
                "// $HALIDE_PARTIALS:BEGIN",
                "// $HALIDE_PARTIALS:END"
            };

            // A file no longer than the two markers combined cannot hold both, so it is skipped.
            if (scss.Length > delims[0].Length + delims[1].Length)
            {
                if (scss.Contains(delims[0]) && scss.Contains(delims[1]))
                {
                    // Ordinal positions make sure BEGIN comes before END. A reversed pair would
                    // otherwise be split and rewritten in the wrong order.
                    if (scss.IndexOf(delims[0], StringComparison.Ordinal) < scss.IndexOf(delims[1], StringComparison.Ordinal))
                    {
                        // Split gives three chunks: the text before, between and after the
                        // markers, any of which may be empty. If nothing sits between them the
                        // old list stays empty.
                        var chunks = new List<string>(scss.Split(delims, StringSplitOptions.None));
                        if (chunks.Count == 3)
                        {
                            // Each non-empty line between the markers becomes an entry of the old
                            // list, including any whitespace it carries. It is compared later with
                            // the newly built imports.
                            var list = chunks[1].Split(new [] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
                            if (list.Length > 0) oldList = list.ToList();
                            chunks.RemoveAt(1);
                        }

                        // If a marker appears more than once, the chunk count differs and no
                        // partials are added.
                        if (chunks.Count == 2)
                        {
                            foreach (var partialPath in partialPaths)
                            {
                                string newPartialPath = "/" + partialPath.ToLower().Trim('/') + "/";
                                // When Strings.Right returns null for the partial path, the whole
                                // partial path is used. The result is joined under absolutePath
                                // with platform separators.
                                string folderPath = Path.Combine(absolutePath, (Strings.Right(newPartialPath, newScssPath) ?? newPartialPath).Replace("/", Path.DirectorySeparatorChar.ToString()));

                                var folders = await Storage.GetFolders(folderPath);
                                foreach (var folder in folders)
                                {
                                    var files = await Storage.GetFiles(folder, "*.scss");
                                    if (!files.Any()) continue;
                                    
                                    // Files are sorted by their name with the ".scss" extension
                                    // removed, so the import order depends only on the stem.
                                    foreach (var file in files.OrderBy(f => Strings.Left(f, f.Length - ".scss".Length)))
                                    {
                                        // The import path is the folder, switched to forward
                                        // slashes and passed through Strings.Right with the SCSS
                                        // folder, followed by the file name.
                                        partials.Add($"@import \"{(Strings.Right(folder.Replace(Path.DirectorySeparatorChar.ToString(), "/"), newScssPath)) + file}\";");
                                    }
                                }
                            }
                        }

                        // An exact sequence match leaves the file alone. Blank lines inside the
                        // old block are ignored, but any other difference in spacing or order
                        // triggers a rewrite.
                        if (!partials.SequenceEqual(oldList))
                        {
                            // The block is rebuilt with CRLF line endings. An empty import list
                            // gives BEGIN, two CRLFs, END, and a later run with no partials reads
                            // that back as empty and does not rewrite it.
                            string finalFile = chunks[0] + delims[0] + "\r\n" + string.Join("\r\n", partials) + "\r\n" + delims[1] + chunks[1];
                            await File.WriteAllTextAsync(Path.Combine(absolutePath, scssFilename), finalFile);
                        }
                    }
                }
            }
        }
        catch (Exception error)
        {
            // Only the stack trace is logged, not the exception message.
            if (error.StackTrace is not null) Log.Error("Halide.Scss.InjectScssPartials() => " + error.StackTrace.Trim());
        }

        await Task.FromResult(false);
    }

    /// <summary>
    /// In debug mode sass writes expanded CSS with sources embedded in its map. Otherwise it writes
    /// compressed CSS with no map. Output and errors from sass, plus any caught exception, are
    /// collected into the returned log.
    /// </summary>
    public static async Task<string> TranspileScss(string scssInputPath, string outputPath, bool debugMode = true, IEnumerable<string>? nixPaths = null, IEnumerable<string>? winPaths = null)
    {
        StringBuilder sb = new StringBuilder();
        try
        {
            var arguments = new List<string>();
            sb.AppendLine("TranspileScss => Started");
            if (debugMode)
            {
                arguments.AddRange(new [] { "--style=expanded", "--embed-sources", scssInputPath, outputPath });
            }
            else
            {
                // A compressed build writes no source map, so a .map left by an earlier debug
                // build is deleted first.
                if (File.Exists(Path.GetFullPath(outputPath) + ".map"))
                {
                    File.Delete(Path.GetFullPath(outputPath) + ".map");
                }

                arguments.AddRange(new [] { "--style=compressed", "--no-source-map", scssInputPath, outputPath });
            }

            try
            {
                var procStartInfo = new ProcessStartInfo
                {
                    FileName = "sass",
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                foreach (var argument in arguments) procStartInfo.ArgumentList.Add(argument);

                // These folders are added to the search only when the caller passes none.
                nixPaths ??= new [] { "/opt/homebrew/bin", "/opt/homebrew/sbin" };
                winPaths ??= new [] { "C:\\ProgramData\\chocolatey\\bin" };
                if (Identify.GetOsPlatformName() != "Windows")
                {
                    var envPath = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
                    foreach (var path in nixPaths)
                    {
                        // An extra folder is skipped only when it is the whole PATH or its first
                        // or last entry. For example, with PATH "/usr/bin:/opt/homebrew/bin", only
                        // "/opt/homebrew/sbin" is appended.
                        if (envPath != path && !envPath.StartsWith(path + ":") && !envPath.EndsWith(":" + path)) envPath = envPath + ":" + path;
                    }

                    envPath = envPath.TrimEnd(':');

                    // Folders are searched in PATH order with the extras last, and the first one
                    // holding a sass file wins. The extended PATH is used only for this search and
                    // is never set on the process.
                    foreach (var path in envPath.Split(":"))
                    {
                        var filename = Path.GetFullPath(path).TrimEnd('/') + "/sass";
                        if (!File.Exists(filename)) continue;
                        
                        sb.AppendLine("TranspileScss => Using " + filename);
                        procStartInfo.FileName = filename;
                        break;
                    }
                }
                else
                {
                    // Windows environment variable names are case-insensitive, so "path" reads
                    // PATH.
                    var envPath = Environment.GetEnvironmentVariable("path") ?? string.Empty;
                    foreach (var path in winPaths)
                    {
                        if (envPath != path && !envPath.StartsWith(path + ";") && !envPath.EndsWith(";" + path)) envPath = envPath + ";" + path;
                    }

                    envPath = envPath.TrimEnd(';');

                    foreach (var path in envPath.Split(";"))
                    {
                        // If no folder holds sass.exe, FileName stays "sass" and the process start
                        // falls back to the system's own lookup.
                        var filename = Path.GetFullPath(path).TrimEnd('\\') + "\\sass.exe";
                        if (!File.Exists(filename)) continue;
                        
                        sb.AppendLine("TranspileScss => Using " + filename);
                        procStartInfo.FileName = filename;
                        break;
                    }
                }

                using var proc = new Process();
                proc.StartInfo = procStartInfo;
                // Output and error lines are appended as they arrive, skipping blank ones. The
                // sass exit code is not read, so success or failure shows only in these lines.
                proc.OutputDataReceived += (_, e) =>
                {
                    if (e.Data is not null && e.Data.Trim().HasValue()) sb.AppendLine(e.Data);
                };
                proc.ErrorDataReceived += (_, e) =>
                {
                    if (e.Data is not null && e.Data.Trim().HasValue()) sb.AppendLine(e.Data);
                };
                // If the executable cannot be started, Start throws. The handler below records the
                // message and stack trace in the log rather than rethrowing.
                proc.Start();
                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();
                await proc.WaitForExitAsync();
            }
            catch (Exception error)
            {
                sb.AppendLine("TranspileScss => ERROR: " + error.Message.Trim());
                sb.AppendLine(string.Empty);
                sb.AppendLine(error.StackTrace?.Trim());
                sb.AppendLine(string.Empty);
            }
        }
        catch (AggregateException error)
        {
            // The outer handler catches only AggregateException and logs each inner exception in
            // the same format as the inner handler.
            foreach (var ex in error.InnerExceptions)
            {
                sb.AppendLine("TranspileScss => ERROR: " + ex.Message.Trim());
                sb.AppendLine(string.Empty);
                sb.AppendLine(ex.StackTrace?.Trim());
                sb.AppendLine(string.Empty);
            }
        }

        sb.AppendLine("TranspileScss => DONE");
        
        // The log always starts with "Started" and ends with "DONE" when no exception escapes.
        return await Task.FromResult(sb.ToString());
    }
    
    /// <summary>
    /// This is the web-host form of InjectScssPartials. Paths are treated as web paths and resolved
    /// through Storage with the host environment; useContentPath picks the root for reading the
    /// file. Messages go to the log and errors are swallowed.
    /// </summary>
    public static async Task InjectScssPartials(string scssPath, string scssFilename, IEnumerable<string> partialPaths, IWebHostEnvironment webHostEnvironment, bool useContentPath = false)
    {
        try
        {
            var partials = new List<string>();
            var oldList = new List<string>();

            // Read the requested SCSS file
            string newScssPath = "/" + scssPath.ToLower().Trim('/') + "/";
            // An unmapped path becomes an empty string, so the read throws and the handler below
            // logs it.
            string scss = await File.ReadAllTextAsync(Storage.MapPath(newScssPath + scssFilename, webHostEnvironment, useContentPath) ?? string.Empty);

            string[] delims =
            {
                "// $HALIDE_PARTIALS:BEGIN",
                "// $HALIDE_PARTIALS:END"
            };

            if (scss.Length > delims[0].Length + delims[1].Length)
            {
                if (scss.Contains(delims[0]) && scss.Contains(delims[1]))
                {
                    if (scss.IndexOf(delims[0], StringComparison.Ordinal) < scss.IndexOf(delims[1], StringComparison.Ordinal))
                    {
                        var chunks = new List<string>(scss.Split(delims, StringSplitOptions.None));
                        if (chunks.Count == 3)
                        {
                            var list = chunks[1].Split(new [] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
                            if (list.Length > 0) oldList = list.ToList();
                            chunks.RemoveAt(1);
                        }

                        if (chunks.Count == 2)
                        {
                            foreach (var partialPath in partialPaths)
                            {
                                string newPartialPath = "/" + partialPath.ToLower().Trim('/') + "/";
                                // Example: scssPath "css" and partialPath "css/partials" give
                                // "/css/" and "/css/partials/", which this reduces to "partials/".
                                // The folder searched is then "/css/partials/".
                                newPartialPath = newPartialPath.Replace(newScssPath, string.Empty);

                                var folders = Storage.GetWebFolders(newScssPath + newPartialPath, webHostEnvironment, true, false);
                                foreach (var folder in folders)
                                {
                                    var files = Storage.GetWebFiles(folder, "*.scss", webHostEnvironment, false);
                                    if (!files.Any()) continue;
                                    
                                    foreach (var file in files.OrderBy(f => Strings.Left(f, f.Length - ".scss".Length)))
                                    {
                                        // Each import is the folder passed through Strings.Right
                                        // with the SCSS folder, then the file name.
                                        partials.Add($"@import \"{Strings.Right(folder, newScssPath) + file}\";");
                                    }
                                }
                            }
                        }

                        if (!partials.SequenceEqual(oldList))
                        {
                            string finalFile = chunks[0] + delims[0] + "\r\n" + string.Join("\r\n", partials) + "\r\n" + delims[1] + chunks[1];
                            // The rewritten text is written back through Storage to the same web
                            // path it was read from.
                            Storage.WriteWebFile(newScssPath + scssFilename, finalFile, webHostEnvironment);
                        }
                    }
                }
            }
        }
        catch (Exception error)
        {
            // Only the exception message is logged here, unlike the absolute-path variant, which
            // logs the stack trace.
            Log.Error("Halide.Scss.InjectScssPartials() => " + error.Message);
        }

        await Task.FromResult(false);
    }

    /// <summary>
    /// Convenience overload that wraps a single partial folder in a one-item list.
    /// </summary>
    public static async Task InjectScssPartials(string scssPath, string scssFilename, string partialPath, IWebHostEnvironment webHostEnvironment, bool useContentPath = false)
    {
        await InjectScssPartials(scssPath, scssFilename, new [] { partialPath }, webHostEnvironment, useContentPath);
    }
}
