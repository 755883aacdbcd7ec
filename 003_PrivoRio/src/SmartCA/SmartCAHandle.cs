/*
 * Works out whether a byte buffer is a PDF, XML, an Office Open XML package or plain binary by
 * checking its leading bytes. When the bytes are not conclusive it opens the buffer as a ZIP
 * archive or parses it as XML. It also maps font name strings and integer style codes onto the
 * PdfHashSigner font enums. The two public methods fetch SmartCA certificates for a user id
 * through SmartCAAPI and return them as JSON text. FileType carries the detection result, and
 * SignResps and SignExternalResponse are property bags for per-file signing results and their
 * batch wrapper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json;
using VnptHashSignatures.Interface;
using VnptHashSignatures.Pdf;

namespace PrivoRio.SmartCA
{
    public class SmartCAHandle
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCertSmartCAByUid(string uid)
        {
            // Passes a null result on as null instead of serializing it, so callers can tell a
            // missing response apart from an empty list, which serializes to "[]".
            var listCerts = SmartCAAPI.GetSmartCACert(uid);
            return listCerts != null ? JsonConvert.SerializeObject(listCerts) : null;
        }

        /// <summary>
        /// Narrows the lookup to the one certificate with the given serial number, with the same
        /// null pass-through as the overload above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCertSmartCAByUid(string uid, string serialNumber)
        {
            var cert = SmartCAAPI.GetSmartCACert(uid, serialNumber);
            return cert != null ? JsonConvert.SerializeObject(cert) : null;
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins: a fixed signature at offset 0
        /// gives .pdf, and a long byte sequence at offset 3 or 0 gives .xml. A ZIP-style signature
        /// goes to GetOOXMLContentType, and a shorter sequence at offset 3 or 0 gives .xml. Next
        /// comes a full XML parse, and anything else is .bin. Any exception is swallowed and leaves
        /// the result null, for example from a null buffer, an index past the end or an unreadable
        /// archive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static FileType GetFileType(byte[] fileBytes)
        {
            FileType info = null;
            try
            {
                // The && chains stop at the first mismatch, so most short buffers are safe. Any
                // buffer under 4 bytes, though, reaches index 3 in the offset-3 test and throws,
                // so it returns null rather than .bin.
                if (fileBytes[0] == 0x25 && fileBytes[1] == 0x50 && fileBytes[2] == 0x44 && fileBytes[3] == 0x46)
                    info = new FileType {Extension = ".pdf", MimeType = "application/pdf"};
                else if ((fileBytes[3] == 0x3C && fileBytes[4] == 0x3F && fileBytes[5] == 0x78 && fileBytes[6] == 0x6D &&
                          fileBytes[7] == 0x6C && fileBytes[8] == 0x20 && fileBytes[9] == 0x76 && fileBytes[10] == 0x65 &&
                          fileBytes[11] == 0x72 && fileBytes[12] == 0x73 && fileBytes[13] == 0x69 && fileBytes[14] == 0x6F &&
                          fileBytes[15] == 0x6E && fileBytes[16] == 0x3D && fileBytes[17] == 0x22 && fileBytes[18] == 0x31 &&
                          fileBytes[19] == 0x2E && fileBytes[20] == 0x30 && fileBytes[21] == 0x22) ||
                         (fileBytes[0] == 0x3C && fileBytes[1] == 0x3F && fileBytes[2] == 0x78 && fileBytes[3] == 0x6D &&
                          fileBytes[4] == 0x6C && fileBytes[5] == 0x20 && fileBytes[6] == 0x76 && fileBytes[7] == 0x65 &&
                          fileBytes[8] == 0x72 && fileBytes[9] == 0x73 && fileBytes[10] == 0x69 && fileBytes[11] == 0x6F &&
                          fileBytes[12] == 0x6E && fileBytes[13] == 0x3D && fileBytes[14] == 0x22 && fileBytes[15] == 0x31 &&
                          fileBytes[16] == 0x2E && fileBytes[17] == 0x30 && fileBytes[18] == 0x22))
                    info = new FileType
                        {Extension = ".xml", MimeType = "text/xml"};
                else if (fileBytes[0] == 0x50 && fileBytes[1] == 0x4B && fileBytes[2] == 0x3 && fileBytes[3] == 0x4)
                    info = GetOOXMLContentType(fileBytes);
                else if ((fileBytes[3] == 0x3C && fileBytes[4] == 0x3F && fileBytes[5] == 0x78 && fileBytes[6] == 0x6D &&
                          fileBytes[7] == 0x6C) || (fileBytes[0] == 0x3C && fileBytes[1] == 0x3F && fileBytes[2] == 0x78 &&
                                                    fileBytes[3] == 0x6D && fileBytes[4] == 0x6C))
                    info = new FileType
                        {Extension = ".xml", MimeType = "text/xml"};
                else if (_isXml(fileBytes))
                    info = new FileType {Extension = ".xml", MimeType = "text/xml"};
                else
                    info = new FileType
                    {
                        Extension = ".bin",
                        MimeType = "application/octet-stream"
                    };
            }
            catch (Exception)
            {
                //ignore
            }

            // Null means detection failed, either through an exception or because a ZIP held none
            // of the expected folders. Callers must treat it apart from the .bin result.
            return info;
        }

        /// <summary>
        /// Returns true only if XmlDocument can load the whole stream. Any parse error returns
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool _isXml(byte[] bytes)
        {
            var xDoc = new XmlDocument();
            // CloseInput makes closing the reader also close the MemoryStream. Processing
            // instructions are skipped, while comments and whitespace are kept.
            var settings = new XmlReaderSettings
            {
                CloseInput = true,
                IgnoreComments = false,
                IgnoreWhitespace = false,
                IgnoreProcessingInstructions = true,
            };
            using (Stream input = new MemoryStream(bytes))
            {
                try
                {
                    var reader = XmlReader.Create(input, settings);
                    xDoc.Load(reader);
                    reader.Close();
                    // Only reached after a complete load, so a well-formed start followed by
                    // invalid content still returns false.
                    return true;
                }
                catch (Exception)
                {
                    //ignore
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the buffer as a ZIP archive and classifies it by entry path prefixes, checked in
        /// the order word/, ppt/, xl/. A package that holds both word/ and xl/ entries is therefore
        /// reported as .docx.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static FileType GetOOXMLContentType(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                using (var zip = new System.IO.Compression.ZipArchive(ms))
                {
                    if (zip.Entries.Any(e => e.FullName.StartsWith("word/")))
                        return new FileType { Extension = ".docx", MimeType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document" };
                    if (zip.Entries.Any(e => e.FullName.StartsWith("ppt/")))
                        return new FileType { Extension = ".pptx", MimeType = "application/vnd.openxmlformats-officedocument.presentationml.presentation" };
                    if (zip.Entries.Any(e => e.FullName.StartsWith("xl/")))
                        return new FileType { Extension = ".xlsx", MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" };
                }
            }
            // A valid archive with none of those prefixes returns null. A corrupt archive throws,
            // and GetFileType catches it.
            return null;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "helvetica", null or any unknown name falls
        /// back to Helvetica.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static PdfHashSigner.FontName getFontName(string fontName)
        {
            var fontNameValue = PdfHashSigner.FontName.Helvetica;

            switch (fontName)
            {
                case "Helvetica":
                    fontNameValue = PdfHashSigner.FontName.Helvetica;
                    break;
                case "Times-Roman":
                    fontNameValue = PdfHashSigner.FontName.TimesRoman;
                    break;
                case "Courier":
                    fontNameValue = PdfHashSigner.FontName.Courier;
                    break;
                default:
                    fontNameValue = PdfHashSigner.FontName.Helvetica;
                    break;
            }

            return fontNameValue;
        }

        /// <summary>
        /// Maps codes 0 to 4 to Normal, Bold, Italic, Underline and StrikeThru, so one code gives
        /// one style and styles cannot be combined. Any other value, such as 5 or -1, gives Normal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static PdfHashSigner.FontStyle getFontStyle(int fontStyle)
        {
            var fontSty = PdfHashSigner.FontStyle.Normal;
            switch (fontStyle)
            {
                case 0:
                    fontSty = PdfHashSigner.FontStyle.Normal;
                    break;
                case 1:
                    fontSty = PdfHashSigner.FontStyle.Bold;
                    break;
                case 2:
                    fontSty = PdfHashSigner.FontStyle.Italic;
                    break;
                case 3:
                    fontSty = PdfHashSigner.FontStyle.Underline;
                    break;
                case 4:
                    fontSty = PdfHashSigner.FontStyle.StrikeThru;
                    break;
                default:
                    fontSty = PdfHashSigner.FontStyle.Normal;
                    break;
            }

            return fontSty;
        }
    }

    /// <summary>
    /// GetFileType fills only Extension and MimeType, so Size stays null there.
    /// </summary>
    public class FileType
    {
        public string Size { get; set; }
        public string Extension { get; set; }
        public string MimeType { get; set; }
    }

    /// <summary>
    /// Holds one file's signing result. With no naming attributes set, Newtonsoft.Json writes these
    /// lower-case property names as they stand.
    /// </summary>
    public class SignResps
    {
        public int code { get; set; }
        public string error { get; set; }
        public string fileName { get; set; }
        public string hash { get; set; }
        public IHashSigner hashSigner { get; set; }
        public string signedData { get; set; }
    }

    /// <summary>
    /// Wraps the per-file SignResps entries with one overall responseCode.
    /// </summary>
    public class SignExternalResponse
    {
        public int responseCode { get; set; }
        public List<SignResps> signResps { get; set; }
    }
}
