/*
 * Signs an XML document held as bytes with an RSA certificate, and checks signatures found in such
 * documents. The bytes in data are parsed into an XmlDocument. A Signature element is then built
 * in one of two ways: through SignedXmlCustom, or by hand as a XAdES-style RSA-PSS signature in
 * SignRSAPSS. That element is imported back into the document, and the document is serialized as
 * UTF-8. The overload of Sign that takes a certificate is the hub: the two shorter overloads only
 * pick a certificate and delegate to it, and it hands off to SignRSAPSS when the options ask for
 * PSS. Verify and VerifySignature read the first Signature element and accept it only when one of
 * the certificates it carries verifies it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace PrivoRio.Signatures
{
    /// <summary>
    /// Represents an XML signature.
    /// </summary>
    public class Xml : Data
    {
        /// <summary>
        /// Raw bytes of the XML document to sign. The signing paths parse it through a stream, so
        /// the document's own encoding declaration or byte order mark decides how it is decoded.
        /// The Sign methods refuse a null or empty array before any parsing.
        /// </summary>
        public byte[] data { get; set; }
        public DateTime timeSigning { get; set; }
        public XML_SIGING_TYPE signingType { get; set; }
        /// <summary>
        /// Keeps a reference to the given array. Nothing is parsed or checked until a Sign method
        /// runs.
        /// </summary>
        public Xml(byte[] data)
        {
            this.data = data;
        }
        public Xml()
        {
        }
        
        /// <summary>
        /// Sign method
        /// </summary>
        /// <returns>signed data</returns>
        public override byte[] Sign()
        {
            // Failures in this overload are reported by a null result and a log entry, not by an
            // exception.
            try
            {
                // An empty array is refused up front because XmlDocument.Load would otherwise
                // throw on a stream with no root element.
                if (data == null || data.Length == 0)
                {
                    PrivoRio.Common.Utils.LOG(Name, "The data that should to be signed is empty.");
                    return null;
                }
                try
                {
                    // With PreserveWhitespace set to false, insignificant whitespace is dropped on
                    // load. The digest and the returned text are therefore computed over the
                    // compacted document, not its original layout.
                    XmlDocument xmlDoc = null;
                    using (MemoryStream ms = new MemoryStream(data))
                    {
                        xmlDoc = new XmlDocument();
                        xmlDoc.PreserveWhitespace = false;
                        xmlDoc.Load(ms);
                    }
                    if (xmlDoc == null)
                    {
                        PrivoRio.Common.Utils.LOG(Name, "An error occur in parsing to Xml document.");
                        return null;
                    }
                    SignedXmlCustom signedXml = new SignedXmlCustom(xmlDoc);
                    CertificateHandle ch = new CertificateHandle();
                    int performCode;
                    // Takes the default certificate from the Windows store. If none is found, cert
                    // is null and the next line throws, which the inner catch turns into a null
                    // result.
                    X509Certificate2 cert = ch.LoadCertificateFromWindowsStore(out performCode, false);
                    signedXml.SigningKey = cert.GetRSAPrivateKey();
                    // An empty URI references the whole document. The enveloped-signature
                    // transform removes the Signature element before digesting, so the signature
                    // can sit inside the document it covers.
                    ReferenceCustom reference = new ReferenceCustom();
                    reference.Uri = "";

                    XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
                    reference.AddTransform(env);

                    signedXml.AddReference(reference);

                    // This KeyInfo carries only the RSA public key, with no X509Data clause.
                    // CheckSignatureWithItsCertificate reads only X509Data certificates when
                    // verifying.
                    KeyInfo keyInfo = new KeyInfo();
                    keyInfo.AddClause(new RSAKeyValue((RSA)cert.PublicKey.Key));

                    signedXml.KeyInfo = keyInfo;

                    // Compute the signature.
                    signedXml.ComputeSignature();

                    // Get the XML representation of the signature and save
                    // it to an XmlElement object.
                    XmlElement xmlDigitalSignature = signedXml.GetXml();
                    // GetXml builds the element in a separate XmlDocument, so it must be imported
                    // into xmlDoc before it can be appended. It becomes the last child of the root
                    // element.
                    xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
                    PrivoRio.Common.Utils.LOG(Name, "Sign successful!");
                    // The result is the serialized document encoded as UTF-8, whatever encoding
                    // the input used.
                    return Encoding.UTF8.GetBytes(xmlDoc.OuterXml);
                }
                catch (Exception ex)
                {
                    PrivoRio.Common.Utils.LOG(Name, ex.Message);
                    return null;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                PrivoRio.Common.Utils.LOG(Name, e.Message);
            }
            return null;
        }
        /// <summary>
        /// Takes the default certificate from the Windows store and leaves every check, including a
        /// missing certificate, to the certificate overload. The lookup's status code is not
        /// returned to the caller.
        /// </summary>
        public int Sign(out byte[] output, XmlSigner xmlSigner)
        {
            CertificateHandle ch = new CertificateHandle();
            int performCode;
            X509Certificate2 cert = ch.LoadCertificateFromWindowsStore(out performCode, false);
            return Sign(out output, cert, xmlSigner);
        }

        /// <summary>
        /// Picks the certificate by serial number and delegates. A null lookup result reaches the
        /// certificate overload, which returns CERT_NOT_FOUND.
        /// </summary>
        public int Sign(out byte[] output, string serial, XmlSigner xmlSigner)
        {
            CertificateHandle ch = new CertificateHandle();
            int performCode;
            X509Certificate2 cert = ch.GetCertificate(serial, out performCode, false);
            return Sign(out output, cert, xmlSigner);
        }
        /// <summary>
        /// Returns a status code instead of throwing, and sets output only on success. The checks
        /// run in a fixed order: empty data, null certificate, missing private key, the optional
        /// check for an existing signature, then the hand-off to RSA-PSS. PSS signing therefore
        /// gets all of these checks when it is reached through this method. Besides ERROR members,
        /// the method also returns the plain codes 1, 8, 9 and 11.
        /// </summary>
        public int Sign(out byte[] output, X509Certificate2 cert, XmlSigner xmlSigner)
        {
            output = null;
            try
            {
                if (data == null || data.Length == 0)
                {
                    PrivoRio.Common.Utils.LOG(Name, "The data that should to be signed is empty.");
                    return (int)ERROR.NULL_OR_EMPTY_FILE;
                }
                if (cert == null)
                {
                    PrivoRio.Common.Utils.LOG(Name, "The certificate is null.");
                    return (int)ERROR.CERT_NOT_FOUND;
                }
                if (!cert.HasPrivateKey)
                {
                    PrivoRio.Common.Utils.LOG(Name, "The certificate has no private key.");
                    return (int)ERROR.NOT_HAVE_PRIVATE_KEY;
                }
                // ValidateBefore runs VerifySignature on the unsigned input. Only a result of 1,
                // meaning a Signature element exists but none of its certificates verifies it,
                // stops signing with SIGN_AFTER_SIGN. Results 0, 2 and 3 let signing continue.
                // Malformed XML throws inside VerifySignature and ends in the catch below as
                // GENERAL.
                if (xmlSigner != null && xmlSigner.ValidateBefore)
                {
                    int checkSignResult = VerifySignature(data);
                    if (checkSignResult == 1)
                    {
                        return (int)ERROR.SIGN_AFTER_SIGN;
                    }
                }
                // Ký bằng RSA-PSS
                if (xmlSigner != null && xmlSigner.RSAPSS)
                {
                    // SignRSAPSS parses data again itself and returns its own codes. Nothing
                    // below, including the SignatureMethod handling, runs for PSS requests.
                    return SignRSAPSS(out output, cert, xmlSigner);
                }

                XmlDocument xmlDoc = null;
                // Bóc tách chuỗi truyền vào thành XML document object
                try
                {
                    using (MemoryStream ms = new MemoryStream(data))
                    {
                        xmlDoc = new XmlDocument();
                        xmlDoc.PreserveWhitespace = false;
                        xmlDoc.Load(ms);
                    }
                    if (xmlDoc == null)
                    {
                        PrivoRio.Common.Utils.LOG(Name, "An error occur in parsing to Xml document.");
                        return 1;
                    }
                }
                catch (Exception ex)
                {
                    // Malformed input is reported with the plain code 1, after the parser's
                    // message is logged.
                    PrivoRio.Common.Utils.LOG(Name, ex.Message);
                    return 1;
                }

                // Tag để chứa kết quả sau ký
                if (xmlSigner != null && !string.IsNullOrEmpty(xmlSigner.TagSaveResult))
                {
                    // The container must exist before the digest is computed. The enveloped
                    // transform removes only the Signature element, so a container added
                    // afterwards would make the output differ from the signed content. An existing
                    // element with this name is reused; otherwise an empty element with no
                    // namespace is appended to the root.
                    XmlNodeList objSaveResult = xmlDoc.GetElementsByTagName(xmlSigner.TagSaveResult);
                    if (objSaveResult != null && objSaveResult.Count == 0)
                    {
                        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, xmlSigner.TagSaveResult, "");
                        xmlDoc.DocumentElement.AppendChild(node);
                    }
                }
                SignedXmlCustom signedXml = new SignedXmlCustom(xmlDoc);
                // GetRSAPrivateKey returns null for a certificate whose key is not RSA, and
                // ComputeSignature then fails into the catch below.
                signedXml.SigningKey = cert.GetRSAPrivateKey();
                // SignatureMethod is lowercased before comparison, so "SHA256" matches "sha256".
                // Any value other than sha256 or sha1 leaves SignedXml to choose its default
                // signature method.
                if (xmlSigner != null && xmlSigner.SignatureMethod != null)
                {
                    if (xmlSigner.SignatureMethod.ToLower().Equals("sha256"))
                    {
                        signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                    }
                    else if (xmlSigner.SignatureMethod.ToLower().Equals("sha1"))
                    {
                        signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                    }
                }
                // Tag cần ký: không tồn tại tagsign thì trả về lỗi, không tìm thấy id truyền vào, tự tạo id truyền vào
                if (xmlSigner != null && !string.IsNullOrEmpty(xmlSigner.TagSigning))
                {
                    // GetElementsByTagName matches the qualified name, so a prefixed element has
                    // to be named with its prefix. When no element matches, the plain code 8 is
                    // returned.
                    XmlNodeList objTagSign = xmlDoc.GetElementsByTagName(xmlSigner.TagSigning);
                    if (objTagSign == null || objTagSign.Count == 0)
                    {
                        return 8;
                    }
                    else
                    {
                        XmlNode objNode = null;
                        // When a parent name is given, the first element in document order whose
                        // parent has that name is chosen. If none matches, the first element is
                        // used anyway rather than failing.
                        if (!string.IsNullOrEmpty(xmlSigner.ParrentTagSigning))
                        {
                            foreach (XmlNode node in objTagSign)
                            {
                                if (node.ParentNode.Name.Equals(xmlSigner.ParrentTagSigning))
                                {
                                    objNode = node;
                                    break;
                                }
                            }
                            if (objNode == null)
                            {
                                objNode = objTagSign[0];
                            }
                        }
                        else
                        {
                            objNode = objTagSign[0];
                        }
                        string idTagSigning = null;

                        // XML attribute names are case-sensitive, so Id, id, ID and iD are tried
                        // in that order and the first non-empty value wins. For example, an
                        // element with id="A" and ID="B" is referenced as #A.
                        idTagSigning = objNode.Attributes["Id"] == null ? null : objNode.Attributes["Id"].Value;
                        if (string.IsNullOrEmpty(idTagSigning))
                        {
                            idTagSigning = objNode.Attributes["id"] == null ? null : objNode.Attributes["id"].Value;
                        }
                        if (string.IsNullOrEmpty(idTagSigning))
                        {
                            idTagSigning = objNode.Attributes["ID"] == null ? null : objNode.Attributes["ID"].Value;
                        }
                        if (string.IsNullOrEmpty(idTagSigning))
                        {
                            idTagSigning = objNode.Attributes["iD"] == null ? null : objNode.Attributes["iD"].Value;
                        }
                        if (string.IsNullOrEmpty(idTagSigning))
                        {
                            // When the element has no id attribute, it gets an Id of NodeToSign,
                            // or "SigningData" when NodeToSign is empty. The attribute is written
                            // into xmlDoc, so it becomes part of both the signed content and the
                            // output.
                            if (string.IsNullOrEmpty(xmlSigner.NodeToSign))
                            {
                                ((XmlElement)objNode).SetAttribute("Id", "SigningData");
                            }
                            else
                            {
                                ((XmlElement)objNode).SetAttribute("Id", xmlSigner.NodeToSign);
                            }
                            idTagSigning = objNode.Attributes["Id"] == null ? null : objNode.Attributes["Id"].Value;
                        }
                        if (string.IsNullOrEmpty(idTagSigning))
                        {
                            return 9;
                        }
                        // The reference points at that element by fragment. The enveloped
                        // transform is still added so that a signature stored inside the
                        // referenced element is left out of its digest.
                        ReferenceCustom reference = new ReferenceCustom("#" + idTagSigning);
                        XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
                        reference.AddTransform(env);
                        // Only "sha256", in any letter case, changes the digest algorithm. Any
                        // other value keeps the Reference default.
                        if (xmlSigner != null && xmlSigner.DigestMethod != null && xmlSigner.DigestMethod.ToLower().Equals("sha256"))
                        {
                            reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
                        }
                        signedXml.AddReference(reference);
                    }
                }
                else
                {
                    // Without TagSigning, the whole document is referenced through an empty URI,
                    // as in the parameterless Sign.
                    ReferenceCustom reference = new ReferenceCustom();
                    reference.Uri = "";
                    XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
                    reference.AddTransform(env);
                    if (xmlSigner != null && xmlSigner.DigestMethod != null && xmlSigner.DigestMethod.ToLower().Equals("sha256"))
                    {
                        reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
                    }
                    signedXml.AddReference(reference);
                }


                // Signing time
                string signTime = null;
                // A SigningTime that CheckTimeFormat cannot parse is replaced by the current time
                // instead of causing an error. Both branches produce UTC text ending in Z.
                if (xmlSigner != null && xmlSigner.SigningTime != null)
                {
                    signTime = CheckTimeFormat(xmlSigner.SigningTime);
                    if (signTime == null)
                    {
                        signTime = ConvertTimeToStringTZ(DateTime.Now);
                    }
                }
                else
                {
                    signTime = ConvertTimeToStringTZ(DateTime.Now);
                }

                // signTime is null only when ConvertTimeToStringTZ caught an exception. In that
                // case no SignatureProperties object is added.
                if (signTime != null)
                {
                    // These elements are created by xmlDoc but never attached to it; they only
                    // supply the content of the signature's Object. DataObjectCustom receives the
                    // selected SignatureProperty nodes, and AddObject places them inside the
                    // Signature element that GetXml later returns.
                    XmlElement signaturePropertiesRoot = xmlDoc.CreateElement("SignatureProperties");
                    XmlElement prop = xmlDoc.CreateElement("SigningTime");
                    prop.InnerText = signTime;
                    if (prop != null)
                    {
                        XmlElement signatureProperty = xmlDoc.CreateElement("SignatureProperty");
                        signatureProperty.SetAttribute("Id", "SigningTime");
                        signatureProperty.SetAttribute("Target", "http://www.w3.org/2000/09/xmldsig#");
                        signatureProperty.AppendChild(prop);

                        signaturePropertiesRoot.AppendChild(signatureProperty);

                        DataObjectCustom dos = new DataObjectCustom();
                        dos.Data = signaturePropertiesRoot.SelectNodes("SignatureProperty");
                        signedXml.AddObject(dos);
                    }
                }


                // Add certificate value
                KeyInfo keyInfo = new KeyInfo();
                // KeyInfo carries both the raw RSA public key and an X509Data clause with the
                // certificate and its subject name. The verification helpers in this class use
                // only the certificate from X509Data.
                keyInfo.AddClause(new RSAKeyValue((RSA)cert.PublicKey.Key));

                KeyInfoX509Data x509Data = new KeyInfoX509Data(cert);

                x509Data.AddSubjectName(cert.Subject);
                keyInfo.AddClause(x509Data);

                signedXml.KeyInfo = keyInfo;
                // Compute the signature
                signedXml.ComputeSignature();

                // Get the XML representation of the signature and save
                // it to an XmlElement object.
                XmlElement xmlDigitalSignature = signedXml.GetXml();

                // The lookup is repeated because the container was created earlier when it was
                // missing. The signature goes into the first element with that name, and the root
                // element is used only if the lookup still finds none.
                if (xmlSigner != null && !string.IsNullOrEmpty(xmlSigner.TagSaveResult))
                {
                    XmlNodeList objSaveResult = xmlDoc.GetElementsByTagName(xmlSigner.TagSaveResult);
                    if (objSaveResult != null && objSaveResult.Count == 0)
                    {
                        xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
                    }
                    else
                    {
                        objSaveResult[0].AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
                    }
                }
                else
                {
                    xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
                }
                PrivoRio.Common.Utils.LOG(Name, "Sign successful!");
                // output is assigned only here, so every failure path leaves it null.
                output = Encoding.UTF8.GetBytes(xmlDoc.OuterXml);
                return (int)ERROR.SUCCESS;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                PrivoRio.Common.Utils.LOG(Name, ex.Message);
                // The mapping to code 11 depends on exception message text. Localized or reworded
                // messages fall through to GENERAL.
                if (ex.Message.Contains("configured") || ex.Message.Contains("CryptoServiceProvider"))
                {
                    return 11;
                }
                return (int)ERROR.GENERAL;
            }
        }

        /// <summary>
        /// Builds the whole Signature element by hand. It hashes the referenced content and the
        /// SignedProperties block, writes both digests into SignedInfo, hashes the canonical
        /// SignedInfo, and signs that hash with RSA-PSS. It then assembles SignedInfo,
        /// SignatureValue, KeyInfo and Object in that order. It does not check data, the
        /// certificate or the private key itself, so it relies on the certificate overload of Sign
        /// having done that.
        /// </summary>
        public int SignRSAPSS(out byte[] output, X509Certificate2 cert, XmlSigner xmlSigner)
        {
            output = null;
            try
            {
                // SignatureMethod chooses one hash for three roles: the certificate digest, the
                // PSS and MGF1 digest, and the SignedInfo hash. "sha1" selects SHA-1, with a
                // 20-byte output; anything else, including null, selects SHA-256, with 32 bytes.
                // digitSize becomes the PSS salt length, which therefore equals the hash output
                // size.
                bool useSha1 = xmlSigner != null && xmlSigner.SignatureMethod != null && xmlSigner.SignatureMethod.ToLower().Equals("sha1");
                string algo = useSha1 ? "http://www.w3.org/2000/09/xmldsig#sha1" : "http://www.w3.org/2001/04/xmlenc#sha256";
                int digitSize = useSha1 ? 20 : 32;
                HashAlgorithmName hashName = useSha1 ? HashAlgorithmName.SHA1 : HashAlgorithmName.SHA256;

                // DigestMethod separately chooses the digest for both References. Only "sha256"
                // selects SHA-256, and the default is SHA-1, the opposite default to
                // SignatureMethod. For example, with both options null, the result is an RSA-PSS
                // SHA-256 signature over SHA-1 reference digests.
                bool refUseSha256 = xmlSigner != null && xmlSigner.DigestMethod != null && xmlSigner.DigestMethod.ToLower().Equals("sha256");
                string xmlRefAlgo = refUseSha256 ? "http://www.w3.org/2001/04/xmlenc#sha256" : "http://www.w3.org/2000/09/xmldsig#sha1";

                // Helper functions for hashing dependent on algorithm
                Func<HashAlgorithm> getCertHashAlgo = () => useSha1 ? new SHA1CryptoServiceProvider() : new SHA256CryptoServiceProvider();
                // Each factory call returns a new hasher, so every using block disposes its own
                // instance.
                Func<HashAlgorithm> getDigestHashAlgo = () => refUseSha256 ? new SHA256CryptoServiceProvider() : new SHA1CryptoServiceProvider();

                XmlDocument xmlDoc = new XmlDocument { PreserveWhitespace = false };

                using (MemoryStream ms = new MemoryStream(data))
                {
                    xmlDoc.Load(ms);
                }

                // The container is added before the content hash, for the same reason as in the
                // certificate overload: the hash must cover the document as it will be output,
                // without the signature.
                if (xmlSigner != null && !string.IsNullOrEmpty(xmlSigner.TagSaveResult))
                {
                    XmlNodeList objSaveResult = xmlDoc.GetElementsByTagName(xmlSigner.TagSaveResult);
                    if (objSaveResult != null && objSaveResult.Count == 0)
                    {
                        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, xmlSigner.TagSaveResult, "");
                        xmlDoc.DocumentElement.AppendChild(node);
                    }
                }

                string target;
                byte[] inclusiveHash;

                // Element selection and Id handling match the certificate overload, including the
                // plain codes 8 and 9.
                if (xmlSigner != null && !string.IsNullOrEmpty(xmlSigner.TagSigning))
                {
                    XmlNodeList objTagSign = xmlDoc.GetElementsByTagName(xmlSigner.TagSigning);
                    if (objTagSign == null || objTagSign.Count == 0)
                    {
                        return 8;
                    }

                    XmlNode objNode = null;
                    if (!string.IsNullOrEmpty(xmlSigner.ParrentTagSigning))
                    {
                        foreach (XmlNode node in objTagSign)
                        {
                            if (node.ParentNode.Name.Equals(xmlSigner.ParrentTagSigning))
                            {
                                objNode = node;
                                break;
                            }
                        }
                        if (objNode == null)
                        {
                            objNode = objTagSign[0];
                        }
                    }
                    else
                    {
                        objNode = objTagSign[0];
                    }

                    string idTagSigning = objNode.Attributes["Id"] == null ? null : objNode.Attributes["Id"].Value;
                    if (string.IsNullOrEmpty(idTagSigning))
                    {
                        idTagSigning = objNode.Attributes["id"] == null ? null : objNode.Attributes["id"].Value;
                    }
                    if (string.IsNullOrEmpty(idTagSigning))
                    {
                        idTagSigning = objNode.Attributes["ID"] == null ? null : objNode.Attributes["ID"].Value;
                    }
                    if (string.IsNullOrEmpty(idTagSigning))
                    {
                        idTagSigning = objNode.Attributes["iD"] == null ? null : objNode.Attributes["iD"].Value;
                    }
                    if (string.IsNullOrEmpty(idTagSigning))
                    {
                        if (string.IsNullOrEmpty(xmlSigner.NodeToSign))
                        {
                            ((XmlElement)objNode).SetAttribute("Id", "SigningData");
                        }
                        else
                        {
                            ((XmlElement)objNode).SetAttribute("Id", xmlSigner.NodeToSign);
                        }
                        idTagSigning = objNode.Attributes["Id"] == null ? null : objNode.Attributes["Id"].Value;
                    }

                    if (string.IsNullOrEmpty(idTagSigning))
                    {
                        return 9;
                    }

                    target = "#" + idTagSigning;

                    using (HashAlgorithm hasher = getDigestHashAlgo())
                    {
                        // The node set is the chosen element and all of its descendants. Its
                        // canonical bytes are hashed with the reference digest. No signature is in
                        // the document yet, so nothing has to be removed first.
                        inclusiveHash = hasher.ComputeHash(CanonicalizeRsaPss(objNode.SelectNodes("descendant-or-self::node()")));
                    }
                }
                else
                {
                    target = "";
                    using (HashAlgorithm hasher = getDigestHashAlgo())
                    {
                        // With no TagSigning, the whole document is canonicalized. The signature
                        // is not yet part of xmlDoc, so the hashed form is the document without
                        // it, which is what the declared enveloped transform yields on the output.
                        inclusiveHash = hasher.ComputeHash(CanonicalizeRsaPss(xmlDoc));
                    }
                }

                string sigID;
                // An empty sigID is replaced by a new GUID, so each call produces distinct Ids
                // unless the caller supplies one.
                if (string.IsNullOrEmpty(xmlSigner.sigID))
                {
                    sigID = Guid.NewGuid().ToString();
                }
                else
                {
                    sigID = xmlSigner.sigID;
                }

                // For example, with sigID "abc" the first Reference gets Id "abc-ref0",
                // SignedProperties gets "SignedProperties-abc" and the Object gets "Object-abc".
                // DataObjectFormat and the second Reference point back to these Ids.
                string referenceObjectID = sigID + "-ref0";
                string signedPropertiesID = "SignedProperties-" + sigID;

                // Tái tạo template
                XmlDocument xmlTemplate = new XmlDocument();
                // The signature is assembled in its own XmlDocument and imported into xmlDoc only
                // at the end. All hashes are therefore taken over elements whose ancestors are the
                // template's Signature element.
                xmlTemplate.PreserveWhitespace = false;

                XmlElement signature = xmlTemplate.CreateElement("ds", "Signature", "http://www.w3.org/2000/09/xmldsig#");
                signature.SetAttribute("Id", sigID);
                xmlTemplate.AppendChild(signature);

                XmlElement objectVar = xmlTemplate.CreateElement("ds", "Object", "http://www.w3.org/2000/09/xmldsig#");
                objectVar.SetAttribute("Id", "Object-" + sigID);

                XmlElement qualifyingProperties = xmlTemplate.CreateElement("xd", "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#");
                qualifyingProperties.SetAttribute("xmlns:xades141", "http://uri.etsi.org/01903/v1.4.1#");
                // Target ties the qualifying properties to this Signature through its Id.
                qualifyingProperties.SetAttribute("Target", "#" + sigID);
                objectVar.AppendChild(qualifyingProperties);

                XmlElement xdSignedProperties = xmlTemplate.CreateElement("xd", "SignedProperties", "http://uri.etsi.org/01903/v1.3.2#");
                xdSignedProperties.SetAttribute("Id", signedPropertiesID);
                qualifyingProperties.AppendChild(xdSignedProperties);

                XmlElement propertiesCanonicalizationMethod = xmlTemplate.CreateElement("ds", "CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
                propertiesCanonicalizationMethod.SetAttribute("Algorithm", "http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
                xdSignedProperties.AppendChild(propertiesCanonicalizationMethod);

                XmlElement signedSignatureProperties = xmlTemplate.CreateElement("xd", "SignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#");
                xdSignedProperties.AppendChild(signedSignatureProperties);

                string signingTime;
                if (xmlSigner != null && xmlSigner.SigningTime != null)
                {
                    signingTime = CheckTimeFormat(xmlSigner.SigningTime);
                }
                else
                {
                    signingTime = null;
                }
                // As in the other path, a missing or unparsable SigningTime becomes the current
                // time, formatted in UTC with a trailing Z.
                if (signingTime == null)
                {
                    signingTime = ConvertTimeToStringTZ(DateTime.Now);
                }
                XmlElement signingTimeElement = xmlTemplate.CreateElement("xd", "SigningTime", "http://uri.etsi.org/01903/v1.3.2#");
                signingTimeElement.InnerText = signingTime;
                signedSignatureProperties.AppendChild(signingTimeElement);

                XmlElement signingCertificate = xmlTemplate.CreateElement("xd", "SigningCertificate", "http://uri.etsi.org/01903/v1.3.2#");
                signedSignatureProperties.AppendChild(signingCertificate);

                XmlElement certElement = xmlTemplate.CreateElement("xd", "Cert", "http://uri.etsi.org/01903/v1.3.2#");
                signingCertificate.AppendChild(certElement);

                XmlElement certDigest = xmlTemplate.CreateElement("xd", "CertDigest", "http://uri.etsi.org/01903/v1.3.2#");
                certElement.AppendChild(certDigest);

                XmlElement certDigestMethod = xmlTemplate.CreateElement("ds", "DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
                certDigestMethod.SetAttribute("Algorithm", algo);
                certDigest.AppendChild(certDigestMethod);

                XmlElement certDigestValue = xmlTemplate.CreateElement("ds", "DigestValue", "http://www.w3.org/2000/09/xmldsig#");
                // The certificate digest uses the SignatureMethod hash, the same one named in algo
                // just above, not the reference digest.
                using (HashAlgorithm hasher = getCertHashAlgo())
                {
                    certDigestValue.InnerText = Convert.ToBase64String(hasher.ComputeHash(cert.GetRawCertData()));
                }
                certDigest.AppendChild(certDigestValue);

                XmlElement issuerSerial = xmlTemplate.CreateElement("xd", "IssuerSerial", "http://uri.etsi.org/01903/v1.3.2#");
                certElement.AppendChild(issuerSerial);

                XmlElement x509IssuerName = xmlTemplate.CreateElement("ds", "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
                x509IssuerName.InnerText = cert.IssuerName.Decode(X500DistinguishedNameFlags.None);
                issuerSerial.AppendChild(x509IssuerName);

                XmlElement x509SerialNumber = xmlTemplate.CreateElement("ds", "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
                // The serial number is written in decimal and, together with the issuer name,
                // identifies the signing certificate next to its digest.
                x509SerialNumber.InnerText = GetCertificateSerialDecimal(cert);
                issuerSerial.AppendChild(x509SerialNumber);

                XmlElement signedDataObjectProperties = xmlTemplate.CreateElement("xd", "SignedDataObjectProperties", "http://uri.etsi.org/01903/v1.3.2#");
                xdSignedProperties.AppendChild(signedDataObjectProperties);

                XmlElement dataObjectFormat = xmlTemplate.CreateElement("xd", "DataObjectFormat", "http://uri.etsi.org/01903/v1.3.2#");
                dataObjectFormat.SetAttribute("ObjectReference", "#" + referenceObjectID);
                signedDataObjectProperties.AppendChild(dataObjectFormat);

                XmlElement description = xmlTemplate.CreateElement("xd", "Description", "http://uri.etsi.org/01903/v1.3.2#");
                description.InnerText = "BKAV Pro";
                dataObjectFormat.AppendChild(description);

                // Object is attached under Signature before SignedProperties is hashed.
                // Canonicalization then sees the same ancestors and in-scope namespace
                // declarations the element has in the output.
                signature.AppendChild(objectVar);

                byte[] propertiesHash;
                using (HashAlgorithm hasher = getDigestHashAlgo())
                {
                    // This digest uses the reference algorithm because it goes into the second
                    // Reference, whose DigestMethod is xmlRefAlgo.
                    propertiesHash = hasher.ComputeHash(CanonicalizeRsaPss(xdSignedProperties.SelectNodes("descendant-or-self::node()")));
                }

                // Build <SignedInfo>
                XmlElement signedInfo = xmlTemplate.CreateElement("ds", "SignedInfo", "http://www.w3.org/2000/09/xmldsig#");

                XmlElement canonicalizationMethod = xmlTemplate.CreateElement("ds", "CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
                canonicalizationMethod.SetAttribute("Algorithm", "http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
                signedInfo.AppendChild(canonicalizationMethod);

                XmlElement signatureMethod = xmlTemplate.CreateElement("ds", "SignatureMethod", "http://www.w3.org/2000/09/xmldsig#");
                // The PSS parameters declared here are algo for both digest and MGF1, SaltLength
                // equal to the hash size, and TrailerField 1. They agree with hashName and
                // RSASignaturePadding.Pss used at signing, which applies MGF1 with the same hash
                // and a salt as long as the hash.
                signatureMethod.SetAttribute("Algorithm", "http://www.w3.org/2007/05/xmldsig-more#rsa-pss");
                signedInfo.AppendChild(signatureMethod);

                XmlElement rsaPssParams = xmlTemplate.CreateElement("pss", "RSAPSSParams", "http://www.w3.org/2007/05/xmldsig-more#");
                signatureMethod.AppendChild(rsaPssParams);

                XmlElement pssDigestMethod = xmlTemplate.CreateElement("ds", "DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
                pssDigestMethod.SetAttribute("Algorithm", algo);
                rsaPssParams.AppendChild(pssDigestMethod);

                XmlElement maskGenerationFunction = xmlTemplate.CreateElement("pss", "MaskGenerationFunction", "http://www.w3.org/2007/05/xmldsig-more#");
                maskGenerationFunction.SetAttribute("Algorithm", "http://www.w3.org/2007/05/xmldsig-more#MGF1");
                XmlElement mgfDigestMethod = xmlTemplate.CreateElement("ds", "DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
                mgfDigestMethod.SetAttribute("Algorithm", algo);
                maskGenerationFunction.AppendChild(mgfDigestMethod);
                rsaPssParams.AppendChild(maskGenerationFunction);

                XmlElement saltLength = xmlTemplate.CreateElement("pss", "SaltLength", "http://www.w3.org/2007/05/xmldsig-more#");
                saltLength.InnerText = digitSize.ToString();
                rsaPssParams.AppendChild(saltLength);

                XmlElement trailerField = xmlTemplate.CreateElement("pss", "TrailerField", "http://www.w3.org/2007/05/xmldsig-more#");
                trailerField.InnerText = "1";
                rsaPssParams.AppendChild(trailerField);

                XmlElement reference0 = xmlTemplate.CreateElement("ds", "Reference", "http://www.w3.org/2000/09/xmldsig#");
                // referenceObjectID is the Id that DataObjectFormat's ObjectReference points at.
                // URI is either empty or "#" followed by the element's id, matching what
                // inclusiveHash was computed over.
                reference0.SetAttribute("Id", referenceObjectID);
                reference0.SetAttribute("URI", target);
                signedInfo.AppendChild(reference0);

                XmlElement transforms0 = xmlTemplate.CreateElement("ds", "Transforms", "http://www.w3.org/2000/09/xmldsig#");
                reference0.AppendChild(transforms0);

                XmlElement transform0 = xmlTemplate.CreateElement("ds", "Transform", "http://www.w3.org/2000/09/xmldsig#");
                transform0.SetAttribute("Algorithm", "http://www.w3.org/2000/09/xmldsig#enveloped-signature");
                transforms0.AppendChild(transform0);

                XmlElement digestMethod0 = xmlTemplate.CreateElement("ds", "DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
                digestMethod0.SetAttribute("Algorithm", xmlRefAlgo);
                reference0.AppendChild(digestMethod0);

                XmlElement digestValue0 = xmlTemplate.CreateElement("ds", "DigestValue", "http://www.w3.org/2000/09/xmldsig#");
                digestValue0.InnerText=  Convert.ToBase64String(inclusiveHash);
                reference0.AppendChild(digestValue0);

                XmlElement reference1 = xmlTemplate.CreateElement("ds", "Reference", "http://www.w3.org/2000/09/xmldsig#");
                // The Type marks this Reference as the XAdES SignedProperties. Its inclusive C14N
                // transform matches the canonicalization used for propertiesHash.
                reference1.SetAttribute("Type", "http://uri.etsi.org/01903#SignedProperties");
                reference1.SetAttribute("URI", "#" + signedPropertiesID);
                signedInfo.AppendChild(reference1);

                XmlElement transforms = xmlTemplate.CreateElement("ds", "Transforms", "http://www.w3.org/2000/09/xmldsig#");
                reference1.AppendChild(transforms);

                XmlElement transform1 = xmlTemplate.CreateElement("ds", "Transform", "http://www.w3.org/2000/09/xmldsig#");
                transform1.SetAttribute("Algorithm", "http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
                transforms.AppendChild(transform1);

                XmlElement digestMethodRef = xmlTemplate.CreateElement("ds", "DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
                digestMethodRef.SetAttribute("Algorithm", xmlRefAlgo);
                reference1.AppendChild(digestMethodRef);

                XmlElement digestValueRef = xmlTemplate.CreateElement("ds", "DigestValue", "http://www.w3.org/2000/09/xmldsig#");
                digestValueRef.InnerText = Convert.ToBase64String(propertiesHash);
                reference1.AppendChild(digestValueRef);

                // Each later part is also inserted before Object, giving the order SignedInfo,
                // SignatureValue, KeyInfo, Object. SignedInfo has to be in place before its own
                // hash is taken so that canonicalization sees its final ancestors.
                signature.InsertBefore(signedInfo, objectVar);

                byte[] signedInfoHash;
                using (HashAlgorithm hasher = getCertHashAlgo())
                {
                    // The SignedInfo hash must use the same algorithm as hashName, because
                    // SignHash signs this precomputed digest without hashing it again.
                    signedInfoHash = hasher.ComputeHash(CanonicalizeRsaPss(signedInfo.SelectNodes("descendant-or-self::node()")));
                }

                // Sign and base64 encode 
                byte[] signedXML = cert.GetRSAPrivateKey().SignHash(signedInfoHash, hashName, RSASignaturePadding.Pss);
                XmlElement signature64Element = xmlTemplate.CreateElement("ds", "SignatureValue", "http://www.w3.org/2000/09/xmldsig#");
                signature64Element.InnerText = Convert.ToBase64String(signedXML);

                signature.InsertBefore(signature64Element, objectVar);

                // Base64 encode the certificate and insert to a <KeyInfo> element
                XmlElement keyInfo = xmlTemplate.CreateElement("ds", "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
                XmlElement x509Data = xmlTemplate.CreateElement("ds", "X509Data", "http://www.w3.org/2000/09/xmldsig#");
                XmlElement x509Certificate = xmlTemplate.CreateElement("ds", "X509Certificate", "http://www.w3.org/2000/09/xmldsig#");

                // KeyInfo holds only the base64 DER certificate, which is what
                // CheckSignatureWithItsCertificate reads as an X509Data clause.
                x509Certificate.InnerText = Convert.ToBase64String(cert.GetRawCertData());

                x509Data.AppendChild(x509Certificate);
                keyInfo.AppendChild(x509Data);

                signature.InsertBefore(keyInfo, objectVar);

                // Append <Signature> to final document
                XmlNode importedTemplate = xmlDoc.ImportNode(signature, true);
                // Placement follows the certificate overload: the first element named
                // TagSaveResult receives the imported signature, and the root element is the
                // fallback.
                if (xmlSigner != null && !string.IsNullOrEmpty(xmlSigner.TagSaveResult))
                {
                    XmlNodeList objSaveResult = xmlDoc.GetElementsByTagName(xmlSigner.TagSaveResult);
                    if (objSaveResult != null && objSaveResult.Count == 0)
                    {
                        xmlDoc.DocumentElement.AppendChild(importedTemplate);
                    }
                    else
                    {
                        objSaveResult[0].AppendChild(importedTemplate);
                    }
                }
                else
                {
                    xmlDoc.DocumentElement.AppendChild(importedTemplate);
                }

                PrivoRio.Common.Utils.LOG(Name, "Sign successful!");
                output = Encoding.UTF8.GetBytes(xmlDoc.OuterXml);
                return (int)ERROR.SUCCESS;
            }
            catch (Exception ex)
            {
                PrivoRio.Common.Utils.LOG(Name, ex.Message);
                return (int)ERROR.GENERAL;
            }
        }

        /// <summary>
        /// Canonicalize XML for RSA-PSS signature
        /// </summary>
        private static byte[] CanonicalizeRsaPss(object input)
        {
            // input is passed as object because LoadInput takes either the whole XmlDocument or an
            // XmlNodeList. The canonical stream is copied fully into memory, and the result holds
            // the exact bytes that are hashed.
            XmlDsigC14NTransformCustom transform = new XmlDsigC14NTransformCustom();
            transform.LoadInput(input);

            using (Stream canonicalizedStream = (Stream)transform.GetOutput(typeof(Stream)))
            using (MemoryStream ms = new MemoryStream())
            {
                canonicalizedStream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Gets the certificate's serial number as a decimal string.
        /// </summary>
        private static string GetCertificateSerialDecimal(X509Certificate2 cert)
        {
            // GetSerialNumber returns the serial in little-endian order, which is the byte order
            // the BigInteger constructor expects.
            byte[] serial = cert.GetSerialNumber();

            // A zero byte appended at the high end keeps the value non-negative. For example, a
            // serial byte 0x80 alone would read as -128, but 0x80 followed by 0x00 reads as 128.
            byte[] unsignedSerial = new byte[serial.Length + 1];
            Array.Copy(serial, unsignedSerial, serial.Length);
            unsignedSerial[unsignedSerial.Length - 1] = 0;
            return new BigInteger(unsignedSerial).ToString();
        }

        /// <summary>
        /// Returns true only when the first Signature element verifies against one of its own X509
        /// certificates. It returns false for null input or a document without a Signature element.
        /// Malformed XML throws instead of returning false.
        /// </summary>
        public static bool Verify(byte[] signedData)
        {
            if(signedData == null)
            {
                return false;
            }
            XmlDocument doc = new XmlDocument();
            // The bytes are decoded as UTF-8 text before loading, unlike the signing paths, which
            // parse a stream.
            doc.LoadXml(Encoding.UTF8.GetString(signedData));
            SignedXmlCustom signedXml = new SignedXmlCustom(doc);

            // Only the first element whose qualified name is exactly "Signature" is examined; any
            // later signatures are ignored.
            XmlNodeList nodeList = doc.GetElementsByTagName("Signature");
            if (nodeList == null || nodeList.Count == 0) 
            {
                return false;
            }

            signedXml.LoadXml((XmlElement)nodeList[0]);
            return CheckSignatureWithItsCertificate(signedXml);
        }
        /// <summary>
        /// Status form of Verify: 3 for null input, 2 when there is no Signature element, 0 when
        /// the signature verifies, and 1 when it does not. Malformed XML throws.
        /// </summary>
        public static int VerifySignature(byte[] signedData)
        {
            if (signedData == null)
            {
                return 3;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Encoding.UTF8.GetString(signedData));
            SignedXmlCustom signedXml = new SignedXmlCustom(doc);

            XmlNodeList nodeList = doc.GetElementsByTagName("Signature");
            if (nodeList == null || nodeList.Count == 0)
            {
                return 2;
            }

            signedXml.LoadXml((XmlElement)nodeList[0]);
            bool result = CheckSignatureWithItsCertificate(signedXml);

            if (result)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Checks the signature with the key of a certificate the signature carries; that certificate
        /// must chain to a trusted root. Any other key in the document is not trusted.
        /// </summary>
        private static bool CheckSignatureWithItsCertificate(SignedXml signedXml)
        {
            // Clauses other than X509Data, such as RSAKeyValue, are skipped. The first certificate
            // that verifies ends the search with true, and false is returned when no certificate
            // does.
            foreach (KeyInfoClause clause in signedXml.KeyInfo)
            {
                if (clause is KeyInfoX509Data x509Data && x509Data.Certificates != null)
                {
                    foreach (X509Certificate2 certificate in x509Data.Certificates)
                    {
                        if (signedXml.CheckSignature(certificate, false))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the certificate from the document's only X509Certificate element. When there are
        /// zero or several such elements, it returns null.
        /// </summary>
        public static X509Certificate2 GetCertificate(byte[] data)
        {
            if (data == null)
                return null;

            X509Certificate2 result = null;
            XmlDocument xmldoc = new XmlDocument();
            String content_x509Data = null;
            try
            {
                XmlNodeList val;
                // The bytes are decoded with Encoding.Default, so the result depends on the
                // platform's default encoding rather than on the document's declaration.
                xmldoc.LoadXml(Encoding.Default.GetString(data));
                val = xmldoc.GetElementsByTagName("X509Certificate");
                if (val.Count == 1)
                    content_x509Data = val.Item(0).InnerXml;
                if (content_x509Data != null)
                    result = new X509Certificate2(Convert.FromBase64String(content_x509Data));
            }
            catch (Exception exc)
            {
                PrivoRio.Common.Utils.LOG("GetCertificate XML", exc.Message);
            }
            return result;
        }
        /// <summary>
        /// Wraps content in a SignatureProperty element with the fixed Id "SigningTime" and appends
        /// it to signaturePropertiesRoot. A null content throws ArgumentNullException before
        /// anything is created.
        /// </summary>
        public void AddProperty(XmlElement signaturePropertiesRoot, XmlElement content, XmlDocument doc)
        {
            if (content == null)
                throw new ArgumentNullException("SignaturePropertyElement");

            // Construct SignatureProperty element
            var signatureProperty = doc.CreateElement("SignatureProperty");
            signatureProperty.SetAttribute("Id", "SigningTime");
            signatureProperty.SetAttribute("Target", "http://www.w3.org/2000/09/xmldsig#");
            signatureProperty.AppendChild(content);

            // Add it to SignatureProperties element
            signaturePropertiesRoot.AppendChild(signatureProperty);
        }

        /// <summary>
        /// Expects day/month/year, a single space, then hour:minute:second, all integers. The value
        /// is read as local time and returned as UTC text ending in Z. For example, at a local
        /// offset of +7, the time fields 14:30:00 become 07:30:00Z. A string with the wrong shape
        /// returns null without a log entry. Non-numeric or out-of-range fields throw, and are
        /// logged before null is returned.
        /// </summary>
        private static string CheckTimeFormat(string source)
        {
            try
            {
                var dt = source.Split(' ');
                if (dt.Length == 2)
                {
                    var date = dt[0].Split('/');
                    var time = dt[1].Split(':');

                    if (date.Length == 3 && time.Length == 3)
                    {
                        var day = int.Parse(date[0]);
                        var month = int.Parse(date[1]);
                        var year = int.Parse(date[2]);
                        var hour = int.Parse(time[0]);
                        var minute = int.Parse(time[1]);
                        var second = int.Parse(time[2]);
                        var format = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Local);
                        var utcTime = format.ToUniversalTime();
                        var result = utcTime.ToString("yyyy-MM-ddTHH:mm:ssZ",
                            System.Globalization.CultureInfo.InvariantCulture);
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                PrivoRio.Common.Utils.LOG(Name, e.Message);
            }
            return null;
        }
        /// <summary>
        /// Local and unspecified-kind values are shifted to UTC; UTC values stay as they are.
        /// Fractional seconds are dropped, and T and Z appear as literal characters.
        /// </summary>
        private static string ConvertTimeToStringTZ(DateTime dt)
        {
            try
            {
                var utcTime = dt.ToUniversalTime();

                var result = utcTime.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
                return result;
            }
            catch (Exception e)
            {
                PrivoRio.Common.Utils.LOG(Name, e.Message);
            }
            return null;
        }
        /// <summary>
        /// Reopens the same key container under provider type 24 with UseExistingKey, so no new key
        /// is generated. The machine-store flag is kept. The provider name is copied only when the
        /// current provider already has type 24; otherwise the default provider for that type is
        /// used.
        /// </summary>
        static RSACryptoServiceProvider UpgradeCsp(RSACryptoServiceProvider currentKey)
        {
            CspKeyContainerInfo cspInfo = currentKey.CspKeyContainerInfo;

            CspParameters cspParameters = new CspParameters(24)
            {
                KeyContainerName = cspInfo.KeyContainerName,
                KeyNumber = (int)cspInfo.KeyNumber,
                Flags = CspProviderFlags.UseExistingKey
            };

            if (cspInfo.MachineKeyStore)
            {
                cspParameters.Flags |= CspProviderFlags.UseMachineKeyStore;
            }

            if (cspInfo.ProviderType == 24)
            {
                cspParameters.ProviderName = cspInfo.ProviderName;
            }

            return new RSACryptoServiceProvider(cspParameters);
        }
    }
}
