/*
 * Installs a process-wide TLS certificate validation callback on ServicePointManager. A static
 * flag makes later calls to SetupHttpClient return without replacing it. The callback accepts a
 * certificate when chain problems are the only reported error and every rebuilt chain succeeds.
 * Chain statuses that merely report an unknown revocation status are skipped. Any other policy
 * error, such as a name mismatch, rejects the certificate.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public static class HttpUtilities
{
    /// <summary>
    /// Set only after the callback has been assigned; once true, SetupHttpClient returns at once.
    /// </summary>
    private static bool httpClientSetupped = false;

    public static void SetupHttpClient()
    {
        if (httpClientSetupped)
            return;

        ServicePointManager.ServerCertificateValidationCallback =
            new RemoteCertificateValidationCallback(
                (object sender,
                X509Certificate certificate,
                X509Chain chain,
                System.Net.Security.SslPolicyErrors sslPolicyErrors) =>
                {
                    // Only chain errors are looked into; any other error, such as a name mismatch, fails.
                    bool isOk = (sslPolicyErrors & ~System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) == System.Net.Security.SslPolicyErrors.None;
                    // If there are errors in the certificate chain,
                    // look at each error to determine the cause.
                    if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
                    {
                        // Statuses are checked in order, and the first failed rebuild sets the
                        // result to false and ends the loop. When no policy error was reported,
                        // this block is skipped and the callback returns true.
                        for (int i = 0; i < chain.ChainStatus.Length; i++)
                        {
                            if (chain.ChainStatus[i].Status == System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown)
                            {
                                continue;
                            }

                            // Each status that is not skipped rebuilds the same chain with online
                            // revocation checks over every element. TimeSpan(0, 1, 0) is hours,
                            // minutes, seconds, so URL retrieval may take up to one minute per
                            // rebuild.
                            chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.EntireChain;
                            chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
                            chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                            chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.NoFlag;

                            bool chainIsValid = chain.Build((X509Certificate2)certificate);
                            if (!chainIsValid)
                            {
                                isOk = false;
                                break;
                            }
                        }
                    }
                    return isOk;
                });
        httpClientSetupped = true;
    }
}
