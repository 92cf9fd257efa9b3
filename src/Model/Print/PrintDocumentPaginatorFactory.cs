/*
 * Maps a RECORD_TYPE to a paginator. EPUB and PDF each get their own PrintDocumentPaginatorBase
 * subclass, and a new instance is created on every call.
 */
using DE.Model.Utils;

namespace DE.Model.Print
{
    public static class PrintDocumentPaginatorFactory
    {
        #region Public Static Methods

        public static PrintDocumentPaginatorBase GetPrintDocumentPaginatorByBookType(RECORD_TYPE bookType)
        {
            PrintDocumentPaginatorBase pg = null;

            switch (bookType)
            {
                case RECORD_TYPE.EPUB:
                    pg = new EpubPrintDocumentPaginator();
                    break;
                case RECORD_TYPE.PDF:
                    pg = new PdfPrintDocumentPaginator();
                    break;
            }

            // Any other record type falls through the switch, so callers get null and must check
            // for it before printing.
            return pg;
        }

        #endregion
    }
}
