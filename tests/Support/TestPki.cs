using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using BcCert = Org.BouncyCastle.X509.X509Certificate;

namespace Security.Tests.Support
{
    /// <summary>
    /// A test CA for the tests: leaf certificates (with key) naming this CA's loopback OCSP responder,
    /// CRL and CA-certificate URLs (one HttpListener), legacy .pfx files Mono can read,
    /// and a Mono certificate store of its own.
    ///   using (var pki = new TestPki()) {
    ///       var leaf = pki.Issue("Signer");            // X509Certificate2 with private key
    ///       pki.ImportToStore(leaf);                    // into CurrentUser\My (temp store)
    ///       pki.Revoke(other); pki.StartServers();      // OCSP + CRL + CA cert on 127.0.0.1
    ///   }
    /// Mono keeps CurrentUser stores under $XDG_CONFIG_HOME/.mono/certs and reads that path once per
    /// process, so StoreHome is one temp folder per test process, set before any store is opened:
    /// every test that uses ApplicationData reads TestPki.StoreHome first and leaves XDG_CONFIG_HOME as it is.
    /// </summary>
    public sealed class TestPki : IDisposable
    {
        public const string Password = "test";
        public static readonly string StoreHome;

        static TestPki()
        {
            StoreHome = Path.Combine(Path.GetTempPath(), "testpki-home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(StoreHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", StoreHome);
            EventHandler clean = (o, e) => { try { Directory.Delete(StoreHome, true); } catch (Exception) { } };
            AppDomain.CurrentDomain.ProcessExit += clean;
            AppDomain.CurrentDomain.DomainUnload += clean;
        }

        readonly SecureRandom random = new SecureRandom();
        readonly AsymmetricCipherKeyPair caKey;
        readonly BcCert caBc;
        readonly List<Tuple<BcCert, DateTime?>> issued = new List<Tuple<BcCert, DateTime?>>();
        readonly int httpPort = FreePort();
        HttpListener http;

        /// <summary>Folder of this CA's files (*.pfx, *.cer), deleted on Dispose.</summary>
        public string Dir { get; }
        public X509Certificate2 CaCert { get; }
        public string OcspUrl => "http://127.0.0.1:" + httpPort + "/ocsp";
        public string CrlUrl => "http://127.0.0.1:" + httpPort + "/ca.crl";
        public string CaCertUrl => "http://127.0.0.1:" + httpPort + "/ca.cer";

        public TestPki()
        {
            Dir = Path.Combine(Path.GetTempPath(), "testpki-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            caKey = NewKey();
            var name = new X509Name("CN=Test CA " + Guid.NewGuid().ToString("N").Substring(0, 8) + ",O=Test");
            var gen = Generator(name, name, caKey.Public, DateTime.UtcNow.AddDays(-30), DateTime.UtcNow.AddYears(5));
            gen.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));
            gen.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign | KeyUsage.DigitalSignature));
            caBc = gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private));
            CaCert = new X509Certificate2(caBc.GetEncoded());
        }

        /// <summary>
        /// A leaf certificate with its private key (loaded from the legacy .pfx written to PfxPath(cert)),
        /// naming OcspUrl, CaCertUrl and CrlUrl. Validity defaults to yesterday .. one year on; ca marks it as a CA.
        /// </summary>
        public X509Certificate2 Issue(string commonName, DateTime? notBefore = null, DateTime? notAfter = null, bool ca = false)
        {
            // Mono's store hands the key to BoringSSL as DER with D padded to the modulus length and DP, DQ,
            // InverseQ to half of it; a value that then starts 00 0x..7F is refused and the store's certificate
            // has no private key. So a leaf key keeps those values at full byte length.
            AsymmetricCipherKeyPair key;
            do key = NewKey(); while (!FullLength((RsaPrivateCrtKeyParameters)key.Private));
            var gen = Generator(caBc.SubjectDN, new X509Name("CN=" + commonName + ",O=Test,E=" + commonName.Replace(" ", "") + "@test.local"), key.Public,
                notBefore ?? DateTime.UtcNow.AddDays(-1), notAfter ?? DateTime.UtcNow.AddYears(1));
            gen.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(ca));
            gen.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation));
            gen.AddExtension(X509Extensions.AuthorityInfoAccess, false, new AuthorityInformationAccess(new[] {
                new AccessDescription(AccessDescription.IdADOcsp, new GeneralName(GeneralName.UniformResourceIdentifier, OcspUrl)),
                new AccessDescription(AccessDescription.IdADCAIssuers, new GeneralName(GeneralName.UniformResourceIdentifier, CaCertUrl)) }));
            var crlName = new DistributionPointName(new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, CrlUrl)));
            gen.AddExtension(X509Extensions.CrlDistributionPoints, false, new CrlDistPoint(new[] { new DistributionPoint(crlName, null, null) }));
            var cert = gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private));
            lock (issued) issued.Add(Tuple.Create(cert, (DateTime?)null));

            var store = new Pkcs12StoreBuilder()
                .SetKeyAlgorithm(PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc)
                .SetCertAlgorithm(PkcsObjectIdentifiers.PbewithShaAnd40BitRC2Cbc).SetUseDerEncoding(true).Build();
            store.SetKeyEntry("key", new AsymmetricKeyEntry(key.Private), new[] { new X509CertificateEntry(cert), new X509CertificateEntry(caBc) });
            var pfx = new MemoryStream();
            store.Save(pfx, Password.ToCharArray(), random);
            var x509 = new X509Certificate2(pfx.ToArray(), Password, X509KeyStorageFlags.Exportable);
            File.WriteAllBytes(PfxPath(x509), pfx.ToArray());
            return x509;
        }

        public string PfxPath(X509Certificate2 cert) => Path.Combine(Dir, cert.SerialNumber + ".pfx");

        /// <summary>Puts the certificate and its key into CurrentUser\My of the test store (certmgr, as on Mono).</summary>
        public void ImportToStore(X509Certificate2 cert)
        {
            var cer = Path.Combine(Dir, cert.SerialNumber + ".cer");
            File.WriteAllBytes(cer, cert.RawData);
            // The key first: a store read between the two steps then never finds the certificate without its key.
            Run("certmgr", "-importKey -c -p " + Password + " My \"" + PfxPath(cert) + "\"");
            Run("certmgr", "-add -c My \"" + cer + "\"");
        }

        /// <summary>
        /// Makes the CA trusted (CurrentUser\Root of the test store) with its CRL of now beside it, for checks
        /// that build a chain (Mono's X509Chain looks for the CRL in the store).
        /// </summary>
        public void TrustCa()
        {
            var cer = Path.Combine(Dir, "ca.cer");
            File.WriteAllBytes(cer, CaCert.RawData);
            Run("certmgr", "-add -c Trust \"" + cer + "\"");
            var crl = Path.Combine(Dir, "ca.crl");
            File.WriteAllBytes(crl, Crl());
            Run("certmgr", "-add -crl Trust \"" + crl + "\"");
        }

        /// <summary>Revokes the certificate one hour ago (in the CRL and the OCSP answers).</summary>
        public void Revoke(X509Certificate2 cert)
        {
            lock (issued)
            {
                int i = issued.FindIndex(t => t.Item1.SerialNumber.ToString(16).Equals(cert.SerialNumber.TrimStart('0'), StringComparison.OrdinalIgnoreCase));
                issued[i] = Tuple.Create(issued[i].Item1, (DateTime?)DateTime.UtcNow.AddHours(-1));
            }
        }

        /// <summary>Starts the HTTP server of the OCSP responder, the CRL and the CA certificate on 127.0.0.1 (stopped by Dispose).</summary>
        public void StartServers()
        {
            http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            http.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public byte[] Crl()
        {
            var gen = new Org.BouncyCastle.X509.X509V2CrlGenerator();
            gen.SetIssuerDN(caBc.SubjectDN);
            gen.SetThisUpdate(DateTime.UtcNow.AddMinutes(-5));
            gen.SetNextUpdate(DateTime.UtcNow.AddDays(1));
            lock (issued)
                foreach (var t in issued)
                    if (t.Item2 != null) gen.AddCrlEntry(t.Item1.SerialNumber, t.Item2.Value, CrlReason.KeyCompromise);
            return gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private)).GetEncoded();
        }

        /// <summary>The OCSP answer (RFC 6960, signed by the CA) to the request read from the stream.</summary>
        byte[] Ocsp(Stream request)
        {
            var req = new OcspReq(request);
            var gen = new BasicOcspRespGenerator(caKey.Public);
            foreach (Req one in req.GetRequestList())
            {
                var id = one.GetCertID();
                Tuple<BcCert, DateTime?> found;
                lock (issued) found = issued.Find(t => t.Item1.SerialNumber.Equals(id.SerialNumber) && id.MatchesIssuer(caBc));
                CertificateStatus status = found == null ? new UnknownStatus()
                    : found.Item2 == null ? CertificateStatus.Good : new RevokedStatus(found.Item2.Value, CrlReason.KeyCompromise);
                gen.AddResponse(id, status);
            }
            var basic = gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private), new[] { caBc }, DateTime.UtcNow);
            return new OCSPRespGenerator().Generate(OCSPRespGenerator.Successful, basic).GetEncoded();
        }

        void Serve()
        {
            while (http != null && http.IsListening)
            {
                try
                {
                    var ctx = http.GetContext();
                    string path = ctx.Request.Url.AbsolutePath;
                    byte[] body = path == "/ca.crl" ? Crl() : path == "/ca.cer" ? CaCert.RawData : path == "/ocsp" ? Ocsp(ctx.Request.InputStream) : null;
                    ctx.Response.StatusCode = body == null ? 404 : 200;
                    if (body != null) ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
                catch (Exception) { }
            }
        }

        public void Dispose()
        {
            if (http != null) { var h = http; http = null; h.Close(); }
            try { Directory.Delete(Dir, true); } catch (Exception) { }
        }

        static void Run(string file, string args)
        {
            var psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = StoreHome;
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new Exception(file + " " + args + ": " + output);
            }
        }

        AsymmetricCipherKeyPair NewKey()
        {
            var g = new RsaKeyPairGenerator();
            g.Init(new KeyGenerationParameters(random, 2048));
            return g.GenerateKeyPair();
        }

        static bool FullLength(RsaPrivateCrtKeyParameters k) =>
            k.Exponent.BitLength > 2040 && k.DP.BitLength > 1016 && k.DQ.BitLength > 1016 && k.QInv.BitLength > 1016;

        Org.BouncyCastle.X509.X509V3CertificateGenerator Generator(X509Name issuer, X509Name subject, AsymmetricKeyParameter key, DateTime from, DateTime to)
        {
            var gen = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            gen.SetSerialNumber(new BigInteger(64, random).Add(BigInteger.One));
            gen.SetIssuerDN(issuer);
            gen.SetSubjectDN(subject);
            gen.SetNotBefore(from);
            gen.SetNotAfter(to);
            gen.SetPublicKey(key);
            return gen;
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
