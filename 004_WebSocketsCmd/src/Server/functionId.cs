/*
 * Assigns a fixed integer code to each named operation. Every member has an explicit value, so
 * reordering or inserting members leaves existing codes unchanged. Casting an integer with no
 * member, such as 13, still succeeds but matches no name.
 */
namespace WebSocketsCmd.Server;

internal enum functionId
{
    GetCertInfo = 0,
    SignXML = 1,
    SignPDF = 2,
    SignOFFICE = 3,
    SignCMS = 4,
    ChooseFile = 5,
    SetLicenseKey = 6,
    CheckPlugin = 7,
    signArrData = 8,
    signHash = 9,
    signArrDataAdvanced = 10,
    getVersion = 11,
    SignPDFMultiplePages = 12,
    /// <summary>
    /// Codes 13, 32, 41 and 49 have no member.
    /// </summary>
    ValidateCertificate = 14,
    ValidateCertificateBase64 = 15,
    CheckValidTime = 16,
    CheckValidTimeBase64 = 17,
    CheckOCSP = 18,
    CheckOCSPBase64 = 19,
    ShowCertificateViewer = 20,
    CheckCRL = 21,
    CheckCRLBase64 = 22,
    SetLanguage = 23,
    Scan = 24,
    OpenDocument = 25,
    BatchScan = 26,
    HandleFile = 27,
    DeleteFile = 28,
    SetIgnoreListFiles = 29,
    GetAllFiles = 30,
    GetFilePreview = 31,
    GetDataScanned = 33,
    CheckToken = 34,
    SetGetCertFromUsbToken = 35,
    SetGetCertByPkcs11 = 36,
    SetShowCertListDialog = 37,
    ConvertOfficeToPdf = 38,
    ViewValidFile = 39,
    ClearPinCache = 40,
    VerifyPdf = 42,
    VerifyPdfAdvanced = 43,
    OpenDwgFile = 44,
    GetAllCertificates = 45,
    AddIssuerCert = 46,
    GetAllCertificatesBase64 = 47,
    GetCertInfoAdvanced = 48,
    SignArrDataSmartCA = 50,
    GetCertsSmartCA = 51,
    GetComputerInfo = 52,
    /// <summary>
    /// These last two codes, 2019 and 2020, sit far above the otherwise near-contiguous range of 0
    /// to 52.
    /// </summary>
    OpenDocumentLSN = 2019,
    CheckThread = 2020,
}
