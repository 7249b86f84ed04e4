using Microsoft.AspNetCore.Hosting;
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using Umbraco.Extensions;
using Jalsanex.Core.Halide;

namespace Jalsanex.Extensions
{
    /// <summary>
    /// <para>Class: <see cref="Storage"/></para>
    /// <para>Used for reading and writing to file system</para>
    /// </summary>
    public static class Storage
    {

        /// <summary>
        /// <para>Function: <see cref="MapPath(string, IWebHostEnvironment, bool)"/></para>
        /// <para>Emulates the MapPath() functionality</para>
        /// </summary>
        /// <param name="path">A <see cref="string"/> for the path to validate</param>
        /// <param name="webHostEnvironment"></param>
        /// <param name="useContentPath">A <see cref="bool"/> for whether to use the <see cref="IWebHostEnvironment.ContentRootPath"/> instead of <see cref="IWebHostEnvironment.WebRootPath"/></param>
        /// <returns>A <see cref="string"/> containing the System Path</returns>
        public static string MapPath(this string? path, Microsoft.AspNetCore.Hosting.IWebHostEnvironment? webHostEnvironment, bool useContentPath = false)
        {
            // A null environment returns null, not empty, so callers guard the result with ??
            // string.Empty.
            if (webHostEnvironment == null) return null!;
            if (path == null || string.IsNullOrEmpty(path)) return string.Empty;
            // Where the separator is "\", this turns it into "/" so that both kinds split the same
            // way.
            path = path.Replace(Path.DirectorySeparatorChar, '/');
            path = path.Replace(Path.AltDirectorySeparatorChar, '/');
            try
            {
                var basePath = webHostEnvironment.WebRootPath;
                var contentPath = webHostEnvironment.ContentRootPath;
                // Both roots must be set, even though only one of them is used.
                if (string.IsNullOrEmpty(basePath) || string.IsNullOrEmpty(contentPath)) return string.Empty;
               
                // Splitting on "/" and dropping empty segments stops a leading "/" from making
                // Path.Combine treat the path as rooted and discard the base. For example,
                // "/media//a.png" under the web root "/srv/site/wwwroot" gives
                // "/srv/site/wwwroot/media/a.png".
                List<string> parts = new () { useContentPath ? contentPath : basePath };
                parts.AddRange(path.Split('/', StringSplitOptions.RemoveEmptyEntries));
                return Path.Combine(parts.ToArray());
            }
            catch
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// <para>Function: <see cref="WebFileExists(IWebHostEnvironment, string)"/></para>
        /// <para>Determines whether a file exists on the file system</para>
        /// </summary>
        /// <param name="webHostEnvironment"></param>
        /// <param name="path">A <see cref="string"/> for the path to validate</param>
        /// <returns>A <see cref="bool"/> indicating whether the file exists</returns>
        public static bool WebFileExists(this IWebHostEnvironment webHostEnvironment, string path)
        {
            // File.Exists returns false for a null or empty path, so a path that could not be
            // mapped reads as missing rather than throwing.
            return File.Exists(MapPath(Strings.RemoveQueryString(path), webHostEnvironment));
        }


        /// <summary>
        /// <para>Enumerated Type: <see cref="PathOptions"/></para>
        /// <para>Options for file path delete methods</para>
        /// </summary>
        /// <version major="12" minor="0" build="32"></version>
        [Flags]
        public enum PathOptions : byte
        {
            /// <summary>
            /// <para><see cref="PathOptions.Path"/></para>
            /// <para>Only matching path; excludes Hidden/System</para>
            /// </summary>
            Path = 1 << 0,

            /// <summary>
            /// <para><see cref="PathOptions.Hidden"/></para>
            /// <para>Only matching Hidden path; excludes System</para>
            /// </summary>
            Hidden = 1 << 1,

            /// <summary>
            /// <para><see cref="PathOptions.System"/></para>
            /// <para>Only matching System path; excludes Hidden</para>
            /// </summary>
            System = 1 << 2,
        }


        /// <summary>
        /// <para>Function: <see cref="DeleteWebFiles(IWebHostEnvironment, string, string, PathOptions, DateTime)"/></para>
        /// <para>Deletes matching file paths</para>
        /// </summary>
        /// <param name="webHostEnvironment"></param>
        /// <param name="relativePath">A <see cref="string"/> for the file path to match</param>        
        /// <param name="filter">A <see cref="string"/> for the file path match filter to use (NULL or empty uses "*.*")</param>
        /// <param name="options">A <see cref="PathOptions"/> dictating the PathOptions to use in comparisons</param>
        /// <param name="age">A <see cref="DateTime"/> defining the date to use when deciding whether to delete a file</param>
        /// <returns>An <see cref="int"/> indicating the number of files deleted</returns>
        /// <version major="12" minor="0" build="32"></version>
        public static int DeleteWebFiles(this IWebHostEnvironment webHostEnvironment, string relativePath, string? filter, PathOptions options, DateTime age)
        {
            FileInfo fi;
            int ret = 0;

            if (string.IsNullOrEmpty(filter)) filter = "*.*";
            // A filter such as "*.doc|*.xls" gives two passes, one per pattern.
            string[] filters = filter.Split('|');

            // An exact file path takes this branch, and filter, options and age are not applied to
            // it.
            if (WebFileExists(webHostEnvironment, relativePath))
            {
                int trys = 0;
                while (WebFileExists(webHostEnvironment, relativePath) && trys < 21)
                {
                    fi = new FileInfo(MapPath(Strings.RemoveQueryString(relativePath), webHostEnvironment) ?? string.Empty);
                    try
                    {
                        fi.Delete();
                    }
                    catch
                    {
                        // A failed delete spins this thread for 250 ms before the next try. The
                        // loop ends once the file is gone or 21 tries have failed, so a locked
                        // file can hold the caller for about 21 × 250 ms = 5.25 s.
                        Stopwatch sw = new Stopwatch();
                        sw.Start();
                        do { } while (sw.ElapsedMilliseconds < 250);
                        sw.Stop();
                        trys++;
                    }
                }
                ret++;
            }
            else
            {
                // Any exception ends every remaining pattern and returns the count so far. This
                // includes an empty mapped path or a missing folder passed to Directory.GetFiles.
                try
                {
                    foreach (string f in filters)
                    {
                        // Only the top folder is matched; subfolders are not searched.
                        foreach (String name in Directory.GetFiles(MapPath(Strings.RemoveQueryString(relativePath), webHostEnvironment) ?? string.Empty, f))
                        {
                            fi = new FileInfo(name);
                            // FileAttributes.ToString() gives names such as "Hidden, Archive". A
                            // normal file always passes this check. A Hidden or System file is
                            // kept unless a set option matches one of its attributes, so
                            // default(PathOptions) skips all such files and Hidden | System lets
                            // them all through.
                            if (fi.Attributes.ToString().Contains("Hidden") || fi.Attributes.ToString().Contains("System"))
                            {
                                if (((options & PathOptions.Hidden) == 0) || (!fi.Attributes.ToString().Contains("Hidden")))
                                {
                                    if ((options & PathOptions.System) == 0) continue;
                                    if (!fi.Attributes.ToString().Contains("System")) continue;
                                }
                            }
                            // The test uses the creation time, not the last write time. A file
                            // whose difference is 1 minute or less is kept.
                            if (Temporal.DateDiff<int>(fi.CreationTime, age, DateDiffComparisonType.Minutes) > 1)
                            {
                                fi.Delete();
                                ret++;
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return ret;
        }


        /// <summary>
        /// <para>Function: <see cref="DeleteWebFiles(IWebHostEnvironment, string, string, bool)"/></para>
        /// <para>Deletes matching file paths</para>
        /// </summary>
        /// <param name="webHostEnvironment"></param>
        /// <param name="relativePath">A <see cref="string"/> for the file path to match</param>        
        /// <param name="fileSpec">A <see cref="string"/> for the file specification such as "*.doc|*.xls". NULL or empty assumes the relative path is to a file and matches that one.</param>
        /// <param name="includeSpecial">A <see cref="bool"/> indicating whether to include Hidden and System files in the delete</param>
        /// <returns>An <see cref="int"/> indicating the number of files deleted; otherwise 0</returns>
        /// <version major="12" minor="0" build="32"></version>
        public static int DeleteWebFiles(this IWebHostEnvironment webHostEnvironment, string relativePath, string? fileSpec, bool includeSpecial)
        {
            if (includeSpecial)
            {
                return webHostEnvironment.DeleteWebFiles(relativePath, fileSpec, PathOptions.Hidden | PathOptions.System, DateTime.Now);
            }
            else
            {
                // default(PathOptions) sets no flag, so Hidden and System files are skipped.
                // DateTime.Now as the age measures the cutoff from the moment of the call.
                return webHostEnvironment.DeleteWebFiles(relativePath, fileSpec, default(PathOptions), DateTime.Now);
            }
        }


        /// <summary>
        /// <para>Function: <see cref="DeleteWebFiles"/></para>
        /// <para>Deletes matching file paths</para>
        /// </summary>
        /// <param name="webHostEnvironment"></param>
        /// <param name="relativePath">A <see cref="string"/> for a complete file path to delete, or a filespec indicating multiple files to match and delete</param>        
        /// <returns>An <see cref="int"/> indicating the number of files that were deleted; otherwise 0</returns>
        /// <note>Use this method when <paramref name="relativePath"/> is to a file and not a filespec stand-in</note>
        /// <version major="12" minor="0" build="32"></version>
        public static int DeleteWebFiles(this IWebHostEnvironment webHostEnvironment, string relativePath)
        {
            // An empty filter becomes "*.*" in the folder case, so a folder path deletes all of
            // its normal files older than the cutoff.
            return webHostEnvironment.DeleteWebFiles(relativePath, string.Empty, default(PathOptions), DateTime.Now);
        }


        /// <summary>
        /// <para>Function: <see cref="MakeCacheBuster"/></para>
        /// <para>Makes a cache buster value, based on the Date/Timestamp of the File at the path given</para>
        /// </summary>
        /// <param name="webHostEnvironment"></param>
        /// <param name="relativePath">A <see cref="string"/> for the relative path to test</param>
        /// <param name="fallback">A <see cref="string"/> for a fallback Cache-Buster value, if none could be generated</param>
        /// <returns>A <see cref="string"/> containing the file's last write time in Unix seconds; otherwise <paramref name="fallback"/></returns>
        /// <version major="12" minor="0" build="32"></version>
        public static string MakeCacheBuster(this IWebHostEnvironment webHostEnvironment, string relativePath, string fallback = "")
        {
            try
            {
                // A missing file does not throw here, because FileInfo reports a fixed placeholder
                // time. The fallback comes back only when something throws, such as an empty
                // mapped path.
                FileInfo fi = new FileInfo(MapPath(Strings.RemoveQueryString(relativePath), webHostEnvironment) ?? string.Empty);
                // A DateTimeOffset built from a local time carries the local offset, so the Unix
                // seconds do not depend on the server's time zone. A file written 90 seconds after
                // another gives a value 90 higher.
                long unixTimestamp = new DateTimeOffset(fi.LastWriteTime).ToUnixTimeSeconds();
                return $"{unixTimestamp}";
            }
            catch
            {
                return fallback;
            }
        }


        /// <summary>
        /// <para>Function: <see cref="DirectoryPurge"/></para>
        /// <para>Deletes all files and sub-directories in a given directory</para>
        /// </summary>
        /// <param name="sourcePath">A <see cref="string"/> for the full path to the directory from which to purge</param>
        /// <note>DirectoryInfo.Delete(true) parameter indicates a recursive delete, including deleting subdirectories</note>
        public static void DirectoryPurge(string sourcePath)
        {
            // Any failure, such as a read-only or locked file, silently stops the purge. Because
            // files go first, a file that cannot be deleted leaves every subfolder in place.
            try
            {
                if (string.IsNullOrEmpty(sourcePath)) return;

                DirectoryInfo di = new DirectoryInfo(sourcePath);
                if (!di.Exists) return;

                // Subfolders are listed before any files are deleted. The folder itself is always
                // kept.
                DirectoryInfo[] subfolders = di.GetDirectories();

                // Delete all files from the source folder
                foreach (FileInfo fi in di.GetFiles())
                {
                    fi.Delete();
                }

                // Delete all sub-directories from the source folder
                foreach (DirectoryInfo s in subfolders)
                {
                    s.Delete(recursive: true);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// <para>Function: <see cref="FindReplaceInFiles"/></para>
        /// <para>Finds all instances of some text within a file, and replaces them with some other text, in a single method</para>
        /// </summary>
        /// <param name="webHostEnvironment"></param>
        /// <param name="filePaths">An <see cref="IEnumerable{T}"/> of <see cref="string"/> containing the web paths to the files in which to find/replace</param>
        /// <param name="findText">A <see cref="string"/> to find</param>
        /// <param name="replaceText">A <see cref="string"/> to use as a replacement</param>
        /// <param name="ignoreCase">A <see cref="bool"/> indicating whether to ignore case of our <paramref name="findText"/> value; default is False</param>
        public static void FindReplaceInFiles(this IWebHostEnvironment webHostEnvironment, IEnumerable<string> filePaths, string findText, string replaceText, bool ignoreCase = false)
        {
            // string.Replace throws on an empty search value, so an empty findText returns before
            // any file is read.
            if (string.IsNullOrEmpty(findText)) return;
            foreach (string path in filePaths)
            {
                // Unlike the other helpers, this path is mapped without removing a query string.
                string p = MapPath(path, webHostEnvironment) ?? string.Empty;
                if (string.IsNullOrEmpty(p) || !File.Exists(p)) continue;
                string txt = File.ReadAllText(p);
                if (string.IsNullOrEmpty(txt)) continue;

                // A file is rewritten only when it contains a match. An unmatched file keeps its
                // last write time, and so keeps the cache buster made from it.
                if (ignoreCase)
                {
                    if (txt.InvariantContains(findText))
                    {
                        txt = txt.Replace(findText, replaceText, StringComparison.InvariantCultureIgnoreCase);
                        File.WriteAllText(p, txt);
                    }
                }
                else
                {
                    if (txt.Contains(findText))
                    {
                        // A null replaceText removes each match.
                        txt = txt.Replace(findText, replaceText);
                        File.WriteAllText(p, txt);
                    }
                }
            }
        }

    }

}
