/*
 * Numbers the operations a caller can select, ranging over certificate, signing, scanning and file
 * tasks.
 */
namespace InternetExplorerModule
{
	public enum functionId
	{
		/// <summary>
		/// Each member sets its integer explicitly, so reordering these lines leaves every value
		/// unchanged.
		/// </summary>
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
		checkPluginAdvanced = 13,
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
		UploadFile = 32,
		GetDataScanned = 33,
		CheckToken = 34,
		SetGetCertFromUsbToken = 35,
		SetGetCertByPkcs11 = 36,
		SetShowCertListDialog = 37,
		ConvertOfficeToPdf = 38,
		GetComputerInfo = 39,
		ClearPinCache = 40,
		/// <summary>
		/// Numbering jumps from 40 to 45; casting 41 through 44 to this enum gives values that
		/// match no member.
		/// </summary>
		GetAllCertificates = 45,
		AddIssuerCert = 46,
		GetAllCertificatesBase64 = 47
	}
}
