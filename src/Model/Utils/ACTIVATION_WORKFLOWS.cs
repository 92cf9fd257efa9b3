/*
 * Enumerates the activation workflow kinds, two of them concerning an open book.
 */
namespace DE.Model.Utils
{
    public enum ACTIVATION_WORKFLOWS
    {
        AW_ON_DEMAND,
        AW_OPEN_BOOK_NEED_ACTIVATION,
        AW_OPEN_BOOK_LINK_ALL_ACCOUNTS,
        AW_ANON_UPGRADE,
    }
}
