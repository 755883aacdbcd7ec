using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using PrivoRio.Signatures;

namespace PrivoRio.Common
{
	public class LanguageOption
	{
		public const string LANGUAGE_DEFAULT_FILE = "setup.txt";
		public const string LANGUAGE_DEFAULT_CONFIG_FILE = "default.config";
		public const string LANGUAGE_FOLDER = "\\NORVOVAN Plugin\\Language";

		public static string PATH_LANGUAGE_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + LANGUAGE_FOLDER;

		public const string LANGUAGE_DEFAULT = "en";
		public const string LANGUAGE_LAO_SHORT_NAME = "lao";
		public const string LANGUAGE_VI_SHORT_NAME = "vi";
		public const string LANGUAGE_EN_SHORT_NAME = "en";
		public const string LANGUAGE_VI = "vi_vn";
		public const string LANGUAGE_EN = "en_us";
		public const string LANGUAGE_LAO = "la_lao";

		public const string LANGUAGE = "LANGUAGE";
		public const string FORM_MAIN = "FORM_MAIN";
		public const string GROUP_SIGN_OPTION = "GROUP_SIGN_OPTION";
		public const string CHECKBOX_SIG_VISIBLE = "CHECKBOX_SIG_VISIBLE";
		public const string CHECKBOX_FILE_ENCRYPT = "CHECKBOX_FILE_ENCRYPT";
		public const string CHECKBOX_SIG_SIGNER = "CHECKBOX_SIG_SIGNER";
		public const string CHECKBOX_SIG_MAIL = "CHECKBOX_SIG_MAIL";
		public const string CHECKBOX_SIG_SIGNINGTIME = "CHECKBOX_SIG_SIGNINGTIME";
		public const string CHECKBOX_SIG_SIGNER_COMPANY = "CHECKBOX_SIG_SIGNER_COMPANY";
		public const string CHECKBOX_SIG_SIGNERPOSSITION = "CHECKBOX_SIG_SIGNERPOSSITION";
		public const string CHECKBOX_SIG_TIMESTAMP = "CHECKBOX_SIG_TIMESTAMP";
		public const string CHECKBOX_SIG_TSA_URL = "CHECKBOX_SIG_TSA_URL";
		public const string CHECKBOX_SIG_TSA_USERNAME = "CHECKBOX_SIG_TSA_USERNAME";
		public const string CHECKBOX_SIG_TSA_PASSWORD = "CHECKBOX_SIG_TSA_PASSWORD";
		public const string GROUP_SIG_COORDIANTE = "GROUP_SIG_COORDIANTE";
		public const string COMBOX_CURRENT_PAGE = "COMBOX_CURRENT_PAGE";
		public const string CHECKBOX_SIG_VISIBLE_ALLPAGE = "CHECKBOX_SIG_VISIBLE_ALLPAGE";
		public const string BUTTON_ADD_NEW_SIG = "BUTTON_ADD_NEW_SIG";
		public const string TABLE_PANEL_LIS_SIG = "TABLE_PANEL_LIS_SIG";
		public const string TABLE_PANEL_SIG_NAME = "TABLE_PANEL_SIG_NAME";
		public const string GROUP_SIG_FORMAT = "GROUP_SIG_FORMAT";
		public const string COMBOX_SIG_TYPE = "COMBOX_SIG_TYPE";
		public const string COMBOX_SIG_TYPE_IMAGE_DESC = "COMBOX_SIG_TYPE_IMAGE_DESC";
		public const string COMBOX_SIG_TYPE_IMAGE_DESC_BOTOM = "COMBOX_SIG_TYPE_IMAGE_DESC_BOTOM";
		public const string COMBOX_SIG_TYPE_DESC_ONLY = "COMBOX_SIG_TYPE_DESC_ONLY";
		public const string COMBOX_SIG_TYPE_IMAGE_ONLY = "COMBOX_SIG_TYPE_IMAGE_ONLY";
		public const string LABEL_SIG_SIGNER = "LABEL_SIG_SIGNER";
		public const string LABEL_SIG_MAIL = "LABEL_SIG_MAIL";
		public const string LABEL_SIG_SIGNING_TIME = "LABEL_SIG_SIGNING_TIME";
		public const string LABEL_SIG_ORGANIZATION = "LABEL_SIG_ORGANIZATION";
		public const string LABEL_SIG_POSITION = "LABEL_SIG_POSITION";
		public const string LABEL_SIG_IMAGE = "LABEL_SIG_IMAGE";
		public const string CHECKBOX_SIG_TEXT_SIZE = "CHECKBOX_SIG_TEXT_SIZE";
		public const string CHECKBOX_SIG_TEXT_UPPCASE = "CHECKBOX_SIG_TEXT_UPPCASE";
		public const string CHECKBOX_SIG_TEXT_BOLD = "CHECKBOX_SIG_TEXT_BOLD";
		public const string CHECKBOX_SIG_TEXT_LABEL = "CHECKBOX_SIG_TEXT_LABEL";
		public const string CHECKBOX_SIG_VALID_OPTION = "CHECKBOX_SIG_VALID_OPTION";
		public const string GROUP_DOCUMENT_OPTION = "GROUP_DOCUMENT_OPTION";
		public const string COMMBOX_COMMENT_TEXT_SIZE = "COMMBOX_COMMENT_TEXT_SIZE";
		public const string CHECKBOX_DOCUMENT_NUMBER = "CHECKBOX_DOCUMENT_NUMBER";
		public const string CHECKBOX_DOCUMENT_NUMBER_ITALIC = "CHECKBOX_DOCUMENT_NUMBER_ITALIC";
		public const string CHECKBOX_DOCUMENT_SEND_DATE = "CHECKBOX_DOCUMENT_SEND_DATE";
		public const string CHECKBOX_DOCUMENT_SEND_DATE_ITALIC = "CHECKBOX_DOCUMENT_SEND_DATE_ITALIC";
		public const string LABEL_NOTE = "LABEL_NOTE";
		public const string BUTTON_ADD_NEW_NOTE = "BUTTON_ADD_NEW_NOTE";
		public const string PANEL_LIST_NOTE = "PANEL_LIST_NOTE";
		public const string FORM_PDF_ENCRYPT = "FORM_PDF_ENCRYPT";
		public const string FORM_PDF_ENCRYPT_PASSWORD = "FORM_PDF_ENCRYPT_PASSWORD";
		public const string FORM_PDF_ENCRYPT_BTN_APPLY = "FORM_PDF_ENCRYPT_BTN_APPLY";
		public const string FORM_PDF_ENCRYPT_BTN_CANCEL = "FORM_PDF_ENCRYPT_BTN_CANCEL";
		public const string FORM_PDF_ENCRYPT_NOTIFY_CONFIRM = "FORM_PDF_ENCRYPT_NOTIFY_CONFIRM";
		public const string FORM_CHOOSE_CERT_NAME = "FORM_CHOOSE_CERT_NAME";
		public const string FORM_CHOOSE_CERT_ASK_SELECT_CERT = "FORM_CHOOSE_CERT_ASK_SELECT_CERT";
		public const string FORM_INFORM_NAME = "FORM_INFORM_NAME";
		public const string NOTIFY_NOTE_COMFIRM = "NOTIFY_NOTE_COMFIRM";
		public const string NOTIFY_DOC_NUMBER_COMFIRM = "NOTIFY_DOC_NUMBER_COMFIRM";
		public const string NOTIFY_DOC_SENDATE_COMFIRM = "NOTIFY_DOC_SENDATE_COMFIRM";
		public const string NOTIFY_SIG_COMFIRM = "NOTIFY_SIG_COMFIRM";
		public const string FORM_SCAN_NAME = "FORM_SCAN_NAME";
		public const string FORM_SCAN_ADF = "FORM_SCAN_ADF";
		public const string FORM_SCAN_GRAYSCALE = "FORM_SCAN_GRAYSCALE";
		public const string FORM_SCAN_TWO_FACE = "FORM_SCAN_TWO_FACE";
		public const string FORM_SCAN_UI = "FORM_SCAN_UI";
		public const string SCAN_NOTIFY_CONTINUEOUS = "SCAN_NOTIFY_CONTINUEOUS";

		public static string SIG_NOT_FOUND = "SIG_NOT_FOUND";
		public static string SIG_LIST_LABEL = "SIG_LIST_LABEL";
		public static string SIG_STATUS = "SIG_STATUS";
		public static string SIG_INFORM = "SIG_INFORM";
		public static string SIG_VALID = "SIG_VALID";
		public static string SIG_CERT_VALID = "SIG_CERT_VALID";
		public static string SIG_TIMESTAMP_VALID = "SIG_TIMESTAMP_VALID";
		public static string SIG_CERT_INVALID = "SIG_CERT_INVALID";
		public static string SIG_ALERT_CANT_DELETE = "SIG_ALERT_CANT_DELETE";

		public string CURRENT_LANGUAGE = LANGUAGE_DEFAULT;
		public Dictionary<string, string> LANGUAGE_DICT = new Dictionary<string, string>();
		public Dictionary<string, string> LANGUAGE_LIST = new Dictionary<string, string>();

		public LanguageOption()
		{
			GetCurrent();
			GetLanguage();
			GetLanguageDetail(this.CURRENT_LANGUAGE);
		}

		public Dictionary<string, string> GetLanguageOption(string filename)
		{
			var op = new Dictionary<string, string>();
			try
			{
				using var sr = new StreamReader(filename);
				string line;
				while ((line = sr.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.StartsWith("#") || !line.Contains("="))
						continue;
					var l = line.Split('=');
					op[l[0].Trim()] = l[1].Trim();
				}
			}
			catch (Exception e)
			{
			}
			return op;
		}

		public Dictionary<string, string> GetLanguageDetail(string name)
		{
			try
			{
				var filepath = Path.Combine(PATH_LANGUAGE_FOLDER, name + ".txt");
				try
				{
					using var sr = new StreamReader(filepath);
					string line;
					while ((line = sr.ReadLine()) != null)
					{
						line = line.Trim();
						if (line.StartsWith("#") || !line.Contains("="))
							continue;
						var l = line.Split('=');
						LANGUAGE_DICT[l[0].Trim()] = l[1].Trim();
					}
				}
				catch
				{

				}

			}
			catch (Exception e)
			{

			}
			return LANGUAGE_DICT;
		}


		public Dictionary<string, string> GetLanguage()
		{
			try
			{
				var filesList = Directory.GetFiles(PATH_LANGUAGE_FOLDER, "*.txt");
				foreach (var files in filesList)
				{
					try
					{
						using var sr = new StreamReader(files);
						string line;
						while ((line = sr.ReadLine()) != null)
						{
							line = line.Trim();
							if (line.StartsWith("#") || !line.Contains("="))
								continue;
							var l = line.Split('=');
							if (!String.IsNullOrEmpty(l[0].Trim()) && l[0].Trim().ToUpper().EndsWith("NAME") && !String.IsNullOrEmpty(l[1].Trim()))
							{
								LANGUAGE_LIST.Add(l[1].Trim(), Path.GetFileNameWithoutExtension(files));
							}
							break;
						}
					}
					catch
					{
					}
				}
			}
			catch (Exception e)
			{

			}

			return LANGUAGE_LIST;
		}

		public string GetCurrent()
		{
			try
			{
				var path = Path.Combine(PATH_LANGUAGE_FOLDER, LANGUAGE_DEFAULT_FILE);
				var data = FileUtils.ReadFileToString(path);

				if (String.IsNullOrEmpty(data))
					data = LANGUAGE_DEFAULT;

				this.CURRENT_LANGUAGE = data;
				return data;
			}
			catch (Exception e)
			{
#if !DJCKY
				Utils.LOG("GetNewDataPath", e.Message);
#endif
			}
			return this.CURRENT_LANGUAGE;
		}

		public static string GetCurrentLanguageSetting()
		{
			try
			{
				var path = Path.Combine(PATH_LANGUAGE_FOLDER, LANGUAGE_DEFAULT_FILE);
				var data = File.ReadAllText(path);
				if (String.IsNullOrEmpty(data))
					data = LANGUAGE_VI_SHORT_NAME;
				return data.Trim();
			}
			catch (Exception e)
			{
#if !DJCKY
				Utils.LOG("GetNewDataPath", e.Message);
#endif
			}

			return LANGUAGE_VI_SHORT_NAME;
		}

		public static bool SetDefault(string languageDefault)
		{
			switch (languageDefault.ToLower())
			{
				case LANGUAGE_LAO_SHORT_NAME:
				case LANGUAGE_LAO:
					languageDefault = LANGUAGE_LAO_SHORT_NAME;
					break;
				case LANGUAGE_VI_SHORT_NAME:
				case LANGUAGE_VI:
					languageDefault = LANGUAGE_VI_SHORT_NAME;
					break;
				case LANGUAGE_EN_SHORT_NAME:
				case LANGUAGE_EN:
				default:
					languageDefault = LANGUAGE_EN_SHORT_NAME;
					break;
			}

			var path = Path.Combine(PATH_LANGUAGE_FOLDER, LANGUAGE_DEFAULT_FILE);

			return FileUtils.WriteFileFromByte(Encoding.UTF8.GetBytes(languageDefault), path);
		}
	}


	/// <summary>
	/// Label keys of the placement dialog under the names it reads them by; each is the LanguageOption
	/// constant that carries the same text.
	/// </summary>
	public static class LabelKeys
	{
		public const string lbAdvancedCAOption = LanguageOption.FORM_MAIN;
		public const string lbAdvanceSignOption = LanguageOption.GROUP_SIGN_OPTION;
		public const string lbSigVisible = LanguageOption.CHECKBOX_SIG_VISIBLE;
		public const string lbSigEncrypt = LanguageOption.CHECKBOX_FILE_ENCRYPT;
		public const string lbSigner = LanguageOption.CHECKBOX_SIG_SIGNER;
		public const string lbSigTime = LanguageOption.CHECKBOX_SIG_SIGNINGTIME;
		public const string lbSigOrg = LanguageOption.CHECKBOX_SIG_SIGNER_COMPANY;
		public const string lbSigeMail = LanguageOption.CHECKBOX_SIG_MAIL;
		public const string lbSigTextPosition = LanguageOption.CHECKBOX_SIG_SIGNERPOSSITION;
		public const string lbSigTSA = LanguageOption.CHECKBOX_SIG_TIMESTAMP;
		public const string lbSigTSAUrl = LanguageOption.CHECKBOX_SIG_TSA_URL;
		public const string lbSigTSAUsername = LanguageOption.CHECKBOX_SIG_TSA_USERNAME;
		public const string lbSigTSAPassword = LanguageOption.CHECKBOX_SIG_TSA_PASSWORD;
		public const string lbSigCoordinates = LanguageOption.GROUP_SIG_COORDIANTE;
		public const string lbCurrentSigPage = LanguageOption.COMBOX_CURRENT_PAGE;
		public const string lbSigEveryPages = LanguageOption.CHECKBOX_SIG_VISIBLE_ALLPAGE;
		public const string lbSigAddSignature = LanguageOption.BUTTON_ADD_NEW_SIG;
		public const string lbSigName = LanguageOption.TABLE_PANEL_SIG_NAME;
		public const string lbSigImgaeFormat = LanguageOption.GROUP_SIG_FORMAT;
		public const string lbSigFormat = LanguageOption.COMBOX_SIG_TYPE;
		public const string lbValidOnlySig = LanguageOption.COMBOX_SIG_TYPE_DESC_ONLY;
		public const string lbVisibleAboveSig = LanguageOption.COMBOX_SIG_TYPE_IMAGE_DESC;
		public const string lbSingDataOnly = LanguageOption.COMBOX_SIG_TYPE_IMAGE_ONLY;
		public const string lbSigDataAndGraphic = LanguageOption.COMBOX_SIG_TYPE_IMAGE_DESC_BOTOM;
		public const string lbSigImage = LanguageOption.LABEL_SIG_IMAGE;
		public const string lbSigTextSize = LanguageOption.CHECKBOX_SIG_TEXT_SIZE;
		public const string lbSigUpperCaseName = LanguageOption.CHECKBOX_SIG_TEXT_UPPCASE;
		public const string lbSigTextBold = LanguageOption.CHECKBOX_SIG_TEXT_BOLD;
		public const string lbDisplayLabelSig = LanguageOption.CHECKBOX_SIG_TEXT_LABEL;
		public const string lbValidSigConfig = LanguageOption.CHECKBOX_SIG_VALID_OPTION;
		public const string lbDocumentEdit = LanguageOption.GROUP_DOCUMENT_OPTION;
		public const string lbTextSize = LanguageOption.COMMBOX_COMMENT_TEXT_SIZE;
		public const string lbDocNum = LanguageOption.CHECKBOX_DOCUMENT_NUMBER;
		public const string lbItalic = LanguageOption.CHECKBOX_DOCUMENT_NUMBER_ITALIC;
		public const string lbDocSendDate = LanguageOption.CHECKBOX_DOCUMENT_SEND_DATE;
		public const string lbSigItalic = LanguageOption.CHECKBOX_DOCUMENT_SEND_DATE_ITALIC;
		public const string lbDocNote = LanguageOption.LABEL_NOTE;
		public const string lbAddDocNote = LanguageOption.BUTTON_ADD_NEW_NOTE;
		public const string lbNoteList = LanguageOption.PANEL_LIST_NOTE;
		public const string lbApply = LanguageOption.FORM_PDF_ENCRYPT_BTN_APPLY;
		public const string lbCancel = LanguageOption.FORM_PDF_ENCRYPT_BTN_CANCEL;
		public const string lbLanguage = LanguageOption.LANGUAGE;
		public const string lbAlertForm = LanguageOption.FORM_INFORM_NAME;
		public const string lbAlertSigConfirm = LanguageOption.NOTIFY_SIG_COMFIRM;
		public const string lbAlertNoteConfirm = LanguageOption.NOTIFY_NOTE_COMFIRM;
		public const string lbAlertDocSendDateConfirm = LanguageOption.NOTIFY_DOC_SENDATE_COMFIRM;
		public const string lbAlertDocNumberConfim = LanguageOption.NOTIFY_DOC_NUMBER_COMFIRM;
		public static string BackgroundImage => PrivoRio.Properties.Resources.logo_cks;
	}

	public class PdfCommon
	{

		public static PdfSigner BuildPdfSigOption(PdfSigJSOption pdfSigJsOption, bool advanced)
		{
			var pdfSigner = new PdfSigner();
			PdfSigner savedConfig = null;

			if (advanced)
				savedConfig = GetConfigFromFile(null);

			try
			{
				var props = pdfSigJsOption.GetType().GetProperties();
				foreach (var prop in props)
				{
					var propName = prop.Name; //lấy ro tên trường name

					var target = pdfSigner.GetType().GetProperty(propName);
					if (target != null)
					{
						if (propName == "SigVisible" ||
							 propName == "SigSignerVisible" ||
							 propName == "SigCompanyVisible" ||
							 propName == "SigSigningTimeVisible" ||
							 propName == "SigPositionVisible"
						)
						{
							try
							{
								target.SetValue(pdfSigner, Convert.ToBoolean(prop.GetValue(pdfSigJsOption, null)), null);
							}
							catch
							{ }
						}
						else if (prop.PropertyType != typeof(string))
						{
							if (prop.GetValue(pdfSigJsOption, null) != null)
							{
								target.SetValue(pdfSigner, prop.GetValue(pdfSigJsOption, null), null);
							}
							else
							{
								if (savedConfig != null)
									target.SetValue(pdfSigner, GetPropValue(savedConfig, propName), null);
							}
						}
						else
						{
							var value = (string)prop.GetValue(pdfSigJsOption, null);
							if (value != null)
							{
								if (target.PropertyType == typeof(string))
								{
									target.SetValue(pdfSigner, value, null);
								}
								else if (target.PropertyType == typeof(int))
								{
									var valueInt = 0;
									try
									{
										valueInt = Convert.ToInt32(value);
									}
									catch
									{ }
									target.SetValue(pdfSigner, valueInt, null);
								}
								else if (target.PropertyType == typeof(float))
								{
									float valueFloat = 0;
									try
									{
										valueFloat = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
									}
									catch
									{ }
									target.SetValue(pdfSigner, valueFloat, null);
								}
								else if (target.PropertyType == typeof(PDF_SIG_TYPE))
								{
									var valueInt = 0;
									try
									{
										valueInt = Convert.ToInt32(value);
									}
									catch
									{ }
									target.SetValue(pdfSigner, (PDF_SIG_TYPE)valueInt, null);
								}
								else if (target.PropertyType == typeof(bool))
								{
									try
									{
										var valueBool = Convert.ToBoolean(value);
										target.SetValue(pdfSigner, valueBool, null);
									}
									catch
									{ }
								}
							}
							else
							{
								if (savedConfig != null)
								{
									int llx = 10;
									int lly = 10;
									if (propName.Equals("llx"))
									{
										llx = (int)GetPropValue(savedConfig, propName);
										if (llx < 0)
											llx = 10;
										target.SetValue(pdfSigner, llx, null);
									}
									else if (propName.Equals("lly"))
									{
										lly = (int)GetPropValue(savedConfig, propName);
										if (lly < 0)
											lly = 10;
										target.SetValue(pdfSigner, lly, null);
									}
									else if (propName.Equals("urx"))
									{
										var valueInt = (int)GetPropValue(savedConfig, propName);
										if (valueInt < 0)
										{
											try
											{
												llx = (int)GetPropValue(pdfSigner, "llx");
												llx = llx < 0 ? 10 : llx;
											}
											catch { }

											valueInt = llx + 150;
										}

										target.SetValue(pdfSigner, valueInt, null);
									}
									else if (propName.Equals("ury"))
									{
										var valueInt = (int)GetPropValue(savedConfig, propName);
										if (valueInt < 0)
										{
											try
											{
												lly = (int)GetPropValue(pdfSigner, "lly");
												lly = lly < 0 ? 10 : lly;
											}
											catch { }

											valueInt = lly + 75;
										}

										target.SetValue(pdfSigner, valueInt, null);
									}
									else
									{
										target.SetValue(pdfSigner, GetPropValue(savedConfig, propName), null);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
#if !DJCKY
				Utils.LOG("PDFSigJsClient:", e.Message);
#endif
			}

			return pdfSigner;
		}

		public static PdfSigner BuildPdfSigOptionOld(PdfSigner pdfSigJs, string serial = null)
		{
			var newPdfSigner = pdfSigJs.Clone();

			var pdfSigner = GetConfigFromFile(serial);

			if (pdfSigner != null)
			{
				try
				{
					var props = pdfSigner.GetType().GetProperties();
					foreach (var prop in props)
					{
						var propName = prop.Name; //lấy ro tên trường name
						var value = prop.GetValue(pdfSigner, null);


						if (value != null)
						{
							var target = newPdfSigner.GetType().GetProperty(propName);
							if (target != null)
							{
								if (prop.PropertyType == typeof(int))
								{
									if ((int)value < 1)
										continue;
								}

								target.SetValue(newPdfSigner, value, null);
#if !DJCKY
								Utils.LOG("PDFSigJsClient: buildPDFSigner: " + propName, propName == "TsaPassword" ? "***" : value.ToString());
#endif
							}
						}

					}

					// nếu cấu hình chung thì lấy cấu hình chung,
					//nếu custom hiển thị chữ ký trên jconsistent thì chạy đoạn mã này
					newPdfSigner.SigVisible = pdfSigJs.overideSigInfo
						 ? pdfSigJs.SigVisible
						 : pdfSigner.SigVisible;
					newPdfSigner.SigSignerVisible = pdfSigJs.overideSigInfo
						 ? pdfSigJs.SigSignerVisible
						 : pdfSigner.SigSignerVisible;
					newPdfSigner.SigCompanyVisible = pdfSigJs.overideSigInfo
						 ? pdfSigJs.SigCompanyVisible
						 : pdfSigner.SigCompanyVisible;
					newPdfSigner.SigSigningTimeVisible = pdfSigJs.overideSigInfo
						 ? pdfSigJs.SigSigningTimeVisible
						 : pdfSigner.SigSigningTimeVisible;
					newPdfSigner.SigPositionVisible = pdfSigJs.overideSigInfo
						 ? pdfSigJs.SigPositionVisible
						 : pdfSigner.SigPositionVisible;
					newPdfSigner.SignerPosition = pdfSigJs.overideSigInfo
						 ? pdfSigJs.SignerPosition
						 : pdfSigner.SignerPosition;
					newPdfSigner.ChucVu = newPdfSigner.SignerPosition;
					newPdfSigner.TsaUrl = pdfSigJs.overideSigInfo ? pdfSigJs.TsaUrl : pdfSigner.TsaUrl;
					newPdfSigner.TsaUsername = pdfSigJs.overideSigInfo
						 ? pdfSigJs.TsaUsername
						 : pdfSigner.TsaUsername;
					newPdfSigner.TsaPassword = pdfSigJs.overideSigInfo
						 ? pdfSigJs.TsaPassword
						 : pdfSigner.TsaPassword;

					//nếu cấu hình chung thì lấy cấu hình chung,
					//nếu custom toạ độ ký thì chạy đoạn mã này
					newPdfSigner.page = pdfSigJs.overideSigCoordinate ? pdfSigJs.page : pdfSigner.page;
					newPdfSigner.PagesArray = pdfSigJs.overideSigCoordinate
						 ? pdfSigJs.PagesArray
						 : pdfSigner.PagesArray;
					newPdfSigner.llx = pdfSigJs.overideSigCoordinate ? pdfSigJs.llx : pdfSigner.llx;
					newPdfSigner.lly = pdfSigJs.overideSigCoordinate ? pdfSigJs.lly : pdfSigner.lly;
					newPdfSigner.urx = pdfSigJs.overideSigCoordinate ? pdfSigJs.urx : pdfSigner.urx;
					newPdfSigner.ury = pdfSigJs.overideSigCoordinate ? pdfSigJs.ury : pdfSigner.ury;

					//nếu cấu hình chung thì lấy cấu hình chung,
					//nếu custom định dạng chữ ký thì chạy đoạn mã này
					newPdfSigner.SigType = pdfSigJs.overideSigFormat ? pdfSigJs.SigType : pdfSigner.SigType;
					newPdfSigner.ImageBase64 = pdfSigJs.overideSigFormat
						 ? pdfSigJs.ImageBase64
						 : pdfSigner.ImageBase64;
					newPdfSigner.SigTextSize = pdfSigJs.overideSigFormat
						 ? pdfSigJs.SigTextSize
						 : pdfSigner.SigTextSize;
					newPdfSigner.sigBold = pdfSigJs.overideSigFormat ? pdfSigJs.sigBold : pdfSigner.sigBold;
					newPdfSigner.sigUpperCase = pdfSigJs.overideSigFormat
						 ? pdfSigJs.sigUpperCase
						 : pdfSigner.sigUpperCase;
					newPdfSigner.labelDescription = pdfSigJs.overideSigFormat
						 ? pdfSigJs.labelDescription
						 : pdfSigner.labelDescription;
					newPdfSigner.ValidationOption = pdfSigJs.overideSigFormat
						 ? pdfSigJs.ValidationOption
						 : pdfSigner.ValidationOption;
				}
				catch (Exception e)
				{
#if !DJCKY
					Utils.LOG("PDFSigJsClient:", e.Message);
#endif
				}
			}

			return newPdfSigner;
		}

		public static PdfSigner GetConfigFromFile(string serial)
		{
			PdfSigner pdfSigner = null;
			// đọc file file_config.txt trước
			var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			var pathFile = "\\DJ\\CKY\\";
			var data = serial != null
				 ? FileUtils.ReadFileToByte(path + pathFile + "pdf-sig-param-" + serial + ".config")
				 : FileUtils.ReadFileToByte(path + pathFile + "file_config.txt");
			if (data != null)
			{
				var sData = Encoding.UTF8.GetString(data);
				try
				{
					if (!string.IsNullOrEmpty(sData))
					{
						// đây là đối tượng PdfSigner lưu khi cấu hình phần mềm
						pdfSigner = Newtonsoft.Json.JsonConvert.DeserializeObject<PdfSigner>(sData);
					}
				}
				catch (Exception e)
				{
					Utils.LOG("PDFSigJsClient: ReadConfigFromFile", e.Message);
				}
			}

			return pdfSigner;
		}



		private static object GetPropValue(object src, string propName)
		{
			try
			{
				return src.GetType().GetProperty(propName).GetValue(src, null);
			}
			catch (Exception e)
			{
#if !DJCKY
				Utils.LOG("NotifyConfigOption error: GetPropValue", e.Message);
#endif
			}

			return null;
		}

		private static PdfSigner ConvertPdfJSOptionToPdfSigner(PdfSigJSOption pdfSigJsOption)
		{
			//Chuyển từ dj_cky.option sang dj_pdf.signer
			var pdfSigner = new PdfSigner();
			try
			{
				var prop = pdfSigJsOption.GetType().GetProperties();
				foreach (var p in prop)
				{
					var propName = p.Name; //lấy ro tên trường name

					var target = pdfSigner.GetType().GetProperty(propName);
					if (p.PropertyType != typeof(string) && p.GetValue(pdfSigJsOption, null) != null)
					{
						target.SetValue(pdfSigner, p.GetValue(pdfSigJsOption, null), null);
					}
					else
					{
						//string : chuyển về dạng số
						var value = (string)p.GetValue(pdfSigJsOption, null);
						Console.WriteLine("PdfCommon.cs: ", propName, value);
						if (value != null)
						{
							if (target.PropertyType == typeof(string))
							{
								target.SetValue(pdfSigner, value, null);
							}
							else if (target.PropertyType == typeof(int))
							{
								var valueInt = 0;
								try
								{
									valueInt = Convert.ToInt32(value);
								}
								catch
								{
								}

								if (valueInt > 0)
									target.SetValue(pdfSigner, valueInt, null);
							}
							else if (target.PropertyType == typeof(float))
							{
								float valueFloat = 0;
								try
								{
									valueFloat = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
								}
								catch
								{ }
								if (valueFloat > 0)
									target.SetValue(pdfSigner, valueFloat, null);
							}
							else if (target.PropertyType == typeof(bool))
							{
								try
								{
									var valueBool = Convert.ToBoolean(value);
									target.SetValue(pdfSigner, valueBool, null);
								}
								catch
								{ }
							}
						}
					}
				}
			}
			catch (Exception e)
			{
			}

			return pdfSigner;
		}
	}
}
