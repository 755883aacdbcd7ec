/*
 * Signs PDF bytes with an X509 certificate through iTextSharp, appending signature fields whose
 * visible text comes from the certificate subject and a PdfSigner configuration. The public Sign
 * may show an options dialog or encrypt first, then signs the main box or boxes, then adds
 * description-only signatures for the document number, send date and each comment, passing every
 * step's output to the next through the data field. The per-field Sign builds the appearance and
 * calls SetSigCryptoFromX509, whose connection-type errors make callers sleep and retry within a
 * time and count budget. SignEnotary runs a similar chain after validity and OCSP checks.
 */
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using PrivoRio.Common;
using iTextSharp.text.pdf.security;
using iTextSharp.text;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509;
using System.Security.Cryptography;
using PDFLibNet;
using HtmlAgilityPack;
using System.Net.Sockets;
using PrivoRio.Properties;

namespace PrivoRio.Signatures
{
    /// <summary>
    /// Holds the PDF being signed in data and replaces it after each successful signing step, so
    /// one instance carries state from call to call: data, the text size in SigTextSize and the
    /// temporary font path in fontTmp all persist between calls.
    /// </summary>
    public class Pdf : Data
    {
        /// <summary>
        /// Success value of SetSigCryptoFromX509 only. The per-field Sign compares the crypto
        /// result with it and passes any other value straight up as an ERROR code, which is how
        /// CONNECTION_ERR reaches the retry loops in the public Sign.
        /// </summary>
        private const int SIG_CRYPTO_SUCCESS = 1;

        /// <summary>
        /// Time budget in seconds for connection retries, compared with the seconds elapsed since
        /// the retry loop in Sign started. Every box and restart in one call draws on the same
        /// budget.
        /// </summary>
        private int timeRetry = 600;

        /// <summary>
        /// Retry count budget. Callers increment a counter after each connection error and retry
        /// only while it is at most this value, so there are up to 51 attempts with 50 one-second
        /// sleeps.
        /// </summary>
        private int retryCount = 50;

        /// <summary>
        /// Options for signature JavaScript. Nothing in this class reads it.
        /// </summary>
        public PdfSigJSOption pdfSigJsOption { get; set; }

        /// <summary>
        /// The PDF bytes as they stand. Each signing step overwrites this with its output, so after
        /// a successful Sign it holds the fully signed file. The restart logic in Sign depends on
        /// resetting it to the bytes the call started with.
        /// </summary>
        public byte[] data { get; set; }

        /// <summary>
        /// Supplies the label dictionary and CURRENT_LANGUAGE used by SetSigTextAdvanced. The
        /// dialog in Sign can replace it with the language the user picked.
        /// </summary>
        public LanguageOption _languageOption { get; set; }

        /// <summary>
        /// Default text colour components (0, 0, 255). They are used whenever SigColorRGB is empty,
        /// does not have three parts, or fails to parse.
        /// </summary>
        private int r = 0;
        private int g = 0;
        private int b = 255;
        /// <summary>
        /// Default box corners. lly is read as the image y offset in SetSigTextAndImageBackground.
        /// </summary>
        private float llx = 0;
        private float lly = 0;
        private float urx = 100;
        private float ury = 80;
        /// <summary>
        /// Point size of signature text. SetSigTextAdvanced and GetFont overwrite it with any
        /// positive SigTextSize from the configuration, and the new value then stays for later
        /// signatures on this instance.
        /// </summary>
        private int SigTextSize = 9;
        /// <summary>
        /// Path of a font written from resources to the temp folder when times.ttf is missing from
        /// ApplicationData. The finally blocks of Sign and SignEnotary delete the file.
        /// </summary>
        private string fontTmp = "";
        /// <summary>
        /// Fallback image for the image signature types when the configuration has no ImageBase64.
        /// Both constructors replace it with the logo_cks resource.
        /// </summary>
        private string ImageBase64Default = "iVBORw0KGgoAAAANSUhEUgAAAbAAAABXCAMAAABfqwNhAAAC91BMVEUklUXn6Ojv7u4mo1H////8/Pz5utbw7+3v8OsmoFJHqlHzqqonok/+6ekrvFj1jGf5utr////+9vbvm2LwnWT///////wlo1Lppm8wzZf///////////////////////////8kn0z///8toVRIrFP////6utb////19fUpqljr6+wlnkn6vH7///////7////q6u307ukyaEPsqmPofVP98Ov1nGz///////////////////5y6T94LH+7d7++/P////97Tv1spyEdzKDccUf////////1wrD++vL6vH35tOHxp1vu4tI7k2L////VcUA+q2Hf+/n//v6t0rr5rXvzoXDQ7NPR79b2m3P76cXe+OD2fmzffVjyioD1eV7+7NPzpW/3eVnwmGH////++uT43cbn8O349Oj8u5DwlWbybVX++Orx3Zf5wKr3piX7z6+Z0KH+0L7VkXrh2Kfzg2/43sXLg17VYzmPvokrZTfxqFvRjGr8sZ7zin7egm//4Kj6xK/40rryXx7//v7wrV/ub0/+/v796Nz5uZb5u5HpsJjdblzy8/PJ9+uFu3Xwl2f98un97Nv97tyRvYX1onvzq2j4t5jr8er879r98esAFDT+69z8tJ385M/3xKv0hWr7xK+GuGvxnmc0ZTr+7eX76t/+7Nr84M5llDzzknOfwpzEf1P7rHX4h2z1i3HWlIPCfVGmoKP+6tj+7trZjGy/xMTN3NPr9er51b5MrlXS09Lvoln+69f9683o+fLh9Obb5dv23sP51Lr2yqH3v5Dzq2H7r3j7uZPri2Xyq3Ht38bwmGX+6tf6wqjuoF7eeki4mYDy067z/PnU7NfE9evL6c+iiFxhpVpGoU643LW62bajdFjk1qAtkzjS7dXt49HOg0jLd0FalES56r+23be12btAmkmKYkzhfk7aeUzVels8f19/VD7wrVnyqV+dUTnytGjUiWDDekvO31S8bzOz3bSx27Oz2rHO3Muy2rGw2bDN3Miz3bS33rS32LfH2Mew2LDM3si33ra41ayt0aa70KW5z6Cjw5u12Z+ywpavwJOzt72sqqm0y52nuay0xJm8vpetvpa5ool/fH5JbF18tG4+aligS1ahQFKYx58oY0O3u7i5xCa6lJthnWKwwL67uLyOsI+CfW+kWEK/lJtHl0/ovG56h21ijWaoSD91h3m2eUGDe2y1c1u9lKTwpm3srXfpom54Qt+mAAAAXHRSTlMAeQGqSr+uNj4dm9UglASu8gLj50sQCBHsGSGE+ey1/SkxuCFFyJrJMF18aM7F3Zz1VBl7fi+qxnOSEX31bMcvI0y/HYKsaMXYVqLpmey1sSgWs7B4LdoqQ6/k8oWaTlwe+5q4AAAXhUlEQVR4nOyce1RV15nALy4RRXzwEMQGgSCCIBAFwRaNT6aV6pgyBuNInQmdkiZtXCZN2iS94x3tdI3JmtzVZq2ZzLKzLp3ijNa7WELvCyFgfVEFfCDyuhZ0Q7iiwSQmmogxSTuIRub79v7OD+/G07cL9zt/+Pvoeo+1/IfyZ78jDflP/jN/19/JZcuWBbx0u8MnBVAgAL5uDKEAUPzscAABwJQH8MNbAFH8dANAlOoA8OxzgPj07wDx09UAseUVgCj6vPoJAL7TJgAUlzoAolQHgGefA8RDDwHisf8E4NHvAmD8n6oA8ORzgPg7jQBY/t8BQJTqAPDscwD4Bw0AWOEqAESpDgDPPgeI/9wNAD9bFwBEqQ4Azz4HiB/9AIATz1QBICy/vx4AX34GAMU1dQBIDmUAIFgXAEQxADz7HCBufBQAropnqgIQoToA/Ph3AKiofRsAf/d5AIpiDwCBfgUAUaoDwLPPAeLbTerT/9QL37YDAF/+CADoKprB60LdsWfz5p2dq0NK8Tu5oIfZ8xgA9IdtAEDa0UuvFFHVPoCYPyJMBit9YBU1VZv3w7f0UzQBoKhrL3RzqBkuQJRqAfDscwD4j/0A8ODPADibCDiJAgBQAADKiioA/FZChwAwA1Zytrm5Wc0n/wMAhGP6zlEB+QCDFuZORABQ3v0AAPo5AOAbIwBg586dv/HQf7+h6b8F4tDhw4ebDuzb51O+Q6jmLEfs67p8Wfl0tR8ADocAYGFhDgAKCsg4Chn6YQXLBICiyMuD4IVdFZWnB8ArHqYBqMXM0SZgucmDLgCIUi0Ann0OAL+u3WECHgZA1TPWOWu6Grx0zmpGePVqJwD0YqyqQwDQL+ziWLhQ+ZJMp0/hQUkoAVCWBXrg4HGFo8vBqxAe1KT6ktvHxiolJSWvv4NP+Z4E8DwA6Q9bFABIu0a47iRiBSBKdQB49jkA/LQSAI8afXFmoCABAPyLDogC3NMJACUArHcMQH5+PgBexWc/jr0PAKs3A1iyBMB8vq0YAHPFWF3hXbo+aYOh56JIYxb76yicPQP80kIAFB5T+U5nBFARjrSs9PR0nPLgFXT9cMJL7QGIUi0Annz+wKeHASCXAch36YRfxXZUOP7CkqIlOIUoyaOKYspqVIbrAITNZrNVAoB/9y62gpppuHrOE1quxJqqAZBO7wbAEj0WIKB9STAAAADgCv8bh/zHecKBAScAwcCdRYsWLcKqgzpHl/+4DjAdAICXYAoAQEQMQD7xGDtEAYiywnm6oMACTjb8QEM/WB8AROk9FgJ/3HWL8Bfyt+BUWDCQhF7kTMRyT7U4HADe3207Jqp806Da8xoXVhXNBIND76MotRQAK84PDAwEAB8m+76gctrJE+oARHk5gDjmVQD87U4vAKgRcBKJk4iDKAAAUQAA8vLy1OD2H9dxWABQ04BuSMD1gNdvfSl3Poq6WhYVVToAAHngOg2quhFATMxzgKB3KHXk8/luvL6OwG6cJV5WVnbENySO7MGObMAR8VD/1X0/ywKAkydPcifwcE34kL9ncDA9/UGAkQGA6ODrBE6i9+KpU42NjVarNSAggJQ0GzzpEhkAsG3bNm56nLggh1Bn/NTY2NhYX1/f0NBw331jY4AAQPBPovvH98+KOCAHfBIUJEd4EtEBgLMIIPaTwnB/eBUACGbBWjAIVCeICAAEjwAAetsA4Onf0JBUgiU9zvyLc96Gg1qFps7M47gpcA8AOAGgCADEBJ6hAG4ITLP86uJFmFZObq0NvrNvn88A1+bN6W3tc/z1ejbHx8ENq6f/RwC8+2oyz4bld6ab1ANAAQCIEzIDkJOTo6aFPc/iIAiAKL0LAPPnAODLLwHAJ0VMqfs3wWWIr5VoLSWw/uaPN5+FxcTNAHB2LVYAIZgsxglfoHkDBNCymFNQEIA4c+bCBR2QAlC8MVE2y+uUXy/mcWwSQETEmXvuk1CTJVJPQwDAC583YXJk6R18yqUOIBgkyAFAGABAHy/ycQA4tK/6RI8D61fC0mzwIB822rZWVFSULxe/g4M/pVcW8bAR0nsFIEqImcrnP28/4xIAAm+Yo5wdBAAQu4H24OAftMA+LuMwCQAmLOFCa2Id4kWT/9H4iooY3qxcv3YtADYo9ctIwc0T+Dv23w8HAOCntx5/HACEvXkAcNTF/RMAWGjxJABIAAAIjurRAECrb6DWi6Ei6FJo/7KWlgbEefFFAlChOGypaFSOahLiBAEGQNDNAKJUB4Anjm8+tXEUADwyyNxF9cZrZH56X2VlE97KyspIUPO5QOPvqZvv5KanAWDzZgCAdti0nbn5FHb/uFClYdVEwAkA7hhaAJCnAEDLAIDaqfL7h8CPOY7Tblrw8bhx48ZdqUD/ymgg9MWyjpzIIvDxJ+PHj/+DSwAIPDz3qRsBwFO//I/fPAcAyg2ARkQdAIDF6mSzeQAeAQD/plJh3NoYHzjLCcBlAMjFmVN1VCKA2BMXJ9NpSUlJcXFxTgC4do22mq5MjARAthQACPU5BYCtIbUAeNPPz8/fL/ADAmABAMQYAAAVIOqc3W7/F7pe8ktQvh7YC6tWwZ38SZO2txwdsjjpBIA9e9r5BYCuspMAoBAARGSBUQB4AwBe3QCA8ksAMKy+ASbZ0NqaIm/4mX4EvFlfz7cwByDwPwhAW0/qRJkBWLmQvwXPm09yQoDZDoCyyIqKioq1tDguO4OD72ZGaf/Q//1tiO9CNc+DBOFMZXFxTHFMFQCqqphb7DF79+499u53i/bCX7AHAJ3dKs4hAFIBAPCbdKLsVwAQEQFA4CH9F0wGQH4+AB6IjU0ufiOYHfsMAOglujhu3Fg/ePAVnIJhtCRfcNlscuLB4ODQ0NDouDlz5gRaaWwMCQO4C4A8Ot0CgFJnf+xxtP+dXbt2vQUAp04/u3tza2tL6/ZW8i8mAcAePAgAgQ8/DABKrCMAkJ39aJmjs1MCIL8AAAXbGdGorKqqqi6i/Yqa0LCM/k9KESeAWAcA5OKskLaYTt9vCQKA2wYAQGFhYYF6AOz4yV/QQl5Cwm+OHSMAsHmzywCg/CYANsXGrqx0qQJoEZUB9u2TAIBf13Gg5fcCIHjxYgDk9UsAGHpQBnhiwWefDVpYcPv2wYOD6qHKg4A5c+bMmQ/E0IwpM8q+gTNbKT/b3t7e3pNy4jaA92ZjTwbAUgA8oz4XuhAAyfoAIEpL8wBQ4vUyDnKcg/qy1thx0AcAuLp8+XI1cODAvn37qPt///79H13utA/Ogk8Ewb5gysxrVUlNTX2DGB/hFAARiTU1NTWOyMgRAKirqztR56hbtIDbUIMD7Ha7GGOnCoApAItWSgAAwf2FBRUV4HP/jh3N7zY3S/8LC6k4+AaLg9L/smtzSbf0/1ar9H8EAJ+srKjweDyet72eJldTd8F3GK2ttnFp/MX48MIXyzy8p2FhS1haBeB1lc4LDnjiuNfrdXi90f7aQd4I6HjPtWfPnj3k+IEDBw4TALz+AiAAnLWJ8404oHgG3papRxYAQKYNn7+4ceNGAKHRe/du9vvxqF8HAJAkZA7eE8+Tf/XGjRs3g/0ejwtgz+YDybzaELhgFb5mW97d3c2Xi19C9//4r/55/4BGKzJP/927dwf73YIjsGusLPDq/3neSE3FHoXrf/R4xAkgIQBeXLwYAL8DgI9dLle/LEBxeQAA909ISUm5SwC8q0QB4NV0p6PH2eOMDEg5lXo3ATAuj+GOsfIBAC1BUdw3zuPiC08sXfpQ/MrPl5W3I96StLa2pg8GLZmy9pLA/3T3pco2UQJ3YEUePHjwIDrscrl8DodLKeFwVlNTUwBAqfIA0KXUAwBZ2rABrGyyYImEY78QAMu6AWDVKrrS+I9/xAF/+AM12oIjCOH7l9KMPwKA5y3BkBAA8KoU9MY0unz37l0A2A6gkHovGoB9SbC8+gIAnrcSAgIAwCtU0Hv/4PnNsxvBe1i2SQAAuNmblZV19qyc+MWPt2/v7e2VEtu3b68CAIPBwP0t1NfXN0hVEk0CTTYsSAUAoBGgP11fX19vt1tDQ/fu3feWL30X802RmQo7K2ud1dkn6D9EzMJq2Pk2rkO3grQ0hpe4GQCPAYBAPxAYFBQUHh4+KSAgICgoMBAod959AOdXrMCaAeBnra0pKSmRkZGBgYEFBQXFxcW1tbXwmUSROuhivRITKaR+1L/wcggAXPwOAAEgE263MG6g1d4Bvmuw7hYAavqDHwgACJgGALsrK3fQZMGCh0X8dOFCWlpaaGjo7Pz8/Kzi4trszs6jUsbT56tCQIYND8X04EMAUE9A2wHDkmMAAKIiANDLAP53wscANoukf8cBN7OzXxFHAfBqQIBcuP9+7jjghmQJhFdffBEAnPRa8fHx0dHR+fn7iEF6enoQwCUMt2AFPrYP4vx5eDxEZmZmdHR0VFQl5Vt+/etfqwT8QV1dXU9PT91bsAEE7QG4JApABAA8/a1EAEDeyhTA0hU/AgA/BLDsGQCYIOinAAD082UAoK1Npn0Urly5Ioj4CTGIjKRewWLpSEggTJNw6OrqUmuJEOBXNEZR3feMEGwBgLvnGBABACmEuLi4b3yDkEDTD6WfMh3NISEhTz72GyGpvwD8GQBaK6/2YQhd8sjnFADEbwfA7wHA7wHAH0mANxwEsPAdAEDzBgC0b9u2rZ3KHQEAsFHUT/fuvXjxolVfAeBVAIDp01pbWx/EeEWPgQWEltBPOj8OhUKbCpCVnZ2d7UrBPj0r+2w9AIaYQ/B8CNgDgPMMgOCzAECzvAIAkAoA/mNIXgAAqs7JyXEAAP4rpE9PTw+Cy0aA3QE1feTIkQqx4gDAtwCA9QBAWBtJQb51kiJ2/leMAYAz59ZYC2BsBSDYsAFy/WP87IOi/vGPfzFw6Nq1PbwJ2K/Oimyi9A9a4NARPI76u6GhoaGm5kQNJRalf/pp/FsAMFkDgPNjC7BLAOB3Yy0ATuC/C6Vf/nBFRYUYAHh4kCFYfm3v3r3tTmcHHUVs+vq9e/f6+vo+UcHwCbki/AsAjBhDAAQqAfD0X7L/KwCgkGyS9D9//jxnEO5wrTBvAiMZhGEYhmFuFZ4A4M9XL11ye+7CpqCk60REkJ/R4Tjw42jwkwKx8TEJibExCYQko7m6Gt/96t3cj01NTU2plQwCDOj/AQA=";

        /// <summary>
        /// Creates a signer with no data. Set data before calling Sign, otherwise Sign returns
        /// NULL_OR_EMPTY_FILE. _languageOption has no initialiser, so the check below finds it
        /// unset and creates the default options.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pdf() : base()
        {
            SigTextSize = 9;
            ImageBase64Default = Resources.logo_cks;
            if (_languageOption == null)
                _languageOption = new LanguageOption();
        }

        /// <summary>
        /// Keeps a reference to the given array, not a copy, as the starting document. Signing
        /// later replaces data with new arrays and leaves the caller's array as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pdf(byte[] data) : base()
        {
            this.data = data;
            SigTextSize = 9;
            ImageBase64Default = Resources.logo_cks;
            if (_languageOption == null)
                _languageOption = new LanguageOption();
        }

        /// <summary>
        /// Signs data with the certificate and returns an ERROR code as an int, putting the final
        /// bytes in output. Checks run in order: empty data, missing certificate, missing private
        /// key. Then an optional dialog and an optional encryption path, and finally a loop that
        /// signs the main box or boxes, the document number, the send date and each comment, each
        /// as its own appended signature.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Sign(out byte[] output, X509Certificate2 certificate, Common.PdfSigner signer)
        {
            output = null;
            if (this.data == null || this.data.Length == 0)
            {
                Utils.LOG(Utils.KEY_CREDENTIALS, "Dữ liệu ký đang rỗng");
                return (int)ERROR.NULL_OR_EMPTY_FILE;
            }
            else if (certificate == null)
            {
                Utils.LOG(Utils.KEY_CREDENTIALS, "Chứng thư số đang rỗng");
                return (int)ERROR.CERT_NOT_FOUND;
            }
            else if (!certificate.HasPrivateKey)
            {
                Utils.LOG(Utils.KEY_CREDENTIALS, "Chứng thư số không có khoá bí mật");
                return (int)ERROR.NOT_HAVE_PRIVATE_KEY;
            }

            MemoryStream new_data;
            PdfReader reader = null;

            // The chain holds only the signer's certificate, converted to BouncyCastle form. Later
            // code reads the signer's CN from chain[0].
            var bouncyCert = new Org.BouncyCastle.X509.X509CertificateParser();
            var chain = new Org.BouncyCastle.X509.X509Certificate[] { bouncyCert.ReadCertificate(certificate.RawData) };

            try
            {
                new_data = new MemoryStream(this.data);
                // A static iTextSharp switch that lets PdfReader open files protected by an owner
                // password. It affects every reader in the process, not only this one.
                PdfReader.AllowOpenWithFullPermissions = true;
                reader = new PdfReader(new_data);
                // Copies the caller's position and company into the fields the appearance code
                // reads. GetInfoFromCert fills them from the certificate subject only when
                // SignerCompany or SignerPosition is empty.
                if (signer != null)
                {
                    signer.ChucVu = signer.SignerPosition;
                    signer.signedCompany = signer.SignerCompany;
                }
                // A page past the end is not an error: it is logged and moved to page 1. For
                // example, page 5 on a 3-page file signs page 1.
                if (signer != null && reader != null && signer.page > reader.NumberOfPages)
                {
                    Utils.LOG(Utils.KEY_CREDENTIALS, "Trang ký không được vượt quá số trang của PDF.");
                    signer.page = 1;
                }
                bool signAdvanced = false;

                // Fills signedBy, company, position, email and signedOn on the signer before any
                // dialog or appearance code reads them. With a null signer, the resulting
                // exception stays inside GetInfoFromCert's own catch.
                GetInfoFromCert(chain, certificate, signer);
                // The dialog runs only when AdvancedCustom is set and AdvancedWithoutDisplay is
                // not. It receives the open reader and the original bytes through the signer so it
                // can preview the pages.
                if (signer != null && signer.AdvancedCustom && !signer.AdvancedWithoutDisplay)
                {
                    signer.PdfReader = reader;
                    signer.pdfBytes = this.data;

                    PdfAdvancedOption advancedOption = new PdfAdvancedOption(signer, _languageOption, certificate.SerialNumber);
                    advancedOption.ShowDialog();
                    // IsApplyConfig false means the dialog was closed without applying, so the
                    // call ends with CANCEL_SIGN and a null output.
                    signAdvanced = advancedOption.IsApplyConfig;
                    if (signAdvanced)
                    {
                        // From here on, the signer returned by the dialog replaces the caller's,
                        // including its box coordinates, and the dialog's language replaces
                        // _languageOption.
                        signer = advancedOption.GetSignatureConfig();
                        _languageOption = advancedOption.GetCurrentLanguage();
                        Utils.LOG(Utils.KEY_CREDENTIALS, "Nội dung hiển thị chữ ký, llx:" + signer.llx.ToString() + ", lly:" + signer.lly.ToString() + ", urx:" + signer.urx.ToString() + ", ury:" + signer.ury.ToString());
                        // The encrypted path returns from inside its loop. It signs only the main
                        // field of the encrypted copy, so the all-pages, box-list,
                        // document-number, send-date and comment steps below do not run for it.
                        if (signer.IsEncyptFile)
                        {
                            byte[] newdata = SetPassword(this.data, signer.EncryptPassword);
                            if (newdata == null)
                            {
                                return (int)ERROR.ENCRYPT_FILE_FAILED;
                            }
                            else
                            {
                                // Retries the signature of the encrypted copy after connection
                                // errors. Any other result, success included, is returned at once.
                                // The loop stops after more than timeRetry seconds or more than
                                // retryCount failures, sleeping one second and logging a
                                // connectivity probe between tries.
                                DateTime StartTime = DateTime.Now;
                                DateTime Now = DateTime.Now;
                                int count = 0;
                                while (true)
                                {
                                    // A fresh reader each pass is required because the per-field
                                    // Sign closes the reader it is given.
                                    new_data = new MemoryStream(newdata);
                                    // SetPassword used this password for both the user and the
                                    // owner password, so these bytes open the file. They are
                                    // encoded with the system default code page.
                                    reader = new PdfReader(new_data, System.Text.Encoding.Default.GetBytes(signer.EncryptPassword));
                                    int ret = Sign(reader, signer, chain, certificate, signAdvanced, out output);
                                    if (ret != (int)ERROR.CONNECTION_ERR)
                                    {
                                        return ret;
                                    }
                                    Now = DateTime.Now;
                                    count++;
                                    if ((Now - StartTime).TotalSeconds > this.timeRetry || count > retryCount)
                                    {
                                        break;
                                    }
                                    System.Threading.Thread.Sleep(1000);
                                    LogBCYConnection();
                                }
                                return (int)ERROR.CONNECTION_ERR;
                            }
                        }
                    }
                    else
                    {
                        output = null;
                        return (int)ERROR.CANCEL_SIGN;
                    }
                }

                // The start time and counter are set once, outside the loop, so restarts caused by
                // any box share one time and count budget.
                DateTime SigStartTime = DateTime.Now;
                DateTime SigNow = DateTime.Now;
                int TimeRetrySig = 0;
                int result;

                // Each pass of this loop starts again from the bytes this call was given. A
                // `continue` or `retrySign` restarts the whole sequence on those bytes, so a box
                // that succeeded before the retry is not signed a second time.
                byte[] startData = this.data;
                while (true)
                {
                    bool retrySign = false;
                    // Each pass reopens from the starting bytes, dropping any signatures added
                    // before a connection error.
                    this.data = startData;
                    new_data = new MemoryStream(this.data);
                    PdfReader.AllowOpenWithFullPermissions = true;
                    reader = new PdfReader(new_data);
                    result = (int)ERROR.GENERAL;

                    // Code below depends on a non-null signer, so a missing one becomes a default
                    // PdfSigner.
                    if (signer == null) signer = new Common.PdfSigner();

                    // One signature per page. Each page gets a fresh clone with comments, document
                    // number, send date and AdvancedCustom turned off, so those extras are added
                    // once, later, from the original signer rather than on every page.
                    if (signer.sigAllPages)
                    {
                        // Captured once so that every page shows the same signing time.
                        string signOn = signer.signedOn;
                        for (int page = 1; page <= reader.NumberOfPages; page++)
                        {
                            Common.PdfSigner sigConfig;
                            sigConfig = signer.Clone();
                            sigConfig.listComment = null;
                            sigConfig.isUseDocumentNumber = false;
                            sigConfig.isUseDocSendDate = false;
                            sigConfig.AdvancedCustom = false;
                            sigConfig.signedOn = signOn;
                            try
                            {
                                // signedOn is in "dd/MM/yyyy HH:mm:ss" form (set by
                                // GetInfoFromCert). Splitting on the space and swapping the halves
                                // gives "HH:mm:ss dd/MM/yyyy", the form ConvertStringToDateTime
                                // reads. Without a space, arrDate[1] throws and the clone keeps
                                // its SigningTime.
                                if (!string.IsNullOrEmpty(sigConfig.signedOn))
                                {
                                    string[] arrDate = sigConfig.signedOn.Split(' ');
                                    sigConfig.SigningTime = arrDate[1] + " " + arrDate[0];
                                }
                            }
                            catch
                            {

                            }

                            sigConfig.page = page;
                            var rect = reader.GetPageSize(sigConfig.page);
                            // Moves the box down inside the page while keeping its height. For
                            // example, lly 700 and ury 900 on an 842-high page give distance 200,
                            // so ury becomes 842 and lly becomes 642. Only the top and right edges
                            // are checked.
                            if (sigConfig.ury > rect.Height)
                            {
                                int distance = sigConfig.ury - sigConfig.lly;
                                sigConfig.ury = (int)rect.Height;
                                sigConfig.lly = sigConfig.ury - distance;
                            }
                            // The same shift horizontally. On a 595-wide page, llx 500 and urx 650
                            // become llx 445 and urx 595.
                            if (sigConfig.urx > rect.Width)
                            {
                                int distance = sigConfig.urx - sigConfig.llx;
                                sigConfig.urx = (int)rect.Width;
                                sigConfig.llx = sigConfig.urx - distance;
                            }
                            // The advanced appearance is used only when the caller's signer asks
                            // for the dialog path. The clone has AdvancedCustom cleared, so the
                            // flag is read from signer instead.
                            result = Sign(reader, sigConfig, chain, certificate, signer.AdvancedCustom && !signer.AdvancedWithoutDisplay, out output);
                            // Within budget, the page loop is left with retrySign set, and the
                            // outer loop starts again from startData. Pages already signed in this
                            // pass are dropped and signed again. Outside the budget,
                            // CONNECTION_ERR is returned.
                            if (result == (int)ERROR.CONNECTION_ERR)
                            {
                                SigNow = DateTime.Now;
                                TimeRetrySig++;
                                if ((SigNow - SigStartTime).TotalSeconds <= this.timeRetry
                                    && TimeRetrySig <= retryCount)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                    LogBCYConnection();
                                    retrySign = true;
                                    break;
                                }
                                return (int)ERROR.CONNECTION_ERR;
                            }
                            else if (result != (int)ERROR.SUCCESS)
                            {
                                return result;
                            }
                            // The output of this page becomes the input of the next. A new reader
                            // is built because the previous one was closed by the per-field Sign.
                            this.data = output;
                            new_data = new MemoryStream(this.data);
                            reader = new PdfReader(new_data);
                        }
                    }
                    else if ((signer.AdvancedCustom || signer.AdvancedWithoutDisplay) && signer.SigVisible && signer.listSignature.Count > 0)
                    {
                        Common.PdfSigner sigConfig;
                        sigConfig = signer.Clone();
                        sigConfig.listComment = null;
                        sigConfig.isUseDocumentNumber = false;
                        sigConfig.isUseDocSendDate = false;
                        sigConfig.AdvancedCustom = false;
                        sigConfig.signedOn = signer.signedOn;
                        try
                        {
                            if (!string.IsNullOrEmpty(sigConfig.signedOn))
                            {
                                string[] arrDate = sigConfig.signedOn.Split(' ');
                                sigConfig.SigningTime = arrDate[1] + " " + arrDate[0];
                            }
                        }
                        catch
                        {

                        }
                        foreach (var sigBox in signer.listSignature)
                        {
                            // The box corners are truncated to int, so 100.7 becomes 100. They are
                            // not moved to fit the page as in the all-pages branch.
                            sigConfig.llx = (int)sigBox.llx;
                            sigConfig.lly = (int)sigBox.lly;
                            sigConfig.urx = (int)sigBox.urx;
                            sigConfig.ury = (int)sigBox.ury;
                            sigConfig.page = sigBox.page;
                            // A connection error here follows the same rule as for pages: retry
                            // from the starting bytes within budget, otherwise return
                            // CONNECTION_ERR.
                            result = Sign(reader, sigConfig, chain, certificate, signer.AdvancedCustom && !signer.AdvancedWithoutDisplay, out output);
                            if (result == (int)ERROR.CONNECTION_ERR)
                            {
                                SigNow = DateTime.Now;
                                TimeRetrySig++;
                                if ((SigNow - SigStartTime).TotalSeconds <= this.timeRetry
                                    && TimeRetrySig <= retryCount)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                    LogBCYConnection();
                                    retrySign = true;
                                    break;
                                }
                                return (int)ERROR.CONNECTION_ERR;
                            }
                            else if (result != (int)ERROR.SUCCESS)
                            {
                                return result;
                            }
                            this.data = output;
                            new_data = new MemoryStream(this.data);
                            reader = new PdfReader(new_data);
                        }
                    }
                    else
                    {
                        // The single-field case uses the signer as it stands. signAdvanced is true
                        // only when the dialog was applied, and then it selects the advanced
                        // appearance.
                        result = Sign(reader, signer, chain, certificate, signAdvanced, out output);
                        // This branch retries with continue, which restarts the outer loop
                        // directly. Only the shared counter limits it, not the elapsed time.
                        if (result == (int)ERROR.CONNECTION_ERR)
                        {
                            TimeRetrySig++;
                            if (TimeRetrySig <= retryCount)
                            {
                                System.Threading.Thread.Sleep(1000);
                                LogBCYConnection();
                                continue;
                            }
                            return (int)ERROR.CONNECTION_ERR;
                        }
                        else if (result != (int)ERROR.SUCCESS)
                        {
                            return result;
                        }
                        this.data = output;
                        new_data = new MemoryStream(this.data);
                        reader = new PdfReader(new_data);
                    }

                    // Set when a page or box loop broke out for a retry. The extras below must not
                    // run on a partial result.
                    if (retrySign)
                    {
                        continue;
                    }

                    // Adds the document number as its own description-only signature field over
                    // DocNumberRec, on top of the main signatures.
                    if (signer != null && signer.isUseDocumentNumber && !string.IsNullOrEmpty(signer.DocNumberText))
                    {
                        Common.PdfSigner sig;
                        // Falls back to the rectangle's own height when the font cannot be loaded
                        // or measured.
                        float h = signer.DocNumberRec.ury - signer.DocNumberRec.lly;
                        try
                        {
                            // The padding is twice the text's ascent minus its descent at
                            // DocNumberSize. For example, ascent 8 and descent -2 give 10, doubled
                            // to 20.
                            var FONT = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\times.ttf";
                            var ft = iTextSharp.text.FontFactory.GetFont(FONT, BaseFont.IDENTITY_H, true, SigTextSize, iTextSharp.text.Font.NORMAL, BaseColor.Black);
                            h = ft.BaseFont.GetAscentPoint(signer.DocNumberText, signer.DocNumberSize) - ft.BaseFont.GetDescentPoint(signer.DocNumberText, signer.DocNumberSize);
                            h = h * 2;
                        }
                        catch
                        {

                        }
                        sig = new Common.PdfSigner();
                        sig.isDocNumberComment = true;
                        sig.page = signer.DocNumberRec.page;
                        sig.llx = (int)signer.DocNumberRec.llx;
                        // The box grows by h below and above. For example, lly 700, ury 715 and h
                        // 20 give a box from 680 to 735, which leaves room for the text to sit
                        // centred.
                        sig.lly = (int)signer.DocNumberRec.lly - (int)h;
                        sig.urx = (int)signer.DocNumberRec.urx;
                        sig.ury = (int)signer.DocNumberRec.ury + (int)h;
                        try
                        {
                            if (!string.IsNullOrEmpty(signer.signedOn))
                            {
                                // Swaps the "dd/MM/yyyy HH:mm:ss" signedOn back into time-first
                                // form so the appearance shows the same time as the main
                                // signature.
                                string[] arrDate = signer.signedOn.Split(' ');
                                sig.SigningTime = arrDate[1] + " " + arrDate[0];
                            }
                        }
                        catch
                        {

                        }
                        sig.Description = signer.DocNumberText;
                        sig.OnlyDescription = true;
                        sig.SigType = PDF_SIG_TYPE.DescOnly;
                        sig.SigTextSize = signer.DocNumberSize;
                        sig.commentItalic = signer.docNumberItalic;
                        sig.sigBold = signer.commentBold;
                        sig.SigColorRGB = "0,0,0";
                        sig.ValidationOption = false;
                        sig._docSendDate_DateWidth = signer._docSendDate_DateWidth;
                        sig.TsaUrl = signer.TsaUrl;
                        sig.TsaUsername = signer.TsaUsername;
                        sig.TsaPassword = signer.TsaPassword;
                        sig.DigestAlgorithm = signer.DigestAlgorithm;
                        // Alignment code 5 (Element.ALIGN_MIDDLE) centres the text vertically in the
                        // box (DrawOnLayer2). Comment boxes use 4, the top, when they are tall.
                        sig.commentTextAlign = Element.ALIGN_MIDDLE;
                        // false selects the non-advanced branch of the per-field Sign for this
                        // field.
                        result = Sign(reader, sig, chain, certificate, false, out output);
                        // A connection error here restarts the outer loop with continue. That
                        // drops the main signature made in this pass as well, and everything is
                        // signed again from the starting bytes.
                        if (result == (int)ERROR.CONNECTION_ERR)
                        {
                            SigNow = DateTime.Now;
                            TimeRetrySig++;
                            if ((SigNow - SigStartTime).TotalSeconds <= this.timeRetry
                                && TimeRetrySig <= retryCount)
                            {
                                System.Threading.Thread.Sleep(1000);
                                LogBCYConnection();
                                continue;
                            }
                            return (int)ERROR.CONNECTION_ERR;
                        }
                        else if (result != (int)ERROR.SUCCESS)
                        {
                            return result;
                        }
                        this.data = output;
                        new_data = new MemoryStream(this.data);
                        reader = new PdfReader(new_data);
                    }

                    // Adds the send date the same way as the document number: a padded, vertically
                    // centred, description-only field over DocSendDateRec, sized with
                    // DocNumberSize and styled with docDateItalic.
                    if (signer != null && signer.isUseDocSendDate && !string.IsNullOrEmpty(signer.DocSendDateText))
                    {
                        Common.PdfSigner sig;
                        float h = signer.DocSendDateRec.ury - signer.DocSendDateRec.lly;
                        try
                        {
                            var FONT = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\times.ttf";
                            var ft = iTextSharp.text.FontFactory.GetFont(FONT, BaseFont.IDENTITY_H, true, SigTextSize, iTextSharp.text.Font.NORMAL, BaseColor.Black);
                            h = ft.BaseFont.GetAscentPoint(signer.DocSendDateText, signer.DocNumberSize) - ft.BaseFont.GetDescentPoint(signer.DocSendDateText, signer.DocNumberSize);
                            h = h * 2;
                        }
                        catch
                        {

                        }
                        sig = new Common.PdfSigner();
                        sig.isDateComment = true;
                        sig.page = signer.DocSendDateRec.page;
                        sig.llx = (int)signer.DocSendDateRec.llx;
                        sig.lly = (int)signer.DocSendDateRec.lly - (int)h;
                        sig.urx = (int)signer.DocSendDateRec.urx;
                        sig.ury = (int)signer.DocSendDateRec.ury + (int)h;
                        try
                        {
                            if (!string.IsNullOrEmpty(signer.signedOn))
                            {
                                string[] arrDate = signer.signedOn.Split(' ');
                                sig.SigningTime = arrDate[1] + " " + arrDate[0];
                            }
                        }
                        catch
                        {

                        }
                        sig.Description = signer.DocSendDateText;
                        sig.OnlyDescription = true;
                        sig.SigType = PDF_SIG_TYPE.DescOnly;
                        sig.SigTextSize = signer.DocNumberSize;
                        sig.commentItalic = signer.docDateItalic;
                        sig.sigBold = signer.commentBold;
                        sig.SigColorRGB = "0,0,0";
                        sig.ValidationOption = false;
                        sig._docSendDate_DateWidth = signer._docSendDate_DateWidth;
                        sig.TsaUrl = signer.TsaUrl;
                        sig.TsaUsername = signer.TsaUsername;
                        sig.TsaPassword = signer.TsaPassword;
                        sig.DigestAlgorithm = signer.DigestAlgorithm;
                        sig.commentTextAlign = Element.ALIGN_MIDDLE;
                        result = Sign(reader, sig, chain, certificate, false, out output);

                        if (result == (int)ERROR.CONNECTION_ERR)
                        {
                            SigNow = DateTime.Now;
                            TimeRetrySig++;
                            if ((SigNow - SigStartTime).TotalSeconds <= this.timeRetry
                                && TimeRetrySig <= retryCount)
                            {
                                System.Threading.Thread.Sleep(1000);
                                LogBCYConnection();
                                continue;
                            }
                            return (int)ERROR.CONNECTION_ERR;
                        }
                        else if (result != (int)ERROR.SUCCESS)
                        {
                            return result;
                        }
                        this.data = output;
                        new_data = new MemoryStream(this.data);
                        reader = new PdfReader(new_data);
                    }

                    // Each comment becomes its own description-only signature. A box taller than
                    // 50 counts as tall: it is moved with extra padding and its text is aligned to
                    // the top, while shorter boxes are centred.
                    if (signer != null && signer.listComment != null)
                    {
                        for (int i = 0; i < signer.listComment.Count; i++)
                        {
                            int h = signer.listComment[i].ury - signer.listComment[i].lly;
                            int hText = 0;
                            bool topBottom = false;
                            if (h > 50)
                            {
                                topBottom = true;
                            }
                            // The Drawing measurement gives hText. Only hWrapped, the wrapped
                            // height from iText at the box width, moves the box.
                            var size = MeasureString(signer.listComment[i].Description, signer.listComment[i].commentFontSize, signer.listComment[i].commentItalic, signer.listComment[i].commentBold);
                            // Size in pixels from the System.Drawing measurement.
                            hText = (int)size.Height;
                            // Height in points of the text wrapped at the box width (urx - llx),
                            // measured by MeasureText.
                            int hWrapped = (int)MeasureText(signer.listComment[i].Description, signer.listComment[i].urx - signer.listComment[i].llx,
                                                            signer.listComment[i].commentFontSize, signer.listComment[i].commentItalic, signer.listComment[i].commentBold);
                            Common.PdfSigner sig = new Common.PdfSigner();
                            sig.page = signer.listComment[i].page;
                            sig.llx = signer.listComment[i].llx;
                            sig.urx = signer.listComment[i].urx;
                            // Tall box example: h 60, hWrapped 20, ury 500 gives ury 560 and lly
                            // 470. Short box example: h 30, hWrapped 12, ury 500 gives ury 518 and
                            // lly 474.
                            if (topBottom)
                            {
                                // For tall boxes the new box is always h + 30 high.
                                sig.ury = signer.listComment[i].ury + h - hWrapped + 20;
                                sig.lly = sig.ury - h - 30;
                            }
                            else
                            {
                                // For short boxes the new height is 2h - hWrapped - 4. With h 30
                                // and hWrapped 12 that gives 44, which matches 518 - 474.
                                sig.ury = signer.listComment[i].ury + h - hWrapped;
                                sig.lly = signer.listComment[i].ury - h + 4;
                            }
                            sig.Description = signer.listComment[i].Description;
                            sig.OnlyDescription = signer.listComment[i].OnlyDescription;
                            sig.SigType = PDF_SIG_TYPE.DescOnly;
                            sig.SigTextSize = signer.listComment[i].commentFontSize;
                            sig.SigColorRGB = "0,0,0";
                            sig.commentItalic = signer.listComment[i].commentItalic;
                            sig.sigBold = signer.listComment[i].commentBold;
                            sig.commentFontSize = signer.listComment[i].commentFontSize;
                            if (topBottom)
                            {
                                sig.commentTextAlign = Element.ALIGN_TOP;
                            }
                            else
                            {
                                sig.commentTextAlign = Element.ALIGN_MIDDLE;
                            }
                            sig.TsaUrl = signer.TsaUrl;
                            sig.TsaUsername = signer.TsaUsername;
                            sig.TsaPassword = signer.TsaPassword;
                            sig.DigestAlgorithm = signer.DigestAlgorithm;
                            sig.ValidationOption = false;
                            try
                            {
                                if (!string.IsNullOrEmpty(signer.signedOn))
                                {
                                    string[] arrDate = signer.signedOn.Split(' ');
                                    sig.SigningTime = arrDate[1] + " " + arrDate[0];
                                }
                            }
                            catch
                            {

                            }
                            // Comment fields carry the signer's TSA settings and digest but take
                            // their style only from the comment entry.
                            result = Sign(reader, sig, chain, certificate, false, out output);
                            // A connection error in a comment sets retrySign and breaks, so the
                            // outer loop restarts the whole sequence.
                            if (result == (int)ERROR.CONNECTION_ERR)
                            {
                                SigNow = DateTime.Now;
                                TimeRetrySig++;
                                if ((SigNow - SigStartTime).TotalSeconds <= this.timeRetry
                                    && TimeRetrySig <= retryCount)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                    LogBCYConnection();
                                    retrySign = true;
                                    break;
                                }
                                return (int)ERROR.CONNECTION_ERR;
                            }
                            else if (result != (int)ERROR.SUCCESS)
                            {
                                return result;
                            }
                            this.data = output;
                            new_data = new MemoryStream(this.data);
                            reader = new PdfReader(new_data);
                        }
                    }

                    // A connection error in a comment box restarts the outer loop from the bytes
                    // this call was given, so the boxes signed before it are not signed twice.
                    if (retrySign)
                    {
                        continue;
                    }

                    // Every step succeeded, so result holds the last step's code, SUCCESS, and
                    // data and output hold the final bytes.
                    break;
                }

                return result;
            }
            catch (Exception e)
            {
                Utils.LOG(Utils.KEY_CREDENTIALS, e.Message);
                // The repair rewrites data, which by now may already hold the output of earlier
                // successful steps, as PDF 1.5 with full compression and no form fields or unused
                // objects. It then signs once with the signer and the non-advanced appearance,
                // with no retry and none of the extra steps.
                if (e.Message.ToLower().Contains("trailer not found"))
                {
                    new_data = null;
                    reader = null;
                    new_data = new MemoryStream(this.data);
                    reader = new PdfReader(new_data);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        PdfStamper stamper = new PdfStamper(reader, ms, PdfWriter.VERSION_1_5);
                        PdfWriter writer = stamper.Writer;
                        writer.SetPdfVersion(PdfWriter.PdfVersion15);
                        writer.CompressionLevel = PdfStream.BEST_COMPRESSION;
                        reader.RemoveFields();
                        reader.RemoveUnusedObjects();
                        stamper.Reader.RemoveUnusedObjects();
                        stamper.SetFullCompression();
                        stamper.Writer.SetFullCompression();
                        stamper.Close();
                        this.data = ms.ToArray();
                    }
                    new_data = new MemoryStream(this.data);
                    reader = new PdfReader(new_data);
                    return Sign(reader, signer, chain, certificate, false, out output);
                }
                return (int)ERROR.GENERAL;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (File.Exists(fontTmp))
                {
                    try
                    {
                        File.Delete(fontTmp);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Adds one signature field to the document in reader. The stamper is opened in append
        /// mode, so earlier signatures stay intact. The appearance is built first, then
        /// SetSigCryptoFromX509 computes and embeds the signature. The reader is closed in finally,
        /// so callers must open a new one for each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Sign(PdfReader reader, Common.PdfSigner signer, Org.BouncyCastle.X509.X509Certificate[] chain, X509Certificate2 certificate, bool signAdvanced, out byte[] output)
        {
            output = null;
            try
            {
                using (MemoryStream new_data = new MemoryStream())
                {
                    var stamper = PdfStamper.CreateSignature(reader, new_data, '\0', null, true);
                    PdfSignatureAppearance sap = stamper.SignatureAppearance;

                    // A null signer counts as visible. The advanced flag and the non-advanced path
                    // without a background image build the same appearance: a position from
                    // SetSigPosition and text from SetSigTextAdvanced.
                    if (signer == null || signer.SigVisible)
                    {
                        if (signAdvanced)
                        {
                            // The number of existing signature fields picks a default slot in
                            // SetSigPosition when the configuration has no box.
                            SetSigPosition(sap, reader.AcroFields.GetSignatureNames().Count, chain, signer);
                            SetSigTextAdvanced(sap, chain, certificate, signer);
                        }
                        else
                        {
                            if (signer != null && signer.SetImageBackground)
                            {
                                SetSigTextAndImageBackground(sap, chain, signer);
                            }
                            else
                            {
                                SetSigPosition(sap, reader.AcroFields.GetSignatureNames().Count, chain, signer);
                                SetSigTextAdvanced(sap, chain, certificate, signer);
                            }
                        }
                    }
                    else
                    {
                        // An invisible signature gets no rectangle. Only the font is prepared and
                        // stored on the signer.
                        if (signer == null) signer = new Common.PdfSigner();
                        signer.font = GetFont(signer);
                    }

                    if (signer == null) signer = new Common.PdfSigner();

                    // The digest, TSA settings and certificate come from the configuration. A null
                    // signer was replaced just above, so these reads are on a real object.
                    var result = SetSigCryptoFromX509(sap, certificate, chain, signer.DigestAlgorithm, signer.TsaUrl, signer.TsaUsername, signer.TsaPassword);

                    if (result != SIG_CRYPTO_SUCCESS)
                    {
                        return result;
                    }
                    // SignDetached finishes and closes the signature, so the buffer now holds the
                    // complete signed file.
                    output = new_data.ToArray();
                    return (int)ERROR.SUCCESS;
                }

            }
            catch (Exception e)
            {
                Utils.LOG(Utils.KEY_CREDENTIALS, e.Message);
                return (int)ERROR.GENERAL;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (File.Exists(fontTmp))
                {
                    try
                    {
                        File.Delete(fontTmp);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Signs each page in PagesArray by calling the full Sign once per page, so dialogs,
        /// encryption and comment steps run on every pass. The pages are chained through data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SignMultiplePages(out byte[] output, X509Certificate2 certificate, Common.PdfSigner signer)
        {
            output = null;

            // An empty or missing page list stops before anything is signed.
            if(signer.PagesArray == null || signer.PagesArray.Length == 0)
            {
                return (int)ERROR.MULTILPE_PAGES_NOT_SET;
            }

            try
            {
                byte[] output_result = null;
                int signcount = 0;
                foreach (int page in signer.PagesArray)
                {
                    signer.page = page;
                    var result = Sign(out output_result, certificate, signer);
                    if (result != (int)ERROR.SUCCESS)
                    {
                        // A SIGN_AFTER_SIGN result after at least one page succeeded is reported
                        // as success. output then keeps the bytes of the last page that was
                        // signed.
                        if (result == (int)ERROR.SIGN_AFTER_SIGN && signcount > 0)
                        {
                            result = (int)ERROR.SUCCESS;
                        }
                        return result;
                    }
                    signcount++;
                    this.data = output_result;
                    output = output_result;
                    var length = output_result.Length;
                }
                return (int)ERROR.SUCCESS;
            }
            catch (Exception e)
            {
                Utils.LOG(Utils.KEY_SIGNATURE, e.Message);
            }
            // Reached only after an exception, which is logged first.
            return (int)ERROR.MULTILPE_PAGES_ERR;
        }

        /// <summary>
        /// Builds an external signature from the certificate's private key with the named hash,
        /// adds a TSA client only when a URL is given, and embeds a detached CAdES signature into
        /// the appearance's stamper. The chain passed to SignDetached holds just the signer
        /// certificate. Returns SIG_CRYPTO_SUCCESS or an ERROR code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int SetSigCryptoFromX509(PdfSignatureAppearance sigAppearance, X509Certificate2 cert, Org.BouncyCastle.X509.X509Certificate[] chain, string HashAlgorithm, string tsaUrl, string tsaUsername, string tsaPassword)
        {
            try
            {
                var chain_ = new List<Org.BouncyCastle.X509.X509Certificate>();
                var bouncyCert = new Org.BouncyCastle.X509.X509CertificateParser();
                IExternalSignature externalSignature = new X509Certificate2Signature(cert, HashAlgorithm);
                chain_.Add(bouncyCert.ReadCertificate(cert.RawData));

                ITsaClient tSAClient = null;
                if (!string.IsNullOrEmpty(tsaUrl))
                {
                    tSAClient = new TsaClientBouncyCastle(tsaUrl, tsaUsername, tsaPassword);
                }
                // An estimated size of 0 lets iText reserve its default space for the signature.
                // No CRL or OCSP clients are used.
                MakeSignature.SignDetached(sigAppearance, externalSignature, chain_, null, null, tSAClient, 0, CryptoStandard.Cades);
            }
            catch (Exception e)
            {
                Utils.LOG(Utils.KEY_CREDENTIALS, e.Message);
                Utils.LogException(Utils.KEY_CREDENTIALS, e);
                // Errors are sorted by their message text, not their type. Some token failures
                // count as "token not found", and some count as CONNECTION_ERR, which is what
                // makes Sign retry. A cancelled PIN prompt stops as CANCEL_SIGN, and an
                // unsupported operation as GENERAL.
                if (e.Message.Contains("A23") || e.Message.Contains("Cannot find any hash Algorithm correspond with OID:"))
                {
                    return (int)ERROR.USB_TOKEN_NOT_FOUND;
                }
                else if (e.Message.Contains("CANCELLED_BY_USER"))
                {
                    return (int)ERROR.CANCEL_SIGN;
                }
                else if (e.Message.Contains("NotFoundException") || e.Message.Contains("83886180"))
                {
                    return (int)ERROR.CONNECTION_ERR;
                }
                else if (e.Message.Contains("Object reference not set to an instance of an object"))
                {
                    Utils.LOG(Utils.KEY_CREDENTIALS, "Không tìm thấy phương thức băm trong chứng thư số");
                    return (int)ERROR.INVALID_CERT;
                }
                return (int)ERROR.GENERAL;
            }

            return SIG_CRYPTO_SUCCESS;
        }

        /// <summary>
        /// Height that keeps the image's aspect ratio at the given width. A 200x100 image at width
        /// 150 gives 75. A zero width gives an infinite or NaN float rather than an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float CalculateImageHeight(float imgWidth, float imgHeight, float sigWidth)
        {
            float SigHeight = 0;
            float Ratio = 0;
            Ratio = imgHeight / imgWidth;
            SigHeight = sigWidth * Ratio;

            return SigHeight;
        }

        /// <summary>
        /// Width that keeps the aspect ratio at the given height. A 200x100 image at height 60
        /// gives 120.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float CalculateImageWidth(float imgWidth, float imgHeight, float sigHeight)
        {
            float SigWidth = 0;
            float Ratio = 0;
            Ratio = imgWidth / imgHeight;
            SigWidth = sigHeight * Ratio;
            return SigWidth;
        }

        /// <summary>
        /// Parses "HH:mm:ss dd/MM/yyyy": time first, a space, then a date with slashes. Extra parts
        /// are ignored. Any input with too few parts, or a failed parse (which is logged), returns
        /// the current time instead, so callers never see an exception from here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime ConvertStringToDateTime(string SigningTime)
        {
            try
            {
                string[] arrDt = SigningTime.Split(' ');
                if (arrDt.Length > 1)
                {
                    string[] arrTime = arrDt[0].Split(':');
                    if (arrTime.Length > 2)
                    {
                        int hour = int.Parse(arrTime[0]);
                        int min = int.Parse(arrTime[1]);
                        int sec = int.Parse(arrTime[2]);
                        int day, month, year;
                        string[] arrDate = arrDt[1].Split('/');
                        if (arrDate.Length > 2)
                        {
                            day = int.Parse(arrDate[0]);
                            month = int.Parse(arrDate[1]);
                            year = int.Parse(arrDate[2]);
                            return new DateTime(year, month, day, hour, min, sec);
                        }
                    }

                }
            }
            catch (Exception e)
            {
                Utils.LOG(Utils.KEY_SIGNATURE, e.Message);
            }

            return DateTime.Now;
        }

        /// <summary>
        /// Fills the signer's display fields from the certificate. signedBy is Signer, or the
        /// subject CN when Signer is empty. Company and position come from the subject O and OU
        /// when not given. The email comes from an extension, and signedOn is set in "dd/MM/yyyy
        /// HH:mm:ss" form. Any exception stops the rest silently.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetInfoFromCert(IList<Org.BouncyCastle.X509.X509Certificate> chain, X509Certificate2 certificate, Common.PdfSigner signer)
        {
            try
            {
                if (string.IsNullOrEmpty(signer.Signer))
                {
                    signer.signedBy = PdfPkcs7.GetSubjectFields(chain[0]).GetField("CN");
                }
                else
                {
                    signer.signedBy = signer.Signer;
                }

                string subjectName = certificate.SubjectName.Name;
                // The subject name is split on commas, and each element is checked for a key=value
                // pair.
                string[] arrSubj = subjectName.Split(',');

                foreach (string s in arrSubj)
                {
                    if (string.IsNullOrEmpty(signer.SignerCompany))
                    {
                        // Only an O element matches: "OU=" does not contain "O=". The last match
                        // in subject order wins.
                        if (s.Contains("O="))
                        {
                            string[] arrO = s.Trim().Split('=');
                            if (arrO.Length > 1)
                            {
                                signer.signedCompany = arrO[1];
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(signer.SignerPosition))
                    {
                        // The last OU in the subject fills both SignerPosition and ChucVu, but
                        // only when no position was given.
                        if (s.Contains("OU="))
                        {
                            string[] arrOU = s.Trim().Split('=');
                            if (arrOU.Length > 1)
                            {
                                signer.SignerPosition = arrOU[1];
                                signer.ChucVu = signer.SignerPosition;
                            }
                        }
                    }
                }

                // Looks for the PKCS #9 emailAddress OID among the extensions. Text after the
                // first '=' in the formatted value, with line breaks and the OID text removed,
                // becomes signedEmail.
                foreach (var oid in certificate.Extensions)
                {
                    var eoid = new System.Security.Cryptography.AsnEncodedData(oid.Oid, oid.RawData);
                    if (oid.Oid.Value.ToString().Equals("1.2.840.113549.1.9.1"))
                    {
                        var formatted = eoid.Format(true);
                        var parts = formatted.Split('=');
                        if (parts.Length > 1) signer.signedEmail = parts[1].Replace("\r\n", "").Replace("1.2.840.113549.1.9.1", "");
                    }
                }

                // A given SigningTime is parsed (falling back to now on a bad format) and written
                // back in day-first form. The Sign loop later swaps this form back to time-first.
                if (!string.IsNullOrEmpty(signer.SigningTime))
                {
                    signer.signedOn = ConvertStringToDateTime(signer.SigningTime).ToString("dd/MM/yyyy HH:mm:ss");
                }
                else
                {
                    signer.signedOn = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Builds the visible text for one field and applies it to the appearance. Lines go in a
        /// fixed order: signer, email, company, position, signing time, then description. The
        /// method then picks font files and colour, renders according to SigType, and sets
        /// Acro6Layers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSigTextAdvanced(PdfSignatureAppearance sigAppearance, IList<Org.BouncyCastle.X509.X509Certificate> chain, X509Certificate2 certificate, Common.PdfSigner sigConfig)
        {
            // Starts with the current time. It is replaced below by the configured signing time
            // when that is shown.
            sigAppearance.SignDate = DateTime.Now;
            string description = "";
            string content = "";
            string signedBy = "";
            signedBy = PdfPkcs7.GetSubjectFields(chain[0]).GetField("CN");
            DateTime signedOn = sigAppearance.SignDate;
            string labelOfDescription = "Mô tả";
            string labelOfEmail = "Email";
            string labelOfCompany = "Đơn vị";
            string labelOfPosition = "Chức vụ";
            string labelOfSignedTime = "Thời gian ký";
            try
            {
                // A missing key throws at that lookup, so labels read before it keep their
                // dictionary values and labels from it onward keep the built-in defaults.
                labelOfDescription = _languageOption.LANGUAGE_DICT[Utils.KEY_DESCRPTION];
                labelOfEmail = _languageOption.LANGUAGE_DICT[Utils.KEY_EMAIL];
                labelOfCompany = _languageOption.LANGUAGE_DICT[Utils.KEY_COMPANY];
                labelOfPosition = _languageOption.LANGUAGE_DICT[Utils.KEY_POSITION];
                labelOfSignedTime = _languageOption.LANGUAGE_DICT[Utils.KEY_SIGNED_TIME];
            }
            catch
            {

            }

            if (sigConfig != null)
            {
                if (!string.IsNullOrEmpty(sigConfig.sigOULabel))
                {
                    labelOfPosition = sigConfig.sigOULabel;
                }
                // The signer line is the CN, or Signer when it is non-null (even if empty),
                // optionally followed by " - " and the position. content starts with this line.
                // When it is hidden, later lines begin with a line break.
                if (sigConfig.SigSignerVisible)
                {
                    if (sigConfig.Signer != null)
                    {
                        signedBy = sigConfig.Signer;
                    }
                    if (sigConfig.sigCombineCNAndOU)
                    {
                        if (!string.IsNullOrEmpty(sigConfig.SignerPosition))
                        {
                            signedBy = signedBy + " - " + sigConfig.SignerPosition;
                        }
                    }

                    if (sigConfig.labelDescription)
                    {
                        content = labelOfDescription + ": " + signedBy;
                    }
                    else
                    {
                        content = signedBy;
                    }
                }
                if (sigConfig.SigEmailVisible)
                {
                    // The email is read again from the certificate extension here, the same way as
                    // in GetInfoFromCert, rather than taken from signedEmail.
                    string signedEmail = null;
                    foreach (X509Extension oid in certificate.Extensions)
                    {                        
                        var eoid = new AsnEncodedData(oid.Oid, oid.RawData);
                        if (oid.Oid.Value.ToString().Equals("1.2.840.113549.1.9.1"))
                        {
                            string formatted = eoid.Format(true);
                            string[] parts = formatted.Split('=');
                            if (parts.Length > 1) signedEmail = parts[1].Replace("\r\n", "").Replace("1.2.840.113549.1.9.1", "");
                        }
                    }
                    if (signedEmail != null)
                    {
                        if (sigConfig.labelDescription)
                        {
                            content = content + "\r\n" + labelOfEmail + ": " + signedEmail;
                        }
                        else
                        {
                            content = content + "\r\n" + signedEmail;
                        }
                    }
                }
                // A configured company wins. Otherwise the last O= element of the subject is used,
                // and the line is left out when there is none.
                if (sigConfig.SigCompanyVisible)
                {
                    if (!string.IsNullOrEmpty(sigConfig.SignerCompany))
                    {
                        if (sigConfig.labelDescription)
                        {
                            content = content + "\r\n" + labelOfCompany + ": " + sigConfig.SignerCompany;
                        }
                        else
                        {
                            content = content + "\r\n" + sigConfig.SignerCompany;
                        }
                    }
                    else
                    {
                        string signedCompany = null;
                        string subjectName = certificate.SubjectName.Name;
                        string[] arrSubj = subjectName.Split(',');
                        foreach (string s in arrSubj)
                        {
                            if (s.Contains("O="))
                            {
                                string[] arrO = s.Trim().Split('=');
                                if (arrO.Length > 1)
                                {
                                    signedCompany = arrO[1];
                                }
                            }
                        }
                        if (signedCompany != null)
                        {
                            if (sigConfig.labelDescription)
                            {
                                content = content + "\r\n" + labelOfCompany + ": " + signedCompany;
                            }
                            else
                            {
                                content = content + "\r\n" + signedCompany;
                            }
                        }
                    }
                }
                // The position line uses ChucVu and is left out when it is empty.
                if (sigConfig.SigPositionVisible)
                {
                    if (!string.IsNullOrEmpty(sigConfig.ChucVu))
                    {
                        if (sigConfig.labelDescription)
                        {
                            content = content + "\r\n" + labelOfPosition + ": " + sigConfig.ChucVu;
                        }
                        else
                        {
                            content = content + "\r\n" + sigConfig.ChucVu;
                        }
                    }
                }
                // A configured SigningTime is parsed; a bad format yields the current time. The
                // time is printed day first.
                if (sigConfig.SigSigningTimeVisible)
                {
                    if (sigConfig.SigningTime != null)
                    {
                        string[] arrDate = sigConfig.SigningTime.Split(' ');
                        signedOn = ConvertStringToDateTime(sigConfig.SigningTime);                        
                    }
                    if (sigConfig.labelDescription)
                    {
                        content = content + "\r\n" + labelOfSignedTime + ": " + signedOn.ToString("dd/MM/yyyy HH:mm:ss");
                    }
                    else
                    {
                        content = content + "\r\n" + signedOn.ToString("dd/MM/yyyy HH:mm:ss");
                    }
                }
                // The description goes after a blank line with a fixed built-in label, whatever
                // labelDescription says.
                if (sigConfig.Description != null)
                {
                    description = sigConfig.Description;
                    content = content + "\r\n\r\nMô tả: " + description;
                }

                try
                {
                    // The appearance's sign date and the signer's signedOn now match the time
                    // shown in the text.
                    sigAppearance.SignDate = signedOn;
                }
                catch
                {

                }
                try
                {
                    sigConfig.signedOn = signedOn.ToString("dd/MM/yyyy HH:mm:ss");
                }
                catch
                {

                }
                
            }
            // Upper-cases the assembled lines. A description used on its own through
            // OnlyDescription below is taken directly from the configuration and is not affected.
            if (sigConfig.sigUpperCase)
            {
                content = content.ToUpper();
            }
            // Font files are looked up in ApplicationData. For Korean, one font file serves all
            // four styles.
            var FONT = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\times.ttf";
            var FONT_BOLD = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\timesbd.ttf";
            var FONT_ITALIC = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\timesi.ttf";
            var FONT_ITALIC_BOLD = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\timesbi.ttf";
            if (_languageOption.CURRENT_LANGUAGE.Equals("ko"))
            {
                FONT = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\malgun.ttf";
                FONT_BOLD = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\malgun.ttf";
                FONT_ITALIC = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\malgun.ttf";
                FONT_ITALIC_BOLD = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\malgun.ttf";
            }
            Utils.LOG(Utils.KEY_CREDENTIALS, FONT);
            iTextSharp.text.Font font = null;
            // Only the regular font falls back to the embedded resource, written to a temp file
            // that the callers' finally blocks delete. The bold and italic paths stay unchanged.
            if (!File.Exists(FONT))
            {
                byte[] fontBytes = Resources.times;
                string fontTmp = Path.GetTempPath() + Guid.NewGuid().ToString() + ".ttf";
                FileUtils.WriteFileFromByte(fontBytes, fontTmp);
                FONT = fontTmp;
                this.fontTmp = fontTmp;
            }
            BaseColor color = BaseColor.Black;
            if (File.Exists(FONT))
            {
                Utils.LOG(Utils.KEY_CREDENTIALS, "Font exist");
                if (sigConfig != null && sigConfig.SigTextSize > 0)
                {
                    SigTextSize = sigConfig.SigTextSize;
                }
                int TEXT_COLOR_R = r;
                int TEXT_COLOR_B = b;
                int TEXT_COLOR_G = g;
                try
                {
                    if (sigConfig != null && !string.IsNullOrEmpty(sigConfig.SigColorRGB))
                    {
                        // Expects "R,G,B". "0,0,0" gives black. A value with two parts keeps the
                        // default blue, and a non-numeric part is logged and also gives the
                        // default blue.
                        var arrColor = sigConfig.SigColorRGB.Split(',');
                        if (arrColor.Length == 3)
                        {
                            TEXT_COLOR_R = int.Parse(arrColor[0]);
                            TEXT_COLOR_G = int.Parse(arrColor[1]);
                            TEXT_COLOR_B = int.Parse(arrColor[2]);
                        }
                    }
                }
                catch (Exception e)
                {
                    Utils.LOG(Utils.KEY_CREDENTIALS, "Không lấy được màu chữ");
                    Utils.LOG(Utils.KEY_CREDENTIALS, e.Message);
                    TEXT_COLOR_R = r;
                    TEXT_COLOR_B = b;
                    TEXT_COLOR_G = g;
                }
                color = new BaseColor(TEXT_COLOR_R, TEXT_COLOR_G, TEXT_COLOR_B);
                try
                {
                    // Bold combined with commentItalic uses the bold-italic file, bold alone the
                    // bold file, italic alone the italic file, and anything else the regular file.
                    if (sigConfig != null && sigConfig.sigBold)
                    {
                        if (sigConfig.commentItalic)
                        {
                            font = iTextSharp.text.FontFactory.GetFont(FONT_ITALIC_BOLD, BaseFont.IDENTITY_H, true, SigTextSize, iTextSharp.text.Font.BOLDITALIC, color);
                        }
                        else
                        {
                            font = iTextSharp.text.FontFactory.GetFont(FONT_BOLD, BaseFont.IDENTITY_H, true, SigTextSize, iTextSharp.text.Font.BOLD, color);
                        }
                    }
                    else
                    {
                        if (sigConfig.commentItalic)
                        {
                            font = iTextSharp.text.FontFactory.GetFont(FONT_ITALIC, BaseFont.IDENTITY_H, true, SigTextSize, iTextSharp.text.Font.ITALIC, color);
                        }
                        else
                        {
                            font = iTextSharp.text.FontFactory.GetFont(FONT, BaseFont.IDENTITY_H, true, SigTextSize, iTextSharp.text.Font.NORMAL, color);
                        }
                    }
                }
                catch (Exception e)
                {
                    Utils.LOG(Utils.KEY_CREDENTIALS, e.Message);
                }
                font.Size = SigTextSize;
                font.Color = color;
                // DrawOnLayer2 reads this font when it draws the text.
                sigAppearance.Layer2Font = font;
                iTextSharp.text.Font fontDocNumber = null;
                // Stores a bold font at DocNumberSize on the configuration.
                fontDocNumber = iTextSharp.text.FontFactory.GetFont(FONT, BaseFont.IDENTITY_H, true, sigConfig.DocNumberSize, iTextSharp.text.Font.BOLD, color);                
                sigConfig.font = fontDocNumber.BaseFont;
            }

            switch (sigConfig.SigType)
            {
                case PDF_SIG_TYPE.DescOnly:
                    {
                        // When the signer line is the only shown item, no position is set, and
                        // OnlyDescription is off, that text is drawn in bold on one line, centred
                        // at half the box width with its baseline at a third of the height. In a
                        // 200x90 box it sits at x 100, y 30.
                        if (sigConfig.SigSignerVisible && !sigConfig.SigEmailVisible &&
                            !sigConfig.SigPositionVisible && !sigConfig.SigSigningTimeVisible &&
                            string.IsNullOrEmpty(sigConfig.SignerPosition) && !sigConfig.OnlyDescription)
                        {
                            sigAppearance.GetLayer(2).BeginText();
                            var FONT_T = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\timesbd.ttf";
                            var font_text = iTextSharp.text.FontFactory.GetFont(FONT_T, BaseFont.IDENTITY_H, true, SigTextSize, iTextSharp.text.Font.BOLD, color);
                            sigAppearance.GetLayer(2).SetFontAndSize(font_text.BaseFont, font_text.Size);
                            sigAppearance.GetLayer(2).ShowTextAligned(PdfContentByte.ALIGN_CENTER, content, (sigConfig.urx - sigConfig.llx) / 2, (sigConfig.ury - sigConfig.lly) / 3, 0);
                            sigAppearance.GetLayer(2).EndText();
                        }
                        else
                        {
                            // With OnlyDescription and a non-empty Description, that text alone is
                            // shown. Otherwise the assembled content is shown in description mode.
                            if (sigConfig != null && sigConfig.OnlyDescription && !string.IsNullOrEmpty(sigConfig.Description))
                            {
                                sigAppearance.Layer2Text = sigConfig.Description;
                            }
                            else
                            {
                                sigAppearance.Layer2Text = content;
                                sigAppearance.Render = PdfSignatureAppearance.SignatureRender.Description;
                            }
                            // iTextSharp.LGPLv2.Core has no text alignment: the text is drawn on layer 2.
                            DrawOnLayer2(sigAppearance, null, sigAppearance.Layer2Text, sigConfig.commentTextAlign);
                        }
                        break;
                    }
                // ImgAndDesc uses iText's graphic-and-description mode. ImgAndDescBottom instead
                // draws the image in the upper half and the text below it, aligned to the top. An
                // empty ImageBase64 takes the default image.
                case PDF_SIG_TYPE.ImgAndDesc:
                case PDF_SIG_TYPE.ImgAndDescBottom:
                    {
                        sigAppearance.Layer2Text = content;
                        try
                        {
                            if (sigConfig.SigType != PDF_SIG_TYPE.ImgAndDescBottom)
                            {
                                sigAppearance.Render = PdfSignatureAppearance.SignatureRender.GraphicAndDescription;
                            }
                            if (string.IsNullOrEmpty(sigConfig.ImageBase64))
                            {
                                sigConfig.ImageBase64 = ImageBase64Default;
                            }
                            var gif = iTextSharp.text.Image.GetInstance(Convert.FromBase64String(sigConfig.ImageBase64));
                            sigAppearance.SignatureGraphic = gif;
                            if (sigConfig.SigType == PDF_SIG_TYPE.ImgAndDescBottom)
                            {
                                // No description-and-graphic mode in iTextSharp.LGPLv2.Core: drawn on layer 2.
                                DrawOnLayer2(sigAppearance, gif, content, Element.ALIGN_TOP);
                            }
                        }
                        catch (Exception e)
                        {
                            Utils.LOG(Utils.KEY_SIGNATURE, e.Message);
                            sigAppearance.Render = PdfSignatureAppearance.SignatureRender.Description;
                        }
                        break;
                    }
                case PDF_SIG_TYPE.ImgOnly:
                    {
                        // Fills the configuration with the default image when it has none, so the
                        // image stays set for later uses of this configuration.
                        if (string.IsNullOrEmpty(sigConfig.ImageBase64))
                        {
                            sigConfig.ImageBase64 = ImageBase64Default;                            
                        }
                        try
                        {
                            var gif = iTextSharp.text.Image.GetInstance(Convert.FromBase64String(sigConfig.ImageBase64));
                            sigAppearance.SignatureGraphic = gif;
                            // No graphic-only mode in iTextSharp.LGPLv2.Core: the image is drawn on layer 2.
                            DrawOnLayer2(sigAppearance, gif, null, Element.ALIGN_TOP);
                        }
                        catch (Exception e)
                        {
                            Utils.LOG(Utils.KEY_SIGNATURE, e.Message);
                            sigAppearance.Render = PdfSignatureAppearance.SignatureRender.Description;
                        }
                        break;
                    }
            }

            // Acro6Layers true makes iText leave out the extra validity-status layers.
            // ValidationOption true keeps them.
            if (sigConfig != null && !sigConfig.ValidationOption)
            {
                sigAppearance.Acro6Layers = true;
            }
            else
            {
                sigAppearance.Acro6Layers = false;
            }
        }

        /// <summary>
        /// Draws on layer 2 what iTextSharp.LGPLv2.Core has no rendering mode for: the image fitted
        /// in the box (in its upper half when there is text), then the text in the space left, placed
        /// at its top, middle or bottom by align (Element.ALIGN_MIDDLE, ALIGN_BOTTOM; else top).
        /// Once layer 2 is drawn here, iText adds no text or image of its own to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawOnLayer2(PdfSignatureAppearance sap, iTextSharp.text.Image image, string text, int align)
        {
            // Sizes come from the rectangle set by SetVisibleSignature, so a position must be set
            // before this is called.
            var layer = sap.GetLayer(2);
            float width = sap.Rect.Width;
            float height = sap.Rect.Height;
            float textTop = height;
            if (image != null)
            {
                // The image gets the full height when there is no text, otherwise the upper half.
                // In a 200x100 box with text, a 400x100 image scales to 200x50 and is placed at x
                // 0, y 50, and the text area ends at 50.
                float imageHeight = string.IsNullOrEmpty(text) ? height : height / 2;
                image.ScaleToFit(width, imageHeight);
                image.SetAbsolutePosition((width - image.ScaledWidth) / 2, height - (imageHeight + image.ScaledHeight) / 2);
                layer.AddImage(image);
                textTop = height - imageHeight;
            }
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            var font = sap.Layer2Font ?? new iTextSharp.text.Font();
            // Only "\n" is kept as the line break, because content joins its lines with "\r\n".
            text = text.Replace("\r", "");
            // A first pass with no canvas only simulates the layout. YLine then tells how much
            // height the text leaves free below it, with the column's bottom at 0.
            var columnText = new ColumnText(null);
            columnText.SetSimpleColumn(new Phrase(text, font), 2, 0, width - 2, textTop, font.GetCalculatedLeading(1.2f), Element.ALIGN_LEFT);
            columnText.Go(true);
            float free = columnText.YLine;
            // With textTop 50 and text 20 high, YLine is 30: the middle setting starts at 35,
            // leaving 15 above and below, and the bottom setting starts at 20.
            float top = align == Element.ALIGN_MIDDLE ? textTop - free / 2 : align == Element.ALIGN_BOTTOM ? textTop - free : textTop;
            columnText = new ColumnText(layer);
            columnText.SetSimpleColumn(new Phrase(text, font), 2, 0, width - 2, top, font.GetCalculatedLeading(1.2f), Element.ALIGN_LEFT);
            columnText.Go();
        }

        /// <summary>
        /// Places the visible rectangle. A configuration with positive urx and ury gives its own
        /// box and page. Otherwise a default 150x75 box goes on page 1 in a grid of five per row,
        /// 120 apart, with rows 45 apart. For example, 7 existing signatures give the box 240,45 to
        /// 390,120.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSigPosition(PdfSignatureAppearance sigAppearance, int oldSigCount, IList<Org.BouncyCastle.X509.X509Certificate> chain, Common.PdfSigner sigConfig)
        {
            string name = PdfPkcs7.GetSubjectFields(chain[0]).GetField("CN");
            int nameLength = name.Length;

            float x = (120 * (oldSigCount % 5));
            float y = (45 * (oldSigCount / 5));
            float right = x + 150;
            float top = y + 75;

            int pageSig = 1;
            if (sigConfig != null && sigConfig.urx > 0 && sigConfig.ury > 0)
            {
                x = sigConfig.llx;
                y = sigConfig.lly;
                right = sigConfig.urx;
                top = sigConfig.ury;
                pageSig = sigConfig.page;
            }

            try
            {
                sigAppearance.SetVisibleSignature(new iTextSharp.text.Rectangle(x, y, right, top), pageSig, null);
            }
            catch (Exception e)
            {
                Utils.LOG(Utils.KEY_CREDENTIALS, e.Message);
                sigAppearance.SetVisibleSignature(new iTextSharp.text.Rectangle(x, y, right, top), 1, null);
            }
        }

        /// <summary>
        /// Places the configured box and, when ImageBase64 is set, draws the image and two text
        /// lines, the signer name and the signing date, directly on layer 2. Without an image only
        /// the rectangle is set. Here Acro6Layers follows ValidationOption directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSigTextAndImageBackground(PdfSignatureAppearance sap, IList<Org.BouncyCastle.X509.X509Certificate> chain, Common.PdfSigner sigConfig)
        {
            sap.SetVisibleSignature(new iTextSharp.text.Rectangle(sigConfig.llx, sigConfig.lly, sigConfig.urx, sigConfig.ury), sigConfig.page, null);
            if (!string.IsNullOrEmpty(sigConfig.ImageBase64))
            {
                var FONT = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\times.ttf";
                iTextSharp.text.Font font = null;
                font = iTextSharp.text.FontFactory.GetFont(FONT, BaseFont.IDENTITY_H, true, SigTextSize, iTextSharp.text.Font.BOLD, BaseColor.Blue);
                if (sigConfig.SigTextSize > 0)
                {
                    font.Size = sigConfig.SigTextSize;
                }
                else
                {
                    font.Size = SigTextSize;
                }
                var fContent = font.BaseFont;
                // Subset off embeds the whole font rather than only the glyphs used.
                fContent.Subset = false;
                sap.Layer2Font = font;
                sap.Acro6Layers = sigConfig.ValidationOption;


                var gif = iTextSharp.text.Image.GetInstance(Convert.FromBase64String(sigConfig.ImageBase64));
                // The width comes from the box height and the height from the box width, and
                // ScaleToFit keeps the ratio within both. A 300x100 image in a 200x60 box gives
                // 180 by about 66.7, which fits as 180x60, with xImg (200 - 180) / 2 = 10.
                float width = CalculateImageWidth(gif.Width, gif.Height, (sigConfig.ury - sigConfig.lly));
                float height = CalculateImageHeight(gif.Width, gif.Height, (sigConfig.urx - sigConfig.llx));
                gif.ScaleToFit(width, height);
                float xImg = (sigConfig.urx - sigConfig.llx - width) / 2;

                gif.SetAbsolutePosition(xImg, lly);

                sap.GetLayer(2).AddImage(gif);

                sap.GetLayer(2).BeginText();
                int TEXT_COLOR_R = r;
                int TEXT_COLOR_B = b;
                int TEXT_COLOR_G = g;
                try
                {
                    // Same "R,G,B" rule as elsewhere: a wrong part count keeps the default blue,
                    // and a parse failure resets to it.
                    if (!string.IsNullOrEmpty(sigConfig.SigColorRGB))
                    {
                        var arrColor = sigConfig.SigColorRGB.Split(',');
                        if (arrColor.Length == 3)
                        {
                            TEXT_COLOR_R = int.Parse(arrColor[0]);
                            TEXT_COLOR_G = int.Parse(arrColor[1]);
                            TEXT_COLOR_B = int.Parse(arrColor[2]);
                        }
                    }
                }
                catch (Exception e)
                {
                    Utils.LOG(Utils.KEY_CREDENTIALS, "Không lấy được màu chữ");
                    Utils.LOG(Utils.KEY_CREDENTIALS, e.Message);
                    TEXT_COLOR_R = r;
                    TEXT_COLOR_B = b;
                    TEXT_COLOR_G = g;
                }
                sap.GetLayer(2).SetRgbColorFill(TEXT_COLOR_R, TEXT_COLOR_G, TEXT_COLOR_B);
                sap.GetLayer(2).SetFontAndSize(font.BaseFont, font.Size);
                string name = PdfPkcs7.GetSubjectFields(chain[0]).GetField("CN");
                // Starts from the appearance's own sign date and takes SigningTime instead when
                // one is configured.
                var now = sap.SignDate;
                if (sigConfig != null)
                {
                    if (sigConfig.Signer != null)
                    {
                        name = sigConfig.Signer;
                    }
                    if (sigConfig.SigningTime != null)
                    {
                        string[] arrDate = sigConfig.SigningTime.Split(' ');
                        now = ConvertStringToDateTime(sigConfig.SigningTime);
                    }
                }

                // Both lines start 5 points from the left. The first baseline is at two-thirds of
                // the box height in integer arithmetic, and the second is 20 below it. A 60-high
                // box gives baselines at 40 and 20.
                sap.GetLayer(2).ShowTextAligned(PdfContentByte.ALIGN_LEFT, "Được ký bởi: " + name, 5, (sigConfig.ury - sigConfig.lly) * 2 / 3, 0);
                string signingDate = string.Format("Signing Date: {0:dd/MM/yyyy HH:mm:ss}", now);
                sap.GetLayer(2).ShowTextAligned(PdfContentByte.ALIGN_LEFT, signingDate, 5, ((sigConfig.ury - sigConfig.lly) * 2 / 3) - 20, 0);
                sap.GetLayer(2).EndText();
            }
        }

        /// <summary>
        /// Returns an encrypted copy of input, or null after logging any failure. The same password
        /// opens the file as user and owner, and only printing is allowed. The result is written to
        /// a temp file, read back, and the temp file is deleted in finally. Sign turns a null
        /// result into ENCRYPT_FILE_FAILED.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] SetPassword(byte[] input, string passWord)
        {
            byte[] output = null;
            string tmpOutPath = Path.GetTempFileName();
            try
            {
                using (Stream inputStream = new MemoryStream(input))
                {
                    using (Stream os = new FileStream(tmpOutPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        PdfReader inputReader = new PdfReader(inputStream);
                        // true asks for 128-bit encryption.
                        PdfEncryptor.Encrypt(inputReader, os, true, passWord, passWord, PdfWriter.AllowPrinting);
                    }
                }
                output = FileUtils.ReadFileToByte(tmpOutPath);
            }
            catch (Exception e)
            {
                Utils.LOG(Utils.KEY_ENCRYPT_PDF, e.Message);
            }
            finally
            {
                if (File.Exists(tmpOutPath))
                {
                    try
                    {
                        File.Delete(tmpOutPath);
                    }
                    catch (Exception e)
                    {
                        Utils.LOG(Utils.KEY_ENCRYPT_PDF, e.Message);
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Prepares the font for an invisible signature and returns a bold BaseFont at
        /// DocNumberSize, or null when no font file is found or loading throws. Like
        /// SetSigTextAdvanced, it may extract the regular font to a temp file and update
        /// SigTextSize and the colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BaseFont GetFont(Common.PdfSigner sigConfig)
        {
            try
            {
                var FONT = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\times.ttf";
                Utils.LOG(Utils.KEY_CREDENTIALS, FONT);
                iTextSharp.text.Font font = null;
                if (!File.Exists(FONT))
                {
                    byte[] fontBytes = Resources.times;
                    string fontTmp = Path.GetTempPath() + Guid.NewGuid().ToString() + ".ttf";
                    FileUtils.WriteFileFromByte(fontBytes, fontTmp);
                    FONT = fontTmp;
                    this.fontTmp = fontTmp;
                }
                if (File.Exists(FONT))
                {
                    Utils.LOG(Utils.KEY_CREDENTIALS, "Font exist");
                    int TEXT_COLOR_R = r;
                    int TEXT_COLOR_B = b;
                    int TEXT_COLOR_G = g;
                    try
                    {
                        if (sigConfig != null && !string.IsNullOrEmpty(sigConfig.SigColorRGB))
                        {
                            var arrColor = sigConfig.SigColorRGB.Split(',');
                            if (arrColor.Length == 3)
                            {
                                TEXT_COLOR_R = int.Parse(arrColor[0]);
                                TEXT_COLOR_G = int.Parse(arrColor[1]);
                                TEXT_COLOR_B = int.Parse(arrColor[2]);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Utils.LOG(Utils.KEY_SIGNATURE, "Không lấy được màu chữ");
                        Utils.LOG(Utils.KEY_SIGNATURE, e.Message);
                        TEXT_COLOR_R = r;
                        TEXT_COLOR_B = b;
                        TEXT_COLOR_G = g;
                    }
                    var color = new BaseColor(TEXT_COLOR_R, TEXT_COLOR_G, TEXT_COLOR_B);
                    if (sigConfig != null && sigConfig.SigTextSize > 0)
                    {
                        SigTextSize = sigConfig.SigTextSize;
                    }
                    font = iTextSharp.text.FontFactory.GetFont(FONT, BaseFont.IDENTITY_H, true, SigTextSize, iTextSharp.text.Font.NORMAL, color);
                    font.Size = SigTextSize;
                    var fContent = font.BaseFont;
                    fContent.Subset = false;

                    iTextSharp.text.Font fontDocNumber = null;
                    fontDocNumber = iTextSharp.text.FontFactory.GetFont(FONT, BaseFont.IDENTITY_H, true, sigConfig.DocNumberSize, iTextSharp.text.Font.BOLD, color);

                    return fontDocNumber.BaseFont;
                }
            }
            catch (Exception e)
            {
                Utils.LOG(Utils.KEY_SIGNATURE, e.Message);
            }
            return null;
        }

        /// <summary>
        /// Shows the view dialog for the given data modally, disposes it when it closes, and
        /// returns an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ViewValidFile(string data)
        {
            using PdfAdvancedView view = new PdfAdvancedView(data);
            view.ShowDialog();
            return "";
        }


        /// <summary>
        /// Probes a fixed host on port 443 and logs whether a TCP connection opened. It is for the
        /// log only, swallows every error, and does not affect the retry decisions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogBCYConnection()
        {
            var connectToHost = "pki.signing.example";

            try
            {
                using (var client = new TcpClient())
                {
                    var result = string.Empty;
                    try
                    {
                        client.Connect(connectToHost, 443);
                    }
                    catch (Exception ex)
                    {
                        result = " => " + ex.Message;
                    }
                    if (client.Connected)
                    {
                        Utils.LOG(Utils.KEY_CONNECTION, "Connect to " + connectToHost);
                    }
                    else
                    {
                        Utils.LOG(Utils.KEY_CONNECTION, "Fail to connect to " + connectToHost + result);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Height in points that text takes when wrapped at the given width with the regular font.
        /// The layout is simulated in a column 10000 high with its bottom at 0, and the used height
        /// is 10000 minus the final YLine. For example, YLine 9976 gives 24.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float MeasureText(string text, float width, float textSize, bool isItalic, bool isBold)
        {
            var columnText = new ColumnText(null);
            float high = 10000;
            var FONT = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\times.ttf";
            var font = iTextSharp.text.FontFactory.GetFont(FONT, BaseFont.IDENTITY_H, true, textSize, iTextSharp.text.Font.NORMAL);
            columnText.SetSimpleColumn(0, 0, width, high);
            columnText.SetText(new Phrase(text, font));
            columnText.Go(true);
            return high - columnText.YLine;
        }

        /// <summary>
        /// Size of the text in pixels, measured with GDI+ in Times New Roman with textSize as the
        /// pixel size and the style chosen from the flags. A 1x1 bitmap only provides a Graphics
        /// context. Any failure returns 0 by 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SizeF MeasureString(string s, int textSize, bool isItalic, bool isBold)
        {
            System.Drawing.Font font;
            SizeF area;
            try
            {
                font = new System.Drawing.Font("Times New Roman", textSize, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
                if (isItalic & !isBold)
                {
                    font.Dispose();
                    font = new System.Drawing.Font("Times New Roman", textSize, System.Drawing.FontStyle.Italic, GraphicsUnit.Pixel);
                }
                else if (!isItalic & isBold)
                {
                    font.Dispose();
                    font = new System.Drawing.Font("Times New Roman", textSize, System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel);
                }
                else if (isItalic & isBold)
                {
                    font.Dispose();
                    font = new System.Drawing.Font("Times New Roman", textSize, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, GraphicsUnit.Pixel);                    
                }

                using (font)
                using (Bitmap b = new Bitmap(1, 1))
                {
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        area = g.MeasureString(s, font);
                    }
                }
                
                return area;
            }
            catch (Exception ex)
            {
            }
            return new SizeF(0, 0);
        }

        /// <summary>
        /// Signs for notarisation: checks the certificate's validity at the signing time, fetches
        /// the issuer, checks OCSP status, then signs through the dialog or in automatic mode, and
        /// adds the all-pages and comment signatures. Unlike Sign, there is no retry: the first
        /// failing step's code is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SignEnotary(out byte[] output, X509Certificate2 certificate, Common.PdfSigner signer)
        {
            output = null;
            if (this.data == null || this.data.Length == 0)
            {
                Utils.LOG(Utils.KEY_CREDENTIALS, "Dữ liệu ký đang rỗng");
                return (int)ERROR.NULL_OR_EMPTY_FILE;
            }
            else if (certificate == null)
            {
                Utils.LOG(Utils.KEY_CREDENTIALS, "Chứng thư số đang rỗng");
                return (int)ERROR.CERT_NOT_FOUND;
            }
            else if (certificate.PrivateKey == null)
            {
                Utils.LOG(Utils.KEY_CREDENTIALS, "Chứng thư số không có khoá bí mật");
                return (int)ERROR.NOT_HAVE_PRIVATE_KEY;
            }

           
            MemoryStream new_data;
            PdfReader reader = null;

            DateTime signingDate = DateTime.Now;
            // SigningTime must match "HH:mm:ss dd/MM/yyyy" exactly. A mismatch is logged and the
            // current time is used for the validity check.
            if(!string.IsNullOrEmpty(signer.SigningTime))
            {
                try
                {
                    signingDate = DateTime.ParseExact(signer.SigningTime, "HH:mm:ss dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch(Exception e)
                {
                    Utils.LOG(Utils.KEY_OTP, e.Message);
                }
            }            
            // Validity is checked at the signing time. Only SUCCESS continues, and every other
            // status becomes a certificate error code.
            ValidateStatus validTime = CertificateHandle.CheckValidTime(certificate, signingDate);
            switch (validTime)
            {
                case ValidateStatus.SUCCESS:                    
                    break;
                case ValidateStatus.EXPIRED:                    
                    return (int)ERROR.CERT_EXPIRED;
                case ValidateStatus.NOT_YET_VALID:                    
                    return (int)ERROR.CERT_NOT_VALID_TIME;
                case ValidateStatus.GENERAL:                    
                    return (int)ERROR.GENERAL_CERT_ERR;
                default:
                    return (int)ERROR.GENERAL_CERT_ERR;
            }

            var bouncyCert = new Org.BouncyCastle.X509.X509CertificateParser();
            var chain = new Org.BouncyCastle.X509.X509Certificate[] { bouncyCert.ReadCertificate(certificate.RawData) };           

            var issuerCert = CertificateHandle.GetIssuerCert(certificate);

            // Without an issuer certificate the OCSP check cannot run, so signing stops. The
            // two-certificate chain feeds the appearance code and the per-field Sign.
            if (issuerCert != null)
            {
                chain = new Org.BouncyCastle.X509.X509Certificate[] { bouncyCert.ReadCertificate(certificate.RawData), bouncyCert.ReadCertificate(issuerCert.RawData) };
            }
            else
            {
                return (int)ERROR.CANNOT_GET_ISSUER_CERT;
            }
            // Only a confirmed good status continues. A revoked certificate returns CERT_REVOKED,
            // and every other OCSP outcome returns GENERAL_CERT_ERR.
            OcspCertStatus certvalid = CertificateHandle.OcspVerifyCert(certificate, issuerCert);
            switch (certvalid)
            {
                case OcspCertStatus.SUCCESS:
                    break;
                case OcspCertStatus.REVOKED:
                    return (int)ERROR.CERT_REVOKED;
                default:
                    return (int)ERROR.GENERAL_CERT_ERR;
            }

            try
            {
                new_data = new MemoryStream(this.data);
                PdfReader.AllowOpenWithFullPermissions = true;

                reader = new PdfReader(new_data);
                if (signer == null)
                {
                    signer = new Common.PdfSigner();
                }
                if(reader != null && signer.page > reader.NumberOfPages)
                {
                    Utils.LOG(Utils.KEY_CREDENTIALS, "Trang ký không được vượt quá số trang của PDF.");
                    signer.page = 1;
                }
                bool signAdvanced = false;
                int result = (int)ERROR.GENERAL;

                signer.PdfReader = reader;
                signer.pdfBytes = this.data;

                GetInfoFromCert(chain, certificate, signer);

                // The dialog object is created in both paths. In the automatic path it is never
                // shown but is driven through its preview and apply steps to produce the
                // configuration.
                PdfAdvancedOptionEnotary advancedOption = new PdfAdvancedOptionEnotary(signer, _languageOption);

                if (signer.AdvancedCustom && !signer.AdvancedWithoutDisplay)
                {                  

                    advancedOption.ShowDialog();
                    signAdvanced = advancedOption.IsApplyConfig;
                    if (signAdvanced)
                    {
                        signer = advancedOption.GetSignatureConfig();
                        // The dialog can supply new bytes. They replace data and are signed
                        // instead of the original.
                        if(advancedOption.IsUseNewPage)
                        {
                            this.data = advancedOption._bytePdfNewPage;
                            new_data = new MemoryStream(this.data);
                            reader = new PdfReader(new_data);
                        }
                        Utils.LOG(Utils.KEY_CREDENTIALS, "Nội dung hiển thị chữ ký, llx:" + signer.llx.ToString() + ", lly:" + signer.lly.ToString() + ", urx:" + signer.urx.ToString() + ", ury:" + signer.ury.ToString());
                        result = Sign(reader, signer, chain, certificate, signer.AdvancedCustom, out output);
                        if (result != (int)ERROR.SUCCESS)
                        {
                            return result;
                        }
                        this.data = output;
                        new_data = new MemoryStream(this.data);
                        reader = new PdfReader(new_data);
                    }
                    else
                    {
                        output = null;
                        return (int)ERROR.CANCEL_SIGN;
                    }
                }
                else
                {
                    // Runs the preview and the apply handler without user input, as if the user
                    // had pressed apply.
                    advancedOption.PreviewPage();
                    advancedOption.btApply_Click_1(null, null);
                    signer = advancedOption.GetSignatureConfig();
                    if (advancedOption.IsUseNewPage)
                    {
                        this.data = advancedOption._bytePdfNewPage;
                        new_data = new MemoryStream(this.data);
                        reader = new PdfReader(new_data);
                    }

                    // Fixed boxes in points for each notary step. Step 1's signature is 260 by 116
                    // and its first comment 585 by 29. Step 2's signature is 260 by 115 and its
                    // comment 585 by 50. Both need at least one comment entry.
                    if (signer.NotaryStep == 1)
                    {                        
                        signer.llx = 326;
                        signer.lly = 711;
                        signer.urx = 586;
                        signer.ury = 827;
                        signer.listComment[0].llx = 10;
                        signer.listComment[0].lly = 802;
                        signer.listComment[0].urx = 595;
                        signer.listComment[0].ury = 831;
                    }

                    if (signer.NotaryStep == 2)
                    {
                        signer.llx = 242;
                        signer.lly = 711;
                        signer.urx = 502;
                        signer.ury = 826;
                        signer.listComment[0].llx = 10;
                        signer.listComment[0].lly = 768;
                        signer.listComment[0].urx = 595;
                        signer.listComment[0].ury = 818;
                    }

                    Utils.LOG(Utils.KEY_CREDENTIALS, "Nội dung hiển thị chữ ký, llx:" + signer.llx.ToString() + ", lly:" + signer.lly.ToString() + ", urx:" + signer.urx.ToString() + ", ury:" + signer.ury.ToString());
                    result = Sign(reader, signer, chain, certificate, true, out output);
                    if (result != (int)ERROR.SUCCESS)
                    {
                        return result;
                    }
                    this.data = output;
                    new_data = new MemoryStream(this.data);
                    reader = new PdfReader(new_data);
                }


                // One clone is reused across every page, with the extras turned off. Boxes are not
                // shifted to fit the page as they are in Sign.
                if (signer.sigAllPages)
                {                    
                    Common.PdfSigner sigConfig;
                    sigConfig = signer.Clone();
                    sigConfig.listComment = null;
                    sigConfig.isUseDocumentNumber = false;
                    sigConfig.isUseDocSendDate = false;
                    sigConfig.AdvancedCustom = false;
                    sigConfig.signedOn = signer.signedOn;
                    try
                    {
                        if (!string.IsNullOrEmpty(sigConfig.signedOn))
                        {
                            string[] arrDate = sigConfig.signedOn.Split(' ');
                            sigConfig.SigningTime = arrDate[1] + " " + arrDate[0];
                        }
                    }
                    catch
                    {

                    }
                    for (int page = 1; page <= signer.PdfReader.NumberOfPages; page++)
                    {
                        sigConfig.page = page;
                        result = Sign(reader, sigConfig, chain, certificate, signer.AdvancedCustom, out output);
                        if (result != (int)ERROR.SUCCESS)
                        {
                            return result;
                        }
                        this.data = output;
                        new_data = new MemoryStream(this.data);
                        reader = new PdfReader(new_data);
                    }
                }

                if (signer != null && signer.listComment != null)
                {
                    for (int i = 0; i < signer.listComment.Count; i++)
                    {
                        Common.PdfSigner sig = new Common.PdfSigner();
                        int page = signer.listComment[i].page;
                        // A comment on page 0 goes on the last page of the current document.
                        if(page == 0)
                        {
                            sig.page = reader.NumberOfPages;
                        }
                        else
                        {
                            sig.page = page;
                        }
                        
                        // The comment box is used as given, without the text-height adjustment
                        // that Sign applies.
                        sig.llx = signer.listComment[i].llx;
                        sig.urx = signer.listComment[i].urx;
                        sig.lly = signer.listComment[i].lly;
                        sig.ury = signer.listComment[i].ury;
                        sig.SigVisible = true;
                        sig.Description = signer.listComment[i].Description;
                        sig.OnlyDescription = signer.listComment[i].OnlyDescription;
                        sig.SigType = PDF_SIG_TYPE.DescOnly;
                        sig.SigTextSize = signer.listComment[i].commentFontSize;
                        // A description containing one fixed text is drawn in the colour
                        // 0,111,192, and all others in black.
                        if (sig.Description.Contains("Phường An Hòa"))
                        {
                            sig.SigColorRGB = "0,111,192";
                        }
                        else
                        {
                            sig.SigColorRGB = "0,0,0";
                        }
                        sig.commentItalic = signer.listComment[i].commentItalic;
                        sig.commentFontSize = signer.listComment[i].commentFontSize;
                        sig.ValidationOption = false;

                        sig.TsaUrl = signer.TsaUrl;
                        sig.TsaUsername = signer.TsaUsername;
                        sig.TsaPassword = signer.TsaPassword;
                        sig.DigestAlgorithm = signer.DigestAlgorithm;
                        try
                        {
                            if (!string.IsNullOrEmpty(signer.signedOn))
                            {
                                string[] arrDate = signer.signedOn.Split(' ');
                                sig.SigningTime = arrDate[1] + " " + arrDate[0];
                            }
                        }
                        catch
                        {

                        }
                        // A step that fails returns its code at once, before data is overwritten.
                        result = Sign(reader, sig, chain, certificate, false, out output);
                        if (result != (int)ERROR.SUCCESS)
                        {
                            return result;
                        }
                        this.data = output;
                        new_data = new MemoryStream(this.data);
                        reader = new PdfReader(new_data);
                    }
                }

                // Returns the code of the last step run. output and data hold the final signed
                // bytes.
                return result;
            }
            catch (Exception e)
            {
                Utils.LOG(Utils.KEY_CREDENTIALS, e.Message);
                return (int)ERROR.GENERAL;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (File.Exists(fontTmp))
                {
                    try
                    {
                        File.Delete(fontTmp);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
