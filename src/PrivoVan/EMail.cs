using System;
using System.Net.Mail;


namespace PrivoVan {
  /// <summary>
  /// Small mail helper: checks an address and sends a plain text mail over SMTP.
  /// Host and sender are set once by Init and kept for all later Send calls.
  /// </summary>
  public static class EMail {

    private static string _host;
    private static string _sender;


    /// <summary>
    /// True if pAddr is a single plain address like "name@domain.tld": no display name, no
    /// blanks, and a host part with a dot inside.
    /// </summary>
    public static bool IsAddr(string pAddr) {
      if (String.IsNullOrEmpty(pAddr) || pAddr.IndexOf(' ') >= 0) {
        return false;
      }
      try {
        MailAddress ma = new MailAddress(pAddr);
        int dot = ma.Host.IndexOf('.');
        return ma.Address == pAddr && dot > 0 && !ma.Host.EndsWith(".");
      }
      catch (FormatException) {
        return false;
      }
    }


    /// <summary>
    /// Sets the SMTP host and the sender address used by Send.
    /// </summary>
    public static void Init(string pHost, string pSender) {
      _host = pHost;
      _sender = pSender;
    }


    /// <summary>
    /// Sends a plain text mail to pTo; returns false if Init was not called or sending fails.
    /// </summary>
    public static bool Send(string pTo, string pSubject, string pText) {
      // Without Init, host and sender are null and the send throws into the catch.
      try {
        using (MailMessage msg = new MailMessage(_sender, pTo, pSubject, pText))
        using (SmtpClient client = new SmtpClient(_host)) {
          client.Send(msg);
        }
        return true;
      }
      catch (Exception) {
        return false;
      }
    }
  }
}
