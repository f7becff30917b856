/* Stand-in for the "Raw2Jpeg" JPEG writer, done with libjpeg (native stand-ins, see README). */
/*
 * PdfCore2 declares it as ?CompressRawtoJPEG@@YAXPEAEHHPEAD@Z, i.e.
 * void CompressRawtoJPEG(unsigned char *buffer, int width, int height, char *path); the dllmap's
 * dllentry maps that name to the plain C export below.
 * The buffer is a PDFium FPDFBitmap_BGR bitmap (PdfCore2.getPage): top-down rows of 3-byte
 * B,G,R pixels, each row padded to a multiple of 4 bytes as PDFium lays it out.
 */
#include <setjmp.h>
#include <stdio.h>
#include <stdlib.h>
#include <jpeglib.h>

#define JPEG_QUALITY 90

struct ErrorExit
{
    struct jpeg_error_mgr pub;
    jmp_buf jump;
};

/* libjpeg's default handler exits the process; report and return to the caller instead. */
static void OnError(j_common_ptr cinfo)
{
    (*cinfo->err->output_message)(cinfo);
    longjmp(((struct ErrorExit *)cinfo->err)->jump, 1);
}

void CompressRawtoJPEG(unsigned char *buffer, int width, int height, char *path)
{
    struct jpeg_compress_struct cinfo;
    struct ErrorExit jerr;
    FILE *volatile f = NULL;
    JSAMPLE *volatile row = NULL;
    size_t stride = ((size_t)width * 3 + 3) / 4 * 4;

    cinfo.err = jpeg_std_error(&jerr.pub);
    jerr.pub.error_exit = OnError;
    if (setjmp(jerr.jump))
    {
        jpeg_destroy_compress(&cinfo);
        free(row);
        if (f != NULL)
            fclose(f);
        return;
    }
    jpeg_create_compress(&cinfo);

    f = fopen(path, "wb");
    if (f == NULL)
    {
        perror(path);
        jpeg_destroy_compress(&cinfo);
        return;
    }
    row = malloc((size_t)width * 3 + 1);
    if (row == NULL)
        longjmp(jerr.jump, 1);
    jpeg_stdio_dest(&cinfo, f);
    cinfo.image_width = width;
    cinfo.image_height = height;
    cinfo.input_components = 3;
    cinfo.in_color_space = JCS_RGB;
    jpeg_set_defaults(&cinfo);
    jpeg_set_quality(&cinfo, JPEG_QUALITY, TRUE);
    jpeg_start_compress(&cinfo, TRUE);

    while (cinfo.next_scanline < cinfo.image_height)
    {
        const unsigned char *src = buffer + cinfo.next_scanline * stride;
        for (int x = 0; x < width; x++)
        {
            row[x * 3] = src[x * 3 + 2];
            row[x * 3 + 1] = src[x * 3 + 1];
            row[x * 3 + 2] = src[x * 3];
        }
        JSAMPROW rows[1] = { row };
        jpeg_write_scanlines(&cinfo, rows, 1);
    }

    jpeg_finish_compress(&cinfo);
    jpeg_destroy_compress(&cinfo);
    free(row);
    fclose(f);
}
