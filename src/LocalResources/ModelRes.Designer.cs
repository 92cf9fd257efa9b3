namespace DE.LocalResources
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ModelRes
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ModelRes()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DE.LocalResources.ModelRes", typeof(ModelRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string STR_BORROWED_BOOKSTATUS
        {
            get
            {
                return ResourceManager.GetString("STR_BORROWED_BOOKSTATUS", resourceCulture);
            }
        }

        internal static string STR_COPYFILESUFFIX
        {
            get
            {
                return ResourceManager.GetString("STR_COPYFILESUFFIX", resourceCulture);
            }
        }

        internal static string STR_ERROR_BOOKSTATUS
        {
            get
            {
                return ResourceManager.GetString("STR_ERROR_BOOKSTATUS", resourceCulture);
            }
        }

        internal static string STR_EXPIRED_BOOKSTATUS
        {
            get
            {
                return ResourceManager.GetString("STR_EXPIRED_BOOKSTATUS", resourceCulture);
            }
        }

        internal static string STR_MISSING_BOOKSTATUS
        {
            get
            {
                return ResourceManager.GetString("STR_MISSING_BOOKSTATUS", resourceCulture);
            }
        }

        internal static string STR_NEW_BOOKSTATUS
        {
            get
            {
                return ResourceManager.GetString("STR_NEW_BOOKSTATUS", resourceCulture);
            }
        }

        internal static string STR_READING_BOOKSTATUS
        {
            get
            {
                return ResourceManager.GetString("STR_READING_BOOKSTATUS", resourceCulture);
            }
        }

        internal static string STR_UNKNOWN
        {
            get
            {
                return ResourceManager.GetString("STR_UNKNOWN", resourceCulture);
            }
        }
    }
}
