namespace DE.Model.Print
{
    public class EpubPrintDocumentPaginator : PrintDocumentPaginatorBase
    {
        /// <summary>
        /// The page count is not known in advance; it grows one page at a time while content
        /// remains before the end of the range.
        /// </summary>
        protected override bool CheckIsPrintComplete()
        {
            if (this._printDataProxy.PrintVO.IsAtEnd)
            {
                return true;
            }
            // Advances the proxy to the next screen, so this check has a side effect and must be
            // called once per printed page.
            this._printDataProxy.NextScreen();

            if (this._printDataProxy.PrintVO.ScreenBeginningPosition >= _pageRange.PageTo)
            {
                return true;
            }

            // If printing is not finished, one more page will be printed,
            // so the total page count grows by one.
            if (this._printedPageCount == this.TotalPageCount)
            {
                this.TotalPageCount++;
            }
            return false;
        }
    }
}
