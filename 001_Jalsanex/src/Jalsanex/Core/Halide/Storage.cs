using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Jalsanex.Core;
using Umbraco.Extensions;

namespace Jalsanex.Core.Halide
{
    // Class - Storage
    public static class Storage
    {
        // DirectoryCopy
        //
        // Copies a directory but does not delete the original!
        public static async Task DirectoryCopy(string sourcePath, string destPath, bool overwrite = true, List<string>? excludeFolders = null, List<string>? excludeFiles = null)
        {
            // Copy
            try
            {
                // Check
                if (Strings.HasValue(sourcePath) && Strings.HasValue(destPath))
                {
                    // Pointers
                    excludeFolders ??= new List<string>();
                    // Null lists become empty so the Contains checks below need no null test.
                    excludeFiles ??= new List<string>();

                    // We can only do this if the root source path exists
                    var sourceDirectory = new DirectoryInfo(sourcePath);
                    if (!sourceDirectory.Exists)
                    {
                        // The method's own catch block passes this on, so a missing source reaches
                        // the caller, as do a denied access or a full disk.
                        throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourcePath);
                    }
                    else
                    {
                        // Dependencies
                        var subSourceDirectorys = sourceDirectory.GetDirectories();

                        // We need a place to save the files so create the subfolder
                        if (!Directory.Exists(destPath))
                        {
                            // CreateDirectory also creates any missing parents, so destPath may be
                            // several levels deep.
                            Directory.CreateDirectory(destPath);
                        }

                        // Copy the source files to their new destination
                        var sourceFiles = sourceDirectory.GetFiles();
                        foreach (var sourceFile in sourceFiles)
                        {
                            // Exclusions compare the bare file name with exact, case-sensitive
                            // string equality.
                            if (!excludeFiles.Contains(sourceFile.Name))
                            {
                                var tempTargetPath = Path.Combine(destPath, sourceFile.Name);
                                // With overwrite false an existing target is left untouched.
                                // CopyTo always passes true, so this existence check is the only
                                // guard.
                                if (overwrite || (!overwrite && !File.Exists(tempTargetPath)))
                                {
                                    sourceFile.CopyTo(tempTargetPath, true);
                                }
                            }
                        }

                        // Call ourselves to get recursive above
                        foreach (var subSourceDirectory in subSourceDirectorys)
                        {
                            if (!excludeFolders.Contains(subSourceDirectory.Name))
                            {
                                var nextDest = Path.Combine(destPath, subSourceDirectory.Name);
                                // Subfolders are copied one at a time, each awaited before the
                                // next.
                                await DirectoryCopy(subSourceDirectory.FullName, nextDest, overwrite, excludeFolders, excludeFiles);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        // DirectoryPurge
        //
        // Purges out a directory but does not delete the root!
        public static async Task DirectoryPurge(string sourcePath)
        {
            // Delete
            try
            {
                // Check
                if (Strings.HasValue(sourcePath))
                {
                    // We can only do this if the root source path exists
                    var sourceDirectory = new DirectoryInfo(sourcePath);
                    // A missing directory is a no-op rather than an error.
                    if (sourceDirectory.Exists)
                    {
                        // Dependencies
                        var subSourceDirectorys = sourceDirectory.GetDirectories();

                        // Dump out the files
                        var sourceFiles = sourceDirectory.GetFiles();
                        foreach (var sourceFile in sourceFiles)
                        {
                            // Files go before subfolders. The first delete that throws, such as on
                            // a locked file, lands in the catch and stops the purge, leaving the
                            // rest in place.
                            sourceFile.Delete();
                        }

                        // Dump out the sub directories
                        foreach (var subSourceDirectory in subSourceDirectorys)
                        {
                            // We can just remove these directories
                            subSourceDirectory.Delete(recursive: true);
                        }
                    }
                }
            }
            catch
            {

            }
            // This gives the method an await so it completes as a task.
            await Task.FromResult<object?>(null);
        }
        // MapPath
        //
        // Converts a web path into a physical path
        public static string? MapPath(this string path, IWebHostEnvironment webHostEnvironment, bool useContentPath = false)
        {
            // Validate inputs
            if (webHostEnvironment == null)
            {
                // A null environment gives null, while an empty path, missing roots or any
                // exception give an empty string, so callers must allow for both.
                return default;
            }
            if (path == null || Strings.IsEmpty(path))
            {
                return string.Empty;
            }

            // Always use forward slashes
            path = path.Replace(Path.DirectorySeparatorChar, '/');

            // Attempt
            try
            {
                // Dependencies
                var root = webHostEnvironment.WebRootPath;
                var content = webHostEnvironment.ContentRootPath;

                // Check
                if (!Strings.HasValue(root) || !Strings.HasValue(content))
                {
                    return string.Empty;
                }

                // Start with the base folder
                var responseArray = new List<string>() { useContentPath ? content! : root! };
                // Splitting on '/' and dropping empty entries removes leading, trailing and
                // doubled slashes, so no segment is rooted and Path.Combine never restarts at it.
                // For example, "/css//site.css" under root "C:\site\wwwroot" becomes
                // "C:\site\wwwroot\css\site.css".
                responseArray.AddRange(path.Split('/', StringSplitOptions.RemoveEmptyEntries));

                // Done
                var response = Path.Combine(responseArray.ToArray());
                return response;
            }
            catch
            {
                return string.Empty;
            }
        }
        // WebFileExists
        //
        // Determines if a relative file path exists
        public static bool WebFileExists(this IWebHostEnvironment webHostEnvironment, string path)
        {
            // The query string is stripped first, so "site.css?v=1" checks "site.css". This always
            // maps against the web root.
            return File.Exists(Strings.RemoveQueryString(path).MapPath(webHostEnvironment));
        }
        // WriteWebFile
        //
        // Writes a web file
        public static string WriteWebFile(this string filename, string content, IWebHostEnvironment webHostEnvironment, bool useContentPath = false)
        {
            // Process
            try
            {
                // Map the relative path to absolute
                var tempName = Strings.RemoveQueryString(filename).MapPath(webHostEnvironment, useContentPath);

                // If the file already exists, delete it
                if (tempName != null && File.Exists(tempName))
                {
                    // The existing file is removed before the new text is written.
                    File.Delete(tempName);
                }

                // Save it
                if (tempName != null)
                {
                    // Missing folders are not created, so writing into an absent directory fails
                    // and is reported through the returned text.
                    File.WriteAllText(tempName, content);
                }

                // Done
                return string.Empty;
            }
            catch (Exception ex)
            {
                // Empty on success and the full exception text on failure, so callers test the
                // result rather than catch.
                return ex.ToString();
            }
        }
        // GetWebFolders
        //
        // Returns a list of sub folders (relative) from the absolute path
        public static List<string> GetWebFolders(this string path, IWebHostEnvironment webHostEnvironment, bool includeRoot = false, bool useContentPath = false)
        {
            // Entries come back without a trailing slash, and the slash is appended only after
            // sorting, so ordering compares bare paths.
            var returnValue = _GetWebFolders(path, webHostEnvironment, useContentPath);
            if (includeRoot)
            {
                // The root is trimmed to the same slash-less form before the final slash is added.
                returnValue.Add(path.TrimEnd('/'));
            }
            returnValue = returnValue.OrderBy(f => f).ToList();
            for (var f = 0; f < returnValue.Count; f++)
            {
                // Every entry now ends with exactly one "/", e.g. "/media/img/".
                returnValue[f] += "/";
            }
            return returnValue;
        }
        /// <summary>
        /// Each child is the parent web path plus "/" plus the last segment of its disk path. For
        /// example, "/media" and "C:\site\wwwroot\media\img" give "/media/img", which is then
        /// searched depth-first.
        /// </summary>
        private static List<string> _GetWebFolders(this string path, IWebHostEnvironment webHostEnvironment, bool useContentPath = false)
        {
            // List
            var returnValue = new List<string>();

            // Dependencies
            var folderList = Directory.GetDirectories(path.MapPath(webHostEnvironment, useContentPath) ?? string.Empty);

            // Process
            foreach (var folderName in folderList)
            {
                // Make the name
                var newFolder = path.TrimEnd('/') + "/" + folderName[(folderName.LastIndexOf(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) + 1)..];

                // Add this info
                returnValue.Add(newFolder.TrimEnd('/'));

                // Recursive to get all sub folders of that initial folder
                returnValue.AddRange(_GetWebFolders(newFolder, webHostEnvironment, useContentPath));
            }

            // Sort everything
            returnValue = returnValue.OrderBy(f => f).ToList();

            // Done
            return returnValue;
        }
        // GetWebFiles
        //
        // Returns a list of files from a web path
        public static List<string> GetWebFiles(this string path, string filter, IWebHostEnvironment webHostEnvironment, PathOptions options, bool useContentPath = false)
        {
            // List
            var returnValue = new List<string>();
            // Filters are '|'-separated patterns, e.g. "*.jpg|*.png" runs two searches; empty
            // means every file.
            if (string.IsNullOrEmpty(filter))
            {
                filter = "*.*";
            }
            var filters = filter.Split('|');

            // Process
            try
            {
                // Each pattern is searched separately, so a file matched twice is dropped by the
                // name check below. Any exception ends the search and returns what was gathered so
                // far.
                foreach (var fileFilter in filters)
                {
                    // Only the top folder is searched, not subfolders.
                    var fileList = Directory.GetFiles(path.MapPath(webHostEnvironment, useContentPath) ?? string.Empty, fileFilter);
                    foreach (var fileName in fileList)
                    {
                        // Apply attribute filters
                        var fileInfo = new FileInfo(fileName);
                        // Attributes are tested by their flag names in the enum text, e.g.
                        // "Hidden, Archive".
                        if (fileInfo.Attributes.ToString().Contains("Hidden") || fileInfo.Attributes.ToString().Contains("System"))
                        {
                            // Keep it only when an allowed special attribute is present
                            if (((options & PathOptions.Hidden) == 0 || !fileInfo.Attributes.ToString().Contains("Hidden")) && ((options & PathOptions.System) == 0 || !fileInfo.Attributes.ToString().Contains("System")))
                            {
                                continue;
                            }
                        }

                        // Already got it?
                        if (!returnValue.Contains(fileInfo.Name) && !returnValue.Contains(fileInfo.FullName))
                        {
                            // Add this info
                            returnValue.Add((options & PathOptions.Path) != 0 ? fileInfo.FullName : fileInfo.Name); // Full path option!
                        }
                    }
                }
            }
            catch
            {

            }

            // Done
            return returnValue;
        }
        /// <summary>
        /// With no options, hidden and system files are left out and bare names are returned.
        /// </summary>
        public static List<string> GetWebFiles(this string path, string filter, IWebHostEnvironment webHostEnvironment, bool useContentPath = false)
        {
            return path.GetWebFiles(filter, webHostEnvironment, PathOptions.None, useContentPath);
        }
        // GetFolders
        //
        // Returns a list of sub folders (relative or absolute, see input)
        public static async Task<List<string>> GetFolders(string path, bool includeRoot = false)
        {
            // Tidy up
            path = path.TrimEnd(Path.DirectorySeparatorChar.ToString()) + Path.DirectorySeparatorChar.ToString();

            // Process
            var returnValue = await _GetFolders(path);
            // Here path ends with a separator, matching the form of the child entries it is sorted
            // among.
            if (includeRoot)
            {
                returnValue.Add(path);
            }

            // Sort and done
            returnValue = returnValue.OrderBy(f => f).ToList();
            return returnValue;
        }
        /// <summary>
        /// Children keep the form of the input (absolute or relative) and end with a separator,
        /// e.g. "C:\data\" yields "C:\data\a\" and "C:\data\a\b\". No catch: GetDirectories errors
        /// reach the caller.
        /// </summary>
        private static async Task<List<string>> _GetFolders(string path)
        {
            // List
            var returnValue = new List<string>();

            // Dependencies
            var folderList = Directory.GetDirectories(path);

            // Process
            foreach (var folderName in folderList)
            {
                // Make the name
                var newFolder = path + folderName[(folderName.LastIndexOf(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) + 1)..].TrimEnd(Path.DirectorySeparatorChar.ToString()) + Path.DirectorySeparatorChar;

                // Add this info
                returnValue.Add(newFolder);

                // Recursive to get all sub folders of that initial folder
                returnValue.AddRange(await _GetFolders(newFolder));
            }

            // Sort everything
            returnValue = returnValue.OrderBy(f => f).ToList();

            // Done
            return returnValue;
        }
        // GetFiles
        //
        // Returns a list of files from an absolute path
        public static async Task<List<string>> GetFiles(string path, string filter, PathOptions options = PathOptions.None)
        {
            // List
            var returnValue = new List<string>();
            if (string.IsNullOrEmpty(filter))
            {
                filter = "*.*";
            }
            var filters = filter.Split('|');

            // Process
            try
            {
                foreach (var fileFilter in filters)
                {
                    // The path is used as given, so a relative one resolves against the process
                    // working directory.
                    var fileList = Directory.GetFiles(path, fileFilter);
                    foreach (var fileName in fileList)
                    {
                        // Apply attribute filters
                        var fileInfo = new FileInfo(fileName);
                        if (fileInfo.Attributes.ToString().Contains("Hidden") || fileInfo.Attributes.ToString().Contains("System"))
                        {
                            // Keep it only when an allowed special attribute is present
                            if (((options & PathOptions.Hidden) == 0 || fileInfo.Attributes.ToString().IndexOf("Hidden", StringComparison.Ordinal) < 0) && ((options & PathOptions.System) == 0 || fileInfo.Attributes.ToString().IndexOf("System", StringComparison.Ordinal) < 0))
                            {
                                continue;
                            }
                        }

                        // Already got it?
                        if (!returnValue.Contains(fileInfo.Name) && !returnValue.Contains(fileInfo.FullName))
                        {
                            // Add this info
                            returnValue.Add((options & PathOptions.Path) != 0 ? fileInfo.FullName : fileInfo.Name); // Full path option!
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error goes to the console only, and files gathered before it are still
                // returned.
                Console.WriteLine("Halide.Storage.GetFiles => " + ex.Message.Trim());
            }

            // Done
            return await Task.FromResult(returnValue);
        }
        // DirectoryGlobCopy
        //
        // Copies some (defined) stuff
        public static async Task DirectoryGlobCopy(string sourcePath, string destPath, bool overwrite = true, List<string>? includeFileExtensions = null)
        {
            // Copy
            try
            {
                // Check
                if (Strings.HasValue(sourcePath) && Strings.HasValue(destPath))
                {
                    // Optional
                    includeFileExtensions ??= [];

                    // We can only do this if the root source path exists
                    var sourceDirectory = new DirectoryInfo(sourcePath);
                    if (!sourceDirectory.Exists)
                    {
                        // This is caught below and only logged, so the caller sees a normal
                        // completion.
                        throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourcePath);
                    }
                    else
                    {
                        // Dependencies
                        var subSourceDirectorys = sourceDirectory.GetDirectories();

                        // We need a place to save the files so create the subfolder
                        if (!Directory.Exists(destPath))
                        {
                            // The folder is created even when none of its files match the
                            // extensions.
                            Directory.CreateDirectory(destPath);
                        }

                        // Copy the source files to their new destination
                        var sourceFiles = sourceDirectory.GetFiles();
                        foreach (var sourceFile in sourceFiles)
                        {
                            // Extension includes the leading dot and the match is exact and
                            // case-sensitive, so the list needs entries such as ".css". An empty
                            // list copies no files but still creates every folder.
                            if (includeFileExtensions.Contains(sourceFile.Extension))
                            {
                                var tempTargetPath = Path.Combine(destPath, sourceFile.Name);
                                if (overwrite || (!overwrite && !File.Exists(tempTargetPath)))
                                {
                                    sourceFile.CopyTo(tempTargetPath, true);
                                }
                            }
                        }

                        // Call ourselves to get recursive above
                        foreach (var subSourceDirectory in subSourceDirectorys)
                        {
                            var nextDest = Path.Combine(destPath, subSourceDirectory.Name);
                            // The extension list is passed down, so the filter applies at every
                            // level.
                            await DirectoryGlobCopy(subSourceDirectory.FullName, nextDest, overwrite, includeFileExtensions);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Halide.Storage.DirectoryGlobCopy => " + ex.Message.Trim());
            }
        }
        // DeleteWebFiles
        //
        // Deletes any number of local file that may exist on this server's local file system
        public static int DeleteWebFiles(this IWebHostEnvironment webHostEnvironment, string relativePath, string filter, PathOptions options, DateTime age)
        {
            // Count of files
            FileInfo? fileInfo;
            var returnValue = 0;
            if (string.IsNullOrEmpty(filter))
            {
                filter = "*.*";
            }
            var filters = filter.Split('|');

            // Process
            if (webHostEnvironment.WebFileExists(relativePath))
            {
                // Try to get the deletion to work (a few times)
                var tryDelete = 0;
                // When relativePath names one existing file, deletion is retried while it still
                // exists. Only failed attempts count, each followed by a 250 ms wait, so it gives
                // up after 21 failures, roughly 5 seconds.
                while (webHostEnvironment.WebFileExists(relativePath) && tryDelete < 21)
                {
                    fileInfo = new FileInfo(Strings.RemoveQueryString(relativePath).MapPath(webHostEnvironment) ?? string.Empty);
                    try
                    {
                        // Delete and gun it until the file is not there
                        fileInfo.Delete();
                    }
                    catch
                    {
                        // Pause a little despite fact that system is single threaded here
                        var elapsed = new Stopwatch();
                        // This spins on the calling thread for 250 ms rather than yielding it.
                        elapsed.Start();
                        do
                        {
                            // NOP
                        } while (elapsed.ElapsedMilliseconds < 250);
                        elapsed.Stop();
                        tryDelete++;
                    }
                }
                // One file is counted whenever the path named an existing file.
                returnValue++;
            }
            else
            {
                try
                {
                    foreach (var fileFilter in filters)
                    {
                        // Otherwise relativePath is treated as a folder and each pattern is
                        // searched in it. If mapping fails, the empty path makes GetFiles throw,
                        // the catch swallows it, and the count so far is returned.
                        var fileList = Directory.GetFiles(Strings.RemoveQueryString(relativePath).MapPath(webHostEnvironment) ?? string.Empty, fileFilter);
                        foreach (var fileName in fileList)
                        {
                            // Apply attribute filters
                            fileInfo = new FileInfo(fileName);
                            if (fileInfo.Attributes.ToString().Contains("Hidden") || fileInfo.Attributes.ToString().Contains("System"))
                            {
                                // Keep it only when an allowed special attribute is present
                                if (((options & PathOptions.Hidden) == 0 || !fileInfo.Attributes.ToString().Contains("Hidden")) && ((options & PathOptions.System) == 0 || !fileInfo.Attributes.ToString().Contains("System")))
                                {
                                    continue;
                                }
                            }

                            // Delete
                            if (Temporal.DateDiff<int>(fileInfo.CreationTime, age, DateDiffComparisonType.Minutes) > 1)
                            {
                                fileInfo.Delete();
                                returnValue++;
                            }
                        }
                    }
                }
                catch
                {

                }
            }

            // Done
            return returnValue;
        }
        public static int DeleteWebFiles(this IWebHostEnvironment webHostEnvironment, string relativePath, string fileSpec, bool includeSpecial)
        {
            // Every wrapper passes DateTime.Now as the age, and includeSpecial selects
            // PathOptions.Special.
            return includeSpecial
                ? webHostEnvironment.DeleteWebFiles(relativePath, fileSpec, PathOptions.Special, DateTime.Now)
                : webHostEnvironment.DeleteWebFiles(relativePath, fileSpec, PathOptions.None, DateTime.Now);
        }
        public static int DeleteWebFiles(this IWebHostEnvironment webHostEnvironment, string relativePath, string fileSpec)
        {
            return webHostEnvironment.DeleteWebFiles(relativePath, fileSpec, PathOptions.None, DateTime.Now);
        }
        /// <summary>
        /// An empty filter is widened to "*.*" by the main overload.
        /// </summary>
        public static int DeleteWebFiles(this IWebHostEnvironment webHostEnvironment, string relativePath)
        {
            return webHostEnvironment.DeleteWebFiles(relativePath, string.Empty, PathOptions.None, DateTime.Now);
        }
        // MakeCacheBuster
        //
        // Returns the date/time of the file (or the fallback) as a download suffix value
        public static string MakeCacheBuster(this IWebHostEnvironment webHostEnvironment, string relativePath, string fallback = "")
        {
            // Output
            var returnValue = fallback;

            // Run
            try
            {
                // Remove any request string
                var tempPath = relativePath;
                if (tempPath.Contains('?'))
                {
                    // Only the part before the first '?' is kept.
                    tempPath = tempPath[..tempPath.IndexOf('?')];
                }

                // Validate the file to protect against dynamic pages
                var fileInfo = new FileInfo(Strings.RemoveQueryString(tempPath).MapPath(webHostEnvironment) ?? string.Empty);
                // A missing file does not throw here: LastWriteTime reports a fixed default time
                // instead, so a stamp is still built from it, and the fallback is returned only
                // when mapping or FileInfo creation throws.
                var time = fileInfo.LastWriteTime;
                // The stamp is the local write time as year then zero-padded month, day, hour,
                // minute and second. A write at 09:05:03 on day 7 of month 3 ends in "0307090503",
                // giving 14 digits for a four-digit year. Two writes within the same second give
                // the same stamp.
                returnValue = time.Year.ToString() + time.Month.ToString("D2") + time.Day.ToString("D2") + time.Hour.ToString("D2") + time.Minute.ToString("D2") + time.Second.ToString("D2");
            }
            catch
            {
                // Ignore any errors
            }

            // Done
            return returnValue;
        }
        // ConvertFilePath
        //
        // Converts the local file system path into a key usable for view state uploads
        public static string ConvertFilePathToKey(this string filePath)
        {
            // Colons, both slash kinds and spaces are removed, so "C:\My Files\a.txt" on Windows
            // gives "Halide-Key-CMyFilesa.txt".
            return "Halide-Key-" + filePath
                .Replace(":", string.Empty)
                .Replace(Path.DirectorySeparatorChar.ToString(), string.Empty)
                .Replace("/", string.Empty)
                .Replace(" ", string.Empty);
        }
    }
}
