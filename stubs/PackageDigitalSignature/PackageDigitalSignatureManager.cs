// Stand-in for System.IO.Packaging.PackageDigitalSignatureManager and PackageRelationshipSelector of
// WindowsBase, which Mono does not implement (their constructors throw NotImplementedException). They sit
// in the namespace of Office.cs, so that file's calls reach them before the framework classes. Only the members Office.cs calls, written from
// those calls: an OPC package signature (ECMA-376 part 2) made with SignedXml. The signature part holds
// an XML signature over a package object (a Manifest with the digest of each signed part and of each
// selected relationship, and the signing time) and the caller's objects and references; it hangs off
// the digital-signature origin part. Verification checks the XML signature with the embedded
// certificate and every Manifest digest against the package as it is now.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace PrivoRio.Signatures
{
    /// <summary>
    /// Signs and verifies OPC packages with SignedXml, as the WindowsBase classes of these names
    /// do. Sign builds a package object whose Manifest holds a digest of each given part and of
    /// each source's selected relationships. It signs that object together with the caller's
    /// objects and references, then writes the signature as a new part linked from the
    /// digital-signature origin part, creating the origin when the package has none. Verification
    /// reloads each signature part, checks the XML signature with the certificate in its KeyInfo,
    /// and recomputes every Manifest digest from the package.
    /// </summary>
    public enum CertificateEmbeddingOption
    {
        InCertificatePart,
        InSignaturePart,
        NotEmbedded
    }

    public class PackageRelationshipSelector
    {
        /// <summary>
        /// The constructor keeps its arguments without checking them, whereas the
        /// System.IO.Packaging selector throws on a null source URI or selection criteria.
        /// </summary>
        public PackageRelationshipSelector(Uri sourceUri, PackageRelationshipSelectorType selectorType, string selectionCriteria)
        {
            SourceUri = sourceUri;
            SelectorType = selectorType;
            SelectionCriteria = selectionCriteria;
        }

        public Uri SourceUri { get; }
        public PackageRelationshipSelectorType SelectorType { get; }
        public string SelectionCriteria { get; }
    }

    public class PackageDigitalSignatureManager
    {
        const string OriginRelationship = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin";
        const string SignatureRelationship = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature";
        const string OriginContentType = "application/vnd.openxmlformats-package.digital-signature-origin";
        const string SignatureContentType = "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml";
        const string PackageObjectId = "idPackageObject";
        const string RelationshipTransform = "http://schemas.openxmlformats.org/package/2006/RelationshipTransform";
        const string OpcSignatureNamespace = "http://schemas.openxmlformats.org/package/2006/digital-signature";

        readonly Package package;

        public PackageDigitalSignatureManager(Package package)
        {
            this.package = package ?? throw new ArgumentNullException("package");
        }

        public CertificateEmbeddingOption CertificateOption { get; set; } = CertificateEmbeddingOption.InCertificatePart;

        /// <summary>Digest method URI of every reference; SHA-256 unless set, as in .NET Framework 4.7.1 and later.</summary>
        public string HashAlgorithm { get; set; } = "http://www.w3.org/2001/04/xmlenc#sha256";

        /// <summary>Format of the signing time written in the package object.</summary>
        public string TimeFormat { get; set; } = "yyyy-MM-ddTHH:mm:ss.fffzzz";

        public bool IsSigned => SignatureParts().Any();

        /// <summary>
        /// Returns nothing, unlike PackageDigitalSignatureManager.Sign, which returns the
        /// PackageDigitalSignature it creates.
        /// </summary>
        public void Sign(IEnumerable<Uri> parts, X509Certificate certificate, IEnumerable<PackageRelationshipSelector> relationshipSelectors,
            string signatureId, IEnumerable<DataObject> signatureObjects, IEnumerable<Reference> objectReferences)
        {
            var cert = new X509Certificate2(certificate);
            var doc = new XmlDocument();
            var signedXml = new SignedXml(doc) { SigningKey = cert.GetRSAPrivateKey() };
            signedXml.Signature.Id = signatureId;
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = HashAlgorithm == SignedXml.XmlDsigSHA1Url
                ? SignedXml.XmlDsigRSASHA1Url : "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

            XmlElement manifest = doc.CreateElement("Manifest", SignedXml.XmlDsigNamespaceUrl);
            foreach (Uri uri in parts ?? Enumerable.Empty<Uri>())
            {
                PackagePart part = package.GetPart(uri);
                manifest.AppendChild(ManifestReference(doc, uri.OriginalString + "?ContentType=" + part.ContentType, PartDigest(part, HashAlgorithm), null));
            }
            // SelectorType is ignored: each SelectionCriteria is treated as a relationship Id, so
            // a ByType selector is looked up as an Id. The library's selector also matches
            // relationships by type.
            foreach (var bySource in (relationshipSelectors ?? Enumerable.Empty<PackageRelationshipSelector>()).GroupBy(s => s.SourceUri))
            {
                var ids = bySource.Select(s => s.SelectionCriteria).ToList();
                Uri rels = PackUriHelper.GetRelationshipPartUri(bySource.Key);
                manifest.AppendChild(ManifestReference(doc, rels.OriginalString, RelationshipsDigest(bySource.Key, ids, HashAlgorithm), ids));
            }
            XmlElement time = doc.CreateElement("SignatureProperties", SignedXml.XmlDsigNamespaceUrl);
            XmlElement property = (XmlElement)time.AppendChild(doc.CreateElement("SignatureProperty", SignedXml.XmlDsigNamespaceUrl));
            property.SetAttribute("Id", "idSignatureTime");
            property.SetAttribute("Target", "#" + signatureId);
            XmlElement signatureTime = (XmlElement)property.AppendChild(doc.CreateElement("mdssi", "SignatureTime", OpcSignatureNamespace));
            signatureTime.AppendChild(doc.CreateElement("mdssi", "Format", OpcSignatureNamespace)).InnerText = TimeFormat;
            signatureTime.AppendChild(doc.CreateElement("mdssi", "Value", OpcSignatureNamespace)).InnerText = DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture);

            XmlElement packageObject = doc.CreateElement("Object", SignedXml.XmlDsigNamespaceUrl);
            packageObject.AppendChild(manifest);
            packageObject.AppendChild(time);
            var dataObject = new DataObject { Id = PackageObjectId, Data = packageObject.ChildNodes };
            signedXml.AddObject(dataObject);
            signedXml.AddReference(new Reference("#" + PackageObjectId) { Type = SignedXml.XmlDsigNamespaceUrl + "Object", DigestMethod = HashAlgorithm });
            foreach (DataObject obj in signatureObjects ?? Enumerable.Empty<DataObject>())
                signedXml.AddObject(obj);
            foreach (Reference reference in objectReferences ?? Enumerable.Empty<Reference>())
            {
                reference.DigestMethod = HashAlgorithm;
                signedXml.AddReference(reference);
            }
            // Both InCertificatePart and InSignaturePart put the certificate in the signature's
            // KeyInfo. The library writes InCertificatePart certificates to a separate certificate
            // part instead.
            if (CertificateOption != CertificateEmbeddingOption.NotEmbedded)
            {
                var keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(cert));
                signedXml.KeyInfo = keyInfo;
            }
            signedXml.ComputeSignature();

            PackagePart origin = OriginPart() ?? CreateOrigin();
            var signaturePart = package.CreatePart(new Uri("/package/services/digital-signature/xml-signature/" + Guid.NewGuid().ToString("N") + ".psdsxml", UriKind.Relative),
                SignatureContentType);
            using (var writer = XmlWriter.Create(signaturePart.GetStream(FileMode.Create), new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                signedXml.GetXml().WriteTo(writer);
            origin.CreateRelationship(signaturePart.Uri, TargetMode.Internal, SignatureRelationship);
        }

        public System.IO.Packaging.VerifyResult VerifySignatures(bool exitOnFailure)
        {
            var result = System.IO.Packaging.VerifyResult.NotSigned;
            foreach (PackagePart part in SignatureParts())
            {
                result = Verify(part);
                if (result != System.IO.Packaging.VerifyResult.Success && exitOnFailure) break;
            }
            return result;
        }

        System.IO.Packaging.VerifyResult Verify(PackagePart signaturePart)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            using (var stream = signaturePart.GetStream(FileMode.Open, FileAccess.Read))
                doc.Load(stream);
            var signedXml = new SignedXml(doc);
            signedXml.LoadXml(doc.DocumentElement);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            ns.AddNamespace("opc", OpcSignatureNamespace);
            var certNode = doc.SelectSingleNode("//ds:KeyInfo/ds:X509Data/ds:X509Certificate", ns);
            if (certNode == null) return System.IO.Packaging.VerifyResult.CertificateRequired;
            var cert = new X509Certificate2(Convert.FromBase64String(certNode.InnerText));
            if (!signedXml.CheckSignature(cert, true)) return System.IO.Packaging.VerifyResult.InvalidSignature;

            foreach (XmlElement reference in doc.SelectNodes("//ds:Object[@Id='" + PackageObjectId + "']/ds:Manifest/ds:Reference", ns))
            {
                string uri = reference.GetAttribute("URI");
                string digest = reference.SelectSingleNode("ds:DigestValue", ns).InnerText;
                string method = ((XmlElement)reference.SelectSingleNode("ds:DigestMethod", ns)).GetAttribute("Algorithm");
                var ids = reference.SelectNodes(".//opc:RelationshipReference", ns).Cast<XmlElement>().Select(e => e.GetAttribute("SourceId")).ToList();
                string path = uri.Split('?')[0];
                Uri partUri = new Uri(path, UriKind.Relative);
                string actual;
                int rels = path.LastIndexOf("/_rels/");
                if (ids.Count > 0)
                    actual = RelationshipsDigest(new Uri(path.Substring(0, rels) + "/" + path.Substring(rels + 7, path.Length - rels - 12), UriKind.Relative), ids, method);
                else if (package.PartExists(partUri))
                    actual = PartDigest(package.GetPart(partUri), method);
                else
                    return System.IO.Packaging.VerifyResult.ReferenceNotFound;
                if (actual != digest) return System.IO.Packaging.VerifyResult.InvalidSignature;
            }
            return System.IO.Packaging.VerifyResult.Success;
        }

        XmlElement ManifestReference(XmlDocument doc, string uri, string digest, List<string> relationshipIds)
        {
            XmlElement reference = doc.CreateElement("Reference", SignedXml.XmlDsigNamespaceUrl);
            reference.SetAttribute("URI", uri);
            if (relationshipIds != null)
            {
                XmlElement transforms = (XmlElement)reference.AppendChild(doc.CreateElement("Transforms", SignedXml.XmlDsigNamespaceUrl));
                XmlElement transform = (XmlElement)transforms.AppendChild(doc.CreateElement("Transform", SignedXml.XmlDsigNamespaceUrl));
                transform.SetAttribute("Algorithm", RelationshipTransform);
                foreach (string id in relationshipIds)
                    ((XmlElement)transform.AppendChild(doc.CreateElement("mdssi", "RelationshipReference", OpcSignatureNamespace))).SetAttribute("SourceId", id);
                ((XmlElement)transforms.AppendChild(doc.CreateElement("Transform", SignedXml.XmlDsigNamespaceUrl))).SetAttribute("Algorithm", SignedXml.XmlDsigC14NTransformUrl);
            }
            ((XmlElement)reference.AppendChild(doc.CreateElement("DigestMethod", SignedXml.XmlDsigNamespaceUrl))).SetAttribute("Algorithm", HashAlgorithm);
            reference.AppendChild(doc.CreateElement("DigestValue", SignedXml.XmlDsigNamespaceUrl)).InnerText = digest;
            return reference;
        }

        string PartDigest(PackagePart part, string algorithm)
        {
            using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
            using (var hash = (HashAlgorithm)CryptoConfig.CreateFromName(algorithm))
                return Convert.ToBase64String(hash.ComputeHash(stream));
        }

        /// <summary>Digest of the selected relationships of a source, sorted by Id (what the RelationshipTransform keeps).</summary>
        string RelationshipsDigest(Uri source, List<string> ids, string algorithm)
        {
            var text = new StringBuilder("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
            foreach (string id in ids.OrderBy(i => i, StringComparer.Ordinal))
            {
                PackageRelationship r = source.OriginalString == "/" ? package.GetRelationship(id) : package.GetPart(source).GetRelationship(id);
                text.Append("<Relationship Id=\"" + r.Id + "\" Target=\"" + r.TargetUri.OriginalString + "\" TargetMode=\"" + r.TargetMode + "\" Type=\"" + r.RelationshipType + "\"></Relationship>");
            }
            text.Append("</Relationships>");
            using (var hash = (HashAlgorithm)CryptoConfig.CreateFromName(algorithm))
                return Convert.ToBase64String(hash.ComputeHash(Encoding.UTF8.GetBytes(text.ToString())));
        }

        PackagePart OriginPart()
        {
            var relationship = package.GetRelationshipsByType(OriginRelationship).FirstOrDefault();
            return relationship == null ? null : package.GetPart(PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), relationship.TargetUri));
        }

        PackagePart CreateOrigin()
        {
            var origin = package.CreatePart(new Uri("/package/services/digital-signature/origin.psdsor", UriKind.Relative), OriginContentType);
            package.CreateRelationship(origin.Uri, TargetMode.Internal, OriginRelationship);
            return origin;
        }

        IEnumerable<PackagePart> SignatureParts()
        {
            PackagePart origin = OriginPart();
            if (origin == null) return Enumerable.Empty<PackagePart>();
            return origin.GetRelationshipsByType(SignatureRelationship).Select(r => package.GetPart(PackUriHelper.ResolvePartUri(origin.Uri, r.TargetUri))).ToList();
        }
    }
}
