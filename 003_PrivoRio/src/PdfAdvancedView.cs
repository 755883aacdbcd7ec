/*
 * Shows a PDF, passed in as a base64 string, in a maximised window, with its digital signatures
 * listed in a tree on the left and a rendered page on the right. The constructor reads localised
 * labels and opens the bytes with iTextSharp. It verifies each signature field, checks the
 * signer's certificate chain and timestamp, and fills the tree. It then calls PreviewPage, which
 * places the picture box and hands off to ShowPage. ShowPage creates a PDFLibNet wrapper on first
 * use and draws the chosen page into a bitmap. The Next and Previous buttons reuse that wrapper
 * and the shared _currentPage to step one page at a time.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using PDFLibNet;
using PrivoRio.Common;
using PrivoRio.Properties;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;

namespace PrivoRio;

public class PdfAdvancedView : Form
{
	private PDFWrapper _pdfWrapper;

	/// <summary>
	/// One-based page number, kept equal to the wrapper's CurrentPage after every page change.
	/// </summary>
	private int _currentPage = 1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string password;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isApplyConfig;

	/// <summary>
	/// The label fields are static, so they are shared by every instance of the form and
	/// overwritten each time one is constructed.
	/// </summary>
	private static string SIG_NOT_FOUND;

	private static string SIG_LIST_LABEL;

	private static string SIG_STATUS;

	private static string SIG_INFORM;

	private static string SIG_VALID;

	private static string SIG_CERT_VALID;

	private static string SIG_TIMESTAMP_VALID;

	private static string SIG_CERT_INVALID;

	private static string SIG_TIME;

	private static string SIG_SIGNER;

	public string _password
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return password;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			password = value;
		}
	}

	public LanguageOption _languageOption;

	private IContainer components;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;

	private System.Windows.Forms.GroupBox groupBox2;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanel8;

	private System.Windows.Forms.Panel previewPanel;

	private MyCustomPictureBox pdfPictureReview;

	private System.Windows.Forms.Panel panel1;

	private System.Windows.Forms.TreeView treeViewValid;

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanel13;

	private System.Windows.Forms.Button btPrev;

	private System.Windows.Forms.Button btNext;

	public bool IsApplyConfig
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return isApplyConfig;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			isApplyConfig = value;
		}
	}

	/// <summary>
	/// data is the whole PDF in base64; a malformed string makes Convert.FromBase64String throw out
	/// of the constructor.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public PdfAdvancedView(string data)
	{
		InitializeComponent();
		_languageOption = new LanguageOption();
		// If a key is missing, the lookup throws and the remaining labels are skipped, keeping
		// whatever value they held before (possibly from an earlier form, or null).
		try
		{
			SIG_NOT_FOUND = _languageOption.LANGUAGE_DICT[LanguageOption.SIG_NOT_FOUND];
			SIG_LIST_LABEL = _languageOption.LANGUAGE_DICT[LanguageOption.SIG_LIST_LABEL];
			SIG_STATUS = _languageOption.LANGUAGE_DICT[LanguageOption.SIG_STATUS];
			SIG_INFORM = _languageOption.LANGUAGE_DICT[LanguageOption.SIG_INFORM];
			SIG_VALID = _languageOption.LANGUAGE_DICT[LanguageOption.SIG_VALID];
			SIG_CERT_VALID = _languageOption.LANGUAGE_DICT[LanguageOption.SIG_CERT_VALID];
			SIG_TIMESTAMP_VALID = _languageOption.LANGUAGE_DICT[LanguageOption.SIG_TIMESTAMP_VALID];
			SIG_CERT_INVALID = _languageOption.LANGUAGE_DICT[LanguageOption.SIG_CERT_INVALID];
			SIG_TIME = _languageOption.LANGUAGE_DICT["sig_time"];
			SIG_SIGNER = _languageOption.LANGUAGE_DICT["sig_signer"];
		}
		catch
		{
		}
		base.WindowState = FormWindowState.Maximized;
		previewPanel.AutoScroll = true;
		IsApplyConfig = false;
		iTextSharp.text.pdf.PdfReader pdfReader = null;
		pdfReader = new iTextSharp.text.pdf.PdfReader(Convert.FromBase64String(data));
		iTextSharp.text.pdf.AcroFields acroFields = pdfReader.AcroFields;
		System.Collections.Generic.IList<string> signatureNames = acroFields.GetSignatureNames();
		System.Windows.Forms.TreeNode treeNode;
		// The tree is empty here, so the single root added next is always Nodes[0], which the loop
		// below indexes directly.
		if (signatureNames.Count == 0)
		{
			treeNode = treeViewValid.Nodes.Add(SIG_NOT_FOUND);
		}
		else
		{
			treeNode = treeViewValid.Nodes.Add(SIG_LIST_LABEL);
			for (int i = 0; i < signatureNames.Count; i++)
			{
				// Each signature node gets exactly two children: Nodes[0] collects status lines
				// and Nodes[1] collects the signing time and signer.
				treeViewValid.Nodes[0].Nodes.Add(signatureNames[i]);
				treeViewValid.Nodes[0].Nodes[i].Nodes.Add(SIG_STATUS);
				treeViewValid.Nodes[0].Nodes[i].Nodes.Add(SIG_INFORM);
				// VerifySignature builds the PKCS#7 object for the named field; Verify() then
				// checks the signature over the signed byte ranges, and the signer name is the CN
				// of the signing certificate's subject.
				iTextSharp.text.pdf.PdfPkcs7 pdfPKCS = acroFields.VerifySignature(signatureNames[i]);
				string text = PdfPkcs7.GetSubjectFields(pdfPKCS.SigningCertificate).GetField("CN");
				if (pdfPKCS.Verify())
				{
					treeViewValid.Nodes[0].Nodes[i].Nodes[0].Nodes.Add(SIG_VALID);
					if (IsCertificateChainValid(pdfPKCS))
					{
						treeViewValid.Nodes[0].Nodes[i].Nodes[0].Nodes.Add(SIG_CERT_VALID);
					}
					else
					{
						treeViewValid.Nodes[0].Nodes[i].Nodes[0].Nodes.Add(SIG_CERT_INVALID);
					}
					// A timestamp line is added only when the check passes; there is no matching
					// negative entry.
					if (IsTimestampValid(pdfPKCS))
					{
						treeViewValid.Nodes[0].Nodes[i].Nodes[0].Nodes.Add(SIG_TIMESTAMP_VALID);
					}
				}
				else
				{
					// A failed signature check is shown with the certificate-invalid label, and
					// the chain and timestamp checks are skipped.
					treeViewValid.Nodes[0].Nodes[i].Nodes[0].Nodes.Add(SIG_CERT_INVALID);
				}
				// The time uses a fixed day/month/year 24-hour format, regardless of the UI
				// language.
				treeViewValid.Nodes[0].Nodes[i].Nodes[1].Nodes.Add(SIG_TIME + ": " + pdfPKCS.SignDate.ToString("dd/MM/yyyy HH:mm:ss"));
				treeViewValid.Nodes[0].Nodes[i].Nodes[1].Nodes.Add(SIG_SIGNER + ": " + text);
			}
		}
		PreviewPage(data, _currentPage);
	}

	/// <summary>
	/// Returns true only if Windows can build a chain for the signing certificate; any exception,
	/// such as an unreachable revocation server, counts as invalid.
	/// </summary>
	private static bool IsCertificateChainValid(iTextSharp.text.pdf.PdfPkcs7 pkcs7)
	{
		try
		{
			using (X509Chain chain = new X509Chain())
			{
				// Revocation is checked online and the chain is judged as of the claimed signing
				// date, so a certificate that expired after signing can still pass.
				chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
				chain.ChainPolicy.VerificationTime = pkcs7.SignDate;
				// Certificates embedded in the signature are added as extra intermediates, so the
				// chain can be built without their being installed locally.
				if (pkcs7.Certificates != null)
				{
					foreach (var cert in pkcs7.Certificates)
					{
						chain.ChainPolicy.ExtraStore.Add(new X509Certificate2(cert.GetEncoded()));
					}
				}
				return chain.Build(new X509Certificate2(pkcs7.SigningCertificate.GetEncoded()));
			}
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// A signature with no timestamp token returns false; otherwise the token's message imprint
	/// must match the signature, and any exception also gives false.
	/// </summary>
	private static bool IsTimestampValid(iTextSharp.text.pdf.PdfPkcs7 pkcs7)
	{
		try
		{
			return pkcs7.TimeStampToken != null && pkcs7.VerifyTimestampImprint();
		}
		catch
		{
			return false;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public Rectangle GetCurrentRectangle()
	{
		// Delegates to the picture box; the rectangle is in that control's coordinates.
		return pdfPictureReview.GetCurrentRec();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void PreviewPage(string data, int currentPage)
	{
		_currentPage = currentPage;
		// This iTextSharp rectangle has lower-left and upper-right both at (100,100), so its Width
		// is 100 − 100 = 0.
		iTextSharp.text.Rectangle rectangle = new iTextSharp.text.Rectangle(100f, 100f, 100f, 100f);
		try
		{
		}
		catch (Exception ex)
		{
			Utils.LOG("Lỗi hiển thị chữ ký", ex.Message);
			return;
		}
		// The box starts 0 wide, so Left becomes half the parent width (a 715-pixel panel gives
		// 357). With SizeMode AutoSize, the box then takes the bitmap's size once ShowPage assigns
		// the image.
		pdfPictureReview.Width = Convert.ToInt32(rectangle.Width);
		pdfPictureReview.Left = (pdfPictureReview.Parent.Width - pdfPictureReview.Width) / 2;
		pdfPictureReview.Top = 20;
		pdfPictureReview.Anchor = AnchorStyles.None;
		ShowPage(data, currentPage);
	}

	/// <summary>
	/// Wired to the form's Resize event; it re-centres the picture box horizontally, but not while
	/// minimised.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void previewPanel_AutoSizeChanged(object sender, EventArgs e)
	{
		if (base.WindowState != FormWindowState.Minimized)
		{
			pdfPictureReview.Left = (pdfPictureReview.Parent.Width - pdfPictureReview.Width) / 2;
		}
	}

	/// <summary>
	/// The data argument is read only on the first call, when the wrapper is created; later calls
	/// render from the already loaded document.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ShowPage(string data, int currentPage)
	{
		Bitmap bitmap;
		if (_pdfWrapper == null)
		{
			_pdfWrapper = new PDFWrapper();
			MemoryStream stream = new MemoryStream(Convert.FromBase64String(data));
			_pdfWrapper.LoadPDF(stream);
		}
		_pdfWrapper.CurrentPage = currentPage;
		_currentPage = currentPage;
		// Rendering to the control handle and then to IntPtr.Zero happens before PageWidth and
		// PageHeight are read to size the bitmap.
		_pdfWrapper.RenderPage(pdfPictureReview.Handle);
		_pdfWrapper.RenderPage(IntPtr.Zero);
		bitmap = new Bitmap(_pdfWrapper.PageWidth, _pdfWrapper.PageHeight);
		_pdfWrapper.ClientBounds = new Rectangle(0, 0, _pdfWrapper.PageWidth, _pdfWrapper.PageHeight);
		_pdfWrapper.Zoom = 100.0;
		using (Graphics graphics = Graphics.FromImage(bitmap))
		{
			// GetHdc locks the Graphics object, so ReleaseHdc must run in finally before the using
			// block disposes it.
			IntPtr hdc = graphics.GetHdc();
			try
			{
				_pdfWrapper.DrawPageHDC(hdc);
			}
			finally
			{
				graphics.ReleaseHdc();
			}
		}
		pdfPictureReview.ShowRecSignature(show: false);
		pdfPictureReview.Image = bitmap;
		// The fixed rectangle is reset to the full image bounds, with its origin at (0,0).
		pdfPictureReview._fixedRectange = new Rectangle(0, 0, pdfPictureReview.Image.Width, pdfPictureReview.Image.Height);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void PdfAdvancedView_FormClosing(object sender, FormClosingEventArgs e)
	{
		IsApplyConfig = false;
		Invalidate(true);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void previewPanel_MouseHover(object sender, EventArgs e)
	{
		previewPanel.Focus();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void pdfPictureReview_MouseHover(object sender, EventArgs e)
	{
		previewPanel.Focus();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void btNext_Click(object sender, EventArgs e)
	{
		// _pdfWrapper is created by the constructor's ShowPage call before any click can arrive.
		// With PageCount 3 and page 3 showing, nothing happens.
		if (_currentPage < _pdfWrapper.PageCount)
		{
			_pdfWrapper.CurrentPage = _currentPage + 1;
			_currentPage = _pdfWrapper.CurrentPage;
			_pdfWrapper.RenderPage(pdfPictureReview.Handle);
			_pdfWrapper.RenderPage(IntPtr.Zero);
			Bitmap image = new Bitmap(_pdfWrapper.PageWidth, _pdfWrapper.PageHeight);
			_pdfWrapper.ClientBounds = new Rectangle(0, 0, _pdfWrapper.PageWidth, _pdfWrapper.PageHeight);
			_pdfWrapper.Zoom = 100.0;
			using (Graphics graphics = Graphics.FromImage(image))
			{
				IntPtr hdc = graphics.GetHdc();
				try
				{
					_pdfWrapper.DrawPageHDC(hdc);
				}
				finally
				{
					graphics.ReleaseHdc();
				}
			}
			pdfPictureReview.ShowRecSignature(show: false);
			// The old image is disposed only after the new one is assigned, so the picture box
			// never holds a disposed bitmap.
			Image oldImage = pdfPictureReview.Image;
			pdfPictureReview.Image = image;
			oldImage?.Dispose();
			pdfPictureReview._fixedRectange = new Rectangle(0, 0, pdfPictureReview.Image.Width, pdfPictureReview.Image.Height);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void btPrev_Click(object sender, EventArgs e)
	{
		// Page numbers start at 1, so on page 1 the click does nothing.
		if (_currentPage > 1)
		{
			_pdfWrapper.CurrentPage = _currentPage - 1;
			_currentPage = _pdfWrapper.CurrentPage;
			_pdfWrapper.RenderPage(pdfPictureReview.Handle);
			_pdfWrapper.RenderPage(IntPtr.Zero);
			Bitmap image = new Bitmap(_pdfWrapper.PageWidth, _pdfWrapper.PageHeight);
			_pdfWrapper.ClientBounds = new Rectangle(0, 0, _pdfWrapper.PageWidth, _pdfWrapper.PageHeight);
			_pdfWrapper.Zoom = 100.0;
			using (Graphics graphics = Graphics.FromImage(image))
			{
				IntPtr hdc = graphics.GetHdc();
				try
				{
					_pdfWrapper.DrawPageHDC(hdc);
				}
				finally
				{
					graphics.ReleaseHdc();
				}
			}
			pdfPictureReview.ShowRecSignature(show: false);
			Image oldImage = pdfPictureReview.Image;
			pdfPictureReview.Image = image;
			oldImage?.Dispose();
			pdfPictureReview._fixedRectange = new Rectangle(0, 0, pdfPictureReview.Image.Width, pdfPictureReview.Image.Height);
		}
	}

	/// <summary>
	/// Besides the designer components, this releases the PDF wrapper and its loaded document.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		if (disposing && _pdfWrapper != null)
		{
			_pdfWrapper.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Lays out a 300-pixel signature tree beside a scrolling preview panel, with the page buttons
	/// in a row below it. It also makes the form TopMost and wires Resize to the re-centring
	/// handler.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PdfAdvancedView));
		this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
		this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
		this.groupBox2 = new System.Windows.Forms.GroupBox();
		this.tableLayoutPanel8 = new System.Windows.Forms.TableLayoutPanel();
		this.previewPanel = new System.Windows.Forms.Panel();
		this.pdfPictureReview = new MyCustomPictureBox();
		this.tableLayoutPanel13 = new System.Windows.Forms.TableLayoutPanel();
		this.btPrev = new System.Windows.Forms.Button();
		this.btNext = new System.Windows.Forms.Button();
		this.panel1 = new System.Windows.Forms.Panel();
		this.treeViewValid = new System.Windows.Forms.TreeView();
		this.tableLayoutPanel1.SuspendLayout();
		this.tableLayoutPanel2.SuspendLayout();
		this.groupBox2.SuspendLayout();
		this.tableLayoutPanel8.SuspendLayout();
		this.previewPanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.pdfPictureReview)).BeginInit();
		this.tableLayoutPanel13.SuspendLayout();
		this.panel1.SuspendLayout();
		base.SuspendLayout();
		this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
		this.tableLayoutPanel1.ColumnCount = 1;
		this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
		this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
		this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
		this.tableLayoutPanel1.Name = "tableLayoutPanel1";
		this.tableLayoutPanel1.RowCount = 3;
		this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5f));
		this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
		this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40f));
		this.tableLayoutPanel1.Size = new System.Drawing.Size(1039, 749);
		this.tableLayoutPanel1.TabIndex = 55;
		this.tableLayoutPanel2.ColumnCount = 2;
		this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 300f));
		this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
		this.tableLayoutPanel2.Controls.Add(this.groupBox2, 1, 0);
		this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 0);
		this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 8);
		this.tableLayoutPanel2.Name = "tableLayoutPanel2";
		this.tableLayoutPanel2.RowCount = 1;
		this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
		this.tableLayoutPanel2.Size = new System.Drawing.Size(1033, 698);
		this.tableLayoutPanel2.TabIndex = 0;
		this.groupBox2.Controls.Add(this.tableLayoutPanel8);
		this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
		this.groupBox2.Location = new System.Drawing.Point(303, 3);
		this.groupBox2.Name = "groupBox2";
		this.groupBox2.Size = new System.Drawing.Size(727, 692);
		this.groupBox2.TabIndex = 1;
		this.groupBox2.TabStop = false;
		this.tableLayoutPanel8.ColumnCount = 1;
		this.tableLayoutPanel8.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
		this.tableLayoutPanel8.Controls.Add(this.previewPanel, 0, 0);
		this.tableLayoutPanel8.Controls.Add(this.tableLayoutPanel13, 0, 2);
		this.tableLayoutPanel8.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tableLayoutPanel8.Location = new System.Drawing.Point(3, 16);
		this.tableLayoutPanel8.Name = "tableLayoutPanel8";
		this.tableLayoutPanel8.RowCount = 3;
		this.tableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 95f));
		this.tableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5f));
		this.tableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 39f));
		this.tableLayoutPanel8.Size = new System.Drawing.Size(721, 673);
		this.tableLayoutPanel8.TabIndex = 49;
		this.previewPanel.AutoScroll = true;
		this.previewPanel.AutoScrollMinSize = new System.Drawing.Size(1000, 1000);
		this.previewPanel.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
		this.previewPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.previewPanel.Controls.Add(this.pdfPictureReview);
		this.previewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		this.previewPanel.Location = new System.Drawing.Point(3, 3);
		this.previewPanel.Name = "previewPanel";
		this.previewPanel.Size = new System.Drawing.Size(715, 596);
		this.previewPanel.TabIndex = 48;
		this.previewPanel.Text = "Preview";
		this.previewPanel.MouseHover += new System.EventHandler(previewPanel_MouseHover);
		this.pdfPictureReview._allSignatureConfirm = false;
		this.pdfPictureReview._backUpRectange = new System.Drawing.Rectangle(220, 140, 100, 100);
		this.pdfPictureReview._docNumberSizeF = new System.Drawing.SizeF(0f, 0f);
		this.pdfPictureReview._docSendDate_DateWidth = 0f;
		this.pdfPictureReview._docSendDateSizeF = new System.Drawing.SizeF(0f, 0f);
		this.pdfPictureReview._fixedRectange = new System.Drawing.Rectangle(0, 0, 0, 0);
		this.pdfPictureReview._showRecCmtBox = false;
		this.pdfPictureReview._showRecDocNumber = false;
		this.pdfPictureReview._showRecDocSendDate = false;
		this.pdfPictureReview._showRecSignature = true;
		this.pdfPictureReview._showRecSignatureBox = false;
		this.pdfPictureReview.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		this.pdfPictureReview.commentItalic = false;
		this.pdfPictureReview.commentBold = false;
		this.pdfPictureReview.CurrentPage = 1;
		this.pdfPictureReview.docDateItalic = false;
		this.pdfPictureReview.DocNumber = "";
		this.pdfPictureReview.docNumberItalic = false;
		this.pdfPictureReview.DocNumberPage = -1;
		this.pdfPictureReview.DocNumTextSize = 14;
		this.pdfPictureReview.DocSendDate = "";
		this.pdfPictureReview.DocSendDatePage = -1;
		this.pdfPictureReview.Location = new System.Drawing.Point(117, 42);
		this.pdfPictureReview.Name = "pdfDocumentPictureBox";
		this.pdfPictureReview.SigPage = 1;
		this.pdfPictureReview.Size = new System.Drawing.Size(500, 500);
		this.pdfPictureReview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
		this.pdfPictureReview.TabIndex = 0;
		this.pdfPictureReview.TabStop = false;
		this.pdfPictureReview.MouseHover += new System.EventHandler(pdfPictureReview_MouseHover);
		this.tableLayoutPanel13.ColumnCount = 3;
		this.tableLayoutPanel13.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 47.35062f));
		this.tableLayoutPanel13.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 5.29876f));
		this.tableLayoutPanel13.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 47.35062f));
		this.tableLayoutPanel13.Controls.Add(this.btPrev, 0, 0);
		this.tableLayoutPanel13.Controls.Add(this.btNext, 2, 0);
		this.tableLayoutPanel13.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tableLayoutPanel13.Location = new System.Drawing.Point(3, 636);
		this.tableLayoutPanel13.Name = "tableLayoutPanel13";
		this.tableLayoutPanel13.RowCount = 1;
		this.tableLayoutPanel13.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
		this.tableLayoutPanel13.Size = new System.Drawing.Size(715, 34);
		this.tableLayoutPanel13.TabIndex = 50;
		this.btPrev.Dock = System.Windows.Forms.DockStyle.Right;
		this.btPrev.Image = Resources.left_arrow_key;
		this.btPrev.Location = new System.Drawing.Point(289, 3);
		this.btPrev.Name = "btPrevious";
		this.btPrev.Size = new System.Drawing.Size(46, 28);
		this.btPrev.TabIndex = 0;
		this.btPrev.UseVisualStyleBackColor = true;
		this.btPrev.Click += new System.EventHandler(btPrev_Click);
		this.btNext.Dock = System.Windows.Forms.DockStyle.Left;
		this.btNext.Image = Resources.play_symbol;
		this.btNext.Location = new System.Drawing.Point(378, 3);
		this.btNext.Name = "btNext";
		this.btNext.Size = new System.Drawing.Size(46, 28);
		this.btNext.TabIndex = 1;
		this.btNext.UseVisualStyleBackColor = true;
		this.btNext.Click += new System.EventHandler(btNext_Click);
		this.panel1.Controls.Add(this.treeViewValid);
		this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.panel1.Location = new System.Drawing.Point(3, 3);
		this.panel1.Name = "panel1";
		this.panel1.Size = new System.Drawing.Size(294, 692);
		this.panel1.TabIndex = 2;
		this.treeViewValid.Dock = System.Windows.Forms.DockStyle.Fill;
		this.treeViewValid.Location = new System.Drawing.Point(0, 0);
		this.treeViewValid.Name = "tvSignatures";
		this.treeViewValid.Size = new System.Drawing.Size(294, 692);
		this.treeViewValid.TabIndex = 0;
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.ClientSize = new System.Drawing.Size(1039, 749);
		base.Controls.Add(this.tableLayoutPanel1);
		base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
		base.Name = "PdfAdvancedView";
		this.Text = "Xem trước ảnh hiển thị chữ ký";
		base.TopMost = true;
		base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(PdfAdvancedView_FormClosing);
		base.Resize += new System.EventHandler(previewPanel_AutoSizeChanged);
		this.tableLayoutPanel1.ResumeLayout(false);
		this.tableLayoutPanel2.ResumeLayout(false);
		this.groupBox2.ResumeLayout(false);
		this.tableLayoutPanel8.ResumeLayout(false);
		this.previewPanel.ResumeLayout(false);
		this.previewPanel.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.pdfPictureReview)).EndInit();
		this.tableLayoutPanel13.ResumeLayout(false);
		this.panel1.ResumeLayout(false);
		base.ResumeLayout(false);
	}
}
