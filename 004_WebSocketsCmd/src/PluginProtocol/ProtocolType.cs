/*
 * Gives names to the integer function ids that a request carries, so a dispatcher can switch on
 * them; each value has to match the number the web page sends.
 */
namespace PluginProtocol
{
    /// <summary>
    /// Function numbers a web page sends as "Funcid" (PluginWebSocketService); the same numbers as
    /// the functionId enums of 004 and 005. 2020 (CheckThread) has no name here.
    /// </summary>
    public enum ProtocolType
    {
        GET_INFO_DEVICE = 0,
        SIGNATURE_XML = 1,
        SIGNATURE_DOCUMENT_PDF = 2,
        SIGNATURE_DOCUMENT_OFFICE = 3,
        SIGNATURE_CMS = 4,
        CHOOSE_FILE = 5,
        SET_LICENSE_KEY = 6,
        CHECK_PLUGIN_RUN = 7,
        SIGN_RAW_DATA = 8,
        SIGN_HASH = 9,
        SIGN_RAW_DATA_ADVACED = 10,
        VERSION = 11,
        SIGNATURE_DOCUMENT_PDF_MUTILPLE_PAGES = 12,
        /// <summary>
        /// No member takes 13, so a request with Funcid 13 casts to a value that matches none of
        /// these names.
        /// </summary>
        CHECK_CERT_STANDARD = 14,
        CHECK_CERT_STANDART_BASE64 = 15,
        CHECK_CERT_TIME_VALID = 16,
        CHECK_CERT_TIME_VALID_BASE64 = 17,
        CHECK_CERT_OCSP = 18,
        CHECK_CERT_OCSP_BASE64 = 19,
        SHOW_CERT_VIEWER = 20,
        CHECK_CERT_CRL_LIST = 21,
        CHECK_CERT_CRL_LIST_BASE64 = 22,
        SET_LANGUAGE = 23,
        SCAN_DOCUMENT = 24,
        OPEN_SCAN_DOCUMENT = 25,
        CHECK_SCAN_DOCUMENT_FILE = 27,
        DELETE_SCAN_DOCUMENT = 28,
        SET_IGNORE_FILES = 29,
        GET_ALL_SCAN_FILES = 30,
        GET_CURRENT_SCAN_FILE_PREVIEW = 31,
        GET_SCAN_PREVIEW = 33,
        SET_CHECK_TOKEN = 34,
        SET_GET_CERT_FROM_USBTOKEN = 35,
        SET_GET_CERT_BY_PKCS11 = 36,
        SET_SHOW_CERT_DIALOG = 37,
        CONVERT_OFFICE_TO_PDF = 38,
        CERT_INFO_AS_BASE64 = 39,
        CLEAR_PIN_CACHE = 40,
        VERIFY_PDF = 42,
        VERIFY_PDF_DETAIL = 43,
        OPEN_DWG_DOCUMENT = 44,
        GET_ALL_CERTIFICATE = 45,
        SET_ISSUER_CERT = 46,
        GET_LIST_CERTIFICATES = 47,
        GET_CERT_INFO_ADVANCED = 48,
        /// <summary>
        /// Ids 49 and 41, like 26 and 32 above, have no member either.
        /// </summary>
        SIGNATURE_RAW_DATA_SMARTCA = 50,
        GET_CERT_SMARTCA = 51,
        CERT_INFO = 52,
        /// <summary>
        /// This id stands far beyond the 0 to 52 range of the others, so code that walks the ids by
        /// range or uses them as array indexes would miss it.
        /// </summary>
        OPEN_DOCUMENT_LSN = 2019
    }
}
