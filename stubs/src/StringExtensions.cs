/*
 * Stand-in for the Brarozo.IfxLite string and exception helpers: trailing-slash handling, the
 * path check used on install folders and the detail text of an exception chain.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Brarozo.IfxLite
{
    public static class StringExtensions
    {
        static readonly char[] SLASHES = { '\\', '/' };

        // Windows forbids these in a path whatever machine the check runs on.
        static readonly char[] INVALID_PATH_CHARS = "<>\"|?*".ToCharArray();

        public static string TrimTrailingSlash(this string path)
        {
            return path.TrimEnd(SLASHES);
        }

        public static string AddTrailingSlash(this string path)
        {
            return path.EndsWith("\\") || path.EndsWith("/") ? path : path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Sets isValid to whether the path can name a folder: not blank, no character Windows
        /// refuses, a colon only after a drive letter, and short enough for a folder path. Each
        /// reason for refusing it is appended to errors.
        /// </summary>
        public static void ValidatePath(this string path, StringBuilder errors, ref bool isValid)
        {
            int count = errors.Length;
            if (string.IsNullOrWhiteSpace(path))
            {
                errors.AppendLine("The path is blank.");
            }
            else
            {
                if (path.IndexOfAny(INVALID_PATH_CHARS) != -1 || path.Any(c => c < 32) || path.IndexOf(':', Math.Min(2, path.Length)) != -1)
                {
                    errors.AppendFormat("The path [{0}] holds characters that are not allowed in a folder name.", path).AppendLine();
                }
                if (path.Length >= 248)
                {
                    errors.AppendFormat("The path [{0}] is longer than 247 characters.", path).AppendLine();
                }
            }
            isValid = errors.Length == count;
        }

        public static string ExceptionToDetailsString(this Exception ex)
        {
            var sb = new StringBuilder();
            for (var e = ex; e != null; e = e.InnerException)
            {
                sb.AppendFormat("{0}: {1}", e.GetType().FullName, e.Message).AppendLine().AppendLine(e.StackTrace).AppendLine();
            }
            return sb.ToString();
        }
    }
}
