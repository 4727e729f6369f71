/*
 * Provides a stricter HTTPS check that Initialize installs process-wide: a server certificate
 * passes only with no policy errors, a subject containing CN=*.corp.example, and an expiry still
 * in the future.
 */
using System;
using System.Net.Security;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace IxroMex.ELRANIX.Droid
{
    public class httpsValidation
    {
        public static void Initialize()
        {
            ServicePointManager.ServerCertificateValidationCallback =
                new RemoteCertificateValidationCallback(OnValidateCertificate);
        }
        static bool OnValidateCertificate(Object sender, X509Certificate certificate, X509Chain chain,
                                          SslPolicyErrors sslPolicyErrors)
        {
            string certSubject = certificate?.GetName();
            string certExpDate = certificate?.GetExpirationDateString();

            if (sslPolicyErrors == SslPolicyErrors.None && certSubject != null && certSubject.Contains("CN=*.corp.example"))
            {
                // The expiry string is parsed with the current culture, and the certificate counts
                // as valid only while the local time is strictly before it.
                if(DateTime.Now < DateTime.Parse(certExpDate))
                {
                    return true;
                }
            }
            return false;

            
        }
    }
}
