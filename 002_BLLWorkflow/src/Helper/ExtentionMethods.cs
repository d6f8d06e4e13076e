/*
 * Static helpers for the workflow layer: extension methods for lists, collections, streams and
 * Razor templates, plus email sending and logging. The main mail path starts at
 * SendMailWithEmbeddedImagesAsync on a request type. It keeps recipients whose address matches the
 * email pattern and who have not turned off notifications, reads sender settings for that request
 * type, and then sends and logs on a background thread. A public overload reads its SMTP settings
 * from ConfigParameter and returns the send result directly. Both senders turn the body's img tags
 * into inline images from a folder through ConvertEmailBodyToAlternateView.
 */
using DAL.Workflow;
using Models.Workflow;
using Models.Workflow.Resource;
using RazorEngine.Templating;
using DALTATO.Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using Dapper;
using RazorEngine;
using SharedKernel.BLL.DTOS;

namespace BLL.Workflow.Helper
{
    public static class ExtentionMethods
    {
        /// <summary>
        /// Runs func on each item one after another, awaiting each task before starting the next,
        /// so calls never overlap. If a task throws, the loop stops there and the exception reaches
        /// the caller.
        /// </summary>
        public static async Task ForEachAsync<T>(this List<T> list, Func<T, Task> func)
        {
            foreach (var value in list)
            {
                await func(value);
            }
        }
        public static string[] GetAllowedImages()
        {
            // A new array is built on every call, so a caller that changes its copy does not
            // affect later callers. Entries are lower case with the leading dot.
            return new string[] { ".jpg", ".jpeg", ".png", ".gif" };
        }

        public static string RazorParse(this string body, object model)
        {
            // A fresh GUID is used as the cache key, so every call compiles the template again and
            // never reuses an earlier compiled template, even for the same body.
            string cachekey = Guid.NewGuid().ToString();
            return Engine.Razor.RunCompile(body, cachekey, null, model);
        }
        public static void AddRange<T>(this ICollection<T> destination, IEnumerable<T> source)
        {
            // Adds items one at a time in the order source yields them. Duplicates are kept unless
            // the destination type itself rejects them.
            foreach (T item in source)
            {
                destination.Add(item);
            }
        }

        public static bool ContainLst(this IList<int> container ,  int? content)
        {
            // A null content always gives false, so a missing id never counts as a member of the
            // list.
            if (content.HasValue && container.Contains(content.Value))
                return true;
            else return false;
        }

        static bool IsValidEmailAddress(string emailAddress)
        {
            // Null, empty or whitespace-only input is rejected before the pattern from
            // CommonPatternRes.Email is applied.
            if (string.IsNullOrWhiteSpace(emailAddress)) return false;

            var regex = new System.Text.RegularExpressions.Regex(CommonPatternRes.Email);
            return regex.IsMatch(emailAddress);
        }

        /// <summary>
        /// Despite the name, this returns void and does not return a task; the send runs on a
        /// separate thread and the caller is not told its result. Passing isSendMail as false skips
        /// everything, including the log row.
        /// </summary>
        public static void SendMailWithEmbeddedImagesAsync(this RequestType requestType,
                                                           int trackId,
                                                           List<EmployeeDto> to,
                                                           List<EmployeeDto> cc,
                                                           List<Attachment> attachments,
                                                           string subject,
                                                           string mailBody,
                                                           long transactionCode,
                                                           int actionBy, 
                                                           bool isSendMail = true)
        {
            if (!isSendMail) return;
            // The connection string and files folder are read here on the calling thread, and the
            // background thread uses these captured values.
            var threadConnectionString = ApplicationContext.ConnectionManager.BranchConnectionString;
            var emailFilesFolder = ApplicationContext.AppConfiguration.EmailFilesFolder;
            bool usersIsValid = false;
            if (to!=null && to.Any())
            {
                // Only employees whose EMail matches the pattern are considered, so invalid
                // entries are dropped and never show up in the log.
                var toValid = to.Where(emp => (IsValidEmailAddress(emp.EMail))).ToList();
                if(toValid.Any())
                {
                    int requestTypeId = (int)requestType;
                    // Loads every notification preference row for this request type and track, so
                    // each recipient can be checked in memory instead of through one query per
                    // person.
                    var userNotifications = DapperDataLayer.Query<UserTrackNotificationDto>(threadConnectionString,
                                      $"select * from WF_UserTrackNotification where RequestTypeId='{requestTypeId}' and TrackId='{trackId}' ", null).ToList();
                                      
                    var toUsers = new List<MailAddress>();
                    foreach(var employee in toValid)
                    {
                        var userNotification = userNotifications.FirstOrDefault(w => w.UserId == employee.UserId);

                        // A user with no preference row still gets mail; only a row with
                        // RecieveEmailNotifications set to false leaves them out.
                        if (userNotification == null || userNotification.RecieveEmailNotifications)
                            toUsers.Add(new MailAddress(employee.EMail, employee.Name));
                    }
                    if (toUsers.Any())
                    {
                        // Marked valid before the thread runs, so the failure log at the end is
                        // written only when nobody is left in the To list, not when the send
                        // itself fails.
                        usersIsValid = true;
                        var ccUsers = new List<MailAddress>();
                        // The CC list is built only when at least one To recipient survives; with
                        // an empty To list the CC entries are never looked at.
                        if (cc != null && cc.Any())
                        {
                            var ccValid = cc.Where(emp => (IsValidEmailAddress(emp.EMail))).ToList();
                            if (ccValid.Any())
                            {
                                foreach (var employee in ccValid)
                                {
                                    var userNotification = userNotifications.FirstOrDefault(w => w.UserId == employee.UserId);

                                    // CC recipients follow the same opt-out rule as To recipients,
                                    // using the same preference rows.
                                    if (userNotification == null || userNotification.RecieveEmailNotifications)
                                        ccUsers.Add(new MailAddress(employee.EMail, employee.Name));
                                }
                            }
                        }
                       // Sender host, port, address, display name and credentials come from the
                       // WF_RequestType row for this request type; if there is no row,
                       // emailSettings is null.
                       var emailSettings = DapperDataLayer.Query<EmailSettings>(threadConnectionString,
                                      $"select SenderHostName as HostName,SenderFrom as FromAddress ,SenderUserName as UserName ,SenderPassword as Password ,SenderName as DisplayName ,SenderPort as PortNumber   from WF_RequestType where RequestTypeId='{requestTypeId}'", null).FirstOrDefault();


                        // The thread sends the message and then writes one log row that holds the
                        // send result and any error text, so the log always follows the send
                        // attempt.
                        Thread myThread = new Thread(() =>
                        {
                            var sendEmailResult = SendMailWithEmbeddedImages(emailSettings,toUsers, ccUsers, attachments, subject, mailBody, emailFilesFolder, out string errorMessage);
                            SaveEmailNotificationLog(EmailNotificationLog(transactionCode, actionBy, requestTypeId, toUsers, ccUsers, errorMessage, sendEmailResult),
                            threadConnectionString);

                        });
                        // As a background thread it does not keep the process alive, so a send
                        // still in progress can end when the process exits.
                        myThread.IsBackground = true;
                        myThread.Start();
                    }
                }
              
            }
            if (!usersIsValid)
            {
                // Writes a failed log row with empty recipient lists and a fixed message when no
                // To recipient passed the address and opt-out checks.
                SaveEmailNotificationLog(EmailNotificationLog(transactionCode,
                                                                   actionBy,
                                                                   (int)requestType, new List<MailAddress>(),
                                                                   new List<MailAddress>(), "Users To Send Not Valid Or Empty",
                                                                   false), threadConnectionString);
            }
        }
        static EmailNotificationLogDto EmailNotificationLog(long transactionCode, int actionBy, int requestTypeId, List<MailAddress> toUsers, List<MailAddress> ccUsers, string errorMessage, bool sendSuccess)
        {
           // Recipient lists are stored as comma-joined addresses without display names; an empty
           // list gives an empty string.
           return   new EmailNotificationLogDto()
            {
                TransactionCode= transactionCode,
                RequestTypeId=requestTypeId,
                ToUsers= string.Join(",", toUsers.Select(x => x.Address).ToList()),
                CCUsers=string.Join(",", ccUsers.Select(x => x.Address).ToList()),
                Status= sendSuccess,
                ErrorMessage=errorMessage,
                AppModuleCode=1,
                CreatedBy=actionBy,
            };
            
        }
        public static void SaveEmailNotificationLog(EmailNotificationLogDto model, string threadConnectionString)
        {
            try
            {
                // The boolean status is stored as 1 for success and 0 for failure.
                int status = model.Status != false ? 1 : 0;
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("insert into EmailNotificationLog");
                // CreationDate is filled in by the database server with GETDATE(), not by the
                // application clock.
                stringBuilder.AppendLine("([TransactionCode],[ToUsers] ,[CCUsers] ,[Status] ,[ErrorMessage],[AppModuleCode],[RequestTypeId] ,[CreationDate],[CreatedBy])  values");
                stringBuilder.AppendLine("(@TransactionCode,@ToUsers ,@CCUsers ,@Status,@ErrorMessage,@AppModuleCode,@RequestTypeId ,GETDATE(),@CreatedBy)");
                using (var connection = new SqlConnection(threadConnectionString))
                {
                    // Null recipient or error strings are written as empty strings rather than as
                    // database nulls.
                    connection.Execute(stringBuilder.ToString(), new
                    {
                        model.TransactionCode,
                        ToUsers = model.ToUsers ?? string.Empty,
                        CCUsers = model.CCUsers ?? string.Empty,
                        Status = status,
                        ErrorMessage = model.ErrorMessage ?? string.Empty,
                        model.AppModuleCode,
                        model.RequestTypeId,
                        model.CreatedBy
                    });
                }
            }
            catch(Exception e)
            {

            }

        }

        /// <summary>
        /// Returns true once Send completes; any exception, including a null emailSettings, gives
        /// false with the exception message in errorMessage.
        /// </summary>
        static bool SendMailWithEmbeddedImages(EmailSettings emailSettings, List<MailAddress> to, List<MailAddress> cc , List<Attachment> attachments, string subject, string mailBody, string imagePhysicalPath, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                using (SmtpClient smtp = new SmtpClient(emailSettings.HostName, emailSettings.PortNumber))
                {
                    MailMessage msg = new MailMessage
                    {
                        From =new MailAddress(emailSettings.FromAddress,emailSettings.DisplayName )
                    };
                    if (to != null)
                        foreach (var mailAddress in to)
                        {
                            msg.To.Add(mailAddress);
                        }
                    if (cc != null)
                        foreach (var mailAddress in cc)
                        {
                            msg.CC.Add(mailAddress);
                        }
                    if (attachments != null)
                        foreach (var attachment in attachments)
                        {
                            msg.Attachments.Add(attachment);
                        }
                    // The body is rewritten so its images point to inline content ids; the HTML
                    // alternate view, not the Body property, carries what is sent.
                    AlternateView htmlView = ConvertEmailBodyToAlternateView(mailBody, imagePhysicalPath);
                    msg.AlternateViews.Add(htmlView);
                    msg.Subject = subject;
                    msg.IsBodyHtml = true;

                    // Configure the client:
                        if (emailSettings.HostName == "smtp.sendgrid.net")
                        {
                            smtp.UseDefaultCredentials = false;
                            smtp.Credentials = new System.Net.NetworkCredential("apikey", "<SENDGRID_API_KEY>");
                        }
                        else if (!string.IsNullOrEmpty(emailSettings.UserName) && !string.IsNullOrEmpty(emailSettings.Password))
                        {
                            smtp.UseDefaultCredentials = false;
                            smtp.Credentials = new System.Net.NetworkCredential(emailSettings.UserName, emailSettings.Password);
                        }
                    

                    smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                    // SSL is switched on for every host, whatever the port.
                    smtp.EnableSsl = true;
                    // The timeout is in milliseconds, so int.MaxValue makes a blocked send wait
                    // close to 25 days before failing.
                    smtp.Timeout = int.MaxValue;

                    // Send mail:
                    smtp.Send(msg);
                    return true;
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message.ToString();
                return false;
            }
        }

        public static bool SendMailWithEmbeddedImages(string connectionString, List<MailAddress> to ,List<MailAddress> bcc, List<MailAddress> cc, List<Attachment> attachments, string subject, string mailBody, string imagePhysicalPath)
        {
            // Each of the five keys must appear exactly once: Single throws if a key is missing or
            // repeated, and because this runs before the try, that exception reaches the caller
            // instead of returning false.
            var configs = DapperDataLayer.Query<ConfigParameterDto>(connectionString, $"select ConfigValue,ConfigKey from ConfigParameter where ConfigKey in( 'MailHost','MailUserName','MailPassword','MailPort','MailSenderName')", null).ToList();
            var MailHost = configs.Single(p => p.ConfigKey == "MailHost").ConfigValue;
            var MailUserName = configs.Single(p => p.ConfigKey == "MailUserName").ConfigValue;
            var MailPassword = configs.Single(p => p.ConfigKey == "MailPassword").ConfigValue;
            var MailPort = configs.Single(p => p.ConfigKey == "MailPort").ConfigValue;
            var MailSenderName = configs.Single(p => p.ConfigKey == "MailSenderName").ConfigValue;
            try
            {
                // A non-numeric MailPort makes Convert.ToInt32 throw inside the try, so the method
                // returns false.
                using (SmtpClient smtp = new SmtpClient(MailHost,  Convert.ToInt32(MailPort)))
                {
                    MailMessage msg = new MailMessage
                    {
                        From =new MailAddress(MailUserName , MailSenderName)
                    };
                    if (to != null)
                        foreach (var mailAddress in to)
                        {
                            msg.To.Add(mailAddress);
                        }
                    // Unlike the private overload, this one also takes a Bcc list.
                    if (bcc != null)
                        foreach (var mailAddress in bcc)
                        {
                            msg.Bcc.Add(mailAddress);
                        }
                    if (cc != null)
                        foreach (var mailAddress in cc)
                        {
                            msg.CC.Add(mailAddress);
                        }
                    if (attachments != null)
                        foreach (var attachment in attachments)
                        {
                            msg.Attachments.Add(attachment);
                        }
                    AlternateView htmlView = ConvertEmailBodyToAlternateView(mailBody, imagePhysicalPath);
                    msg.AlternateViews.Add(htmlView);
                    msg.Subject = subject;
                    msg.IsBodyHtml = true;

                    // Configure the client:
                    if (MailHost == "smtp.sendgrid.net")
                    {
                        smtp.UseDefaultCredentials = false;
                        smtp.Credentials = new System.Net.NetworkCredential("apikey", "<SENDGRID_API_KEY>");
                    }
                    else if (!string.IsNullOrEmpty(MailUserName) && !string.IsNullOrEmpty(MailPassword))
                    {
                        smtp.UseDefaultCredentials = false;
                        smtp.Credentials = new System.Net.NetworkCredential(MailUserName, MailPassword);
                    }
                    

                    smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                    smtp.EnableSsl = true;
                    smtp.Timeout = int.MaxValue;

                    // Send mail:
                    smtp.Send(msg);
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any failure returns false with no error text, so callers cannot see why sending
                // failed.
                return false;
            }
        }

        /// <summary>
        /// Scans the body for img tags and gives each one a linked resource loaded from
        /// physicalPath plus the file name of its src. For example, with body `&lt;img
        /// src="a/b.png"&gt;`, "src" is found at index 5, start2 is 10 and src is "a/b.png". The
        /// tag becomes `&lt;img src="cid:pic5"&gt;` and the file physicalPath + "b.png" is attached
        /// with ContentId "pic5".
        /// </summary>
        static AlternateView ConvertEmailBodyToAlternateView(string body, string physicalPath)
        {
            int start = 0;
            List<LinkedResource> resources = new List<LinkedResource>();

            while (true)
            {
                start = body.IndexOf("<img", start, StringComparison.OrdinalIgnoreCase);
                if (start == -1) break;
                // The search for "src" starts at the img tag but is not limited to it.
                int i = body.IndexOf("src", start, StringComparison.OrdinalIgnoreCase);
                if (i > -1)
                {
                    // Skipping five characters assumes the attribute is written as src followed by
                    // an equals sign and a double quote.
                    int start2 = i + 5;
                    int end = body.IndexOf("\"", start2, StringComparison.OrdinalIgnoreCase);
                    if (end > -1)
                    {
                        // here is the img source
                        var src = body.Substring(start2, end - start2);
                        // The cid comes from the index of "src" in the body at the time it was
                        // found. Each match is at a different position, so each tag gets a
                        // different id.
                        var cid = ("pic" + i.ToString());
                        // Only this tag's src text is swapped for the cid reference, so a repeated
                        // image path in a later tag still holds its own path.
                        body = body.Substring(0, start2) + "cid:" + cid + body.Substring(end);
                        // Every image is marked as image/jpeg whatever its extension, and only the
                        // file name of src is kept, so all images must sit directly in
                        // physicalPath.
                        LinkedResource embeddedImage = new LinkedResource(physicalPath + Path.GetFileName(src), "image/jpeg");
                        embeddedImage.ContentId = cid;
                        resources.Add(embeddedImage);
                    }
                }
                // Moving one character past the current tag makes the next search find the next
                // img tag rather than the same one again.
                start++;
            }

            // The rewritten body becomes the HTML view, and each collected resource is attached to
            // it so the cid references resolve inside the message.
            AlternateView alternateView = AlternateView.CreateAlternateViewFromString(body, null, "text/html");
            foreach (LinkedResource r in resources)
            {
                alternateView.LinkedResources.Add(r);
            }

            return alternateView;
        }
        public static byte[] ToArray(this Stream s)
        {
            if (s == null)
                throw new ArgumentNullException("s");
            if (!s.CanRead)
                throw new ArgumentException("Stream cannot be read");
            // A MemoryStream is copied straight from its buffer with its own ToArray, without
            // moving its position.
            MemoryStream ms = s as MemoryStream;
            if (ms != null)
                return ms.ToArray();
            // For other streams the position is saved, the read starts from the beginning, and a
            // seekable stream is put back to where it was, so the caller's position is kept.
            var pos = s.CanSeek ? s.Position : 0;
            if (0 != pos)
                s.Seek(0, SeekOrigin.Begin);
            // The array is sized from the stream's full Length and filled by a single Read call
            // starting at offset zero.
            var result = new byte[s.Length];
            s.Read(result, 0, result.Length);
            if (s.CanSeek)
                s.Seek(pos, SeekOrigin.Begin);
            return result;
        }
    }
}
