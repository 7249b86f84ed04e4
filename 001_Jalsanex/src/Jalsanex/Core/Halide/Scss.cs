using System.Diagnostics;
using System.Text;
using Microsoft.AspNetCore.Hosting;

namespace Jalsanex.Core.Halide;

/// <summary>
/// SCSS transpile helper functions.
/// </summary>
public static class Scss
{
    /// <summary>
    /// Injects partial scss file text into a _all.scss file at the specified location.
    /// The new injected section will be surrounded by these two exact delimiters: "// $HALIDE_PARTIALS:BEGIN" and "// $HALIDE_PARTIALS:END"
    /// </summary>
    /// <param name="absolutePath">An absolute path to the base folder in the docker container.</param>
    /// <param name="scssPath">The scss file path relative to the physical folder containing package.json.</param>
    /// <param name="scssFilename">The name of the scss file to inject the partials into.</param>
    /// <param name="partialPaths">A collection of relative paths to the scss partial files to be injected.</param>
    public static async Task InjectScssPartials(
        string absolutePath,
        string scssPath,
        string scssFilename,
        IEnumerable<string> partialPaths)
    {
        try
        {
            var partials = new List<string>();
            var oldList = new List<string>();

            // On non-Windows a leading separator is added back after trimming, so the path stays
            // absolute. On Windows none is added, so a drive-letter path keeps its form.
            absolutePath = (Identify.GetOsPlatformName() == "Windows" ? string.Empty : Path.DirectorySeparatorChar.ToString()) +
                           absolutePath.Trim('/')
                               .Replace("/", Path.DirectorySeparatorChar.ToString());

            // The file is read from the rebuilt absolutePath, the same path that the write uses.
            var scssFileText = await File.ReadAllTextAsync(Path.Combine(absolutePath, scssFilename));

            // Example: "Styles/" becomes "/styles/". The lower-casing also applies to partial
            // paths, which matters on case-sensitive file systems.
            var newScssPath = "/" + scssPath.ToLower().Trim('/') + "/";
            var delims = new[] { "// $HALIDE_PARTIALS:BEGIN", "// $HALIDE_PARTIALS:END" };

            // ReSharper disable once InvertIf
            if (scssFileText.Length > delims[0].Length + delims[1].Length
                && scssFileText.Contains(delims[0])
                && scssFileText.Contains(delims[1])
                && scssFileText.IndexOf(delims[0], StringComparison.Ordinal) <
                scssFileText.IndexOf(delims[1], StringComparison.Ordinal))
            {
                // Empty entries are kept, so a file that starts with BEGIN or ends with END still
                // gives three chunks, with an empty first or last chunk.
                var chunks = scssFileText.Split(delims, StringSplitOptions.None).ToList();

                if (chunks.Count == 3)
                {
                    var importText = chunks[1]
                        .Split(new[] { '\r', '\n' },
                            StringSplitOptions.RemoveEmptyEntries);
                    if (importText.Length > 0)
                    {
                        oldList = importText.ToList();
                    }

                    // After removal, chunks[0] is the text before BEGIN and chunks[1] the text
                    // after END, which the rewrite puts back around the new list.
                    chunks.RemoveAt(1);
                }

                if (chunks.Count == 2)
                {
                    foreach (var partialPath in partialPaths)
                    {
                        var tailScssPath = $"/{partialPath.ToLower().Trim('/')}/";
                        var compareScssPath = (Strings.Right(tailScssPath, newScssPath) ?? tailScssPath).Replace("/",
                            Path.DirectorySeparatorChar.ToString());
                        var fullScssPath = Path.Combine(absolutePath, compareScssPath);
                        var scssFolders = await Storage.GetFolders(fullScssPath);

                        foreach (var folder in scssFolders)
                        {
                            var scssFiles = await Storage.GetFiles(folder, "*.scss");
                            // ReSharper disable once InvertIf

                            if (scssFiles.Any())
                            {
                                // Files are sorted by name without the ".scss" (5 characters) so
                                // the import order is stable, and comparing with oldList does not
                                // trigger writes just because of ordering.
                                foreach (var scssFile in scssFiles.OrderBy(f => Strings.Left(f, f.Length - 5)))
                                {
                                    // Strings.Right is given the marker "/styles/" so the import
                                    // path is relative to the stylesheet folder; separators are
                                    // turned into "/" for Sass.
                                    partials.Add("@import \"" +
                                                 Strings.Right(folder.Replace(Path.DirectorySeparatorChar.ToString(), "/"), newScssPath) +
                                                 scssFile +
                                                 "\";");
                                }
                            }
                        }
                    }
                }

                // oldList holds the lines between the delimiters, split on CR/LF, so an unchanged
                // list of imports leads to no write.
                if (!partials.SequenceEqual(oldList)) //don't spam file writes if nothing has changed
                {
                    // CRLF is always written here; reading back splits on both characters, so LF
                    // files still compare equal afterwards.
                    var scssFileNewText = chunks[0] + delims[0] + "\r\n" + string.Join("\r\n", partials) + "\r\n" +
                                          delims[1] + chunks[1];

                    await File.WriteAllTextAsync(Path.Combine(absolutePath, scssFilename), scssFileNewText);
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged; callers get a completed task in every case.
            if (ex.StackTrace != null)
            {
                Serilog.Log.Error("Halide.Scss.InjectScssPartials() => " + ex.StackTrace.Trim());
            }
        }

        await Task.FromResult((object)null);
    }

    /// <summary>
    /// Transpiles the scss files into css.
    /// </summary>
    /// <param name="scssInputPath">The absolute input scss file.</param>
    /// <param name="outputPath">The absolute output css file.</param>
    /// <param name="debugMode">A flag indicating whether to produce a file with comments or minify the output.</param>
    /// <param name="nixPaths">A list of paths to join with the system PATH for legacy Apple Silicon.</param>
    /// <param name="winPaths">A list of paths to join with the system PATH for Windows 10 and 11.</param>
    public static async Task<string> TranspileScss(
        string scssInputPath,
        string outputPath,
        bool debugMode = true,
        IEnumerable<string> nixPaths = null,
        IEnumerable<string> winPaths = null)
    {
        var sb = new StringBuilder();

        try
        {
            var arguments = new List<string>();

            sb.AppendLine("TranspileScss => Started");

            if (debugMode)
            {
                arguments.AddRange(new[]
                {
                    "--style=expanded",
                    "--embed-sources",
                    scssInputPath,
                    outputPath
                });
            }
            else
            {
                // A map from an earlier debug build is removed because compressed output is built
                // with --no-source-map and would leave the old map stale.
                if (File.Exists(Path.GetFullPath(outputPath) + ".map"))
                {
                    File.Delete(Path.GetFullPath(outputPath) + ".map");
                }

                arguments.AddRange(new[]
                {
                    "--style=compressed",
                    "--no-source-map",
                    scssInputPath,
                    outputPath
                });
            }

            try
            {
                // "sass" is the fallback when no executable is found on the searched PATH entries.
                // Output is redirected so it can be collected into the returned log.
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = "sass",
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                foreach (var argument in arguments)
                {
                    processStartInfo.ArgumentList.Add(argument);
                }

                nixPaths ??= new[]
                {
                    "/opt/homebrew/bin",
                    "/opt/homebrew/sbin"
                };

                winPaths ??= new[]
                {
                    @"C:\ProgramData\chocolatey\bin"
                };

                if (Identify.GetOsPlatformName() != "Windows")
                {
                    var path = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;

                    foreach (var nixPath in nixPaths)
                    {
                        // A default is appended only if it is not already the whole PATH, its
                        // first entry or its last entry. A match in the middle gets appended
                        // again, which only adds a duplicate lookup.
                        if (path != nixPath && !path.StartsWith(nixPath + ":") && !path.EndsWith(":" + nixPath))
                        {
                            path = path + ":" + nixPath;
                        }
                    }

                    path = path.TrimEnd(':');

                    foreach (var item in path.Split(":"))
                    {
                        // The first PATH entry holding the executable wins, so system entries take
                        // priority over the appended defaults.
                        var cliPath = Path.GetFullPath(item).TrimEnd('/') + "/sass";

                        if (File.Exists(cliPath))
                        {
                            sb.AppendLine("TranspileScss => Using " + cliPath);
                            processStartInfo.FileName = cliPath;
                            break;
                        }
                    }
                }
                else
                {
                    // Windows environment variable names are case-insensitive, so "path" finds
                    // PATH.
                    var path = Environment.GetEnvironmentVariable("path") ?? string.Empty;

                    foreach (var winPath in winPaths)
                    {
                        if (path != winPath && !path.StartsWith(winPath + ";") && !path.EndsWith(";" + winPath))
                        {
                            path = path + ";" + winPath;
                        }
                    }

                    path = path.TrimEnd(';');

                    foreach (var item in path.Split(";"))
                    {
                        var cliPath = Path.GetFullPath(item).TrimEnd('\\') + "\\sass.exe";

                        if (File.Exists(cliPath))
                        {
                            sb.AppendLine("TranspileScss => Using " + cliPath);
                            processStartInfo.FileName = cliPath;
                            break;
                        }
                    }
                }

                var process = new Process();

                process.StartInfo = processStartInfo;
                process.OutputDataReceived += (_, e) =>
                {
                    // ReSharper disable once InvertIf

                    if (e.Data != null && Strings.HasValue(e.Data.Trim()))
                    {
                        sb.AppendLine(e.Data);
                    }
                };
                process.ErrorDataReceived += (_, e) =>
                {
                    // ReSharper disable once InvertIf

                    if (e.Data != null && Strings.HasValue(e.Data.Trim()))
                    {
                        sb.AppendLine(e.Data);
                    }
                };

                process.Start();

                // Reading starts right after Start so that full stdout or stderr buffers cannot
                // block the compiler before it exits.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // The exit code is not checked; compiler errors show up only as stderr lines in
                // the returned log.
                await process.WaitForExitAsync();
            }
            catch (Exception e)
            {
                sb.AppendLine("TranspileScss => ERROR: " + e.Message.Trim());
                sb.AppendLine(string.Empty);
                sb.AppendLine(e.StackTrace?.Trim());
                sb.AppendLine(string.Empty);
            }
        }
        catch (AggregateException ae)
        {
            foreach (var e in ae.InnerExceptions)
            {
                sb.AppendLine("TranspileScss => ERROR: " + e.Message.Trim());
                sb.AppendLine(string.Empty);
                sb.AppendLine(e.StackTrace?.Trim());
                sb.AppendLine(string.Empty);
            }
        }

        sb.AppendLine("TranspileScss => DONE");

        return await Task.FromResult(sb.ToString());
    }

    /// <summary>
    /// Injects partial scss file text into a _all.scss file at the specified location.
    /// The new injected section will be surrounded by these two exact delimiters: "// $HALIDE_PARTIALS:BEGIN" and "// $HALIDE_PARTIALS:END"
    /// </summary>
    /// <param name="scssPath">The scss file path relative to the physical folder containing package.json.</param>
    /// <param name="scssFilename">The name of the scss file to inject the partials into.</param>
    /// <param name="partialPaths">A collection of relative paths to the scss partial files to be injected.</param>
    /// <param name="webHostEnvironment">The hosting environment.</param>
    /// <param name="useContentPath">
    /// A flag indicating whether to use the ContentRoot path (default) or WebRoot
    /// unless Region/Country folders are specified, in which case WebRoot will always be used.
    /// </param>
    public static async Task InjectScssPartials(
        string scssPath,
        string scssFilename,
        IEnumerable<string> partialPaths,
        IWebHostEnvironment webHostEnvironment,
        bool useContentPath = false)
    {
        try
        {
            var partials = new List<string>();
            var oldList = new List<string>();

            var newScssPath = "/" + scssPath.ToLower().Trim('/') + "/";

            // When MapPath returns null the read uses an empty path and throws, which the catch
            // logs.
            var scssFileText = await File.ReadAllTextAsync(Storage.MapPath(newScssPath + scssFilename, webHostEnvironment, useContentPath) ?? string.Empty);

            var delims = new[] { "// $HALIDE_PARTIALS:BEGIN", "// $HALIDE_PARTIALS:END" };

            // ReSharper disable once InvertIf
            if (scssFileText.Length > delims[0].Length + delims[1].Length
                && scssFileText.Contains(delims[0])
                && scssFileText.Contains(delims[1])
                && scssFileText.IndexOf(delims[0], StringComparison.Ordinal) <
                scssFileText.IndexOf(delims[1], StringComparison.Ordinal))
            {
                var chunks = scssFileText.Split(delims, StringSplitOptions.None).ToList();

                if (chunks.Count == 3)
                {
                    var importText = chunks[1]
                        .Split(new[] { '\r', '\n' },
                            StringSplitOptions.RemoveEmptyEntries);
                    if (importText.Length > 0)
                    {
                        oldList = importText.ToList();
                    }

                    chunks.RemoveAt(1);
                }

                if (chunks.Count == 2)
                {
                    foreach (var partialPath in partialPaths)
                    {
                        var tailScssPath = $"/{partialPath.ToLower().Trim('/')}/";

                        // Removing the stylesheet folder prefix keeps it from appearing twice when
                        // the two paths are joined below.
                        tailScssPath = tailScssPath.Replace(newScssPath, string.Empty);
                        var scssFolders = Storage.GetWebFolders(newScssPath + tailScssPath, webHostEnvironment);

                        foreach (var folder in scssFolders)
                        {
                            var scssFiles = Storage.GetWebFiles(folder, "*.scss", webHostEnvironment);
                            // ReSharper disable once InvertIf

                            if (scssFiles.Any())
                            {
                                // This uses the same name ordering as the absolute-path version so
                                // both produce the same import list.
                                foreach (var scssFile in scssFiles.OrderBy(f => Strings.Left(f, f.Length - 5)))
                                {
                                    partials.Add("@import \"" +
                                                 Strings.Right(folder, newScssPath) +
                                                 scssFile +
                                                 "\";");
                                }
                            }
                        }
                    }
                }

                if (!partials.SequenceEqual(oldList)) //don't spam file writes if nothing has changed
                {
                    var scssFileNewText = chunks[0] + delims[0] + "\r\n" + string.Join("\r\n", partials) + "\r\n" +
                                          delims[1] + chunks[1];

                    Storage.WriteWebFile(newScssPath + scssFilename, scssFileNewText, webHostEnvironment, false);
                }
            }
        }
        catch (Exception ex)
        {
            // Only the message is logged here, unlike the other version, which logs the stack
            // trace.
            Serilog.Log.Error("Halide.Scss.InjectScssPartials() => " + ex.Message);
        }

        await Task.FromResult((object)null);
    }

    /// <summary>
    /// Injects partial scss file text into a _all.scss file at the specified location.
    /// The new injected section will be surrounded by these two exact delimiters: "// $HALIDE_PARTIALS:BEGIN" and "// $HALIDE_PARTIALS:END"
    /// </summary>
    /// <param name="scssPath">The scss file path relative to the physical folder containing package.json.</param>
    /// <param name="scssFilename">The name of the scss file to inject the partials into.</param>
    /// <param name="partialPath">A relative path to the folder containing scss partial files to be injected.</param>
    /// <param name="webHostEnvironment">The hosting environment.</param>
    /// <param name="useContentPath">
    /// A flag indicating whether to use the ContentRoot path (default) or WebRoot
    /// unless Region/Country folders are specified, in which case WebRoot will always be used.
    /// </param>
    public static async Task InjectScssPartials(
        string scssPath,
        string scssFilename,
        string partialPath,
        IWebHostEnvironment webHostEnvironment,
        bool useContentPath = false) =>
        await InjectScssPartials(scssPath, scssFilename, new[] { partialPath }, webHostEnvironment, useContentPath);
}
