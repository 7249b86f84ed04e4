/*
 * Static file-system helpers for a web application: copying, purging and listing directories,
 * deleting files and building cache-busting stamps. MapPath turns web-relative paths into physical
 * ones under the host's WebRootPath, or ContentRootPath when asked. The Web-prefixed listings,
 * WriteWebFile, DeleteWebFiles and MakeCacheBuster all go through MapPath, most after stripping a
 * query string. Folder listings recurse through private helpers that sort each level, and file
 * listings split a '|' filter into patterns and keep Hidden or System files only when PathOptions
 * allows them. The Task-returning methods do all their work synchronously. Many methods swallow or
 * log their exceptions, while DirectoryCopy rethrows and the folder listings do not catch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Jalsanex.Extensions;

namespace Jalsanex.Core.Halide {
    public static class Storage {
        /// <summary>
        /// Empties the folder but keeps the folder itself: top-level files are deleted first, then
        /// each subfolder is deleted recursively. A null or empty path, a missing folder or any
        /// failed delete ends the method quietly, leaving whatever was not yet removed.
        /// </summary>
        public static async Task DirectoryPurge(string sourcePath) {
            try {
                if (sourcePath.HasValue() == true) {
                    var dir = new DirectoryInfo(sourcePath);

                    if (dir.Exists == true) {
                        DirectoryInfo[] dirs = dir.GetDirectories();
                        FileInfo[] files = dir.GetFiles();

                        foreach (FileInfo file in files) {
                            file.Delete();
                        }

                        foreach (DirectoryInfo subDir in dirs) {
                            subDir.Delete(true);
                        }
                    }
                }
            } catch {
            }

            // Only makes the method awaitable; the task is already complete, so no work is
            // deferred.
            await Task.FromResult((object) null);
        }

        /// <summary>
        /// This is general file copy function - just pass it a string as a fully-qualified path to 
        /// source folder, destination folder, and if overwiting is OK means it will do so without asking
        /// This funtion is recursive and will copy files from all of the subfolders too
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        /// <param name="overwrite"></param>
        /// <param name="excludeFolders">Exclude specific directories.</param>
        /// <param name="excludeFiles">Exclude specific files.</param>
        public static async Task DirectoryCopy(string sourcePath, string destPath, bool overwrite = true,
            List<string> excludeFolders = null, List<string> excludeFiles = null) {
            try {
                if (sourcePath.HasValue() == true && destPath.HasValue() == true) {
                    // Null exclusion lists become empty ones so the Contains checks below need no
                    // null test, and the same lists are handed to every recursive call.
                    if (excludeFolders == null)
                        excludeFolders = new List<string>();

                    if (excludeFiles == null)
                        excludeFiles = new List<string>();

                    var dir = new DirectoryInfo(sourcePath);

                    // The catch below passes the throw on, so a missing source reaches the caller,
                    // as do a denied access or a full disk.
                    if (true != dir.Exists) {
                        throw new DirectoryNotFoundException(
                            $"Source directory does not exist or could not be found: {sourcePath}");
                    }

                    // The subfolder list is read before the destination is created, so a
                    // destination made inside the source at this level is not in the snapshot and
                    // is not copied into itself.
                    DirectoryInfo[] dirs = dir.GetDirectories();

                    // If the destination directory doesn't exist, create it.
                    if (true != Directory.Exists(destPath)) {
                        Directory.CreateDirectory(destPath);
                    }

                    // Get the file contents of the directory to copy.
                    FileInfo[] files = dir.GetFiles();

                    foreach (FileInfo file in files) {
                        // Exclusions match the bare file name exactly with the list's default
                        // equality, at every depth; "web.config" skips that name in each
                        // subfolder, but "sub/web.config" matches nothing.
                        if (excludeFiles.Contains(file.Name)) {
                            continue;
                        }

                        // Create the path to the new copy of the file.
                        string tempPath = Path.Combine(destPath, file.Name);

                        // When overwrite is false an existing target is skipped, so the true
                        // passed to CopyTo only matters when overwrite is true.
                        if (overwrite == true || (overwrite == false && !File.Exists(tempPath))) {
                            // Copy the file.
                            file.CopyTo(tempPath, true);
                        }
                    }

                    foreach (DirectoryInfo subDir in dirs) {
                        // Folder exclusions also match by name alone, so excluding "bin" skips
                        // every folder named bin anywhere in the tree, with its whole contents.
                        if (excludeFolders.Contains(subDir.Name)) {
                            continue;
                        }

                        // Create the subdirectory.
                        string tempPath = Path.Combine(destPath, subDir.Name);

                        // Copy the subdirectories.
                        await DirectoryCopy(subDir.FullName, tempPath, overwrite, excludeFolders, excludeFiles);
                    }
                }
            } catch {
                // Rethrows unchanged, so a failure part way leaves the files already copied in
                // place and reaches the caller.
                throw;
            }
        }

        public static string MapPath(this string path, IWebHostEnvironment webHostEnvironment,
            bool useContentPath = false) {

            // A missing environment yields null, unlike the other failure cases, which yield an
            // empty string; callers below guard with ?? string.Empty or a null check.
            if (webHostEnvironment == null) {
                return null;
            }

            // path.IsEmpty comes from Jalsanex.Extensions; the null check comes first so it is
            // never called on null.
            if (path == null || path.IsEmpty()) return string.Empty;

            // Platform separators become '/' so one split handles both styles.
            path = path.Replace(Path.DirectorySeparatorChar, '/');

            try {
                string serverRoot = webHostEnvironment.WebRootPath;
                string contentRoot = webHostEnvironment.ContentRootPath;

                // Both roots must have a value even though only one is used; otherwise the result
                // is an empty string.
                if (serverRoot.HasValue() && contentRoot.HasValue()) {
                    var paths = new List<string> {useContentPath ? contentRoot : serverRoot};
                    // RemoveEmptyEntries drops leading, trailing and doubled slashes; with
                    // WebRootPath "/srv/app/wwwroot", "/css//site.css" gives segments "css" and
                    // "site.css" and maps to "/srv/app/wwwroot/css/site.css".
                    paths.AddRange(path.Split('/', StringSplitOptions.RemoveEmptyEntries));

                    string fullPath = Path.Combine(paths.ToArray());

                    return fullPath;
                }

                return string.Empty;
            } catch {
                return string.Empty;
            }
        }

        public static bool WebFileExists(this IWebHostEnvironment webHostEnvironment, string path) {
            // Always maps under the web root, never the content root; File.Exists returns false
            // for the empty string MapPath returns on failure.
            return File.Exists(Strings.RemoveQueryString(path).MapPath(webHostEnvironment));
        }

        /// <summary>
        /// Returns an empty string on success and the exception text on failure, so callers test
        /// the result rather than catch. An existing file is deleted before the new content is
        /// written.
        /// </summary>
        public static string WriteWebFile(this string filename, string content, IWebHostEnvironment webHostEnvironment,
            bool useContentPath = false) {
            try {
                string fullFilePath = Strings.RemoveQueryString(filename)
                    .MapPath(webHostEnvironment, useContentPath);

                // fullFilePath is null only when the environment is null, in which case nothing is
                // written and success is still reported.
                if (fullFilePath != null && File.Exists(fullFilePath)) {
                    File.Delete(fullFilePath);
                }

                // An empty mapped path makes File.WriteAllText throw, which the catch turns into
                // the returned text.
                if (fullFilePath != null) File.WriteAllText(fullFilePath, content);
                return string.Empty;
            } catch (Exception ex) {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Returns web-style paths with '/' separators, not physical ones. For "/assets" holding
        /// css and css/lib, the result is "/assets/css/" and "/assets/css/lib/", plus "/assets/"
        /// when includeRoot is set.
        /// </summary>
        public static List<string> GetWebFolders(this string path, IWebHostEnvironment webHostEnvironment,
            bool includeRoot = false, bool useContentPath = false) {
            List<string> folderArray = path._GetWebFolders(webHostEnvironment, useContentPath);

            if (includeRoot) {
                // The root is added without its trailing slash so the loop below gives it exactly
                // one, like every other entry.
                folderArray.Add(path.TrimEnd('/'));
            }

            // Sorting again is needed because the root was appended after the helper had sorted.
            folderArray =
                folderArray.OrderBy(f => f)
                    .ToList();

            for (int i = 0; i < folderArray.Count; i++) {
                folderArray[i] = folderArray[i] + "/";
            }

            return folderArray;
        }

        private static List<string> _GetWebFolders(this string path, IWebHostEnvironment webHostEnvironment,
            bool useContentPath = false) {
            var folders = new List<string>();
            // An empty mapped path makes Directory.GetDirectories throw, and nothing here or in
            // GetWebFolders catches it.
            string[] newFolders = Directory.GetDirectories(path.MapPath(webHostEnvironment, useContentPath) ?? string.Empty);

            foreach (string t in newFolders) {
                // Takes the text after the last platform separator, the folder's own name, and
                // appends it to the web path with '/'.
                string newPath = string.Concat(path.TrimEnd('/'), "/",
                    t.Substring(t.LastIndexOf(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) + 1,
                        t.Length - t.LastIndexOf(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) - 1));
                folders.Add(newPath.TrimEnd('/'));
                // Recursion passes the web path, not the physical one, so each level is mapped
                // again through MapPath.
                folders.AddRange(newPath._GetWebFolders(webHostEnvironment, useContentPath));
            }

            folders = folders.OrderBy(f => f)
                .ToList();

            return folders;
        }

        //Get list of Web files to specified folder, with specified file filter.
        //Optionally, include Hidden and System files.
        public static List<string> GetWebFiles(this string path, string filter,
            IWebHostEnvironment webHostEnvironment, PathOptions options, bool useContentPath = false) {

            var fileArray = new List<string>();

            // An empty filter means every file.
            if (String.IsNullOrEmpty(filter)) {
                filter = "*.*";
            }

            // "*.css|*.js" runs two separate searches whose results are merged.
            string[] fileSpec = filter.Split('|');

            try {
                foreach (string t in fileSpec) {
                    string[] files = Directory.GetFiles(path.MapPath(webHostEnvironment, useContentPath) ?? string.Empty, t);

                    foreach (string t1 in files) {
                        var objFi = new FileInfo(t1);

                        // A file is skipped only when it is Hidden or System and none of its
                        // special attributes is allowed by options. Tracing: a Hidden-only file
                        // with PathOptions.Hidden fails the second clause and is kept; a Hidden
                        // and System file with only Hidden set is also kept, because one allowed
                        // attribute is enough.
                        if ((objFi.Attributes.ToString().Contains("Hidden") ||
                            objFi.Attributes.ToString().Contains("System")) &&
                            ((options & PathOptions.Hidden) == 0 || !objFi.Attributes.ToString().Contains("Hidden")) &&
                            ((options & PathOptions.System) == 0 || !objFi.Attributes.ToString().Contains("System"))) {
                            continue;
                        }

                        // The check against both forms stops a file that matches two patterns from
                        // being listed twice, whichever form is stored.
                        if (!fileArray.Contains(objFi.Name) && !fileArray.Contains(objFi.FullName)) {
                            // PathOptions.Path selects the full physical path; otherwise only the
                            // file name is returned.
                            fileArray.Add((options & PathOptions.Path) == 0 ? objFi.Name : objFi.FullName);
                        }
                    }
                }
            } catch {
            }

            return fileArray;
        }

        public static List<string> GetWebFiles(this string path, string filter, IWebHostEnvironment webHostEnvironment,
            bool useContentPath = false) {
            // Defaults to PathOptions.None, so Hidden and System files are left out and names are
            // returned without paths.
            return GetWebFiles(path, filter, webHostEnvironment, PathOptions.None, useContentPath);
        }

        public static async Task<List<string>> GetFolders(string path, bool includeRoot = false) {
            // TrimEnd removes every trailing separator before one is added, so "C:\\data\\\\" and
            // "C:\\data" both become "C:\\data\\", and every returned folder ends in a separator.
            path = path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

            List<string> folders = await _GetFolders(path);

            if (includeRoot) {
                folders.Add(path);
            }

            folders =
                folders.OrderBy(f => f)
                    .ToList();

            return folders;
        }

        private static async Task<List<string>> _GetFolders(string path) {
            var folders = new List<string>();
            string[] newFolders = Directory.GetDirectories(path);

            foreach (string t in newFolders) {
                // Builds the child's path from the parent path plus the child's own name, so
                // returned paths keep the exact form of the path passed in.
                string newPath = path + t.Substring(t.LastIndexOf(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) + 1, t.Length - t.LastIndexOf(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) - 1).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

                folders.Add(newPath);
                // Child folders follow their parent, and each level's result is sorted again
                // before it is returned.
                folders.AddRange(await _GetFolders(newPath));
            }

            folders = folders.OrderBy(f => f)
                .ToList();

            return folders;
        }

        //Get list of files in specified folder, with specified file filter.
        //Optionally, include Hidden and System files.
        public static async Task<List<string>> GetFiles(string path, string filter,
            PathOptions options = PathOptions.None) {
            var fileArray = new List<string>();

            if (String.IsNullOrEmpty(filter)) {
                filter = "*.*";
            }

            string[] fileSpec = filter.Split('|');

            try {
                foreach (string t in fileSpec) {
                    // Unlike GetWebFiles, the path is used as given, with no mapping.
                    string[] files = Directory.GetFiles(path, t);

                    foreach (string t1 in files) {
                        var objFi = new FileInfo(t1);

                        // Same rule as in GetWebFiles: a Hidden or System file stays only if
                        // options allow at least one of its special attributes.
                        if ((objFi.Attributes.ToString().Contains("Hidden") ||
                            objFi.Attributes.ToString().Contains("System")) &&
                            ((options & PathOptions.Hidden) == 0 || objFi.Attributes.ToString().IndexOf("Hidden", StringComparison.Ordinal) < 0) &&
                            ((options & PathOptions.System) == 0 || objFi.Attributes.ToString().IndexOf("System", StringComparison.Ordinal) < 0)) {
                            continue;
                        }

                        if (!fileArray.Contains(objFi.Name) && !fileArray.Contains(objFi.FullName)) {
                            fileArray.Add((options & PathOptions.Path) == 0 ? objFi.Name : objFi.FullName);
                        }
                    }
                }
            } catch(Exception ex) {
                // Errors are written to the console and the files collected before the failure are
                // still returned.
                Console.WriteLine("Halide.Storage.GetFiles => " + ex.Message.Trim());
            }

            return await Task.FromResult(fileArray);
        }

        /// <summary>
        /// Copies only files whose extension is in the list, comparing FileInfo.Extension, which
        /// includes the dot, as in ".css". A null or empty list copies no files but still recreates
        /// the whole folder tree, since every level creates its destination and recurses.
        /// </summary>
        public static async Task DirectoryGlobCopy(string sourcePath, string destPath, bool overwrite = true,
            List<string> includeFileExtensions = null) {
            try {
                if (sourcePath.HasValue() == true && destPath.HasValue() == true) {
                    if (includeFileExtensions == null)
                        includeFileExtensions = new List<string>();

                    var dir = new DirectoryInfo(sourcePath);

                    // This throw is caught below and only logged, so a missing source leaves the
                    // caller with a completed task.
                    if (true != dir.Exists) {
                        throw new DirectoryNotFoundException(
                            $"Source directory does not exist or could not be found: {sourcePath}");
                    }

                    DirectoryInfo[] dirs = dir.GetDirectories();

                    // If the destination directory doesn't exist, create it.
                    if (true != Directory.Exists(destPath)) {
                        Directory.CreateDirectory(destPath);
                    }

                    // Get the file contents of the directory to copy.
                    FileInfo[] files = dir.GetFiles();

                    foreach (FileInfo file in files) {
                        if (!includeFileExtensions.Contains(file.Extension)) {
                            continue;
                        }

                        // Create the path to the new copy of the file.
                        string tempPath = Path.Combine(destPath, file.Name);

                        if (overwrite == true || (overwrite == false && !File.Exists(tempPath))) {
                            // Copy the file.
                            file.CopyTo(tempPath, true);
                        }
                    }

                    // Unlike DirectoryCopy there are no folder exclusions; every subfolder is
                    // visited.
                    foreach (DirectoryInfo subDir in dirs) {
                        // Create the subdirectory.
                        string tempPath = Path.Combine(destPath, subDir.Name);

                        // Copy the subdirectories.
                        await DirectoryGlobCopy(subDir.FullName, tempPath, overwrite, includeFileExtensions);
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine("Halide.Storage.DirectoryGlobCopy => " + ex.Message.Trim());
            }
        }

        /// <summary>
        /// If relativePath maps to an existing file, only that file is deleted. Otherwise it is
        /// treated as a folder and its top-level files matching the '|' filter are deleted, subject
        /// to the Hidden and System rule and the age test. Returns the number counted as deleted.
        /// </summary>
        public static int DeleteWebFiles(this IWebHostEnvironment webHostEnvironment, string relativePath,
            string filter, PathOptions options, DateTime age) {
            var fileInformation = default(FileInfo);
            int fileCount = 0;

            if (String.IsNullOrEmpty(filter)) {
                filter = "*.*";
            }

            string[] fileSpec = filter.Split('|');

            if (WebFileExists(webHostEnvironment, relativePath)) {
                int retryCount = 0;

                // Up to 21 attempts; the loop ends early once the file is gone.
                while (WebFileExists(webHostEnvironment, relativePath) && retryCount < 21) {
                    fileInformation =
                        new FileInfo(Strings.RemoveQueryString(relativePath).MapPath(webHostEnvironment) ??
                                     string.Empty);

                    try {
                        fileInformation.Delete();
                    } catch {
                    // A failed delete spins for 250 milliseconds on the calling thread before the
                    // next attempt.
                    var stopWatch = new Stopwatch();
                    stopWatch.Start();

                    while (stopWatch.ElapsedMilliseconds < 250) {
                    }

                    stopWatch.Stop();
                        retryCount++;
                    }
                }

                // Counts one once the loop ends, however it ended.
                fileCount++;
            } else {
                try {
                    foreach (string s in fileSpec) {
                        string[] files =
                            Directory.GetFiles(
                                Strings.RemoveQueryString(relativePath).MapPath(webHostEnvironment) ??
                                string.Empty, s);

                        foreach (string file in files) {
                            fileInformation = new FileInfo(file);

                            // The positive form of the rule in GetWebFiles: files with neither
                            // attribute qualify, as do those whose Hidden or System attribute is
                            // allowed by options.
                            if ((!fileInformation.Attributes.ToString().Contains("Hidden") &&
                                !fileInformation.Attributes.ToString().Contains("System")) ||
                                ((options & PathOptions.Hidden) != 0 &&
                                 fileInformation.Attributes.ToString().Contains("Hidden")) ||
                                ((options & PathOptions.System) != 0 &&
                                 fileInformation.Attributes.ToString().Contains("System"))) {
                                // A qualifying file is deleted only when Temporal.DateDiff, in
                                // minutes, between its creation time and age is greater than 1.
                                if (Temporal.DateDiff<int>(fileInformation.CreationTime, age, DateDiffComparisonType.Minutes) > 1) {
                                    fileInformation.Delete();
                                    fileCount++;
                                }
                            }
                        }

                    }
                } catch {
                }
            }

            return fileCount;
        }

        public static int DeleteWebFiles(this IWebHostEnvironment webHostEnvironment, string relativePath,
            string fileSpec, bool includeSpecial) {
            // includeSpecial allows both Hidden and System files.
            if (includeSpecial) {
                return DeleteWebFiles(webHostEnvironment, relativePath, fileSpec,
                    PathOptions.Hidden | PathOptions.System, DateTime.Now);
            }

            return DeleteWebFiles(webHostEnvironment, relativePath, fileSpec, PathOptions.None, DateTime.Now);
        }

        public static int DeleteWebFiles(this IWebHostEnvironment webHostEnvironment, string relativePath,
            string fileSpec) {
            return DeleteWebFiles(webHostEnvironment, relativePath, fileSpec, PathOptions.None, DateTime.Now);
        }

        public static int DeleteWebFiles(this IWebHostEnvironment webHostEnvironment, string relativePath) {
            // With an empty filter the folder case matches "*.*", so every qualifying top-level
            // file is a candidate.
            return DeleteWebFiles(webHostEnvironment, relativePath, string.Empty, PathOptions.None, DateTime.Now);
        }

        /// <summary>
        /// Make a query string value from a file's last write time, to use for cache-busting.
        /// Last write time is returned as year/month/day/hour/minute/second (month onward double-digit).
        /// </summary>
        /// <param name="webHostEnvironment">Web host environment used to map the path.</param>
        /// <param name="relativePath">Path to a file, e.g., full.css or default.asp?a=b</param>
        /// <param name="fallback">If there is an error, what to return instead.</param>

        public static string MakeCacheBuster(this IWebHostEnvironment webHostEnvironment, string relativePath,
            string fallback = "") {
            // The fallback is returned when an exception occurs before the stamp is built.
            string queryString = fallback;

            try {
                string filepathString = relativePath;

                // The query string is cut off here and then passed through RemoveQueryString as
                // well.
                if (filepathString.Contains('?')) {
                    filepathString =
                        filepathString.Substring(0, filepathString.IndexOf('?'));
                }

                // A null environment or a failed mapping gives an empty path, which FileInfo
                // rejects by throwing, so the fallback is returned.
                var fileInformation =
                    new FileInfo(Strings.RemoveQueryString(filepathString).MapPath(webHostEnvironment) ?? string.Empty);

                // For a missing file FileInfo reports a fixed default time instead of throwing, so
                // a stamp is still produced.
                DateTime fileWriteTime = fileInformation.LastWriteTime;

                // Year, then month, day, hour, minute and second, each padded to two digits; a
                // four-digit year gives 14 digits.
                queryString = $@"{fileWriteTime.Year}{fileWriteTime.Month:D2}{fileWriteTime.Day:D2}{fileWriteTime.Hour:D2}{fileWriteTime.Minute:D2}{fileWriteTime.Second:D2}";
            } catch {
            }

            return queryString;
        }
        /// <summary>
        /// Builds a key by removing colons, platform separators, forward slashes and spaces, then
        /// adding the prefix. "C:/web/My File.css" gives "Halide-Key-CwebMyFile.css". Different
        /// paths can give the same key: "a/bc" and "ab/c" both give "Halide-Key-abc".
        /// </summary>
        public static string ConvertFilePathToKey(this string filePath) {
            return "Halide-Key-" + filePath.Replace(":", string.Empty)
                .Replace(Path.DirectorySeparatorChar.ToString(), string.Empty)
                .Replace("/", string.Empty)
                .Replace(" ", string.Empty);
        }
    }
}
