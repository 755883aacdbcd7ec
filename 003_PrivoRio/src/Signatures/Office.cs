/*
 * Signs an Open Packaging Conventions document held in memory with an X.509 certificate and then
 * checks the result. The Sign entry points copy data into a MemoryStream, open it as a Package and
 * pass it to SignAllParts. SignAllParts gathers parts and relationship selectors through
 * AddSignableItems, attaches an XML object built from a resource template, and signs through
 * PackageDigitalSignatureManager. SignAllParts closes the package, which writes the signature into
 * the stream, so the callers read the stream's bytes only after it returns. The static Verify
 * reopens those bytes read-only and lets ValidateSignatures check the signatures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Policy;
using System.Xml;
using PrivoRio.Common;
using PrivoRio.Properties;

namespace PrivoRio.Signatures
{
    public class Office : Data
    {
        /// <summary>
        /// Only SHA256 or SHA1 are accepted, compared case-insensitively; SignAllParts throws on
        /// null or any other value, and SHA1 also switches the resource template in
        /// CreateOfficeObject.
        /// </summary>
        public string DigestAlgorithm { get; set; } = "SHA256";

        /// <summary>
        /// Raw bytes of the document to sign; the Sign methods reject a null or empty array before
        /// opening it.
        /// </summary>
        public byte[] data { get; set; }
        public DateTime timeSigning { get; set; }

        public Office()
        {
        }

        public Office(byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// Rejects an unsupported digest before touching the package. The SHA1 branch sets the
        /// XML-DSig SHA1 hash URL, while the other branch keeps the manager's default hash and sets
        /// TimeFormat to the pattern built above.
        /// </summary>
        private void SignAllParts(Package package, X509Certificate2 certificate)
        {
            if (DigestAlgorithm == null || !DigestAlgorithm.ToUpper().Equals("SHA256") && !DigestAlgorithm.ToUpper().Equals("SHA1"))
                throw new Exception("Digest algrothim is not valid. Must be use SHA256 or SHA1");

            var parts2BeSigned = new List<Uri>();
            var relationships2BeSigned = new List<PackageRelationshipSelector>();

            // Starts from the package-level relationships; AddSignableItems recurses into each
            // part it reaches, so everything reachable from the root is collected.
            foreach (var packageRelationship in package.GetRelationships())
            {
                AddSignableItems(packageRelationship, parts2BeSigned, relationships2BeSigned);
            }
            #region For show mod time
            TimeZone localZone = TimeZone.CurrentTimeZone;
            CultureInfo guiCulture = CultureInfo.InvariantCulture;
            String time_format = "yyyy-MM-ddTHH:mm:ss.ffffzzz";
            String value = DateTime.Now.ToString(time_format);

            #endregion
            
            PackageDigitalSignatureManager dsm = null;
            if (DigestAlgorithm.ToUpper().Equals("SHA1"))
            {
                dsm = new PackageDigitalSignatureManager(package)
                {
                    CertificateOption = CertificateEmbeddingOption.InSignaturePart,
                    HashAlgorithm = SignedXml.XmlDsigSHA1Url
                };

            }
            else
            {
                dsm = new PackageDigitalSignatureManager(package)
                {
                    CertificateOption = CertificateEmbeddingOption.InSignaturePart,
                    TimeFormat = time_format
                };
            }

            // The object is built before its reference because the reference is formed from the
            // object's Id.
            DataObjectCustom officeObject = CreateOfficeObject();

            //add reference for add attribute time to signature
            ReferenceCustom s_reference = new ReferenceCustom("#" + officeObject.Id);

            // The signature ID "idPackageSignature" matches the value CreateOfficeObject formats
            // into the object, and closing the package afterwards flushes the signature part into
            // the caller's stream.
            dsm.Sign(parts2BeSigned, certificate,
                    relationships2BeSigned, "idPackageSignature", new[] { officeObject }, new[] { s_reference });
            package.Close();

        }


        /// <summary>
        /// Adds a selector for every relationship it receives, external ones included, but follows
        /// only internal targets. The Contains check adds and descends into each part once, which
        /// also ends the recursion on cycles. Example: with root→main, main→style and style→main,
        /// all three relationships get selectors, but the main and style parts are each added once.
        /// </summary>
        private static void AddSignableItems(PackageRelationship relationship,
            ICollection<Uri> partsToSign,
            ICollection<PackageRelationshipSelector> relationshipsToSign)
        {
            // To sign a relationship itself, create a relationship selector for the
            // appropriate source object and relationship ID and add it to the
            // to-be-signed list.
            PackageRelationshipSelector selector =
                new PackageRelationshipSelector
                (relationship.SourceUri, PackageRelationshipSelectorType.Id, relationship.Id);
            relationshipsToSign.Add(selector);

            // For external relationships, don't include targets in the signature.
            if (relationship.TargetMode == TargetMode.External)
            {
                return;
            }

            PackagePart relationshipSource =
                relationship.Package.GetPart(PackUriHelper.ResolvePartUri(relationship.SourceUri, relationship.TargetUri));

            // The target part has already been added to the part collection; no need to continue.
            if (partsToSign.Contains(relationshipSource.Uri))
            {
                return;
            }

            // Add the target part to the parts to be signed.
            partsToSign.Add(relationshipSource.Uri);

            // Recursively process all the relationships of the target part.
            foreach (var childRelationship in relationshipSource.GetRelationships())
            {
                AddSignableItems(childRelationship, partsToSign, relationshipsToSign);
            }
        }


        /// <summary>
        /// Builds the same kind of object from Resources.OfficeObject, formatting the signature ID
        /// and hash algorithm into its placeholders, and gives it the Id "idOfficeObject".
        /// </summary>
        private static DataObjectCustom CreateOfficeObject(string signatureID, string manifestHashAlgorithm)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(String.Format(Resources.OfficeObject, signatureID, manifestHashAlgorithm));
            DataObjectCustom officeObject = new DataObjectCustom();
            officeObject.LoadXml(doc.DocumentElement);
            officeObject.Id = "idOfficeObject";
            return officeObject;
        }

        /// <summary>
        /// Picks the SHA1 or the default template, parses it, then formats its outer XML with
        /// "idPackageSignature" and a second value: "SHA1" for SHA1, otherwise "urn:ietf:rfc:3161".
        /// The resulting element gets the Id "idOfficeObject", which SignAllParts references as
        /// "#idOfficeObject".
        /// </summary>
        private DataObjectCustom CreateOfficeObject()
        {
            XmlDocument doc = new XmlDocument();
            XmlDocument doc_custom = new XmlDocument();
            String xml = Resources.SignatureComment;
            if (this.DigestAlgorithm.ToLower().Equals("sha1"))
            {
                xml = Resources.SignatureComment_sha1;
            }
            doc_custom.LoadXml(xml);

            //add sign time in host, not server
            if (this.DigestAlgorithm.ToUpper().Equals("SHA1"))
                doc.LoadXml(String.Format(doc_custom.OuterXml, "idPackageSignature",
                    "SHA1"));
            else
                doc.LoadXml(String.Format(doc_custom.OuterXml, "idPackageSignature",
                "urn:ietf:rfc:3161"));

            DataObjectCustom officeObject = new DataObjectCustom();
            officeObject.LoadXml(doc.DocumentElement);
            officeObject.Id = "idOfficeObject";

            
            return officeObject;

        }

        /// <summary>
        /// Loads a certificate from the Windows store through CertificateHandle and delegates to
        /// the overload that checks it, so the return codes are that overload's.
        /// </summary>
        public int Sign(out byte[] output)
        {
            CertificateHandle handle = new CertificateHandle();
            int signerStatus = 0;
            var cert = handle.LoadCertificateFromWindowsStore(out signerStatus, false);
            return Sign(out output, cert);
        }

        /// <summary>
        /// Passes the store certificate straight to SignAllParts. Any exception is logged and gives
        /// null, and the signed bytes are returned even when Verify fails, which is only logged.
        /// </summary>
        public override byte[] Sign()
        {
            if (data == null || data.Length <= 0)
            {
                Utils.LOG("Sign Office", "File required");
                return null;
            }
            else
            {
                try
                {
                    using (MemoryStream mem = new MemoryStream())
                    {
                        mem.Write(data, 0, data.Length);
                        // The input is written into the stream first so Package.Open reads the
                        // document from its existing content.
                        Package package = Package.Open(mem, FileMode.OpenOrCreate);
                        CertificateHandle handle = new CertificateHandle();
                        int signerStatus = 0;
                        var cert = handle.LoadCertificateFromWindowsStore(out signerStatus, false);
                        
                        this.SignAllParts(package, cert);
                        // mem already holds the signed package because SignAllParts closed it.
                        if (Verify(mem.ToArray()))
                            Utils.LOG("Sign Office", "Successful");
                        else
                            Utils.LOG("Sign Office", "Fail to sign");
                        return mem.ToArray();
                    }

                }
                catch (Exception e)
                {
                    Utils.LOG("Sign Office", e.Message);
                }
                return null;
            }
        }


        /// <summary>
        /// Returns 13 for empty input and 1 when the bytes cannot be opened as a package. It
        /// returns ERROR codes for a missing certificate, a certificate without a private key,
        /// success or failed verification. It returns 11 when an exception message contains either
        /// password phrase and 5 for any other exception. The package is opened before the
        /// certificate is checked, so unreadable input is reported first. output stays null on
        /// early returns, but it is set before verification, so it holds the signed bytes even when
        /// GENERAL is returned.
        /// </summary>
        public int Sign(out byte[] output, X509Certificate2 cert)
        {
            output = null;

            if (data == null || data.Length <= 0)
            {
                Utils.LOG("Sign Office", "File required");
                return 13;
            }
            else
            {
                try
                {
                    using (MemoryStream mem = new MemoryStream())
                    {
                        Package package = null;
                        try
                        {
                            mem.Write(data, 0, data.Length);
                            package = Package.Open(mem, FileMode.OpenOrCreate);
                        }
                        catch (Exception e)
                        {
                            Utils.LOG("Sign Office", "Can not open doc file");
                            Utils.LOG("Sign Office", e.Message);
                            return 1;
                        }
                        if (cert == null)
                        {
                            Utils.LOG("Sign Office", "Token not found");
                            return (int)ERROR.CERT_NOT_FOUND;
                        }
                        if (!cert.HasPrivateKey)
                        {
                            Utils.LOG("Sign Office", "Token not connected or certificat not found on token");
                            return (int)ERROR.NOT_HAVE_PRIVATE_KEY;
                        }
                        this.SignAllParts(package, cert);
                        output = mem.ToArray();
                        if (Verify(output))
                        {
                            Utils.LOG("Sign Office", "Successful");                          
                            return (int)ERROR.SUCCESS;
                        }
                        else
                        {
                            Utils.LOG("Sign Office", "Fail to sign");
                            return (int)ERROR.GENERAL;
                        }

                    }

                }
                catch (Exception e)
                {
                    Utils.LOG("Sign Office", e.Message);
                    if (e.Message.Contains("password is incorrect") || e.Message.Contains("The specified network password is not correct"))
                        return 11;
                }
                return 5;
            }
        }

        private static bool ValidateSignatures(Package package)
        {
            if (package == null) throw new ArgumentException("Unable to open package.", "package");

            // Add Envelope transform to the CryptoConfig list so it doesn't barf.
            // An official implementation of the 'Signed Package in Office Open XML' should do this 
            CryptoConfig.AddAlgorithm(typeof(XmlDsigEnvelopedSignatureTransform), "http://www.w3.org/2000/09/xmldsig#enveloped-signature");
            // KeyValue and X509Data are mapped too; these registrations change the process-wide
            // CryptoConfig.
            CryptoConfig.AddAlgorithm(typeof(RSAKeyValue), "http://www.w3.org/2000/09/xmldsig#KeyValue");
            CryptoConfig.AddAlgorithm(typeof(KeyInfoX509Data), "http://www.w3.org/2000/09/xmldsig#X509Data");

            PackageDigitalSignatureManager psm = new PackageDigitalSignatureManager(package);
            // An unsigned package gives false rather than an error.
            if (!psm.IsSigned)
                return false;
            
            // Passing false checks all signatures without stopping at the first failure, and only
            // an overall Success counts.
            System.IO.Packaging.VerifyResult vr = psm.VerifySignatures(false);

            return vr == System.IO.Packaging.VerifyResult.Success;
        }

        /// <summary>
        /// Opens the bytes through a non-writable MemoryStream; null, empty or non-package input,
        /// or any exception during validation, yields false after logging.
        /// </summary>
        public static bool Verify(byte[] data)
        {
            if (data == null || data.Length <= 0)
                return false;

            try
            {
                using (MemoryStream mem = new MemoryStream(data, false))
                using (Package package = Package.Open(mem, FileMode.Open, FileAccess.Read))
                {
                    return ValidateSignatures(package);
                }
            }
            catch (Exception e)
            {
                Utils.LOG("Verify Office", e.Message);
                return false;
            }
        }
    }
}
