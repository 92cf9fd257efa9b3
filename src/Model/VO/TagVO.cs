/*
 * Holds a tag's native handle, identifier and display name. When built from a handle, it reads the
 * title metadata and the tag ID through the native SDK, each through ModelUtils.GetMutableString
 * with a callback that fills a byte buffer and its size. When built from strings, it takes them as
 * given. In both cases AutoName starts as a copy of Name.
 */
using System;
using DE.Model.Utils;


namespace DE.Model.VO
{
    public class TagVO : ValueObjectBase
    {
        /// <summary>
        /// Metadata key whose value becomes the tag's Name.
        /// </summary>
        public const String TITLE = "DC.title";

        private IntPtr handle;
        private String id, name, autoName;

        public IntPtr Handle
        {
            get { return handle; }
            set { handle = value; }
        }

        public String ID
        {
            get { return id; }
            private set { id = value; }
        }

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        public String AutoName
        {
            get { return autoName; }
            set { autoName = value; }
        }

        public TagVO(IntPtr handle)
        {
            // Handle must be set first, because both the metadata read and the ID callback read
            // it.
            Handle = handle;
            Name = GetTagMeta(TITLE);
            ID = ModelUtils.GetMutableString(delegate(byte[] buffer, ref uint size)
            {
                RMSDK_API.tag_getTagID(Handle, buffer, ref size);
            });

            AutoName = Name;
        }

        /// <summary>
        /// This constructor leaves Handle as IntPtr.Zero, so no native reads happen for tags built
        /// this way.
        /// </summary>
        public TagVO(String ID, String Name)
        {
            this.ID = ID;
            this.Name = Name;
            AutoName = Name;
        }

        /// <summary>
        /// The key is captured by the callback and passed to the native call on every invocation
        /// that GetMutableString makes.
        /// </summary>
        private String GetTagMeta(String key)
        {
            return ModelUtils.GetMutableString(delegate(byte[] buffer, ref uint size)
            {
                RMSDK_API.tag_getMetadata(Handle, key, buffer, ref size);
            });
        }


    }
}
