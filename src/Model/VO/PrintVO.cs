/*
 * Opens a book through the native RMSDK reader for printing and exposes its size, position and
 * protection state as notifying properties. The constructor runs Init, which stops at the first
 * failed check, so IsValid, IsPasswordProtected and the DRM fields show why CurrentBook stayed
 * null. Once it is set up, a caller assigns PrintSize, and for PDF also calls UpdatePDFData to get
 * the rendered ViewPort; UpdatePageData and UpdateScreenPosition copy position data out of the
 * native reader. Dispose only calls the base class, so the native reader is released through
 * Close.
 */
using DE.Model.Utils;
using DE.Model.VO;
using System;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace DE.Model.VO
{
    public class PrintVO : ValueObjectBase
    {
       
        private Size _viewPort;
        /// <summary>
        /// Stays IntPtr.Zero when CreateReader fails; every native call below passes it.
        /// </summary>
        public IntPtr ReaderHandle {get;private set; } 

        public bool IsValid{get;private set;}
        public bool IsPasswordProtected { get; private set; }
        public bool IsDRMProtected { get; private set; }
        public string DRMUserID { get; private set; }
        public BookRecordVO CurrentBook { get; private set; }


        #region property
        /// <summary>
        /// Starts at -1 and changes only through UpdatePageData or a caller assigning it.
        /// </summary>
        private double _pagePosition= -1;
        Size _printSize;   
        public Size ViewPort
        {
            get{return _viewPort;}
            private set
            {
                if (_viewPort == value)
                {
                    return;
                }
                _viewPort = value;
                OnPropertyChanged("ViewPort");
            }
        }
        public double PagePosition
        {
            get { return _pagePosition; }
            set
            {
                if (_pagePosition == value)
                {
                    return;
                }
                _pagePosition = value;
                OnPropertyChanged("PagePosition");
            }
        }
        public Size PrintSize
        {
            get{return _printSize;}
            set
            {
                if (_printSize == value)
                {
                    return;
                }
                this._printSize.Width = value.Width;
                this._printSize.Height = value.Height;

                // Reads CurrentBook.Type, so it relies on Init having set CurrentBook. An EPUB
                // viewport follows the print size directly, so 600x800 gives a 600x800 ViewPort;
                // other types get theirs from UpdatePDFData.
                if (CurrentBook.Type == RECORD_TYPE.EPUB)
                {//EPUB未翻页
                    ViewPort = new Size(PrintSize.Width, PrintSize.Height);
                }
                OnPropertyChanged("PrintSize");
            }
        }
        public double ScreenBeginningPosition { get; private set; }
        public double ScreenEndPosition { get; private set; }
        #endregion
          
        public Boolean IsAtEnd { get; private set; }



        #region 构造函数
        public PrintVO(BookRecordVO book)
        {
            Init(book);
        }
        #endregion

        #region 销毁函数
        public override void Dispose()
        {
            base.Dispose();
        }
        #endregion

        #region 方法

        #region EPUB/PDF

        public void Close()
        {
            RMSDK_API.reader_close(ReaderHandle);
        }

        public void UpdatePageData()
        {
            PagePosition = RMSDK_API.reader_getCurrentPagePosition(ReaderHandle);//页码
        }

        /// <summary>
        /// PDF
        /// </summary>
        /// <returns>是否设置成功</returns>
        public Boolean UpdatePDFData()
        {
            int width = 0;
            int height = 0;
            // The print size is cast to int, so 612.7 x 792 is sent as 612 x 792. The native call
            // writes the size it will render into width and height, and a return of 1 means
            // success; on failure ViewPort keeps its previous value.
            int ret = RMSDK_API.print_setupPDFReaderBeforeRender(ReaderHandle, (int)PrintSize.Width, (int)PrintSize.Height,
                ref width, ref height);
            if (ret != 1)
            {//渲染失败
                return false;
            }

            ViewPort = new Size(width, height);
            return true;
        }

        public void UpdateScreenPosition()
        {
            IntPtr startLocation = RMSDK_API.reader_getScreenBeginning(ReaderHandle);
            // Each location handle is released right after its page position is read, and the same
            // variable is then reused for the screen end.
            ScreenBeginningPosition = RMSDK_API.location_getPagePosition(startLocation);
            RMSDK_API.location_release(startLocation);

            startLocation = RMSDK_API.reader_getScreenEnd(ReaderHandle);
            ScreenEndPosition = RMSDK_API.location_getPagePosition(startLocation);
            RMSDK_API.location_release(startLocation);

            IsAtEnd = (RMSDK_API.reader_isAtEnd(ReaderHandle) == 1);
        }

        #endregion

        #region Reader

        /// <summary>
        /// Each step returns early on failure, leaving CurrentBook null and the later flags at
        /// their defaults. For example, a password-protected book ends with IsValid true,
        /// IsPasswordProtected true and CurrentBook null.
        /// </summary>
        protected void Init(BookRecordVO book)
        {
            //1 create reader
            if (!CreateReader(book))
            {
                return;
            }

            //2 check valid
            IsValid = RMSDK_API.reader_isValid(ReaderHandle);
            if (!IsValid)
            { 
                return;
            }

            //3 check password protection
            IsPasswordProtected = RMSDK_API.reader_isPasswordProtected(ReaderHandle) == 1;
            if (IsPasswordProtected)
            { 
                return;
            }

            //4 set current book
            CurrentBook = book;
        }

        /// <summary>
        /// 创建RMSDK Reader
        /// </summary>
        /// <param name="book"></param>
        /// <returns></returns>
        protected bool CreateReader(BookRecordVO book)
        {
            // Calls reader_create with a 256-byte message buffer. If the native side reports a
            // larger length in retBufferLen, the buffer is reallocated to that length and the call
            // is repeated once. Only a SUCCESS status stores the handle.
            IntPtr readerPtr = new IntPtr();
            byte[] retBufferVal = new byte[256];

            uint retBufferLen = (uint)retBufferVal.Length;
            RET_CODE retStatus = RMSDK_API.reader_create(book.ContentURL, book.Type, ref readerPtr, retBufferVal, ref retBufferLen);
            if (retBufferLen > retBufferVal.Length)
            {
                retBufferVal = new byte[retBufferLen];
                retStatus = RMSDK_API.reader_create(book.ContentURL, book.Type, ref readerPtr, retBufferVal, ref retBufferLen);
            }

            if (retStatus == RET_CODE.SUCCESS)
            {
                ReaderHandle = readerPtr;
                return true;
            }

            if (retStatus == RET_CODE.RET_RECORD_CORE_USER_NOT_ACTIVATED)
            {
                // For a user-not-activated result, the message is decoded as UTF-8 without its
                // last reported byte and split on spaces. The second token becomes DRMUserID, so
                // the text "a b" gives "b".
                string errCode = System.Text.Encoding.UTF8.GetString(retBufferVal, 0, (int)retBufferLen - 1);
                string[] strs = errCode.Split(' ');
                // With fewer than two tokens IsDRMProtected stays false, and the method still
                // returns false.
                if (strs != null && strs.Length > 1)
                {
                    IsDRMProtected = true;
                    DRMUserID = strs[1];
                }
            }

            return false;
        }
        #endregion

        #endregion

    }
}
