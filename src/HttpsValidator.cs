/*
 * Adds and removes a process-wide ServicePointManager certificate check that accepts a server
 * certificate only when the TLS policy reports no errors. InstallSSLAuth and UninstallSSLAuth are
 * paired around each request in try/finally by both callers in this code.
 */
using System.Net.Security;
using System.Net;
using System.Security.Cryptography.X509Certificates;

/// <summary>HTTPS（SSL）认证验证器辅助类。</summary>
public class HttpsValidator
{
    //校验服务器证书的https协议认证
    public static void InstallSSLAuth()
    {
        ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)System.Delegate.Combine(ServicePointManager.ServerCertificateValidationCallback, new RemoteCertificateValidationCallback(HttpsValidator.ValidateServerCertificate)); 
    }

    public static void UninstallSSLAuth()
    {
        // Delegate.Remove matches delegates by method and target, so this new delegate instance
        // still removes the one added by InstallSSLAuth.
        ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)System.Delegate.Remove(ServicePointManager.ServerCertificateValidationCallback, new RemoteCertificateValidationCallback(HttpsValidator.ValidateServerCertificate)); 
    }

    private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslpolicyerrors)
    {    
        return sslpolicyerrors == SslPolicyErrors.None;    
    }     
}
