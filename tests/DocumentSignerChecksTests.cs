using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using PrivoRio.Signatures;
using WebSocketsCmd.Server;
using Xunit;
using static Security.Tests.DocumentSignerTests;

namespace Security.Tests
{
    /// <summary>DocumentSigner's certificate checks, PDF verification, language, licence and Office-to-PDF functions.</summary>
    public class DocumentSignerChecksTests : IClassFixture<DocumentSignerFixture>
    {
        readonly DocumentSignerFixture f;

        public DocumentSignerChecksTests(DocumentSignerFixture f) { this.f = f; }

        static int Code(Func<DocumentSigner, JArray, int> function, params object[] args) => function(new DocumentSigner(null), new JArray(args));

        [Fact]
        public void OcspAndCrl_GoodAndRevoked()
        {
            string good = B64(f.Signer.RawData), revoked = B64(f.Revoked.RawData);
            Assert.Equal((int)ValidateStatus.GOOD, Code((s, a) => s.CheckOCSP(a), f.Signer.SerialNumber));
            Assert.Equal((int)ValidateStatus.REVOKED, Code((s, a) => s.CheckOCSPBase64(a), revoked));
            Assert.Equal((int)ValidateStatus.GOOD, Code((s, a) => s.CheckCRLBase64(a), good));
            Assert.Equal((int)ValidateStatus.REVOKED, Code((s, a) => s.CheckCRLBase64(a), revoked, "", f.Pki.CrlUrl));
            Assert.Equal((int)ValidateStatus.GOOD, Code((s, a) => s.ValidateCertificateBase64(a), good));
            Assert.Equal((int)ValidateStatus.REVOKED, Code((s, a) => s.ValidateCertificateBase64(a), revoked));
        }

        [Fact]
        public void CertificateOutsideItsValidity()
        {
            var expired = B64(f.Pki.Issue("Expired", DateTime.UtcNow.AddYears(-2), DateTime.UtcNow.AddYears(-1)).RawData);
            Assert.Equal((int)ValidateStatus.EXPIRED, Code((s, a) => s.CheckValidTimeBase64(a), expired));
            Assert.Equal((int)ValidateStatus.SUCCESS, Code((s, a) => s.CheckValidTimeBase64(a), expired, DateTime.Now.AddYears(-1).AddMonths(-6).ToString("dd/MM/yyyy HH:mm:ss")));
            Assert.Equal((int)ValidateStatus.EXPIRED, Code((s, a) => s.ValidateCertificateBase64(a), expired));
        }

        [Fact]
        public void SetLicenseKey_RefusesEveryKey()
        {
            Assert.NotEqual(0, (int)Call((s, a) => s.SetLicenseKey(a), "ANY-KEY-1234")["code"]);
        }

        [Fact]
        public void ConvertOfficeToPdf_GivesAPdf()
        {
            var pdf = Signed(Call((s, a) => s.ConvertOfficeToPdf(a), B64(SmallDocx()), "docx"));
            Assert.True(new iTextSharp.text.pdf.PdfReader(pdf).NumberOfPages >= 1);
        }
    }
}
