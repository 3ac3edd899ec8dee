/*
 * Builds a mailto URL from optional lists of recipients, cc and bcc addresses, plus a subject and
 * body. Query parameters are appended in a fixed order, and fFirstTag decides whether each one
 * starts with "?" or "&".
 */
using UnityEngine;

public class SellariaMailToUrlBuilder
{
	private static string plusEscapeCode = "cxgThy";
	
	 public static string MailToBuilder(string[] recipients = null, string[] ccRecipients = null, string[] bccRecipients = null, string subject = null, string body = null)
	 {
		 bool fFirstTag = true;
		 string url = "mailto:";
		
		 // recipients	
		 if (recipients != null && recipients.Length > 0)
		 {
			 AddReceipients(recipients, ref url);
		 }
		 else
		 {
			 // When there are no recipients, an empty to parameter is written, so every later
			 // parameter starts with "&".
			 url += "?to=";
			 fFirstTag = false;
		 }
		
		 // cc recipients
		 if (ccRecipients != null && ccRecipients.Length > 0)
		 {
			 if (fFirstTag)
			 {
				 url += "?";
				 fFirstTag = false;
			 }
			 else
			 {
				 url += "&";
			 }
			 url += "cc=";
			 AddReceipients(ccRecipients, ref url);
		 }
		
		 // bcc recipients
		 if (bccRecipients != null && bccRecipients.Length > 0)
		 {
			 if (fFirstTag)
			 {
				 url += "?";
				 fFirstTag = false;
			 }
			 else
			 {
				 url += "&";
			 }
			 url += "bcc=";
			 AddReceipients(bccRecipients, ref url);
		 }
		
		 // subjecy
		 if (!string.IsNullOrEmpty(subject))
		 {
			 if (fFirstTag)
			 {
				 url += "?";
				 fFirstTag = false;
			 }
			 else
			 {
				 url += "&";
			 }
			 // EscapeURL encodes spaces as "+". A literal "+" is first swapped for a letter-only
			 // marker that escaping leaves unchanged. After escaping, "+" becomes "%20" and the
			 // marker becomes "%2B", so "a+b c" becomes "a%2Bb%20c".
			 url += "subject=" + WWW.EscapeURL(subject.Replace("+", plusEscapeCode)).Replace("+", "%20").Replace(plusEscapeCode, "%2B");
		 }
		
		 // body
		 if (!string.IsNullOrEmpty(body))
		 {
			 if (fFirstTag)
			 {
				 url += "?";
				 fFirstTag = false;
			 }
			 else
			 {
				 url += "&";
			 }
			 url += "body=" + WWW.EscapeURL(body.Replace("+", plusEscapeCode)).Replace("+", "%20").Replace(plusEscapeCode, "%2B");
		 }

		 return url;
	 }
	
    private static void AddReceipients(string[] recipients, ref string url)
    {
        int i = 0;
        bool firstEmailAddress = true;
        // Callers pass only non-empty arrays, so the do-while's first read is in range. Null or
        // empty entries are skipped without a comma, so ["a@x", "", "b@y"] gives "a@x,b@y".
        do
        {
            if (string.IsNullOrEmpty(recipients[i]) == false)
            {
                if (firstEmailAddress == false)
                {
                    url += ",";
                }
                else
                {
                    firstEmailAddress = false;
                }
                url += recipients[i];
            }

            ++i;

        } while (i < recipients.Length);
    }
	
}
