/*
 * Holds the outbound SMTP settings and uses them to build and send HTML emails: alarm notices with
 * per-device charts, device reports, and a tabled smart oil activity report. Each send method
 * builds the body in a StringBuilder, embeds images as attachments referenced by cid: links, sends
 * through a new SmtpClient only when some content was added, and disposes the message in finally.
 * Changing any connection property clears Verified, which VerifyEmailSettings sets after a
 * successful test send. Settings round-trip through a fixed nine-slot object array, optionally
 * wrapped in BinaryFormatter bytes whose deserialization is limited by a type-checking binder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Mail;
using System.IO;
using System.Drawing;
using System.Reflection;

namespace DorlaTra
{
  public class EmailConfiguration
  {
    public string Host
    {
      get { return host; }
      // Like the other connection setters, this clears Verified whenever the new value differs per
      // string.Compare, so null to empty counts as a change; assigning the same text keeps
      // Verified as it was.
      set { if (0 != string.Compare(host, value)) Verified = false; host = value; }
    }
    public int Port
    {
      get { return port; }
      set { if (port != value) Verified = false; port = value; }
    }
    public string UserName
    {
      get { return userName; }
      set { if (0 != string.Compare(userName, value)) Verified = false; userName = value; }
    }
    public string Password
    {
      get { return password; }
      set { if (0 != string.Compare(password, value)) Verified = false;  password = value; }
    }
    public string FromAddress
    {
      get { return fromAddress; }
      set { if (0 != string.Compare(fromAddress, value)) Verified = false; fromAddress = value; }
    }
    public bool UseSSL
    {
      get { return useSSL; }
      set { if (useSSL != value) Verified = false; useSSL = value; }
    }
    public EmailConfiguration()
    {
    }

    /// <summary>
    /// Process-wide default configuration reached through Current; it starts blank, with port 25,
    /// no host and not verified.
    /// </summary>
    private static EmailConfiguration instance = new EmailConfiguration();
    public static EmailConfiguration Current 
    { 
      get { return instance; } 
      // Replacing it swaps only the reference; any code still holding the old instance keeps using
      // that one.
      set { instance = value; }
    }

    private string host = null;
    /// <summary>
    /// Default SMTP port; the Port setter clears Verified only when a different number is assigned.
    /// </summary>
    private int port = 25;
    private string userName = null;
    private string password = null;
    private string fromAddress = null;
    private bool useSSL = false;
    /// <summary>
    /// Set true in this class only by VerifyEmailSettings, Clone and Deserialize_V3; cleared by any
    /// changed connection property.
    /// </summary>
    public bool Verified = false;
    public EmailThrottleEnum ThrottleSetting = EmailThrottleEnum.EVERY_TIME;
    /// <summary>
    /// DateTime.MinValue marks no recorded time; Serialize_V3 writes it as null and Deserialize_V3
    /// leaves this default when it reads null.
    /// </summary>
    public DateTime LastSendSuccess = DateTime.MinValue;

    /// <summary>
    /// Make an iternal copy of all configuration properties of the email configuration.
    /// </summary>
    /// <returns>A shallow copy of the current EmailConfiguration instance</returns>
    public EmailConfiguration Clone()
    {
      EmailConfiguration emailConfig = new EmailConfiguration();
      emailConfig.Host = this.Host;
      emailConfig.Port = this.Port;
      emailConfig.UserName = this.UserName;
      emailConfig.Password = this.Password;
      emailConfig.FromAddress = this.FromAddress;
      emailConfig.UseSSL = this.UseSSL;
      emailConfig.ThrottleSetting = ThrottleSetting;
      emailConfig.LastSendSuccess = LastSendSuccess;
      // Copied last because the property assignments above run setters that clear Verified on the
      // new object; assigning it afterwards makes the source's value win.
      emailConfig.Verified = this.Verified;
      return emailConfig;
    }

    /// <summary>
    /// Returns false when the recipient or FromAddress cannot be parsed or the SMTP send throws,
    /// and true otherwise, including when the recipient is null or empty or when no key in
    /// triggeredAlarms resolves to a known device, in which cases nothing is sent. Each resolved
    /// device contributes its formatted alarm lines and one embedded chart.
    /// </summary>
    public bool SendEmailToRecepient(string recepientEmailAddress, Dictionary<Guid, List<AlarmConfiguration>> triggeredAlarms)
    {
      StringBuilder htmlForBody = new StringBuilder();
      // Chart streams are collected so finally can close them whether the send succeeds, fails, or
      // the method returns early.
      List<MemoryStream> streamsToBeClosed = new List<MemoryStream>();
      MailMessage mail = null;
      // Stays false unless at least one device resolves, and gates the send so a mail holding only
      // the logo and footer is never sent.
      bool deviceIncluded = false;
      
      try
      {
        if (!string.IsNullOrEmpty(recepientEmailAddress))
        {
          mail = new MailMessage();
          // A malformed address throws from the parser; that is reported as false, and finally
          // still disposes mail.
          try { mail.To.Add(recepientEmailAddress);}
          catch(Exception e) {return false;}
          
          // FromAddress is parsed on every send, so an invalid or null value fails here before any
          // body is built.
          try{mail.From = new MailAddress(FromAddress);}
          catch(Exception e) {return false;}
          
          mail.IsBodyHtml = true;
          // UTF-8 is sent base64-encoded, so no body line passes the SMTP line limit
          mail.BodyEncoding = Encoding.UTF8;

          bool subjectIsSet = false;

          // One lookup per key; a GUID that DeviceManager cannot resolve yields a null entry,
          // which the loop below skips.
          List<TrackedDevice> devices = new List<TrackedDevice>();
          foreach (Guid guid in triggeredAlarms.Keys)
            devices.Add(DeviceManager.GetDevice(guid));

          htmlForBody.Append("<html><head></head><body>");
          foreach (TrackedDevice device in devices)
          {
            // A device that can no longer be found is skipped, as in the reports.
            if (device == null)
              continue;

            deviceIncluded = true;
            // Indexed by the device's own DeviceGuid, so this relies on it equalling the key it
            // was looked up with.
            List<AlarmConfiguration> alarms = triggeredAlarms[device.DeviceGuid];

            foreach (AlarmConfiguration alarm in alarms)
            {
              // The first alarm's EmailSubject is used; any later alarm anywhere in the mail
              // replaces it with the generic text. For example, one device with two alarms ends
              // with "Multiple alarms were triggered".
              if (subjectIsSet)
              {
                mail.Subject = "Multiple alarms were triggered";
              }
              else
              {
                mail.Subject = alarm.EmailSubject;
                subjectIsSet = true;
              }

              // Values and times are paired by index up to the shorter list; with 3 values and 2
              // times only pairs 0 and 1 are written.
              for (int i = 0; i < alarm.TriggerValuesList.Count && i < alarm.TriggerTimesList.Count; i++)
              {
                // Encoding keeps message text from being read as markup; CR LF pairs inside it
                // survive encoding and become <br /> in the final Replace.
                htmlForBody.Append(System.Web.HttpUtility.HtmlEncode(alarm.FormatMessage(device.DeviceName, alarm.TriggerValuesList[i], alarm.TriggerTimesList[i])));
                htmlForBody.Append("'.<br />");
              }
            }

            htmlForBody.AppendLine("<br /><br />");

            // The chart's time axis spans the device's whole logged range, first to last event,
            // unlike the report chart, which uses the report window.
            AxisInfo haxInfo = ChartRenderer.CalculateHorizontalAxisInfo(device.LoggedData.FirstLogEventTime, device.LoggedData.LastLogEventTime);

            // A 672 by 238 pixel chart; the bitmap is disposed right after being encoded to JPEG
            // because only the stream is attached.
            Bitmap image = ChartRenderer.DrawChart(672, 238, device, haxInfo.DateOrigin, haxInfo.DateExtent, device.MinChartValue, device.MaxChartValue);
            MemoryStream ms = new MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            image.Dispose();
            // Rewind so the attachment reads the JPEG from its first byte rather than from the end
            // where Save left the position.
            ms.Seek(0, SeekOrigin.Begin);
            Attachment data = new Attachment(ms, "AlarmChart.jpg", "image/jpeg");

            // A fresh GUID gives each image a unique Content-ID, so the img tag's cid: reference
            // below resolves to this attachment.
            data.ContentId = Guid.NewGuid().ToString();

            mail.Attachments.Add(data);

            htmlForBody.Append("<img src=\"cid:");
            htmlForBody.Append(data.ContentId);
            htmlForBody.Append("\" />");
            streamsToBeClosed.Add(ms);
          }

          htmlForBody.Append("<br /><br /><br />");

          // The logo is added to every mail after all device sections, read from the resource
          // embedded in the executing assembly.
          Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.IxleNoLogo.gif");
          Attachment companyLogo = new Attachment(stream, "logo.gif", "image/gif");
          companyLogo.ContentId = Guid.NewGuid().ToString();
          mail.Attachments.Add(companyLogo);
          
          htmlForBody.Append("<img src=\"cid:");
          htmlForBody.Append(companyLogo.ContentId);
          htmlForBody.Append("\" /><br /><br />");

          htmlForBody.AppendLine("<i>This email was sent by Sample Equipment Company and DorlaTra remote monitoring, configuration and alarming software.</i>");
          htmlForBody.Append("<br /><br />");
          htmlForBody.Append("<div style=\"color:#666;font-size:10px;\">THIS SOFTWARE IS PROVIDED BY THE COPYRIGHT HOLDERS AND CONTRIBUTORS \"AS IS\" AND ANY EXPRESS OR IMPLIED WARRANTIES, INCLUDING, BUT NOT LIMITED TO, THE IMPLIED WARRANTIES OF MERCHANTABILITY AND FITNESS FOR A PARTICULAR PURPOSE ARE DISCLAIMED. IN NO EVENT SHALL THE COPYRIGHT OWNER OR CONTRIBUTORS BE LIABLE FOR ANY DIRECT, INDIRECT, INCIDENTAL, SPECIAL, EXEMPLARY, OR CONSEQUENTIAL DAMAGES (INCLUDING, BUT NOT LIMITED TO, PROCUREMENT OF SUBSTITUTE GOODS OR SERVICES; LOSS OF USE, DATA, OR PROFITS; OR BUSINESS INTERRUPTION) HOWEVER CAUSED AND ON ANY THEORY OF LIABILITY, WHETHER IN CONTRACT, STRICT LIABILITY, OR TORT (INCLUDING NEGLIGENCE OR OTHERWISE) ARISING IN ANY WAY OUT OF THE USE OF THIS SOFTWARE, EVEN IF ADVISED OF THE POSSIBILITY OF SUCH DAMAGE.</div>");
          htmlForBody.Append("<br /><br />");
          htmlForBody.Append("<div style=\"height:500px;\">&nbsp;</div>");
          htmlForBody.Append("</body></html>");
          
          // CR LF pairs, such as those AppendLine adds on Windows, become <br /> and each tab
          // becomes four non-breaking spaces; the replacement runs over the whole HTML, markup
          // included.
          mail.Body = htmlForBody.ToString().Replace("\r\n", "<br />").Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;");

          if (deviceIncluded)
          {
            try
            {
                // A new client per send reads Host, Port, UseSSL and the credentials at send time,
                // with a 15 second timeout; any exception from sending becomes a false return.
                using (SmtpClient client = new SmtpClient())
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.Network;
                    client.Timeout = 15000;
                    client.Host = Host;
                    client.Port = Port;
                    client.EnableSsl = this.UseSSL;
                    client.Credentials = new NetworkCredential(this.UserName, this.Password);
                    client.Send(mail);
                }
            }
            catch (Exception e)
            {
                return false;
            }
          }
        }
      }
      finally
      {
        // Runs on every exit, including the early returns inside the try block.
        foreach (MemoryStream ms in streamsToBeClosed)
          ms.Close();
        // Disposing the message also disposes its attachments and the logo stream.
        if (mail != null)
          mail.Dispose();
      }

      return true;
    }

    /// <summary>
    /// Sends one report covering the PastHoursIncluded hours that end at triggerDate, with a
    /// formatted message for each resolvable device and an optional chart over the same window.
    /// Return values follow SendEmailToRecepient: false for bad addresses or a failed send, true
    /// otherwise, even when nothing was sent.
    /// </summary>
    public bool SendReportToRecepient(string recepientEmailAddress, ReportConfiguration report, DateTime triggerDate)
    {
      StringBuilder htmlForBody = new StringBuilder();
      List<MemoryStream> streamsToBeClosed = new List<MemoryStream>();
      MailMessage mail = null;
      bool deviceIncluded = false;

      try
      {
        if (!string.IsNullOrEmpty(recepientEmailAddress))
        {
          mail = new MailMessage();
          try { mail.To.Add(recepientEmailAddress); }
          catch (Exception e) { return false; }

          try { mail.From = new MailAddress(FromAddress); }
          catch (Exception e) { return false; }

          mail.Subject = report.EmailSubject;
          mail.IsBodyHtml = true;
          // UTF-8 is sent base64-encoded, so no body line passes the SMTP line limit
          mail.BodyEncoding = Encoding.UTF8;

          htmlForBody.Append("<html><head></head><body>");

          DateTime reportEnd = triggerDate;
          // Example: triggerDate 14:00 with PastHoursIncluded 24 gives a window starting at 14:00
          // the previous day.
          DateTime reportStart = reportEnd.AddHours(-report.PastHoursIncluded);

          htmlForBody.Append("Reporting on data from ");
          htmlForBody.Append(reportStart.ToShortDateString() + " " + reportStart.ToShortTimeString());
          htmlForBody.Append(" through ");
          htmlForBody.Append(reportEnd.ToShortDateString() + " " + reportEnd.ToShortTimeString());
          htmlForBody.Append(".<br /><br />");

          foreach (ReportDeviceInfo deviceInfo in report.DeviceInfoList)
          {
            TrackedDevice device = DeviceManager.GetDevice(deviceInfo.DeviceGuid);
            // Unresolvable devices are skipped without any note in the body.
            if (device == null)
              continue;
            
            deviceIncluded = true;

            htmlForBody.Append(System.Web.HttpUtility.HtmlEncode(deviceInfo.FormatMessage(device, reportStart, reportEnd)));
            htmlForBody.AppendLine("<br /><br />");

            // Only devices flagged for a chart get one, drawn over the report window rather than
            // the device's full log.
            if (deviceInfo.IncludeChart)
            {
              Bitmap image = ChartRenderer.DrawChart(672, 238, device, reportStart, reportEnd, device.MinChartValue, device.MaxChartValue);
              MemoryStream ms = new MemoryStream();
              image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
              image.Dispose();
              ms.Seek(0, SeekOrigin.Begin);
              Attachment data = new Attachment(ms, "ReportChart.jpg", "image/jpeg");

              data.ContentId = Guid.NewGuid().ToString();

              mail.Attachments.Add(data);

              htmlForBody.Append("<img src=\"cid:");
              htmlForBody.Append(data.ContentId);
              htmlForBody.Append("\" />");
              htmlForBody.AppendLine("<br /><br />");
              streamsToBeClosed.Add(ms);
            }
          }

          htmlForBody.Append("<br /><br /><br />");

          Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.IxleNoLogo.gif");
          Attachment companyLogo = new Attachment(stream, "logo.gif", "image/gif");
          companyLogo.ContentId = Guid.NewGuid().ToString();
          mail.Attachments.Add(companyLogo);

          htmlForBody.Append("<img src=\"cid:");
          htmlForBody.Append(companyLogo.ContentId);
          htmlForBody.Append("\" /><br /><br />");

          htmlForBody.AppendLine("<i>This email was sent by Sample Equipment Company and DorlaTra remote monitoring, configuration and alarming software.</i>");
          htmlForBody.Append("<br /><br />");
          htmlForBody.Append("<div style=\"color:#666;font-size:10px;\">THIS SOFTWARE IS PROVIDED BY THE COPYRIGHT HOLDERS AND CONTRIBUTORS \"AS IS\" AND ANY EXPRESS OR IMPLIED WARRANTIES, INCLUDING, BUT NOT LIMITED TO, THE IMPLIED WARRANTIES OF MERCHANTABILITY AND FITNESS FOR A PARTICULAR PURPOSE ARE DISCLAIMED. IN NO EVENT SHALL THE COPYRIGHT OWNER OR CONTRIBUTORS BE LIABLE FOR ANY DIRECT, INDIRECT, INCIDENTAL, SPECIAL, EXEMPLARY, OR CONSEQUENTIAL DAMAGES (INCLUDING, BUT NOT LIMITED TO, PROCUREMENT OF SUBSTITUTE GOODS OR SERVICES; LOSS OF USE, DATA, OR PROFITS; OR BUSINESS INTERRUPTION) HOWEVER CAUSED AND ON ANY THEORY OF LIABILITY, WHETHER IN CONTRACT, STRICT LIABILITY, OR TORT (INCLUDING NEGLIGENCE OR OTHERWISE) ARISING IN ANY WAY OUT OF THE USE OF THIS SOFTWARE, EVEN IF ADVISED OF THE POSSIBILITY OF SUCH DAMAGE.</div>");
          htmlForBody.Append("<br /><br />");
          htmlForBody.Append("<div style=\"height:500px;\">&nbsp;</div>");


          htmlForBody.Append("</body></html>");

          mail.Body = htmlForBody.ToString().Replace("\r\n", "<br />").Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;");

          // When no listed device resolved, no email goes out, yet the method still returns true.
          if (deviceIncluded)
          {
            try
            {
                using (SmtpClient client = new SmtpClient())
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.Network;
                    client.Timeout = 15000;
                    client.Host = Host;
                    client.Port = Port;
                    client.EnableSsl = this.UseSSL;
                    client.Credentials = new NetworkCredential(this.UserName, this.Password);
                    client.Send(mail);
                }
            }
            catch (Exception e)
            {
                return false;
            }
          }
        }
      }
      finally
      {
        foreach (MemoryStream ms in streamsToBeClosed)
          ms.Close();
        // Disposing the message also disposes its attachments and the logo stream.
        if (mail != null)
          mail.Dispose();
      }

      return true;
    }

    /// <summary>
    /// Builds the activity rows: a sentinel at reportStart, one row per filter run found in the
    /// filter device's accumulated-time log inside the window, and a sentinel at reportEnd, then
    /// fills fresh and used oil levels on every row from the two sensors. With no filter device the
    /// list is empty, and a missing sensor leaves its level unset here.
    /// </summary>
    private List<SmartOilRecord> BuildSmartOilRecordList(ReportConfiguration report, DateTime reportStart, DateTime reportEnd)
    {
      List<SmartOilRecord> smartOilRecords = new List<SmartOilRecord>();
      TrackedDevice filterDevice = DeviceManager.GetDevice(report.FilterDeviceGuid);
      TrackedDevice freshOilSensor = DeviceManager.GetDevice(report.FreshOilDeviceGuid);
      TrackedDevice usedOilSensor = DeviceManager.GetDevice(report.UsedOilDeviceGuid);

      if (filterDevice != null)
      {
        SmartOilRecord record = new SmartOilRecord();
        record.FilterOnDate = reportStart;
        record.FilterOffDate = reportStart;
        smartOilRecords.Add(record);
        
        List<LogRecord> logRecords = filterDevice.LoggedData.GetAllAccumulatedTimeRecords();
        bool on = false;
        LogRecord prev = null;
        SmartOilRecord current = null;
        foreach (LogRecord log in logRecords)
        {
          // Only logs inside the closed window from reportStart to reportEnd count; prev tracks
          // the last in-window log, not the last log overall.
          if (DateTime.Compare(reportStart, log.EventTime) <= 0 && DateTime.Compare(reportEnd, log.EventTime) >= 0)  // filter range for times displayed
          {
            if (null != prev)
            {
              // A rising accumulated value between consecutive logs means the filter ran. Example:
              // values 5, 6, 7, 7 at 10:00 to 10:03 open a run at 10:00 when 6 follows 5, keep it
              // open at 7, and close it at 10:02 when 7 repeats, since the off time is the
              // previous log's time.
              if (prev.Value < log.Value) // filter is on
              {
                if (!on)
                {
                  on = true;
                  current = new SmartOilRecord();
                  current.FilterOnDate = prev.EventTime;
                }
              }
              else // filter is off
              {
                if (on)
                {
                  on = false;
                  if (null != current)
                  {
                    current.FilterOffDate = prev.EventTime;
                    smartOilRecords.Add(current);
                    current = null; // begin again

                  }
                }
              }
            }

            prev = log;
          }
        }

        // A run still open when the in-window logs end is closed at the last of them; current is
        // only set once prev is non-null, so prev is valid here.
        if (null  != current)
        {
          current.FilterOffDate = prev.EventTime;
          smartOilRecords.Add(current);
          current = null; // begin again
        }

        // End the report at the end range:
        SmartOilRecord lastRecord = new SmartOilRecord();
        lastRecord.FilterOnDate = reportEnd;
        lastRecord.FilterOffDate = reportEnd;
        smartOilRecords.Add(lastRecord);
      }

      if (freshOilSensor != null)
      {
        List<LogRecord> logRecords = freshOilSensor.LoggedData.GetAllLogRecords();
        int i = 0;
        float value = 0;
        // Rows and log records are walked together with one index i that is never reset, so this
        // expects both in ascending time order, and each row takes the latest reading at or before
        // its FilterOnDate. Example: readings 40 at 09:00 and 35 at 11:00, with rows at 10:00 and
        // 12:00, give 40 then 35.
        foreach(SmartOilRecord record in smartOilRecords)
        {
          // A row with no new reading at or before its time keeps the previous row's level. The
          // first row starts at 0.
          record.FreshOilLevel = value;
          for (; i < logRecords.Count; ++i)
          {
            LogRecord log = logRecords[i];
            if (DateTime.Compare(log.EventTime, record.FilterOnDate) <= 0)
            {
              value = log.Value;
              record.FreshOilLevel = log.Value;
            }
            else
              break;
          }
        }
      }

      if (usedOilSensor != null)
      {
        // The same forward fill as the fresh oil pass, applied to the used oil sensor's readings.
        List<LogRecord> logRecords = usedOilSensor.LoggedData.GetAllLogRecords();
        int i = 0;
        float value = 0;
        foreach (SmartOilRecord record in smartOilRecords)
        {
          record.UsedOilLevel = value;
          for (; i < logRecords.Count; ++i)
          {
            LogRecord log = logRecords[i];
            if (DateTime.Compare(log.EventTime, record.FilterOnDate) <= 0)
            {
              value = log.Value;
              record.UsedOilLevel = log.Value;
            }
            else
              break;
          }
        }
      }

      return smartOilRecords;
    }

    /// <summary>
    /// Sends the smart oil table for the PastHoursIncluded hours ending at triggerDate. Unlike the
    /// other two senders it sends whenever both addresses parse, even if the table holds only
    /// headers; it returns false only for a bad address or a failed send.
    /// </summary>
    public bool SendSmartOilActivityReportToRecepient(string recepientEmailAddress, ReportConfiguration report, DateTime triggerDate)
    {
      StringBuilder htmlForBody = new StringBuilder();
      List<MemoryStream> streamsToBeClosed = new List<MemoryStream>();
      MailMessage mail = null;
      bool regularEmailSent = false;

      try
      {
        if (!string.IsNullOrEmpty(recepientEmailAddress))
        {
          mail = new MailMessage();
          try { mail.To.Add(recepientEmailAddress); }
          catch (Exception e) { return false; }

          try { mail.From = new MailAddress(FromAddress); }
          catch (Exception e) { return false; }

          mail.Subject = report.EmailSubject;
          mail.IsBodyHtml = true;
          // UTF-8 is sent base64-encoded, so no body line passes the SMTP line limit
          mail.BodyEncoding = Encoding.UTF8;

          htmlForBody.Append("<html><head></head><body>");

          DateTime reportEnd = triggerDate;
          DateTime reportStart = reportEnd.AddHours(-report.PastHoursIncluded);

          // Free-text report fields are HTML-encoded before insertion; the dates and fryer count
          // are produced here and inserted as they are.
          htmlForBody.Append(string.Format("<p style='font-weight:bold;'>Smart Oil Activity Report<br /><span style='font-weight:normal;'>{0}</span></p>", System.Web.HttpUtility.HtmlEncode(report.ExtendedTitle)));

          htmlForBody.Append("<table border='0' cellpadding='1' cellspacing='0'>");
          htmlForBody.Append(string.Format("<tr><td style='width:150px;font-weight:bold;color:#555555;vertical-align:top;'>Customer Name:</td><td>{0}</td></tr>", System.Web.HttpUtility.HtmlEncode(report.CustomerName)));
          htmlForBody.Append(string.Format("<tr><td style='width:150px;font-weight:bold;color:#555555;'>Store Address:</td><td>{0}</td></tr>", 
            System.Web.HttpUtility.HtmlEncode(report.StoreAddress)));
          htmlForBody.Append(string.Format("<tr><td style='width:150px;font-weight:bold;color:#555555;'>Date Range:</td><td>{0} {1} through {2} {3}</td></tr>",
            reportStart.ToShortDateString(), reportStart.ToShortTimeString(),
            reportEnd.ToShortDateString(), reportEnd.ToShortTimeString()));
          htmlForBody.Append(string.Format("<tr><td style='width:150px;font-weight:bold;color:#555555;'>Reporting To:</td><td>{0}</td></tr>", System.Web.HttpUtility.HtmlEncode(report.ReportingTo)));
          htmlForBody.Append(string.Format("<tr><td style='width:150px;font-weight:bold;color:#555555;'># Fryers:</td><td>{0}</td></tr>", report.NumberOfFryers.ToString()));
          htmlForBody.Append("</table>");

          // Two header rows: the repeated Filter Activity heading sits over the Time On and Time
          // Off cells of the second row.
          htmlForBody.Append("<p style='text-align:center;'><table border='1' cellpadding='1' cellspacing='0'>");
          htmlForBody.Append("<tr>");
          htmlForBody.Append("<td style='padding-left:5px;padding-right:20px;font-weight:bold;vertical-align:top;'>Date</td>");
          htmlForBody.Append("<td style='padding-left:5px;padding-right:20px;font-weight:bold;vertical-align:top;'>Filter Activity</td>");
          htmlForBody.Append("<td style='padding-left:5px;padding-right:20px;font-weight:bold;vertical-align:top;'>Filter Activity</td>");
          htmlForBody.Append("<td style='padding-left:5px;padding-right:20px;font-weight:bold;vertical-align:top;'>Total Minutes</td>");
          htmlForBody.Append("<td style='padding-left:5px;padding-right:20px;font-weight:bold;vertical-align:top;'>Fresh Oil</td>");
          htmlForBody.Append("<td style='padding-left:5px;padding-right:20px;font-weight:bold;vertical-align:top;'>Used Oil</td>");
          htmlForBody.Append("</tr>");
          htmlForBody.Append("<tr>");
          htmlForBody.Append("<td style='padding-left:5px;padding-right:20px;font-weight:bold;vertical-align:top;'>&nbsp;</td>");
          htmlForBody.Append("<td style='padding-left:5px;padding-right:20px;font-weight:bold;vertical-align:top;'>Time On</td>");
          htmlForBody.Append("<td style='padding-left:5px;padding-right:20px;font-weight:bold;vertical-align:top;'>Time Off</td>");
          htmlForBody.Append("<td style='padding-left:5px;padding-right:20px;font-weight:bold;vertical-align:top;'>&nbsp;</td>");
          htmlForBody.Append("<td style='padding-left:5px;padding-right:20px;font-weight:bold;vertical-align:top;'>Inv Lbs</td>");
          htmlForBody.Append("<td style='padding-left:5px;padding-right:20px;font-weight:bold;vertical-align:top;'>Inv Lbs</td>");
          htmlForBody.Append("</tr>");

          List<SmartOilRecord> smartOilRecords = BuildSmartOilRecordList(report, reportStart, reportEnd);
          
          // The first row is labelled Beginning Inventory and the last Ending Inventory, showing
          // only oil levels; with a filter device these are the reportStart and reportEnd
          // sentinels, so every row between them is a filter run.
          for (int i = 0; i < smartOilRecords.Count; ++i)
          {
            SmartOilRecord record = smartOilRecords[i];
            
            // Middle rows show whole minutes of the run plus the TimeSpan's seconds component, so
            // 10:00:00 to 11:02:30 gives 62 min 30 sec; levels use #,#0.#, so 1234.56 shows as
            // 1,234.6.
            if (i == 0)
              htmlForBody.Append(string.Format("<tr><td style='padding-left:5px;padding-right:5px;'>Beginning Inventory</td><td style='padding-left:5px;padding-right:5px;'>&nbsp;</td><td style='padding-left:5px;padding-right:5px;'>&nbsp;</td><td style='padding-left:5px;padding-right:5px;'>&nbsp;</td><td style='padding-left:5px;padding-right:5px;'>{0} Lbs</td><td style='padding-left:5px;padding-right:5px;'>{1} Lbs</td></tr>", record.FreshOilLevel.ToString("#,#0.#"), record.UsedOilLevel.ToString("#,#0.#")));
            else if (i == smartOilRecords.Count - 1)
              htmlForBody.Append(string.Format("<tr><td style='padding-left:5px;padding-right:5px;'>Ending Inventory</td><td style='padding-left:5px;padding-right:5px;'>&nbsp;</td><td style='padding-left:5px;padding-right:5px;'>&nbsp;</td><td style='padding-left:5px;padding-right:5px;'>&nbsp;</td><td style='padding-left:5px;padding-right:5px;'>{0} Lbs</td><td style='padding-left:5px;padding-right:5px;'>{1} Lbs</td></tr>", record.FreshOilLevel.ToString("#,#0.#"), record.UsedOilLevel.ToString("#,#0.#")));
            else
              htmlForBody.Append(
                string.Format("<tr><td style='padding-left:5px;padding-right:5px;'>{0}</td><td style='padding-left:5px;padding-right:5px;'>{1}</td><td style='padding-left:5px;padding-right:5px;'>{2}</td><td style='padding-left:5px;padding-right:5px;'>{3} min {4} sec</td><td style='padding-left:5px;padding-right:5px;'>{5} Lbs</td><td style='padding-left:5px;padding-right:5px;'>{6} Lbs</td></tr>", 
                record.FilterOnDate.ToString("MM/dd"),
                record.FilterOnDate.ToString("hh:mm tt"),
                record.FilterOffDate.ToString("hh:mm tt"), 
                Math.Floor(record.FilterOffDate.Subtract(record.FilterOnDate).TotalMinutes).ToString("0"),
                record.FilterOffDate.Subtract(record.FilterOnDate).Seconds.ToString("0"),
                record.FreshOilLevel.ToString("#,#0.#"), 
                record.UsedOilLevel.ToString("#,#0.#")));
          }

          htmlForBody.Append("</table></p>");

          // Set once the table is built, so the send below depends only on reaching this point.
          regularEmailSent = true;

          htmlForBody.Append("<br /><br /><br />");

          Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.IxleNoLogo.gif");
          Attachment companyLogo = new Attachment(stream, "logo.gif", "image/gif");
          companyLogo.ContentId = Guid.NewGuid().ToString();
          mail.Attachments.Add(companyLogo);

          htmlForBody.Append("<img src=\"cid:");
          htmlForBody.Append(companyLogo.ContentId);
          htmlForBody.Append("\" /><br /><br />");

          htmlForBody.AppendLine("<i>This email was sent by Sample Equipment Company and DorlaTra remote monitoring, configuration and alarming software.</i>");
          htmlForBody.Append("<br /><br />");
          htmlForBody.Append("<div style=\"color:#666;font-size:10px;\">THIS SOFTWARE IS PROVIDED BY THE COPYRIGHT HOLDERS AND CONTRIBUTORS \"AS IS\" AND ANY EXPRESS OR IMPLIED WARRANTIES, INCLUDING, BUT NOT LIMITED TO, THE IMPLIED WARRANTIES OF MERCHANTABILITY AND FITNESS FOR A PARTICULAR PURPOSE ARE DISCLAIMED. IN NO EVENT SHALL THE COPYRIGHT OWNER OR CONTRIBUTORS BE LIABLE FOR ANY DIRECT, INDIRECT, INCIDENTAL, SPECIAL, EXEMPLARY, OR CONSEQUENTIAL DAMAGES (INCLUDING, BUT NOT LIMITED TO, PROCUREMENT OF SUBSTITUTE GOODS OR SERVICES; LOSS OF USE, DATA, OR PROFITS; OR BUSINESS INTERRUPTION) HOWEVER CAUSED AND ON ANY THEORY OF LIABILITY, WHETHER IN CONTRACT, STRICT LIABILITY, OR TORT (INCLUDING NEGLIGENCE OR OTHERWISE) ARISING IN ANY WAY OUT OF THE USE OF THIS SOFTWARE, EVEN IF ADVISED OF THE POSSIBILITY OF SUCH DAMAGE.</div>");
          htmlForBody.Append("<br /><br />");
          htmlForBody.Append("<div style=\"height:500px;\">&nbsp;</div>");


          htmlForBody.Append("</body></html>");

          mail.Body = htmlForBody.ToString().Replace("\r\n", "<br />").Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;");

          if (regularEmailSent)
          {
            try
            {
                using (SmtpClient client = new SmtpClient())
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.Network;
                    client.Timeout = 15000;
                    client.Host = Host;
                    client.Port = Port;
                    client.EnableSsl = this.UseSSL;
                    client.Credentials = new NetworkCredential(this.UserName, this.Password);
                    client.Send(mail);
                }
            }
            catch (Exception e)
            {
                return false;
            }
          }
        }
      }
      finally
      {
        foreach (MemoryStream ms in streamsToBeClosed)
          ms.Close();
        // Disposing the message also disposes its attachments and the logo stream.
        if (mail != null)
          mail.Dispose();
      }
      return true;
    }

    /// <summary>
    /// Tests the settings by sending a short message from FromAddress to a fixed probe address;
    /// success sets Verified and returns true. On any exception the user is asked in a Yes/No box
    /// whether to keep the unverified settings: Yes returns true without setting Verified, No
    /// returns false.
    /// </summary>
    public bool VerifyEmailSettings(System.Windows.Forms.Form currentForm)
    {
      bool ret = false;
      try
      {
          SmtpClient client = new SmtpClient();
          client.DeliveryMethod = SmtpDeliveryMethod.Network;
          client.Timeout = 15000;
          client.Host = Host;
          client.Port = Port;
          client.EnableSsl = this.UseSSL;
          client.Credentials = new NetworkCredential(this.UserName, this.Password);
          client.Send(FromAddress, "verify@mailcheck.example", "Verifying", "Verifying");
      
          Verified = true;
          ret = true;
      }
      catch (Exception ex)
      {
        // The bracketed form is replaced first so the angle brackets go too; the user then sees
        // "Outbound Email" instead of the probe address.
        string strippedException = ex.Message.Replace("<verify@mailcheck.example>", "Outbound Email").Replace("verify@mailcheck.example", "Outbound Email");
        System.Windows.Forms.DialogResult userChoice = System.Windows.Forms.MessageBox.Show(currentForm, "Validation of the email configuration failed with the message:\r\n\"" + strippedException + "\"\r\n\r\nWould you like to save these unverified settings?", "Email Configuration", System.Windows.Forms.MessageBoxButtons.YesNo);
        
        if (userChoice == System.Windows.Forms.DialogResult.Yes)
          ret = true;
      }

      return ret;
    }

    /// <summary>
    /// Wraps the Serialize_V3 array in BinaryFormatter bytes, which Deserialize_V2 reads back.
    /// </summary>
    public byte[] Serialize_V2()
    {
      object[] dataParts = Serialize_V3();

      System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
      MemoryStream ms = new MemoryStream();
      formatter.Serialize(ms, dataParts);
      return ms.ToArray();
    }

    public object[] Serialize_V3()
    {
      // Slot order is the stored format; Deserialize_V3 reads the same indexes, so any change must
      // be made in both places.
      object[] values = new object[9];
      values[0] = Host;
      values[1] = Port;
      values[2] = UserName;
      values[3] = Password;
      values[4] = FromAddress;
      values[5] = UseSSL;
      values[6] = Verified;
      values[7] = ThrottleSetting;

      // MinValue is stored as null, so an unset time round-trips as null and is restored as the
      // MinValue default.
      if (DateTime.MinValue.Equals(LastSendSuccess))
        values[8] = null;
      else
        values[8] = LastSendSuccess;

      return values;
    }

    /// <summary>
    /// Expects at least nine slots holding the types Serialize_V3 writes; a wrong boxed type throws
    /// InvalidCastException and a short array throws IndexOutOfRangeException.
    /// </summary>
    public static EmailConfiguration Deserialize_V3(object[] values)
    {
      EmailConfiguration emailConfig = new EmailConfiguration();
      emailConfig.Host = (string)values[0];
      emailConfig.Port = (int)values[1];
      emailConfig.UserName = (string)values[2];
      emailConfig.Password = (string)values[3];
      emailConfig.FromAddress = (string)values[4];
      emailConfig.UseSSL = (bool)values[5];
      // Assigned after the connection properties because their setters clear Verified.
      emailConfig.Verified = (bool)values[6];
      emailConfig.ThrottleSetting = (EmailThrottleEnum)values[7];
      // Null leaves LastSendSuccess at DateTime.MinValue.
      if (values[8] != null)
        emailConfig.LastSendSuccess = (DateTime)values[8];
      return emailConfig;
    }

    public static EmailConfiguration Deserialize_V2(byte[] data)
    {
      System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
      // The binder limits the types the formatter will resolve to those listed in SettingsBinder.
      formatter.Binder = new SettingsBinder();
      MemoryStream ms = new MemoryStream(data);
      object[] values = (object[])formatter.Deserialize(ms);
      return Deserialize_V3(values);
    }

    private sealed class SettingsBinder : System.Runtime.Serialization.SerializationBinder
    {
      /// <summary>
      /// Matched by full type name only, ignoring the assembly name passed in; every type that can
      /// appear in a Serialize_V3 array must be listed here.
      /// </summary>
      private static readonly Type[] allowedTypes = { typeof(object[]), typeof(string), typeof(int), typeof(bool), typeof(DateTime), typeof(EmailThrottleEnum) };

      public override Type BindToType(string assemblyName, string typeName)
      {
        foreach (Type allowed in allowedTypes)
          if (allowed.FullName == typeName)
            return allowed;
        // Any other type name aborts deserialization with this exception, which propagates out of
        // Deserialize_V2.
        throw new System.Runtime.Serialization.SerializationException("Unexpected type in email settings: " + typeName);
      }
    }
  }
}
