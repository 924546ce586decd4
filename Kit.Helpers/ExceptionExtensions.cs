/*
 * Builds a diagnostic report from an exception. The report holds its full ToString text, a listing
 * of every loaded assembly, or both, as chosen by ExceptionToStringSettings flags. Sections always
 * appear in that order, each optionally preceded by a star banner.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Kit.Helpers
{
    public static class ExceptionExtensions
    {
        public static string ToString(this Exception exception, ExceptionToStringSettings settings)
        {
            StringBuilder result = new StringBuilder();
            // A section is included only when every bit of its flag is present in settings. With
            // neither section flag the result is an empty string, and ShowSeparators alone adds
            // nothing.
            if (ExceptionToStringSettings.ShowMessageAndInnerExceptionMessages == (ExceptionToStringSettings.ShowMessageAndInnerExceptionMessages & settings))
            {
                if (ExceptionToStringSettings.ShowSeparators == (ExceptionToStringSettings.ShowSeparators & settings))
                {
                    result.AppendLine();
                    result.AppendLine(@"*********************** Exception Text ************************");
                }
                // Append(object) writes the exception's ToString output, which already includes
                // its type, message, inner exceptions and stack trace.
                result.Append(exception);
            }

            if (ExceptionToStringSettings.ShowAssemblyInformation == (ExceptionToStringSettings.ShowAssemblyInformation & settings))
            {
                if (ExceptionToStringSettings.ShowSeparators == (ExceptionToStringSettings.ShowSeparators & settings))
                {
                    result.AppendLine();
                    result.AppendLine();
                    result.AppendLine();
                    result.AppendLine(@"********************** Loaded Assemblies **********************");
                }

                result.Append(GetLoadedAssemblyInfo());
            }

            return result.ToString();
        }

        private static string GetLoadedAssemblyInfo()
        {
            var sb = new System.Text.StringBuilder();

            System.Reflection.Assembly[] loadedAssemblies = System.AppDomain.CurrentDomain.GetAssemblies();

            foreach (System.Reflection.Assembly assembly in loadedAssemblies)
            {
                System.Reflection.AssemblyName assemblyName = assembly.GetName();
                // The file version stays empty when there is no code base, when the code base
                // is not a file URI, or when the file is not found, because that exception is
                // caught and ignored.
                string fileVersion = string.Empty;
                try
                {
                    if (!string.IsNullOrEmpty(assemblyName.EscapedCodeBase))
                    {
                        Uri fileLocation = new Uri(assemblyName.EscapedCodeBase);
                        if (fileLocation.Scheme == "file")
                        {
                            fileVersion = FileVersionInfo.GetVersionInfo(GetLocalPath(assemblyName.EscapedCodeBase)).FileVersion;
                        }
                    }
                }
                catch (System.IO.FileNotFoundException) { }

                // Each assembly yields four lines (name, assembly version, file version, code
                // base) followed by a dashed separator line.
                sb.AppendLine(assemblyName.Name);
                sb.AppendLine(assemblyName.Version.ToString());
                sb.AppendLine(fileVersion);
                sb.AppendLine(assemblyName.EscapedCodeBase);
                sb.Append("--------------------------------------------------------------");
                sb.AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends Fragment back onto LocalPath, so any part of the path that Uri parsed as a
        /// fragment after a '#' is kept.
        /// </summary>
        private static string GetLocalPath(string fileName)
        {
            var localUrl = new Uri(fileName);
            return localUrl.LocalPath + localUrl.Fragment;
        }
    }
}
