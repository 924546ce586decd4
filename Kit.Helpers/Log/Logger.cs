/*
 * Static file logger with optional email alerts for errors. Configure reads the "Log" section to
 * get the folder, the mail flag, the recipients and the SMTP server (SmtpHost, and SmtpPort with 25
 * when missing), and it must run before logging because these fields are set nowhere else. Log
 * appends a UTC-stamped line with a Russian type label to a file per UTC day. When mailing is on,
 * error entries are also emailed to every recipient. LogError writes a header and a trace, and
 * never sends mail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.AspNetCore.Mvc.ModelBinding;


using Microsoft.Extensions.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using Microsoft.AspNetCore.Http;
using Kit.Helpers;

namespace Kit.Helpers.Log
{
    public static class Logger
    {
        #region Fields
        private static string _pathLogFolder;
        /// <summary>
        /// Присоединяемые адреса.
        /// </summary>
        private static string _emails;

        private static bool _isSendEmail;

        private static string _smtpHost;

        private static int _smtpPort;

        /// <summary>
        /// Taken around every write, so calls from several threads never open the file together.
        /// </summary>
        private static readonly object _fileLock = new object();

        #endregion

        #region Methods

        /// <summary>
        /// Конфигуратор
        /// </summary>
        /// <param name="configuration"></param>
        public static void Configure(IConfiguration configuration)
        {         
            var configurationHelper = new ConfigurationHelper(configuration, "Log");

            // A missing or nonexistent folder falls back to the system temp path; no directory is
            // ever created.
            _pathLogFolder = configurationHelper.GetAppSettingValue("PathFolder");
            if (string.IsNullOrEmpty(_pathLogFolder) || !Directory.Exists(_pathLogFolder))
                _pathLogFolder = Path.GetTempPath();

            _isSendEmail = configurationHelper.GetAppSettingValue("IsSendMail").TryParseToBool();
            _emails = configurationHelper.GetAppSettingValue("Emails");
            _smtpHost = configurationHelper.GetAppSettingValue("SmtpHost", false);
            _smtpPort = configurationHelper.GetAppSettingValue("SmtpPort", false).TryParseToInt32(25);
        }

        public static string GetCurrentFullFileName()
        {
            // Day and month are not zero-padded, so day 5 of month 3 gives "log_5_3_<year>.log",
            // in UTC.
            var currentDate = DateTime.UtcNow;
            return Path.Combine(_pathLogFolder,
                $"log_{currentDate.Day}_{currentDate.Month}_{currentDate.Year}.log");
        }

        public static string GetNameMessageType(LogMessageType type)
        {
            switch (type)
            {
                case LogMessageType.Debug:
                    return "Дебаг";
                case LogMessageType.Error:
                    return "Ошибка";
                case LogMessageType.Info:
                    return "Информация";
                case LogMessageType.Warn:
                    return "Предупреждение";
                default:
                    return string.Empty;
            }
        }

        public static void Log(LogMessageType type, string log)
        {
            var currentFullFileName = GetCurrentFullFileName();


            // AppendText creates the file if it is missing, and every call opens and closes the
            // file.
            lock (_fileLock)
            using (var w = File.AppendText(currentFullFileName))
            {
                // The text already ends with a newline and WriteLine adds another, so entries are
                // separated by a blank line. The timestamp is formatted in the current culture.
                var value =
                    $"{DateTime.UtcNow}:({GetNameMessageType(type)}) {log}{Environment.NewLine}";
                w.WriteLine(value);

                // Mail goes out inside the using block, so the log file stays open until sending
                // finishes.
                if (_isSendEmail && type == LogMessageType.Error) SendMail(new StringBuilder(value));
            }
        }

        public static void Log(LogMessageType type, string log, params object[] args)
        {
            // Arguments are placed with string.Format, so literal braces in the template must be
            // doubled.
            Log(type, string.Format(log, args));
        }


        public static void LogError(string header, string error)
        {
            lock (_fileLock)
            using (var w = File.AppendText(GetCurrentFullFileName()))
            {
                w.WriteLine($"{DateTime.UtcNow}:({GetNameMessageType(LogMessageType.Error)}) {header}");
                w.WriteLine($"Trace: {error}{Environment.NewLine}");
            }
        }

        public static void LogInfo(string log, params object[] args)
        {
            Log(LogMessageType.Info, string.Format(log, args));
        }

        public static void LogWarn(string log, params object[] args)
        {
            Log(LogMessageType.Warn, string.Format(log, args));
        }

        /// <summary>
        /// Отправка сообщения об ошибки.
        /// </summary>
        /// <param name="errorText"></param>
        public static void SendMail(StringBuilder errorText)
        {
            var mailMessages = new List<MailMessage>();
            var emailList = new List<string>();

            // Commas and semicolons both act as separators, so "a@x;b@x,c@x" produces three
            // recipients; empty entries, such as after a trailing separator, are skipped.
            foreach (var name in _emails.Replace(",", ";").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                emailList.Add(name);
            }

            // Messages are built only when there is error text; otherwise the SMTP client is
            // created but sends nothing.
            if (!String.IsNullOrEmpty(errorText.ToString()))
            {
                foreach (var email in emailList)
                {
                    var message = new MailMessage
                    {
                        From = new MailAddress("noreply@mailer.example", "Ошибка приложения"),
                        Subject = "Ошибка приложения",
                        IsBodyHtml = false,
                        Body = errorText.ToString()
                    };

                    // If the body contains the "_EMAIL_RECEIVER_" marker, the marker is replaced
                    // with the Base64 form of the entire error text.
                    message.Body = message.Body.Replace("_EMAIL_RECEIVER_", Base64Encode(errorText.ToString()));

                    message.To.Add(email);
                    mailMessages.Add(message);
                }
            }

            using (var client = new SmtpClient(_smtpHost, _smtpPort))
            {
                foreach (var message in mailMessages)
                {
                    // Each send failure is swallowed, so one failing recipient does not stop
                    // delivery to the others.
                    try
                    {
                        client.Send(message);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public static string Base64Encode(string plainText)
        {
            // The text is encoded as UTF-8 first, so non-ASCII characters such as Cyrillic are
            // carried as multi-byte sequences.
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        #endregion
    }
}
