/*
 * Writes timestamped lines to main.log or error.log, or to the console when RunOnCloud is set. The
 * log folder is fixed when the type and instance are created: firstParent is the parent of the
 * working directory, and path is the parent of that. Each step falls back to the folder itself at
 * a drive root. Every file write opens the file in append mode, writes one line and closes it.
 * Constructors that take a message log it at once; the others only call Clean and discard its
 * result.
 */
using System;
using System.IO;

namespace CalvaDor.Models
{
    internal class Logger
    {
        #region Static properties
        /// <summary>
        /// This is evaluated once per process. For a working directory of C:\a\b\c it gives C:\a\b;
        /// at a drive root GetParent returns null, so the root itself is used.
        /// </summary>
        public static string firstParent = Directory.GetParent(Directory.GetCurrentDirectory()) == null
                ? Directory.GetCurrentDirectory()
                : Directory.GetParent(Directory.GetCurrentDirectory()).ToString(); // Eg: "C:\", so that we don't have to call GetParent again.
        #endregion
        #region Instance properties
        /// <summary>
        /// Climbs one more level, giving C:\a in that example.
        /// </summary>
        public string path = Directory.GetParent(Logger.firstParent) == null
                ? Logger.firstParent
                : Directory.GetParent(Logger.firstParent).ToString();
        public bool RunOnCloud = false;
        #endregion

        #region Constructors
        public Logger(string message)
        {
            // RunOnCloud is still false during construction, so this message always goes to a file
            // and never to the console.
            LogMessageToFile(message, Clean(path));
        }

        public Logger()
        {
            Clean(path);
        }

        public Logger(bool RunOnCloud)
        {
            this.RunOnCloud = RunOnCloud;
            Clean(path);
        }

        public Logger(string message, string path)
        {
            LogMessageToFile(message, Clean(path));
        }
        #endregion
        #region Methods
        /// <summary>
        /// Adds a trailing backslash when one is missing. The parameter is a local string, so the
        /// instance path never changes and callers must use the return value.
        /// </summary>
        public string Clean(string path)
        {
            if (!path.EndsWith("\\"))
                path += "\\";

            return path;
        }

        public void LogMessageToFile(string msg, string path)
        {
            if (RunOnCloud)
            {
                Console.WriteLine(msg);
            }
            else
            {
                StreamWriter sw = null;

                // Only UnauthorizedAccessException is swallowed. Other IO errors, such as
                // DirectoryNotFoundException for a missing folder, still reach the caller.
                try
                {
                    // AppendText creates main.log when it does not exist yet, and appends to it
                    // otherwise.
                    sw = System.IO.File.AppendText(path + Path.DirectorySeparatorChar + "main.log");
                    string logLine = String.Format(
                        "{0:G}: {1}.", DateTime.Now, msg);
                    sw.WriteLine(logLine);
                }
                catch (UnauthorizedAccessException)
                {
                }
                finally
                {
                    // sw stays null when AppendText itself throws, so this check avoids a null
                    // dereference before Close.
                    if (sw != null)
                        sw.Close();
                }
            }
        }

        /// <summary>
        /// Works the same way as the two-argument message overload, but writes to error.log in the
        /// given folder.
        /// </summary>
        public void LogErrorToFile(string msg, string path)
        {
            if (RunOnCloud)
            {
                Console.WriteLine(msg);
            }
            else
            {
                StreamWriter sw = null;

                try
                {
                    sw = System.IO.File.AppendText(path + Path.DirectorySeparatorChar + "error.log");
                    string logLine = String.Format(
                        "{0:G}: {1}.", DateTime.Now, msg);
                    sw.WriteLine(logLine);
                }
                catch (UnauthorizedAccessException)
                {
                }
                finally
                {
                    if (sw != null)
                        sw.Close();
                }
            }
        }

        /// <summary>
        /// Writes to local repository
        /// </summary>
        /// <param name="msg"></param>
        public void LogMessageToFile(string msg)
        {
            // Uses the instance path without Clean, so for C:\a the file is C:\a\main.log.
            if (RunOnCloud)
            {
                Console.WriteLine(msg);
            }
            else
            {
                StreamWriter sw = null;

                try
                {
                    sw = System.IO.File.AppendText(path + Path.DirectorySeparatorChar + "main.log");
                    string logLine = String.Format(
                        "{0:G}: {1}.", DateTime.Now, msg);
                    sw.WriteLine(logLine);
                }
                catch (UnauthorizedAccessException)
                {
                }
                finally
                {
                    if (sw != null)
                        sw.Close();
                }
            }
        }

        public void LogErrorToFile(string msg)
        {
            // Counterpart of the one-argument message overload, writing to error.log under the
            // instance path.
            if (RunOnCloud)
            {
                Console.WriteLine(msg);
            }
            else
            {
                StreamWriter sw = null;

                try
                {
                    sw = System.IO.File.AppendText(path + Path.DirectorySeparatorChar + "error.log");
                    string logLine = String.Format(
                        "{0:G}: {1}.", DateTime.Now, msg);
                    sw.WriteLine(logLine);
                }
                catch (UnauthorizedAccessException)
                {
                }
                finally
                {
                    if (sw != null)
                        sw.Close();
                }
            }
        }
        #endregion
    }
}
