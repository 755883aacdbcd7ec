namespace PrivoRio.Signatures
{
    /// <summary>
    /// Appearance of a visible PDF signature; the order is the one of the dialog's combo box.
    /// </summary>
    public enum PDF_SIG_TYPE
    {
        DescOnly = 0,
        ImgAndDesc = 1,
        ImgOnly = 2,
        ImgAndDescBottom = 3
    }

    /// <summary>
    /// Result codes of the signing calls. The numbered ones are the codes Cms, Xml and Office return;
    /// 1 never means success here (Pdf keeps its own SIG_CRYPTO_SUCCESS = 1 apart).
    /// </summary>
    public enum ERROR
    {
        SUCCESS = 0,
        NULL_OR_EMPTY_FILE = 1,
        CERT_NOT_FOUND = 2,
        GENERAL = 3,
        NOT_HAVE_PRIVATE_KEY = 4,
        SIGN_AFTER_SIGN = 10,
        CANCEL_SIGN = 11,
        ENCRYPT_FILE_FAILED = 20,
        CONNECTION_ERR,
        INVALID_CERT,
        MULTILPE_PAGES_NOT_SET,
        MULTILPE_PAGES_ERR,
        USB_TOKEN_NOT_FOUND,
        CERT_EXPIRED,
        CERT_NOT_VALID_TIME,
        GENERAL_CERT_ERR,
        CANNOT_GET_ISSUER_CERT,
        CERT_REVOKED
    }

    /// <summary>
    /// Certificate check results. The first four have the values of OcspCertStatus, so an OCSP
    /// answer passed on as int reads back as the same status.
    /// </summary>
    public enum ValidateStatus
    {
        UNKNOW = 0,
        GOOD = 1,
        REVOKED = 2,
        SUCCESS = 3,
        EXPIRED,
        NOT_YET_VALID,
        GENERAL
    }

    public enum OcspCertStatus
    {
        UNKNOWN = 0,
        GOOD = 1,
        REVOKED = 2,
        SUCCESS = 3
    }

    public enum VERIFY_RESULT
    {
        vefSigSucess,
        vefCertNotGood,
        vefSigInValid
    }

    public enum XML_SIGING_TYPE
    {
    }

    public enum TEXT_ALIGN
    {
        LEFT
    }
}
