namespace DE.Model.Print
{
    public class PdfPrintDocumentPaginator : PrintDocumentPaginatorBase
    {
        public PdfPrintDocumentPaginator()
        {
        }

        #region Property override

        /// <summary>
        /// Check Print Complete and load next screen if not complete.
        /// </summary>
        protected override bool CheckIsPrintComplete()
        {
            // Printing stops once the printed count reaches the total; until then each check loads
            // the next screen to print.
            if (_printedPageCount == TotalPageCount)
            {
                return true;
            }
            _printDataProxy.NextScreen();
            return false;
        }
        #endregion
    }
}
