/*
 * Defines an enum of scan result codes, valued 0 through 7 in declaration order.
 */
namespace SelnoTra
{
	public enum SCAN_RESULT
	{
		scInvalidArg,
		scScanComplete,
		scNoScannerAvailable,
		scScanFailed,
		scFileNull,
		scUserCancel,
		scUnknown,
		SCAN_EXCEPTION
	}
}
