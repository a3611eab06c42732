/*
 * Puts a TLS endpoint on a free loopback port and relays every decrypted connection to the test
 * backend's port. This lets code that insists on https still reach the plain-HTTP backend. The
 * constructor starts listening, publishes the port, makes the process accept any server
 * certificate and starts the accept loop in the background. Each accepted connection gets its own
 * task, which connects to the backend, completes the TLS handshake with the embedded certificate
 * and copies bytes both ways. Dispose clears the certificate callback and stops the listener,
 * which ends the accept loop.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using NORVITRO.Services.Tests;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// HTTPS in front of the test backend, for code that builds its https address itself from the
    /// host name (the log upload): each connection is decrypted and passed on to the backend.
    /// </summary>
    public sealed class TlsFront : IDisposable
    {
        // A self-signed certificate for 127.0.0.1 with its key (PKCS#12, no password), made for these tests.
        private const string Pfx = @"
            MIIJEAIBAzCCCNoGCSqGSIb3DQEHAaCCCMsEggjHMIIIwzCCA3oGCSqGSIb3DQEHAaCCA2sEggNnMIIDYzCCA18GCyqGSIb3DQEM
            CgEDoIIDJzCCAyMGCiqGSIb3DQEJFgGgggMTBIIDDzCCAwswggHzoAMCAQICFCxZkmBTQMQT2S2oC23yrIZhwZ8VMA0GCSqGSIb3
            DQEBCwUAMBQxEjAQBgNVBAMMCTEyNy4wLjAuMTAgFw0yNjEyMTQwNjE1NTdaGA8yMTI2MTEyMDA2MTU1N1owFDESMBAGA1UEAwwJ
            MTI3LjAuMC4xMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA7XlWF1QmkBa071k+i0Byc/tgn54lkJPmgHoCdTaGwxVa
            iSJGnLdAixcB4Ri2j7T7N4zeuAy2M0KGAQTgbTk34MMLyToKHOOoCZiMbMlZ21cGXI5DQ5hMjW7hiRwqf1qX/e1yLCvUE2d9CfES
            e01/O3ckUMmCLKJEeFy11CKZQsN4by7KIWMqWvFxDJ9xRejpi9e6+ohExNHBTB9thSOuI1Gg5Gn+Gdlj5/EJA0vNuA/Vb+yBW9l9
            +KZu+EPH6+kFmaLA05XCfNoqb/Mxy9YFvF6gjixgwqk3jETeT1/zO8oAZmsVwRXdRJCqZi8BLB+I3WwZx/DelmNb/YDR+aRMawID
            AQABo1MwUTAdBgNVHQ4EFgQUqCvvoOa2nnxakMw+5r9GHrEX7rwwHwYDVR0jBBgwFoAUqCvvoOa2nnxakMw+5r9GHrEX7rwwDwYD
            VR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOCAQEAv2Mc/YrHkPYAWsrRV01TT7VbAqT4yjeE20n3VMb/5mz7B1la1M58ImGM
            gAp79eqL9sOYuSADIYWFChXlhj3fNFSLdjdAsRAEyV258WzjPxOVWGN+6TgFtjGLlLgWtX+Q70TYkjO6eIRmFB9M7/J1py0nCBu8
            N2a6S52TFUKHc9Acz10G9DOnwiliMRrWy6zijbaZtTVwNzS84BVmjLUKIQxqyOeoMR9jrsoLHWo9HNSrpK/2+o/4iIInZ6uWkjDn
            i3WrH+8k4UD+7C/LVPXiyHJ1cdtONnkCkm1RMa4PLHvqequvIXMFxhu5pwzsDMxTcmoA3w+JzlIyZ8sQiQgraDElMCMGCSqGSIb3
            DQEJFTEWBBQENVZGmKFZQfvo8m6mQuxgSn/BYDCCBUEGCSqGSIb3DQEHAaCCBTIEggUuMIIFKjCCBSYGCyqGSIb3DQEMCgECoIIE
            7jCCBOowHAYKKoZIhvcNAQwBAzAOBAiv1TzyKVY1BAICCAAEggTIVDhAoWcy1oOYTNylBTWtiUEVFK4m5CwDs2OTt0FfJ708Ngz/
            nq8stMCaW1/xUTS96OpLZZeZi2Ereyc9f9maJwMT2vmrZaYKo1CqAXamDbY682QCSgh11+MncTKQnJzUwbMLE8+vRPSESbjdC7Al
            mkks0KaAId3CAqq1AFz4AM/s0UlwvStAQqEm7YcL6ayILlntrUbrvYhQX7hEbtAE/jhiYUSC//UqCvCYDhcWP2l9lB6kKAGOri21
            UxSOMXFzToKXjGkb3MZehlJOJoFWYg87n+WrLJOLzJZQxdfWDL5D4zFT0doqW//1biifz6MtqlTL66d00gomqVd7qrrxYs2oTvUV
            XMPO7D6W87E+0tpF+TEdzs4eNMDLnFOzYoDiBCMNCSrE+PYtNBdEJ+usWK//1wNpUgSODW36WygmTsohFvoR2ygYdH4bGn+aNIy4
            bl9unTBtvM/XVENd6oRNxTS/+tnL25mzYhc8I4U0gV/Y+fOloiExqKSGBLs6omx6xeXRL09qhVgxyshdvoBFAA7HGaLgEe3Nk2UL
            uo0n9i0l1sJNGmoTaqC/5xLpg/qz6znuzOTgINlEugXIIAt/hJhgcL5I7ly0xpwYK/3DhbFb2K1oQxRN5R7UFjK+juA1dFz8SV8O
            DMY1WpWgj51suROPLKPclfaoJYVQ6vsOMgJA8xk2aHTvP4+JKzmFXiud0SCWOdZ9lYoVDIskONhYqIZHxEzARb+ybLTUuNyVrJZE
            5NEV6pq8/rItVQ5ACClWF03a9vxX8wXdF9W7i7RqCvwf9ko2tt9LN0a3CTHX3ipvXbNeV2Hz/GdLvNnvxrcGNBnOTP1imecmAGcC
            br0VgiqyTUdfnjzxbqSC6+sA6fPqWI/P6RiefIuCCrv4n2T+Yht8eDUkD3ulR4jmEV69mVBE6bdY9NdW/AOE/dD3JCdHgYeY4Uo7
            MRwX5kSjWiDkyoGeSAslJqp1dXSai/F9wj8Oto1NeAl/f6l+GF4KeSQK69PiPS+jVV2SjRWPa8OM5VtNMosV/5B6Nsv3l+kkoYd5
            59K97lvrDi+gpxDTqRbIHjvoakt0rjuoRSXjprs53651X1JUBD0oirZ/Qo19PuOsU/zBG8FTmwD0AlicvvY3Hb+zsg269FYNh1Ln
            3PF+ThRtpD73V1Lb4WE2W2G03oL5iN/HIkC5K12bHydwhiEjoL3CSvyt4+LFgYgABbZO4r139c2s38LQZs63U9X37+M2UfcFtZms
            jBrrYGRYGXAF8LO7Bcp/ckCEOb8UQ6XAVtm8CQ4n4K7z3RhTpPKGPOYH2Y/ly4624Nw5/oECqysPjcuUbxj6vyiB2peVSXMTWqKV
            SXG2XyZzccEX9+NQDFIlvmIWtOB+3z7uNvKYK3qA+wNslD6WFVxlsp48I2PcdukXXMoD7k9Ry8Jl4MRRp4RSJU6AObQ/2XLdTFZQ
            521/Y04U/mP9MSseXXGcOBqUdk/FUbFUKfOHyolta287R50bwxQHFV0+hvv1108cXInvfkCQZL2ylLWuvr+wEyeDSRrw1CoNdzFJ
            lyOLTBsXLwJyfZdkWRkyHwCVdwozigxuP1WDYEUnWL3o1RpNarYb8aZZnYfSjptK+JG7kVSgIxN6nU5W3qxWMSUwIwYJKoZIhvcN
            AQkVMRYEFAQ1VkaYoVlB++jybqZC7GBKf8FgMC0wITAJBgUrDgMCGgUABBTgOad+XImJ30lTkCpMTEygkzXgBgQIzEToW2VtE/Y=";

        /// <summary>
        /// Port 0 lets the operating system choose a free port, and binding to loopback keeps it
        /// reachable from this machine only.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// FromBase64String skips the spaces and line breaks in the verbatim literal, so the
        /// indented layout decodes as one block.
        /// </summary>
        private readonly X509Certificate2 _certificate = new X509Certificate2(Convert.FromBase64String(Pfx), string.Empty);
        public int Port { get; }

        public TlsFront(TestServer backend)
        {
            _listener.Start();
            // The chosen port is only known once Start has bound the socket, so it is read
            // afterwards.
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            // The callback is static and process-wide. While it is set, any certificate is
            // accepted for requests made through ServicePointManager, which lets the self-signed
            // one pass. Dispose sets it back to null.
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => true;
            // This is not awaited, so the constructor returns at once; the backend port is taken
            // from the backend's Url.
            Task.Run(() => Serve(new Uri(backend.Url).Port));
        }

        private async Task Serve(int backendPort)
        {
            while (true)
            {
                TcpClient client;
                // After Stop the pending accept throws, and returning here is what ends the loop.
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch { return; }
                // Each connection runs in its own task, so a long-lived one does not hold up the
                // next accept.
                _ = Task.Run(async () =>
                {
                    using (client)
                    using (var backend = new TcpClient())
                    using (var tls = new SslStream(client.GetStream()))
                    {
                        // The backend connection is made before the handshake; if it fails, the
                        // task ends and the using blocks close the client socket.
                        await backend.ConnectAsync(IPAddress.Loopback, backendPort);
                        await tls.AuthenticateAsServerAsync(_certificate);
                        // WhenAny ends the relay as soon as either direction finishes, for example
                        // when the backend closes after its reply. Leaving the using block then
                        // closes both sockets, which stops the other copy.
                        await Task.WhenAny(tls.CopyToAsync(backend.GetStream()), backend.GetStream().CopyToAsync(tls));
                    }
                });
            }
        }

        public void Dispose()
        {
            // The callback is cleared first, so requests made after this point check certificates
            // again.
            ServicePointManager.ServerCertificateValidationCallback = null;
            _listener.Stop();
        }
    }
}
