/*
 * Turns an exception chain into readable text, either plain or with HTML line breaks, for logs and
 * error output.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Kit.Helpers
{
    public static class ExceptionHelper_Extensions
    {
        public static string GetInfoAsPlainText(this Exception ex)
        {
            if (ex == null) return string.Empty;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Source: {0}", ex.Source);
            sb.AppendLine();
            sb.AppendFormat("Message: {0}", ex.Message);
            sb.AppendLine();
            sb.AppendFormat("StackTrace: {0}", ex.StackTrace);
            sb.AppendLine();
            // The recursion walks the whole InnerException chain, so each nested exception adds
            // its own Source, Message and StackTrace block after an InnerException: line.
            if (ex.InnerException != null)
            {
                sb.AppendLine("InnerException:");
                sb.Append(GetInfoAsPlainText(ex.InnerException));
            }

            return sb.ToString();
        }

        public static string GetInfoAsHtml(this Exception ex)
        {
            // Every Environment.NewLine becomes a <br /> tag, including the ones AppendLine wrote.
            // A null exception gives an empty string.
            return GetInfoAsPlainText(ex).Replace(Environment.NewLine, "<br />");
        }

    }
}
