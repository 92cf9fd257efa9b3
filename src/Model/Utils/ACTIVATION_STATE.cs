/*
 * Names the steps an activation dialog can be in, from warnings and credential prompts through
 * progress to done or failed.
 */
namespace DE.Model.Utils
{
    public enum ACTIVATION_STATE
    {
        AS_ANON_WARNING,
        AS_NO_USER_WARNING,
        AS_SHOW_PROGRESS,
        AS_USER_PASSWORD,
        AS_SHOW_ERRORS,
        AS_ANON_UPGRADE_CONFIRMATION,
        AS_SHOW_SUCCESS,
        AS_DONE,
        AS_FAILED,

        /// <summary>
        /// Values take their numbers from declaration order, so inserting one here shifts every
        /// later value.
        /// </summary>
        AS_USER_PASSWORD_CANCEL_CONFIRMATION,
        AS_ANON_USER_PASSWORD,
        AS_NEED_ACTIVATION,
        AS_ANON_ACTIVATE_CONFIRMATION,

        AS_OPEN_BOOK_USER_PASSWORD,
        AS_OPEN_BOOK_CANCEL_CONFIRMATION,
        AS_NEED_ACTIVATION_CANCEL_CONFIRMATION,
        AS_CHECK_LINK_ACCOUNTS,
        AS_SHOW_LINK_ACCOUNTS_PROGRESS,

        AS_ANON_USER_PASSWORD_CANCEL_CONFIRMATION,
    }

}
