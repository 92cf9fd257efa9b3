namespace DE.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DE.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string STR_012 { get { return ResourceManager.GetString("STR_012", resourceCulture); } }
        internal static string STR_0OF1 { get { return ResourceManager.GetString("STR_0OF1", resourceCulture); } }
        internal static string STR_ACSM { get { return ResourceManager.GetString("STR_ACSM", resourceCulture); } }
        internal static string STR_ADDFILETOLIBRARY { get { return ResourceManager.GetString("STR_ADDFILETOLIBRARY", resourceCulture); } }
        internal static string STR_ALLITEMS { get { return ResourceManager.GetString("STR_ALLITEMS", resourceCulture); } }
        internal static string STR_AUTHOR { get { return ResourceManager.GetString("STR_AUTHOR", resourceCulture); } }
        internal static string STR_BOOKSHELVES { get { return ResourceManager.GetString("STR_BOOKSHELVES", resourceCulture); } }
        internal static string STR_BORROWED { get { return ResourceManager.GetString("STR_BORROWED", resourceCulture); } }
        internal static string STR_COMPUTER { get { return ResourceManager.GetString("STR_COMPUTER", resourceCulture); } }
        internal static string STR_CONTINUE { get { return ResourceManager.GetString("STR_CONTINUE", resourceCulture); } }
        internal static string STR_COPYING0TOCOMPUTER { get { return ResourceManager.GetString("STR_COPYING0TOCOMPUTER", resourceCulture); } }
        internal static string STR_COPYING0TODEVICE { get { return ResourceManager.GetString("STR_COPYING0TODEVICE", resourceCulture); } }
        internal static string STR_CREDITSTEXT { get { return ResourceManager.GetString("STR_CREDITSTEXT", resourceCulture); } }
        internal static string STR_CREDITSTEXT_AUTO { get { return ResourceManager.GetString("STR_CREDITSTEXT_AUTO", resourceCulture); } }
        internal static string STR_DATEADDED { get { return ResourceManager.GetString("STR_DATEADDED", resourceCulture); } }
        internal static string STR_DAY { get { return ResourceManager.GetString("STR_DAY", resourceCulture); } }
        internal static string STR_DAYS { get { return ResourceManager.GetString("STR_DAYS", resourceCulture); } }
        internal static string STR_DEVICES { get { return ResourceManager.GetString("STR_DEVICES", resourceCulture); } }
        internal static string STR_DOCUMENTS { get { return ResourceManager.GetString("STR_DOCUMENTS", resourceCulture); } }
        internal static string STR_DUE_TODAY { get { return ResourceManager.GetString("STR_DUE_TODAY", resourceCulture); } }
        internal static string STR_EXPIRED { get { return ResourceManager.GetString("STR_EXPIRED", resourceCulture); } }
        internal static string STR_FULFILLING0 { get { return ResourceManager.GetString("STR_FULFILLING0", resourceCulture); } }
        internal static string STR_LASTREAD { get { return ResourceManager.GetString("STR_LASTREAD", resourceCulture); } }
        internal static string STR_LOAN { get { return ResourceManager.GetString("STR_LOAN", resourceCulture); } }
        internal static string STR_MISSING { get { return ResourceManager.GetString("STR_MISSING", resourceCulture); } }
        internal static string STR_NEW { get { return ResourceManager.GetString("STR_NEW", resourceCulture); } }
        internal static string STR_NEWBOOKSHELF { get { return ResourceManager.GetString("STR_NEWBOOKSHELF", resourceCulture); } }
        internal static string STR_NOTREAD { get { return ResourceManager.GetString("STR_NOTREAD", resourceCulture); } }
        internal static string STR_OK { get { return ResourceManager.GetString("STR_OK", resourceCulture); } }
        internal static string STR_ONE_WEEK { get { return ResourceManager.GetString("STR_ONE_WEEK", resourceCulture); } }
        internal static string STR_PAGES { get { return ResourceManager.GetString("STR_PAGES", resourceCulture); } }
        internal static string STR_PATENTANDLNTEXT { get { return ResourceManager.GetString("STR_PATENTANDLNTEXT", resourceCulture); } }
        internal static string STR_PATENTANDLNTEXT_AUTO { get { return ResourceManager.GetString("STR_PATENTANDLNTEXT_AUTO", resourceCulture); } }
        internal static string STR_PREPARING0 { get { return ResourceManager.GetString("STR_PREPARING0", resourceCulture); } }
        internal static string STR_PUBLISHER { get { return ResourceManager.GetString("STR_PUBLISHER", resourceCulture); } }
        internal static string STR_PURCHASED { get { return ResourceManager.GetString("STR_PURCHASED", resourceCulture); } }
        internal static string STR_RECENTLYADDED { get { return ResourceManager.GetString("STR_RECENTLYADDED", resourceCulture); } }
        internal static string STR_RECENTLYREAD { get { return ResourceManager.GetString("STR_RECENTLYREAD", resourceCulture); } }
        internal static string STR_RETURN { get { return ResourceManager.GetString("STR_RETURN", resourceCulture); } }
        internal static string STR_SORTBYAUTHOR { get { return ResourceManager.GetString("STR_SORTBYAUTHOR", resourceCulture); } }
        internal static string STR_SORTBYDATEADDED { get { return ResourceManager.GetString("STR_SORTBYDATEADDED", resourceCulture); } }
        internal static string STR_SORTBYLASTREAD { get { return ResourceManager.GetString("STR_SORTBYLASTREAD", resourceCulture); } }
        internal static string STR_SORTBYPAGES { get { return ResourceManager.GetString("STR_SORTBYPAGES", resourceCulture); } }
        internal static string STR_SORTBYPUBLISHER { get { return ResourceManager.GetString("STR_SORTBYPUBLISHER", resourceCulture); } }
        internal static string STR_SORTBYSTATUS { get { return ResourceManager.GetString("STR_SORTBYSTATUS", resourceCulture); } }
        internal static string STR_SORTBYTITLE { get { return ResourceManager.GetString("STR_SORTBYTITLE", resourceCulture); } }
        internal static string STR_STATUS { get { return ResourceManager.GetString("STR_STATUS", resourceCulture); } }
        internal static string STR_THREE_WEEKS { get { return ResourceManager.GetString("STR_THREE_WEEKS", resourceCulture); } }
        internal static string STR_TITLE { get { return ResourceManager.GetString("STR_TITLE", resourceCulture); } }
        internal static string STR_TWO_WEEKS { get { return ResourceManager.GetString("STR_TWO_WEEKS", resourceCulture); } }
        internal static string STR_UNTITLEDBOOKSHELF { get { return ResourceManager.GetString("STR_UNTITLEDBOOKSHELF", resourceCulture); } }
    }
}
