// Stand-in for the few iText 7 (iText.Kernel.Pdf / iText.Forms) members ZallaVan calls; the work is done by iTextSharp.LGPLv2.Core.
using System;
using System.IO;

namespace iText.Kernel.Pdf
{
    public class PdfReader : IDisposable
    {
        internal readonly iTextSharp.text.pdf.PdfReader Reader;
        public PdfReader(string filename) { Reader = new iTextSharp.text.pdf.PdfReader(filename); }
        public void Dispose() { Reader.Close(); }
    }

    public class PdfWriter : IDisposable
    {
        internal readonly Stream Stream;
        public PdfWriter(string filename) { Stream = new FileStream(filename, FileMode.Create); }
        public void Dispose() { Stream.Dispose(); }
    }

    // Closing the document writes the source PDF with its changed form to the writer's file.
    public class PdfDocument : IDisposable
    {
        internal readonly iTextSharp.text.pdf.PdfStamper Stamper;
        public PdfDocument(PdfReader reader, PdfWriter writer) { Stamper = new iTextSharp.text.pdf.PdfStamper(reader.Reader, writer.Stream); }
        public void Dispose() { Stamper.Close(); }
    }
}
