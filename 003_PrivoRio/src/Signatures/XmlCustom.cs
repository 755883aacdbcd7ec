/*
 * Subclasses of the framework's XML-signature types that add no behaviour of their own; the two
 * with constructors only pass the document or URI through to the base class.
 */
using System.Security.Cryptography.Xml;
using System.Xml;

namespace PrivoRio.Signatures
{
    public class DataObjectCustom : DataObject
    {
    }

    public class ReferenceCustom : Reference
    {
        public ReferenceCustom()
        {
        }

        public ReferenceCustom(string uri) : base(uri)
        {
        }
    }

    public class SignedXmlCustom : SignedXml
    {
        public SignedXmlCustom(XmlDocument document) : base(document)
        {
        }
    }

    public class XmlDsigC14NTransformCustom : XmlDsigC14NTransform
    {
    }
}
