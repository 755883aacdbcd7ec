/*
 * Checks each signature in a PDF with iTextSharp and returns one VerifyResult per signature.
 * Verify reads the AcroForm signature fields and checks each signature's integrity. For a valid
 * signature it records the signing certificate's details, can ask CertificateHandle for its OCSP
 * status, and builds an X509Chain at the signing time from the certificates embedded in the
 * signature. PdfValidatorResponse holds a code, an error text and such a list, and
 * ConvertDateToStringTZ formats the signing times.
 */
using iTextSharp.text.pdf;
using Org.BouncyCastle.X509;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using PrivoRio.Common;
using PrivoRio.SdkException;

namespace PrivoRio.Signatures
{

    public class PdfValidatorResponse
    {
        public int code { get; set; }

        public string error { get; set; }

        public List<VerifyResult> data { get; set; }

        public PdfValidatorResponse()
        {
        }

        public PdfValidatorResponse(int code, string error, List<VerifyResult> data)
        {
            this.code = code;
            this.error = error;
            this.data = data;
        }
    }

    public class PdfValidator
    {
        /// <summary>
        /// Throws SdkExceptionCommon for null or unreadable input and InvalidOperationException
        /// when no signature fields exist, so a returned list is never empty and follows
        /// GetSignatureNames order with a zero-based signatureIndex. code is vefSigInValid when
        /// sig.Verify fails; it is vefCertNotGood when requested OCSP is not GOOD or the chain does
        /// not build; otherwise it is vefSigSucess. certStatus stays UNKNOW unless OCSP runs.
        /// </summary>
        public  List<VerifyResult> Verify(byte[] data, bool iCheckOcsp = false)
        {
            List<VerifyResult> results = new List<VerifyResult>();

            if (data == null)
            {
                throw new PrivoRio.SdkException.SdkExceptionCommon("Đầu vào file null");
            }

            PdfReader reader = null;

            try
            {
                reader = new PdfReader(data);
            }
            catch (Exception e)
            {
                throw new PrivoRio.SdkException.SdkExceptionCommon("File không đúng định dạng PDF hoặc file bị lỗi" + e.Message);
            }

            AcroFields fields = reader.AcroFields;
            IList<string> names = fields.GetSignatureNames();
            if (names.Count == 0)
                throw new InvalidOperationException("No signatures found");

            int index = 0;
            foreach (string name in names)
            {
                VerifyResult verifyResult = new VerifyResult();
                results.Add(verifyResult);
                verifyResult.signatureIndex = index;
                verifyResult.certStatus = ValidateStatus.UNKNOW;
                PdfPkcs7 sig = fields.VerifySignature(name);
                DateTime signDate = sig.SignDate;
                verifyResult.signingTime = ConvertDateToStringTZ(signDate);
                verifyResult.signatureStatus = sig.Verify();
                if (verifyResult.signatureStatus)
                {
                    Org.BouncyCastle.X509.X509Certificate[] pkc = sig.Certificates;
                    // the signer's certificate must chain to a trusted root at the signing time (revocation is iCheckOcsp's)
                    X509Chain chain = new X509Chain();
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    // Evaluating at signDate lets a certificate that has since expired still chain
                    // if it was valid when the document was signed.
                    chain.ChainPolicy.VerificationTime = signDate;
                    foreach (Org.BouncyCastle.X509.X509Certificate pk in pkc)
                    {
                        // Every embedded certificate goes into ExtraStore for chain building, and
                        // the one equal to the signing certificate is kept Base64-encoded in the
                        // result.
                        chain.ChainPolicy.ExtraStore.Add(new X509Certificate2(pk.GetEncoded()));
                        if (pk.Equals(sig.SigningCertificate))
                        {
                            verifyResult.certificate = Convert.ToBase64String(pk.GetEncoded());
                        }
                    }

                    X509Certificate2 cert2 = new X509Certificate2(Convert.FromBase64String(verifyResult.certificate));

                    verifyResult.serialNumber = cert2.GetSerialNumberString();
                    // ToShortDateString follows the current culture, so only slash separators
                    // become dashes and the field order depends on that culture.
                    verifyResult.validTo = cert2.NotAfter.ToShortDateString().Replace("/", "-");
                    verifyResult.validFrom = cert2.NotBefore.ToShortDateString().Replace("/", "-");
                    verifyResult.thumbprint = cert2.Thumbprint;
                    if (iCheckOcsp)
                    {
                        if (!String.IsNullOrEmpty(verifyResult.certificate))
                        {
                            CertificateHandle ch = new CertificateHandle();
                            int result = 0;
                            result = ch.CheckOCSPBase64(verifyResult.certificate, null, null);
                            // The integer from CheckOCSPBase64 is cast to ValidateStatus by value,
                            // and only GOOD keeps the success code.
                            verifyResult.certStatus = (ValidateStatus)Enum.ToObject(typeof(ValidateStatus), result);                            
                            if (verifyResult.certStatus == ValidateStatus.GOOD)
                            {
                                verifyResult.code = VERIFY_RESULT.vefSigSucess;
                            }
                            else
                            {
                                verifyResult.code = VERIFY_RESULT.vefCertNotGood;
                            }
                        }
                        else
                        {
                            verifyResult.code = VERIFY_RESULT.vefCertNotGood;
                        }
                    } else
                    {
                        verifyResult.code = VERIFY_RESULT.vefSigSucess;
                    }
                    // Runs after the OCSP branch, so a chain that fails to build overrides any
                    // success set above.
                    if (!chain.Build(cert2))
                    {
                        verifyResult.code = VERIFY_RESULT.vefCertNotGood;
                    }

                }
                else
                {
                    verifyResult.code = VERIFY_RESULT.vefSigInValid;
                }
                index++;
            }    

            return results;
        }

        /// <summary>
        /// Converts with ToUniversalTime, adds seven hours and appends "+0700": "+0" is copied
        /// as-is and "700" is a quoted literal. Example: a UTC time of 17:30:00 becomes 00:30:00 on
        /// the next day, followed by +0700. A formatting exception yields null.
        /// </summary>
        public static String ConvertDateToStringTZ(DateTime t)
        {
            try
            {
                return t.ToUniversalTime().AddHours(7).ToString("yyyyMMddHHmmss+0'700'");
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
