namespace SelnoTra
{
    /// <summary>
    /// Members have implicit values 0 to 6 in declared order.
    /// </summary>
    public enum SCAN_RESULT
    {
        scInvalidArg,
        scScanComplete,
        scNoScannerAvailable,
        scScanFailed,
        scFileNull,
        scUserCancel,
        scUnknown
    }
}
