// Stand-in for the few iText 7 (iText.Kernel.Pdf / iText.Forms) members ZallaVan calls; the work is done by iTextSharp.LGPLv2.Core.
using System.Collections.Generic;
using System.Linq;
using iText.Kernel.Pdf;
using AcroFields = iTextSharp.text.pdf.AcroFields;

namespace iText.Forms
{
    public class PdfAcroForm
    {
        private readonly AcroFields fields;
        private PdfAcroForm(AcroFields fields) { this.fields = fields; }

        public static PdfAcroForm GetAcroForm(PdfDocument document, bool createIfNotExist)
        {
            // When createIfNotExist is true, this stub adds no form dictionary to the PDF itself,
            // unlike iText 7, which creates one when the document has none.
            return createIfNotExist || document.Stamper.Reader.AcroForm != null ? new PdfAcroForm(document.Stamper.AcroFields) : null;
        }

        public IDictionary<string, PdfFormField> GetAllFormFields()
        {
            return fields.Fields.Keys.ToDictionary(name => name, name => new PdfFormField(fields, name));
        }

        public PdfFormField GetField(string fieldName)
        {
            return fields.Fields.ContainsKey(fieldName) ? new PdfFormField(fields, fieldName) : null;
        }
    }

    // Kept in iText.Forms (iText 7 has it in iText.Forms.Fields), since the callers import only iText.Forms.
    public class PdfFormField
    {
        private readonly AcroFields fields;
        private string name;
        internal PdfFormField(AcroFields fields, string name) { this.fields = fields; this.name = name; }

        public PdfFormField SetFieldName(string name)
        {
            if (fields.RenameField(this.name, name)) this.name = name;
            return this;
        }

        public PdfFormField SetValue(string value)
        {
            fields.SetField(name, value);
            return this;
        }
    }
}
