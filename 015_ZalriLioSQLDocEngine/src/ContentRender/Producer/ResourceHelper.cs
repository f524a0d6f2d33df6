/*
 * Copies support files into an output folder and turns a base64 data URI logo into raw bytes.
 * CopyFiles walks a folder tree recursively, applying the same filter to both files and
 * subfolders. GetLogoBytes relies on GetDataPartOfDataUri to strip the data URI header before
 * decoding.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using log4net;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer
{
    public static class ResourceHelper
    {
        public static void CopyFiles(string sourcePath, string targetPath, Predicate<string> include)
        {
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            // A missing source folder leaves only the empty target created above; no error is
            // raised.
            if (Directory.Exists(sourcePath))
            {
                var files = Directory.GetFiles(sourcePath);
                foreach (var file in files)
                {
                    if (!include(file))
                    {
                        continue;
                    }

                    var name = Path.GetFileName(file);
                    try
                    {
                        var destFile = Path.Combine(targetPath, name);
                        // Existing files are overwritten, and attributes are reset to Normal
                        // afterwards so a read-only source does not leave a read-only copy in the
                        // output.
                        File.Copy(file, destFile, true);
                        File.SetAttributes(destFile, FileAttributes.Normal);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        throw new SQLDocFileAccessException("Access denied copying output files to destination", e);
                    }
                    catch (Exception e)
                    {
                        throw new SQLDocFileAccessException("The file " + file + " could not be accessed.", e);
                    }
                }

                var dirs = Directory.GetDirectories(sourcePath);
                foreach (var dir in dirs)
                {
                    // The filter receives the full subfolder path, so it can exclude whole
                    // subtrees.
                    if (include(dir))
                    {
                        CopyFiles(dir, Path.Combine(targetPath, Path.GetFileName(dir)), include);
                    }
                }
            }
        }

        public static byte[] GetLogoBytes(string logoValue, ILog log)
        {
            if (String.IsNullOrEmpty(logoValue))
            {
                return null;
            }

            try
            {
                // For example "data:image/png;base64,<payload>" yields only the text after the
                // comma, which is then base64 decoded.
                return Convert.FromBase64String(GetDataPartOfDataUri(logoValue));
            }
            catch (Exception e)
            {
                // Any decode failure is logged with the offending value and turns into a null
                // logo, the same result as an empty value.
                log.Error("Error loading image from uri:");
                log.Error(logoValue);
                log.Error("Exception was: ", e);
                return null;
            }
        }

        public static string GetDataPartOfDataUri(string input)
        {
            // When the input does not match, the data group is empty, so the caller decodes an
            // empty string and gets an empty array rather than an error.
            var regex = new Regex(@"data:(?<mime>[\w/]+);(?<encoding>\w+),(?<data>.*)", RegexOptions.Compiled);

            return regex.Match(input).Groups["data"].Value;
        }
    }
}
