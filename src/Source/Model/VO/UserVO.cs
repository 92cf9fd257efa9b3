using DE.Model.VO;

namespace DE.Source.Model.VO
{
    /// <summary>
    /// User VO Class
    /// </summary>
    class UserVO : ValueObjectBase
    {
        #region Constructors
        /// <summary>
        /// It has no state of its own beyond ValueObjectBase.
        /// </summary>
        public UserVO()
        {
        }
        #endregion
    }
}
