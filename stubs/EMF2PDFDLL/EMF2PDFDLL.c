/*
 * Stand-in for the vendor's EMF2PDF SDK (EMF2PDFDLL.dll), which is not to be had here.
 * Built as libEMF2PDFDLL.so beside the program, where Mono finds it for EMF2PDFDLL.dll.
 * It holds only the five functions MyForm.cs imports, with the signatures it declares,
 * and hands the work on to Debian's packages: libemf2svg turns each EMF into SVG, librsvg
 * draws it on a cairo PDF surface, and libqpdf writes the file with its version and encryption.
 * SetSN knows no valid serial and refuses every one: every PDF it writes is an unregistered
 * one and says so in one line on each page.
 * bIgnoreClipping, bEmbedFont and dwJPEGQuality are rendering hints it does not apply.
 */
#include <stdio.h>
#include <stdint.h>
#include <emf2svg.h>
#include <librsvg/rsvg.h>
#include <cairo-pdf.h>
#include <qpdf/qpdf-c.h>
#include <mono/jit/jit.h>

typedef struct {								//mirrors Form1.stPDFOption field by field
	void			*hMessageWnd;
	unsigned int	uiMessageID;
	const char		*pszVer;
	const char		*pszTitle;
	const char		*pszSubject;
	const char		*pszKeywords;
	const char		*pszAuthor;
	const char		*pszCreator;
	unsigned int	dwEncryption;				//IDPDFDocEnBits
	unsigned int	dwPermissions;				//IDPDFDocPermissions
	const char		*pszPassOwner;
	const char		*pszPassUser;
	unsigned int	dwJPEGQuality;
	int				bIgnoreClipping;
	int				bEmbedFont;
	unsigned int	dwScaleModel;				//0: scale in the ratio; 1: specify paper size
	double			dScale;						//ratio in percent
	double			dPaperWidth;				//mm
	double			dPaperLength;				//mm
} stPDFOption;

enum {
	CanPrint = 0x01, CanCopy = 0x02, CanChange = 0x04, CanAddNotes = 0x08,
	CanFillFields = 0x10, CanCopyAccess = 0x20, CanAssemble = 0x40, CanPrintFull = 0x80
};

typedef struct {
	GPtrArray		*pEMFFiles;
} stPDF;

void SetSN(const char *pszSN)
{
	printf("EMF2PDFDLL stand-in: SetSN refused the serial \"%s\"; PDFs are unregistered\n", pszSN);
	fflush(stdout);
}

void *CreatePDFFile(void)
{
	stPDF *pPDF = g_new0(stPDF, 1);
	pPDF->pEMFFiles = g_ptr_array_new_with_free_func(g_free);
	return pPDF;
}

int AddEMFFileA(void *hPDF, const char *pszEMFFileName)
{
	g_ptr_array_add(((stPDF *)hPDF)->pEMFFiles, g_strdup(pszEMFFileName));
	return 1;
}

void ClosePDFFile(void *hPDF)
{
	g_ptr_array_free(((stPDF *)hPDF)->pEMFFiles, TRUE);
	g_free(hPDF);
}

//Windows' PostMessage: under Mono, System.Windows.Forms.XplatUI.PostMessage(IntPtr, Msg, IntPtr, IntPtr),
//invoked on the calling thread, a managed one and so attached already, in its own domain
static void PostProgress(const stPDFOption *pstOption, intptr_t wParam, intptr_t lParam)
{
	void *hWnd = pstOption->hMessageWnd;
	int iMsg = (int)pstOption->uiMessageID;
	void *args[4] = { &hWnd, &iMsg, &wParam, &lParam };
	MonoClass *pClass;

	if (NULL == hWnd)
		return;
	pClass = mono_class_from_name(mono_image_loaded("System.Windows.Forms"), "System.Windows.Forms", "XplatUI");
	mono_runtime_invoke(mono_class_get_method_from_name(pClass, "PostMessage", 4), NULL, args, NULL);
}

static cairo_status_t AppendPDF(void *pBuffer, const unsigned char *pData, unsigned int uiLength)
{
	g_byte_array_append(pBuffer, pData, uiLength);
	return CAIRO_STATUS_SUCCESS;
}

//Draws one EMF as a page of its picture's size (the frame in its header, in 0.01 mm) times the ratio,
//or as a page of the paper size with the picture scaled to fit it, its proportions kept
static int DrawPage(cairo_surface_t *pSurface, const char *pszEMFFile, const stPDFOption *pstOption)
{
	generatorOptions stSVGOption = { 0 };
	gchar *pEMF = NULL;
	char *pSVG = NULL;
	gsize nEMF = 0;
	size_t nSVG = 0;
	RsvgHandle *pHandle = NULL;
	RsvgRectangle stPage = { 0 };
	cairo_t *pCairo;
	int ret = 0;

	if (!g_file_get_contents(pszEMFFile, &pEMF, &nEMF, NULL) || nEMF < 88
		|| 1 != *(int32_t *)pEMF || 0x464D4520 != *(int32_t *)(pEMF + 40))	//EMR_HEADER, " EMF"
		goto end;
	stPage.width = (((int32_t *)pEMF)[8] - ((int32_t *)pEMF)[6]) / 100.0 * pstOption->dScale / 100;
	stPage.height = (((int32_t *)pEMF)[9] - ((int32_t *)pEMF)[7]) / 100.0 * pstOption->dScale / 100;
	if (1 == pstOption->dwScaleModel)
	{
		stPage.width = pstOption->dPaperWidth;
		stPage.height = pstOption->dPaperLength;
	}
	stPage.width *= 72 / 25.4;					//mm to points
	stPage.height *= 72 / 25.4;
	stSVGOption.svgDelimiter = true;
	stSVGOption.imgWidth = stPage.width;
	stSVGOption.imgHeight = stPage.height;
	if (!emf2svg(pEMF, nEMF, &pSVG, &nSVG, &stSVGOption)
		|| NULL == (pHandle = rsvg_handle_new_from_data((guint8 *)pSVG, nSVG, NULL)))
		goto end;
	cairo_pdf_surface_set_size(pSurface, stPage.width, stPage.height);
	pCairo = cairo_create(pSurface);
	ret = rsvg_handle_render_document(pHandle, pCairo, &stPage, NULL);
	cairo_select_font_face(pCairo, "sans-serif", CAIRO_FONT_SLANT_NORMAL, CAIRO_FONT_WEIGHT_NORMAL);
	cairo_set_font_size(pCairo, 8);
	cairo_set_source_rgb(pCairo, 1, 0, 0);
	cairo_move_to(pCairo, 4, 10);
	cairo_show_text(pCairo, "Unregistered EMF2PDF SDK");
	cairo_show_page(pCairo);
	cairo_destroy(pCairo);
end:
	if (pHandle)
		g_object_unref(pHandle);
	free(pSVG);
	g_free(pEMF);
	return ret;
}

int SavePDFFileA(void *hPDF, const char *pszPDFFileName, stPDFOption *pstOption)
{
	GPtrArray *pEMFFiles = ((stPDF *)hPDF)->pEMFFiles;
	GByteArray *pBuffer = g_byte_array_new();
	cairo_surface_t *pSurface = cairo_pdf_surface_create_for_stream(AppendPDF, pBuffer, 1, 1);
	unsigned int dwPermissions = pstOption->dwPermissions;
	qpdf_data qpdf = qpdf_init();
	int ret = 1;
	guint i;

	if (pstOption->pszTitle)
		cairo_pdf_surface_set_metadata(pSurface, CAIRO_PDF_METADATA_TITLE, pstOption->pszTitle);
	if (pstOption->pszSubject)
		cairo_pdf_surface_set_metadata(pSurface, CAIRO_PDF_METADATA_SUBJECT, pstOption->pszSubject);
	if (pstOption->pszKeywords)
		cairo_pdf_surface_set_metadata(pSurface, CAIRO_PDF_METADATA_KEYWORDS, pstOption->pszKeywords);
	if (pstOption->pszAuthor)
		cairo_pdf_surface_set_metadata(pSurface, CAIRO_PDF_METADATA_AUTHOR, pstOption->pszAuthor);
	if (pstOption->pszCreator)
		cairo_pdf_surface_set_metadata(pSurface, CAIRO_PDF_METADATA_CREATOR, pstOption->pszCreator);
	PostProgress(pstOption, pEMFFiles->len, 0);
	for (i = 0; ret && i < pEMFFiles->len; i++)
	{
		ret = DrawPage(pSurface, g_ptr_array_index(pEMFFiles, i), pstOption);
		PostProgress(pstOption, pEMFFiles->len, i + 1);
	}
	cairo_surface_destroy(pSurface);

	qpdf_silence_errors(qpdf);
	if (ret && !(qpdf_read_memory(qpdf, "EMF2PDF", (char *)pBuffer->data, pBuffer->len, NULL) & QPDF_ERRORS)
		&& !(qpdf_init_write(qpdf, pszPDFFileName) & QPDF_ERRORS))
	{
		if (pstOption->pszVer)
			qpdf_force_pdf_version(qpdf, pstOption->pszVer);
		if (0 == pstOption->dwEncryption)	//40 bits
			qpdf_set_r2_encryption_parameters_insecure(qpdf, pstOption->pszPassUser, pstOption->pszPassOwner,
				0 != (dwPermissions & CanPrint), 0 != (dwPermissions & CanChange),
				0 != (dwPermissions & CanCopy), 0 != (dwPermissions & CanAddNotes));
		else if (1 == pstOption->dwEncryption)	//128 bits
			qpdf_set_r3_encryption_parameters_insecure(qpdf, pstOption->pszPassUser, pstOption->pszPassOwner,
				0 != (dwPermissions & CanCopyAccess), 0 != (dwPermissions & CanCopy),
				0 != (dwPermissions & CanAssemble), 0 != (dwPermissions & CanAddNotes),
				0 != (dwPermissions & CanFillFields), 0 != (dwPermissions & CanChange),
				!(dwPermissions & CanPrint) ? qpdf_r3p_none : (dwPermissions & CanPrintFull) ? qpdf_r3p_full : qpdf_r3p_low);
		ret = !(qpdf_write(qpdf) & QPDF_ERRORS);
	}
	else
		ret = 0;
	qpdf_cleanup(&qpdf);
	g_byte_array_free(pBuffer, TRUE);
	PostProgress(pstOption, 0, 0);
	return ret;
}
