/*
 * Static helpers for the model layer. They turn file URLs into Windows paths and file names,
 * classify books by extension, and count manifest files under the user's documents folder. They
 * also load bitmaps from application resources or from disk without holding the file open, invert
 * and pack colours, and wrap native calls that fill a caller-supplied byte buffer. The methods are
 * independent of one another. The only shared state is the five banner fields, which the
 * Get*Banner methods read.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Web;

namespace DE.Model.Utils
{
    public class ModelUtils
    {
        /// <summary>
        /// Signature of a native call that writes text into buffer and reports through bufferSize
        /// the size it needs or wrote; GetMutableString treats that size as including one trailing
        /// terminator byte.
        /// </summary>
        public delegate void GetMutableStringDelegate(byte[] buffer, ref uint bufferSize);

        public const string DE_NS = "http://ns.adobe.com/digitaleditions";
        public const string DE_ADEPT_NS = "http://ns.adobe.com/adept";

        //record private properties
        public const string RECORD_PRIVATE_STATUS = "status";
        public const string RECORD_PRIVATE_TOTAL_PAGE_COUNT = "totalPageCount";
        public const string RECORD_PRIVATE_LAST_READ_PAGE = "lastPageRead";
        public const string RECORD_PRIVATE_LAST_READ_FONT_SIZE = "fontSize";
        public const string RECORD_PRIVATE_LAST_READ_PAGE_NUMBER_VISIBLE = "showPageNumber";
        public const string RECORD_PRIVATE_LAST_READ_ZOOM = "PDFlastZoomLevel";
        public const string RECORD_PRIVATE_EXPIRATION = "expirationTime";
        public const string RECORD_PRIVATE_FULFILLMENT = "fulfillment";
        public const string RECORD_PRIVATE_RETURNABLE = "returnable";

        // If test, need to check height and width equals RMSDK pdfView._Default_PDF_UnitPerInch 
        public const double UnitPerInch = 96.0;
        public const int PDF_BOUNDARY_MARGIN = 8;

        /// <summary>
        /// Cached banner images; while a field is null, its Get*Banner method builds a new image on
        /// every call instead of returning a shared one.
        /// </summary>
        private static BitmapImage MissingBanner;
        private static BitmapImage ExpirationBanner;
        private static BitmapImage ErrorBanner;
        private static BitmapImage NewBanner;
        private static BitmapImage LoanBanner;

        /// <summary>
        /// Calls api once with a 256-byte buffer; if the reported size is larger, it allocates
        /// exactly size bytes and calls again. The last counted byte is dropped as a terminator, so
        /// size 6 for "hello" plus a null byte gives "hello". A reported size of 0 makes the length
        /// -1, which GetString rejects with an exception.
        /// </summary>
        public static string GetMutableString(GetMutableStringDelegate api)
        {
            Byte[] myBuf = new Byte[256];
            uint size = (uint)myBuf.Length;
            // After this call size holds the length the native side needs, which can exceed the
            // buffer.
            api(myBuf, ref size);
            if (size > myBuf.Length)
            {
                myBuf = new Byte[size];
                // The second call reuses size as the capacity of the enlarged buffer.
                api(myBuf, ref size);
            }
            return System.Text.Encoding.UTF8.GetString(myBuf, 0, (int)size - 1);
        }

        public static string GetRawPath(string url)
        {
            int filePrefixIndex = "file:///".Length;
            if (url.StartsWith("file:///", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.Substring(filePrefixIndex, url.Length - "file:///".Length);
                path = HttpUtility.UrlDecode(path);
                path = path.Replace("/", "\\");
                return path;
            }
            else
            {
                return url;
            }
        }

        public static string GetFileName(string url)
        {
            String pathSeperator = "";
            if (url.Contains("file:///"))
            {
                pathSeperator = "/";
            }
            else
            {
                pathSeperator = "\\";
            }
            int index = url.LastIndexOf(pathSeperator);
            if (index < 0)
            {
                return "";
            }
            else
            {
                string filename = url.Substring(index + 1);
                filename = HttpUtility.UrlDecode(filename);
                return filename;
            }
        }

        /// <summary>
        /// Builds a path under folderURL's Annotations\.external folder from fileName with its last
        /// extension cut off and ".annot" appended. Returns false only when FileInfo rejects that
        /// path, for example because of illegal characters; whether the file exists is not tested.
        /// </summary>
        public static bool CheckFileValid(string fileName, string folderURL)
        {
            String[] split = fileName.Split('.');            
            string filesearch = folderURL + "Annotations\\.external\\" + fileName.Substring(0, fileName.Length - split[split.Length - 1].Length)
                + ".annot";
            try
            {
                FileInfo file = new FileInfo(filesearch);
            }
            catch (Exception)
            {
                return false;    // File is invalid. 
            }
            return true;
        }

        public static bool CheckFileExist(string rawPath)
        {
            return File.Exists(rawPath);
        }

        /// <summary>
        /// Counts the files directly in Documents\My Digital Editions\Manifest\ plus those in its
        /// .external\ subfolder when it exists. Subfolders are not counted. Any exception, such as
        /// a missing Manifest folder, is written to the console and the count so far is returned,
        /// which is 0 if Manifest cannot be listed.
        /// </summary>
        public static int GetBookCount()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            path += "\\My Digital Editions\\";

            int count = 0;
            try
            {
                path += "Manifest\\";                
                DirectoryInfo dInfo = new DirectoryInfo(path);
                count = dInfo.GetFiles().Length;
                path += ".external\\";                
                if (Directory.Exists(path)) {
                    dInfo = new DirectoryInfo(path);
                    count += dInfo.GetFiles().Length;
                }                   
            }
            catch (Exception e)
            {
                Console.WriteLine(e);                
            }
            return count;           
        }

        /// <summary>
        /// Makes sure the parent directory of rawPath exists; Directory.Create also creates missing
        /// intermediate folders. If FileInfo rejects the path, the method returns silently, but
        /// exceptions from Create are not caught.
        /// </summary>
        public static void CreateFolder(string rawPath)
        {
            FileInfo file;
            try
            {
                file = new FileInfo(rawPath);
            }
            catch (Exception)
            {
                return;
            }

            if (!file.Directory.Exists)
            {
                file.Directory.Create();
            }
        }

        /// <summary>
        /// File.Delete does nothing for a path that doesn't exist. IOException (for example a file
        /// in use) is only printed, while other exceptions such as UnauthorizedAccessException
        /// reach the caller.
        /// </summary>
        public static void RemoveFile(string rawPath)
        {
            try
            {
                File.Delete(rawPath);
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message);                
            }
                        
        }

        /// <summary>
        /// Matches the extension case-insensitively, so "Book.PDF" gives PDF; ACSM files come out
        /// as UNKNOWN here, unlike GetFileType below.
        /// </summary>
        public static RECORD_TYPE GetBookType(string url)
        {
            if (url.ToLower().EndsWith(".pdf"))
            {
                return RECORD_TYPE.PDF;
            }
            else if (url.ToLower().EndsWith(".epub"))
            {
                return RECORD_TYPE.EPUB;
            }
            return RECORD_TYPE.UNKNOWN;
        }

        public static FILE_TYPE GetFileType(string url)
        {
            if (url.ToLower().EndsWith(".pdf"))
            {
                return FILE_TYPE.PDF;
            }
            else if (url.ToLower().EndsWith(".epub"))
            {
                return FILE_TYPE.EPUB;
            }
            else if (url.ToLower().EndsWith(".acsm"))
            {
                return FILE_TYPE.ACSM;
            }
            return FILE_TYPE.UNKNOWN;
        }

        /// <summary>
        /// Decodes an application resource, named by a relative pack URI, into a BitmapImage
        /// through the resource's stream.
        /// </summary>
        public static BitmapImage InitBitmapResource(string uri)
        {
            System.Windows.Resources.StreamResourceInfo streamInfo = System.Windows.Application.GetResourceStream(new Uri(uri, UriKind.Relative));
            BitmapImage tempImage = new BitmapImage();
            tempImage.BeginInit();
            tempImage.StreamSource = streamInfo.Stream;
            tempImage.EndInit();

            return tempImage;
        }

        /// <summary>
        /// Reads the whole file into memory, opening it with FileShare.ReadWrite so other writers
        /// are not blocked. The image is then decoded from a MemoryStream, so the file handle is
        /// released when the reader is disposed. The int cast limits this to files under 2 GB.
        /// </summary>
        public static BitmapImage LoadBitmapFile(string uri)
        {
            byte[] bytes = null;
            FileInfo fileInfo;
            //never directly LoadBitmapFile(uri)
            //Since BitmapImage will not release the actually file resource by itself
            using (var reader = new BinaryReader(File.Open(uri, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                fileInfo = new FileInfo(uri);
                bytes = reader.ReadBytes((int)fileInfo.Length);
                reader.Close();
            }

            BitmapImage tempImage = new BitmapImage();
            tempImage.BeginInit();
            tempImage.StreamSource = new MemoryStream(bytes); // here is the magic
            tempImage.EndInit();
            tempImage.CacheOption = BitmapCacheOption.OnLoad;
            return tempImage;
        }

        /// <summary>
        /// Inverts every byte in place with no channel skipped, so any alpha byte in the buffer is
        /// inverted too; 0x20 becomes 0xDF.
        /// </summary>
        public static void BitmapInvertColor(byte[] bytes)
        {
            int num = bytes.Length;
            for (int i = 0; i < num; i++)
            {
                bytes[i] = (byte)(255 - bytes[i]);
            }
        }

        /// <summary>
        /// Color is a struct, so only the copy is changed and returned; alpha is kept. (10, 200,
        /// 255) becomes (245, 55, 0).
        /// </summary>
        public static Color InvertColor(Color color)
        {
            color.R = (byte)(255 - color.R);
            color.G = (byte)(255 - color.G);
            color.B = (byte)(255 - color.B);

            return color;
        }

        /// <summary>
        /// Packs the colour as 0xRRGGBB and drops alpha; R=1, G=2, B=3 gives 65536 + 512 + 3 =
        /// 66051.
        /// </summary>
        public static uint GetColorNumber(Color color)
        {
            return (uint)(color.R * 65536 + color.G * 256 + color.B);
        }

        /// <summary>
        /// Prefixes a fresh GUID in its default hyphenated form with "urn:uuid:".
        /// </summary>
        public static string GenerateUUID()
        {
            return "urn:uuid:" + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Returns the native comparison result when location_compare reports SUCCESS, otherwise
        /// -2, which is also outResult's starting value and so doubles as the failure result.
        /// </summary>
        public static int CompareLocation(IntPtr location1, IntPtr location2)
        {
            int outResult = -2;
            if (RMSDK_API.location_compare(location1, location2, ref outResult) == RET_CODE.SUCCESS)
            {
                return outResult;
            }
            return -2;
        }

        /// <summary>
        /// Returns the cached image if one is set, otherwise a new BitmapImage for a pack URI into
        /// the DigitalEditionsPreview assembly's Assets. The new image is not stored in the field.
        /// </summary>
        public static BitmapImage GetMissingBanner()
        {
            if (ModelUtils.MissingBanner == null)
                return new BitmapImage(new Uri("/DigitalEditionsPreview;component/Assets/ThumbnailTag_missing_bg.png", UriKind.Relative));
            else
                return ModelUtils.MissingBanner;
        }

        public static BitmapImage GetExpirationBanner()
        {
            if (ModelUtils.ExpirationBanner == null)
                return new BitmapImage(new Uri("/DigitalEditionsPreview;component/Assets/ThumbnailTag_redbg.png", UriKind.Relative));
            else
                return ModelUtils.ExpirationBanner;

        }

        public static BitmapImage GetNewBanner()
        {
            if (ModelUtils.NewBanner == null)
                return new BitmapImage(new Uri("/DigitalEditionsPreview;component/Assets/ThumbnailTag_New_bg.png", UriKind.Relative));
            else
                return ModelUtils.NewBanner;

        }

        public static BitmapImage GetErrorBanner()
        {
            if (ModelUtils.ErrorBanner == null)
                return new BitmapImage(new Uri("/DigitalEditionsPreview;component/Assets/ThumbnailTagError.png", UriKind.Relative));
            else
                return ModelUtils.ErrorBanner;
        }

        /// <summary>
        /// Same pattern as GetMissingBanner, for the loan tag image.
        /// </summary>
        public static BitmapImage GetLoanBanner()
        {
            if (ModelUtils.LoanBanner == null)
                return new BitmapImage(new Uri("/DigitalEditionsPreview;component/Assets/ThumbnailTag_yellow_bg.png", UriKind.Relative));
            else
                return ModelUtils.LoanBanner;
        }
    }
}
