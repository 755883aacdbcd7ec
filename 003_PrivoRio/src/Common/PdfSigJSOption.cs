/*
 * Holds every option that one signing request can carry, as a mutable bag of settings. These
 * include the comment and signature-box lists, placement values, signer text, image data, TSA and
 * encryption settings, visibility switches, document-number and date stamps, text styling and the
 * notary fields. Each public property reads and writes one private field directly, with no
 * validation, conversion or side effects, so all interpretation falls to the code that fills and
 * reads the object. Apart from the two lists, PagesArray, the two RectangleCustom values, the two
 * bools and NotaryStep, every value is a string. Nothing links one property to another, so they
 * can be set in any order.
 */
using System.Collections.Generic;

namespace PrivoRio.Common
{
	public class PdfSigJSOption
	{
		/// <summary>
		/// The constructor does no work, so each field starts at its language default. Strings,
		/// lists and the array start as null, both bools start as false, NotaryStep starts at 0,
		/// and the RectangleCustom fields start at their type's default.
		/// </summary>
		public PdfSigJSOption()
		{
		}

		/// <summary>
		/// Stays null until a caller assigns a list, so readers must handle null as well as an
		/// empty list.
		/// </summary>
		private List<Comment> _listComment;

		private List<SignatureBox> _listSignature;

		/// <summary>
		/// Kept as a string, so a value such as "3" is not parsed or range-checked here; a
		/// non-numeric or out-of-range page only fails in code that converts it.
		/// </summary>
		private string _page;

		/// <summary>
		/// The four values _llx, _lly, _urx and _ury are stored separately as strings. Nothing here
		/// requires all four to be set together or checks how they relate to each other.
		/// </summary>
		private string _llx;

		private string _lly;

		private string _urx;

		private string _ury;

		private string _signer;

		private string _signerPosition;

		private string _signerCompany;

		private string _signingTime;

		private string _description;

		/// <summary>
		/// _imageBase64 and _imageResizeBase64 are independent. Setting one leaves the other
		/// unchanged, so a caller that replaces the image must also update the resized string
		/// itself if it wants the two to match.
		/// </summary>
		private string _imageBase64;

		private string _imageResizeBase64;

		private string _onlyDescription;

		private string _validationOption;

		private string _setImageBackground;

		private string _sigColorRGB;

		private string _sigTextSize;

		/// <summary>
		/// Has no link to _page or _sigAllPages. Setting any one of the three leaves the others
		/// unchanged, so readers must choose which to honour.
		/// </summary>
		private int[] _pagesArray;

		private string _certificateSerial;

		private string _tsaUrl;

		private string _tsaUsername;

		private string _tsaPassword;

		/// <summary>
		/// Defaults to false, unlike the string-typed switches elsewhere in the class, which
		/// default to null.
		/// </summary>
		private bool _advancedCustom;

		private bool _advancedWithoutDisplay;

		private string _sigType;

		/// <summary>
		/// Stored as a string rather than a bool, so its truth depends on how readers compare the
		/// text. Nothing here requires _encryptPassword to be set when this flag is.
		/// </summary>
		private string _isEncyptFile;

		private string _encryptPassword;

		private string _sigVisible;

		private string _sigSignerVisible;

		private string _sigEmailVisible;

		private string _sigPositionVisible;

		private string _sigSigningTimeVisible;

		private string _sigCompanyVisible;

		private string _chucVu;

		private string _isUseDocumentNumber;

		private string _docNumberText;

		/// <summary>
		/// _docNumberRec and _documentNumberRec are separate fields of different types. Writing one
		/// never changes the other, so the two can disagree.
		/// </summary>
		private RectangleCustom _docNumberRec;

		private string _documentNumber;

		private string _documentNumberRec;

		private string _documentNumberPage;

		private string _isUseDocSendDate;

		private string _docSendDateText;

		/// <summary>
		/// Pairs with _documentDateRec in the same way that _docNumberRec pairs with
		/// _documentNumberRec: one typed value and one string value, with no synchronisation.
		/// </summary>
		private RectangleCustom _docSendDateRec;

		private string _documentDate;

		private string _documentDateRec;

		private string _documentDatePage;

		private string _signedBy;

		private string _signedOn;

		private string _signedCompany;

		private string _signedEmail;

		private string _isDateComment;

		private string _isDocNumberComment;

		private string _labelDescription;

		private string _sigUpperCase;

		private string _sigBold;

		private string _sigText;

		/// <summary>
		/// The three _overide fields are independent strings with no defaults beyond null. Any
		/// combination of set and unset values is accepted.
		/// </summary>
		private string _overideSigInfo;

		private string _overideSigFormat;

		private string _overideSigCoordinate;

		private string _commentItalic;

		private string _commentFontSize;

		private string _docNumberItalic;

		private string _docDateItalic;

		private string _sigAllPages;

		private string _sigCombineCNAndOU;

		private string _textAlignBottom;

		private string _sigOULabel;

		private string _digestAlgorithm;

		private string _soChungThuc;

		private string _quyenSo;

		private string _ngayChungThuc;

		private string _loiChung;

		/// <summary>
		/// The only plain int in the class. It starts at 0, and any value, including a negative
		/// one, is stored as given.
		/// </summary>
		private int _notaryStep;

		/// <summary>
		/// The getter returns the stored list itself, not a copy, so items added through it are
		/// visible to every holder of this object. The setter keeps the caller's reference in the
		/// same way.
		/// </summary>
		public List<Comment> listComment
		{
			get
			{
				return _listComment;
			}
			set
			{
				_listComment = value;
			}
		}

		/// <summary>
		/// Shares its list by reference exactly as listComment does. Replacing the list through the
		/// setter drops this object's link to the previous list, and callers that still hold that
		/// list keep it.
		/// </summary>
		public List<SignatureBox> listSignature
		{
			get
			{
				return _listSignature;
			}
			set
			{
				_listSignature = value;
			}
		}

		/// <summary>
		/// Returns the raw string, which may be null or empty. Callers converting it to a number
		/// must handle both cases.
		/// </summary>
		public string page
		{
			get
			{
				return _page;
			}
			set
			{
				_page = value;
			}
		}

		public string llx
		{
			get
			{
				return _llx;
			}
			set
			{
				_llx = value;
			}
		}

		public string lly
		{
			get
			{
				return _lly;
			}
			set
			{
				_lly = value;
			}
		}

		public string urx
		{
			get
			{
				return _urx;
			}
			set
			{
				_urx = value;
			}
		}

		public string ury
		{
			get
			{
				return _ury;
			}
			set
			{
				_ury = value;
			}
		}

		public string Signer
		{
			get
			{
				return _signer;
			}
			set
			{
				_signer = value;
			}
		}

		public string SignerPosition
		{
			get
			{
				return _signerPosition;
			}
			set
			{
				_signerPosition = value;
			}
		}

		public string SignerCompany
		{
			get
			{
				return _signerCompany;
			}
			set
			{
				_signerCompany = value;
			}
		}

		public string SigningTime
		{
			get
			{
				return _signingTime;
			}
			set
			{
				_signingTime = value;
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		public string ImageBase64
		{
			get
			{
				return _imageBase64;
			}
			set
			{
				_imageBase64 = value;
			}
		}

		public string ImageResizeBase64
		{
			get
			{
				return _imageResizeBase64;
			}
			set
			{
				_imageResizeBase64 = value;
			}
		}

		public string OnlyDescription
		{
			get
			{
				return _onlyDescription;
			}
			set
			{
				_onlyDescription = value;
			}
		}

		public string ValidationOption
		{
			get
			{
				return _validationOption;
			}
			set
			{
				_validationOption = value;
			}
		}

		public string SetImageBackground
		{
			get
			{
				return _setImageBackground;
			}
			set
			{
				_setImageBackground = value;
			}
		}

		public string SigColorRGB
		{
			get
			{
				return _sigColorRGB;
			}
			set
			{
				_sigColorRGB = value;
			}
		}

		public string SigTextSize
		{
			get
			{
				return _sigTextSize;
			}
			set
			{
				_sigTextSize = value;
			}
		}

		/// <summary>
		/// Returns and stores the array by reference, so changing an element through one holder
		/// changes it for all holders. A null array and a zero-length array are both accepted and
		/// kept as given.
		/// </summary>
		public int[] PagesArray
		{
			get
			{
				return _pagesArray;
			}
			set
			{
				_pagesArray = value;
			}
		}

		public string CertificateSerial
		{
			get
			{
				return _certificateSerial;
			}
			set
			{
				_certificateSerial = value;
			}
		}

		public string TsaUrl
		{
			get
			{
				return _tsaUrl;
			}
			set
			{
				_tsaUrl = value;
			}
		}

		public string TsaUsername
		{
			get
			{
				return _tsaUsername;
			}
			set
			{
				_tsaUsername = value;
			}
		}

		public string TsaPassword
		{
			get
			{
				return _tsaPassword;
			}
			set
			{
				_tsaPassword = value;
			}
		}

		/// <summary>
		/// This plain boolean and AdvancedWithoutDisplay can both be true at once, because nothing
		/// here treats them as mutually exclusive.
		/// </summary>
		public bool AdvancedCustom
		{
			get
			{
				return _advancedCustom;
			}
			set
			{
				_advancedCustom = value;
			}
		}

		public bool AdvancedWithoutDisplay
		{
			get
			{
				return _advancedWithoutDisplay;
			}
			set
			{
				_advancedWithoutDisplay = value;
			}
		}

		public string SigType
		{
			get
			{
				return _sigType;
			}
			set
			{
				_sigType = value;
			}
		}

		public string IsEncyptFile
		{
			get
			{
				return _isEncyptFile;
			}
			set
			{
				_isEncyptFile = value;
			}
		}

		/// <summary>
		/// Returned exactly as stored, with no encoding or masking. Readers get back the same
		/// string the writer set.
		/// </summary>
		public string EncryptPassword
		{
			get
			{
				return _encryptPassword;
			}
			set
			{
				_encryptPassword = value;
			}
		}

		public string SigVisible
		{
			get
			{
				return _sigVisible;
			}
			set
			{
				_sigVisible = value;
			}
		}

		public string SigSignerVisible
		{
			get
			{
				return _sigSignerVisible;
			}
			set
			{
				_sigSignerVisible = value;
			}
		}

		public string SigEmailVisible
		{
			get
			{
				return _sigEmailVisible;
			}
			set
			{
				_sigEmailVisible = value;
			}
		}

		public string SigPositionVisible
		{
			get
			{
				return _sigPositionVisible;
			}
			set
			{
				_sigPositionVisible = value;
			}
		}

		public string SigSigningTimeVisible
		{
			get
			{
				return _sigSigningTimeVisible;
			}
			set
			{
				_sigSigningTimeVisible = value;
			}
		}

		public string SigCompanyVisible
		{
			get
			{
				return _sigCompanyVisible;
			}
			set
			{
				_sigCompanyVisible = value;
			}
		}

		public string ChucVu
		{
			get
			{
				return _chucVu;
			}
			set
			{
				_chucVu = value;
			}
		}

		public string isUseDocumentNumber
		{
			get
			{
				return _isUseDocumentNumber;
			}
			set
			{
				_isUseDocumentNumber = value;
			}
		}

		public string DocNumberText
		{
			get
			{
				return _docNumberText;
			}
			set
			{
				_docNumberText = value;
			}
		}

		/// <summary>
		/// Assigning a RectangleCustom here has no effect on DocumentNumberRec, which keeps its own
		/// string.
		/// </summary>
		public RectangleCustom DocNumberRec
		{
			get
			{
				return _docNumberRec;
			}
			set
			{
				_docNumberRec = value;
			}
		}

		public string DocumentNumber
		{
			get
			{
				return _documentNumber;
			}
			set
			{
				_documentNumber = value;
			}
		}

		public string DocumentNumberRec
		{
			get
			{
				return _documentNumberRec;
			}
			set
			{
				_documentNumberRec = value;
			}
		}

		public string DocumentNumberPage
		{
			get
			{
				return _documentNumberPage;
			}
			set
			{
				_documentNumberPage = value;
			}
		}

		public string isUseDocSendDate
		{
			get
			{
				return _isUseDocSendDate;
			}
			set
			{
				_isUseDocSendDate = value;
			}
		}

		public string DocSendDateText
		{
			get
			{
				return _docSendDateText;
			}
			set
			{
				_docSendDateText = value;
			}
		}

		public RectangleCustom DocSendDateRec
		{
			get
			{
				return _docSendDateRec;
			}
			set
			{
				_docSendDateRec = value;
			}
		}

		public string DocumentDate
		{
			get
			{
				return _documentDate;
			}
			set
			{
				_documentDate = value;
			}
		}

		public string DocumentDateRec
		{
			get
			{
				return _documentDateRec;
			}
			set
			{
				_documentDateRec = value;
			}
		}

		public string DocumentDatePage
		{
			get
			{
				return _documentDatePage;
			}
			set
			{
				_documentDatePage = value;
			}
		}

		public string signedBy
		{
			get
			{
				return _signedBy;
			}
			set
			{
				_signedBy = value;
			}
		}

		public string signedOn
		{
			get
			{
				return _signedOn;
			}
			set
			{
				_signedOn = value;
			}
		}

		public string signedCompany
		{
			get
			{
				return _signedCompany;
			}
			set
			{
				_signedCompany = value;
			}
		}

		public string signedEmail
		{
			get
			{
				return _signedEmail;
			}
			set
			{
				_signedEmail = value;
			}
		}

		public string isDateComment
		{
			get
			{
				return _isDateComment;
			}
			set
			{
				_isDateComment = value;
			}
		}

		public string isDocNumberComment
		{
			get
			{
				return _isDocNumberComment;
			}
			set
			{
				_isDocNumberComment = value;
			}
		}

		public string labelDescription
		{
			get
			{
				return _labelDescription;
			}
			set
			{
				_labelDescription = value;
			}
		}

		public string sigUpperCase
		{
			get
			{
				return _sigUpperCase;
			}
			set
			{
				_sigUpperCase = value;
			}
		}

		public string sigBold
		{
			get
			{
				return _sigBold;
			}
			set
			{
				_sigBold = value;
			}
		}

		public string sigText
		{
			get
			{
				return _sigText;
			}
			set
			{
				_sigText = value;
			}
		}

		public string overideSigInfo
		{
			get
			{
				return _overideSigInfo;
			}
			set
			{
				_overideSigInfo = value;
			}
		}

		public string overideSigFormat
		{
			get
			{
				return _overideSigFormat;
			}
			set
			{
				_overideSigFormat = value;
			}
		}

		public string overideSigCoordinate
		{
			get
			{
				return _overideSigCoordinate;
			}
			set
			{
				_overideSigCoordinate = value;
			}
		}

		public string commentItalic
		{
			get
			{
				return _commentItalic;
			}
			set
			{
				_commentItalic = value;
			}
		}

		public string commentFontSize
		{
			get
			{
				return _commentFontSize;
			}
			set
			{
				_commentFontSize = value;
			}
		}

		public string docNumberItalic
		{
			get
			{
				return _docNumberItalic;
			}
			set
			{
				_docNumberItalic = value;
			}
		}

		public string docDateItalic
		{
			get
			{
				return _docDateItalic;
			}
			set
			{
				_docDateItalic = value;
			}
		}

		/// <summary>
		/// Kept independently of PagesArray and page, so setting it does not fill or clear either
		/// of them.
		/// </summary>
		public string sigAllPages
		{
			get
			{
				return _sigAllPages;
			}
			set
			{
				_sigAllPages = value;
			}
		}

		public string sigCombineCNAndOU
		{
			get
			{
				return _sigCombineCNAndOU;
			}
			set
			{
				_sigCombineCNAndOU = value;
			}
		}

		public string textAlignBottom
		{
			get
			{
				return _textAlignBottom;
			}
			set
			{
				_textAlignBottom = value;
			}
		}

		public string sigOULabel
		{
			get
			{
				return _sigOULabel;
			}
			set
			{
				_sigOULabel = value;
			}
		}

		/// <summary>
		/// Any string is accepted. An unsupported or misspelled value is only rejected, if at all,
		/// by the code that consumes it.
		/// </summary>
		public string DigestAlgorithm
		{
			get
			{
				return _digestAlgorithm;
			}
			set
			{
				_digestAlgorithm = value;
			}
		}

		public string SoChungThuc
		{
			get
			{
				return _soChungThuc;
			}
			set
			{
				_soChungThuc = value;
			}
		}

		public string QuyenSo
		{
			get
			{
				return _quyenSo;
			}
			set
			{
				_quyenSo = value;
			}
		}

		public string NgayChungThuc
		{
			get
			{
				return _ngayChungThuc;
			}
			set
			{
				_ngayChungThuc = value;
			}
		}

		public string LoiChung
		{
			get
			{
				return _loiChung;
			}
			set
			{
				_loiChung = value;
			}
		}

		/// <summary>
		/// The setter stores whatever int it is given, so callers that step through values must
		/// enforce any range themselves.
		/// </summary>
		public int NotaryStep
		{
			get
			{
				return _notaryStep;
			}
			set
			{
				_notaryStep = value;
			}
		}
	}
}
