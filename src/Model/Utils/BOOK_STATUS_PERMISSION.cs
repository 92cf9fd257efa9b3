/*
 * Book states are fixed sets of singleton objects rather than an enum, with one class each for
 * existence, permission and reading progress, and each instance carries a display string, mostly
 * drawn from ModelRes. Because the constructors are protected, only the static fields or
 * subclasses create instances, so states are compared by reference.
 */
using System;
using DE.LocalResources;
using System.Windows;

namespace DE.Model.Utils
{
  public abstract class BOOK_STATUS_BASE
  {
    protected String _value;

    protected BOOK_STATUS_BASE(String value)
    {
      this._value = value;
    }

    public String ToString()
    {
      return _value;
    }
  }

  public class BOOK_STATUS_EXIST : BOOK_STATUS_BASE
  {
    protected BOOK_STATUS_EXIST(String value)
      :
        base(value)
    {
    }

    /// <summary>
    /// These fields are not readonly, so assigning one replaces that state for every reader of the
    /// field.
    /// </summary>
    public static BOOK_STATUS_EXIST MISSING = new BOOK_STATUS_EXIST(ModelRes.STR_MISSING_BOOKSTATUS);
    public static BOOK_STATUS_EXIST FOUND = new BOOK_STATUS_EXIST("");
  }

  public class BOOK_STATUS_PERMISSION : BOOK_STATUS_BASE
  {
    protected BOOK_STATUS_PERMISSION(String value)
      :
        base(value)
    {
    }

    public static BOOK_STATUS_PERMISSION ERROR = new BOOK_STATUS_PERMISSION(ModelRes.STR_ERROR_BOOKSTATUS);
    public static BOOK_STATUS_PERMISSION EXPIRED = new BOOK_STATUS_PERMISSION(ModelRes.STR_EXPIRED_BOOKSTATUS);
    public static BOOK_STATUS_PERMISSION BORROWED = new BOOK_STATUS_PERMISSION(ModelRes.STR_BORROWED_BOOKSTATUS);
    public static BOOK_STATUS_PERMISSION PERMANENT = new BOOK_STATUS_PERMISSION("");
  }

  public class BOOK_STATUS_PROGRESS : BOOK_STATUS_BASE
  {
    protected BOOK_STATUS_PROGRESS(String value)
      :
        base(value)
    {
    }

    public static BOOK_STATUS_PROGRESS NEW = new BOOK_STATUS_PROGRESS(ModelRes.STR_NEW_BOOKSTATUS);
    public static BOOK_STATUS_PROGRESS READING = new BOOK_STATUS_PROGRESS(ModelRes.STR_READING_BOOKSTATUS);
    public static BOOK_STATUS_PROGRESS FINISHED = new BOOK_STATUS_PROGRESS("");
  }
}
