/*
 * Holds one copy failure as a file name, an error code and a description. Each time one of them is
 * assigned it raises a property change notification through the base class, so bound views
 * refresh.
 */
namespace DE.Model.VO
{
    public class CopyErrorVO:ValueObjectBase
    {
        #region 属性
        private string _fileName = null;
        private string _errorCode = null;
        private string _errorDesp = null;
        #endregion

        //构造
        public CopyErrorVO(string fileName, string errorCode, string errorDesp){
            // Assigning through the properties raises three notifications during construction,
            // before any caller can have subscribed.
            FileName = fileName;
            ErrorCode = errorCode;
            ErrorDesp = errorDesp;
        }

        #region KP

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            // The setters do not compare with the old value, so assigning the same string still
            // notifies.
            set { 
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        /// <summary>
        /// 错误码
        /// </summary>
        public string ErrorCode
        {
            get { return _errorCode; }
            set { 
                _errorCode = value; 
                OnPropertyChanged("ErrorCode");
            }
        }

        /// <summary>
        /// 错误描述
        /// </summary>
        public string ErrorDesp
        {
            get { return _errorDesp; }
            set { 
                _errorDesp = value;
                OnPropertyChanged("ErrorDesp");
            }
        }

        #endregion
    }
}
