/*
 * Signs through SmartCAAPI against the local SmartCA server that SmartCAStandIn.Start launches
 * once per run. Start is called from the constructor so that SMARTCA_SERVICE_URL is set before
 * SmartCAAPI first reads it. The tests fetch the certificate of the server's user, sign a hash
 * with it, and check how a refused request is reported.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using PrivoRio.SmartCA;
using Security.Tests.Support;
using Xunit;
using static PrivoRio.SmartCA.SmartCAModel;

namespace Security.Tests
{
    public class SmartCATests
    {
        public SmartCATests()
        {
            SmartCAStandIn.Start();
        }

        [Fact]
        public void GetsCertificateByUidAndBySerial()
        {
            List<UserCertificate> all = SmartCAAPI.GetSmartCACert(SmartCAStandIn.User);
            // The server holds one certificate for the user, and the result of the uid lookup must
            // contain its serial number.
            UserCertificate one = Assert.Single(all);
            Assert.Contains(one.serial_number, new SmartCAHandle().GetCertSmartCAByUid(SmartCAStandIn.User));

            UserCertificate bySerial = SmartCAAPI.GetSmartCACert(SmartCAStandIn.User, one.serial_number);
            Assert.Equal(one.cert_data, bySerial.cert_data);
        }

        [Fact]
        public void SignHashReturnsSignatureOfTheCertificate()
        {
            UserCertificate cert = SmartCAAPI.GetSmartCACert(SmartCAStandIn.User)[0];
            byte[] hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("document"));

            // The hash goes in as base64, and the signature comes back as base64.
            DataSign data = SmartCAAPI.SignHash(out string mess,
                new List<SignFile> { new SignFile { data_to_be_signed = Convert.ToBase64String(hash), doc_id = "1" } },
                SmartCAStandIn.User, cert.serial_number);

            Assert.Equal("", mess);
            byte[] signature = Convert.FromBase64String(Assert.Single(data.signatures));
            var key = (RSACryptoServiceProvider)new X509Certificate2(Convert.FromBase64String(cert.cert_data)).PublicKey.Key;
            // The signature is checked with the certificate's own public key, as an RSA SHA-256
            // signature over the hash.
            Assert.True(key.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA256"), signature));
            // Asking for the transaction afterwards must return the same signatures.
            Assert.Equal(data.signatures, SmartCAAPI.GetTransactionsStatus(data.transaction_id).data.signatures);
        }

        [Fact]
        public void ServiceErrorGivesNullAndMessage()
        {
            // 32 zero bytes have the length of a SHA-256 hash.
            string hash = Convert.ToBase64String(new byte[32]);
            DataSign data = SmartCAAPI.SignHash(out string mess,
                new List<SignFile> { new SignFile { data_to_be_signed = hash } }, "nobody", "01");

            Assert.Null(data);
            Assert.Equal("user not found", mess);
            // A serial number that the user does not hold also gives null.
            Assert.Null(SmartCAAPI.GetSmartCACert(SmartCAStandIn.User, "01"));
        }
    }
}
