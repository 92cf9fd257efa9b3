/*
 * Runs a step-by-step text search over a reader handle, one match per call, in either direction.
 * It keeps a forward range and a backward range of native locations that share a start and end.
 * Init stores the reader and search text and resets both ranges around a start/end pair, or around
 * the single location for a page position. Each Search call runs reader_findText in one direction,
 * then moves the start of both ranges to the match just found, using a signed index to pin range
 * ends at the furthest matches. Dispose releases both ranges.
 */
using System;
using System.Text;
using System.Windows;
using DE.Model.VO;

namespace DE.Model.Utils
{
    public class SearchProcessor:IDisposable
    {
        /// <summary>
        /// The forward range starts after the latest match. The backward range starts at the latest
        /// match's start and runs toward the opposite end.
        /// </summary>
        private RangeVO ForwardSearchRange = new RangeVO();
        private RangeVO BackwardSearchRange = new RangeVO();
  
        /// <summary>
        /// currentSearchIndex is the signed position of the latest match: forward steps add,
        /// backward steps subtract. minSearchIndex and maxSearchIndex record the furthest positions
        /// reached in each direction. An index of 0 means no match since the last Reset.
        /// </summary>
        private int minSearchIndex = 0;
        private int maxSearchIndex = 0;
        private int currentSearchIndex = 0;
  
        private IntPtr ReaderHandle;

        private string _stringToFind;
        public string StringToFind
        {
            get { return _stringToFind; }
            private set { _stringToFind = value; }
        }

        public SearchProcessor()
        {        
        }

        public void Init(IntPtr readerHandle, string stringToFind,double pagePosition)
        {
            IntPtr currentLocation =RMSDK_API.reader_getLocationByPosition(readerHandle,pagePosition);

            // The page position gives a single location, so both ranges start out collapsed with
            // start equal to end.
            Init(readerHandle, stringToFind, currentLocation, currentLocation);

            RMSDK_API.location_release(currentLocation);
        }

        public void Init(IntPtr readerHandle,string stringToFind,IntPtr startLocation,IntPtr endLocation)
        {
            ReaderHandle = readerHandle;
            StringToFind = stringToFind;

            Reset(startLocation, endLocation);
        }
       
        private void Reset(IntPtr startLocation, IntPtr endLocation)
        {
            ForwardSearchRange.StartLocation = startLocation;
            ForwardSearchRange.EndLocation = endLocation;
            // The backward range is the same pair swapped, so a backward search runs from
            // endLocation toward startLocation.
            BackwardSearchRange.StartLocation = endLocation;
            BackwardSearchRange.EndLocation = startLocation;

            // Zeroing the index makes the next Search act as a first search, which calls the
            // native search even when the range is collapsed.
            minSearchIndex = 0;
            maxSearchIndex = 0;
            currentSearchIndex = 0;
        }

        #region IDisposable Members

        public void Dispose()
        {
            ForwardSearchRange.Dispose();
            BackwardSearchRange.Dispose();
        }

        #endregion

        public RangeVO Search(bool isForward)
        {
            // The trailing "\0" makes the UTF-8 bytes a NUL-terminated string for the native call.
            byte[] byteStringToFind = System.Text.Encoding.UTF8.GetBytes(StringToFind + "\0");

            IntPtr rangeStartLocation = System.IntPtr.Zero;
            IntPtr rangeEndLocation = System.IntPtr.Zero;

            int result;
            int changeSearchIndex;

            if(isForward)
            {
                // A collapsed range after earlier matches counts as not found without calling the
                // native search. On the first search (index 0), the call runs even on a collapsed
                // range.
                if(ModelUtils.CompareLocation(ForwardSearchRange.StartLocation,ForwardSearchRange.EndLocation)!= 0 || currentSearchIndex == 0)
                {
                    result = RMSDK_API.reader_findText(ReaderHandle, ForwardSearchRange.StartLocation, ForwardSearchRange.EndLocation,
                    SEARCH_FLAGS.SF_WRAP, byteStringToFind, ref rangeStartLocation, ref rangeEndLocation);
                }
                else
                {
                    result = 0;
                }            
            
                // The step skips 0 when the direction turns, so the index never returns to 0 after
                // a match. From -1 it goes to 1 (-1 + 2); from -2 it goes to -1. The backward step
                // at 105 does the mirror: 1 goes to -1.
                changeSearchIndex = currentSearchIndex == -1 ? 2 : 1; 
            }
            else
            {
                if (ModelUtils.CompareLocation(BackwardSearchRange.StartLocation, BackwardSearchRange.EndLocation) != 0 || currentSearchIndex == 0)
                {
                    result = RMSDK_API.reader_findText(ReaderHandle, BackwardSearchRange.StartLocation, BackwardSearchRange.EndLocation,
                          SEARCH_FLAGS.SF_BACK | SEARCH_FLAGS.SF_WRAP, byteStringToFind, ref rangeStartLocation, ref rangeEndLocation);
                }
                else
                {
                    result = 0;
                }
                changeSearchIndex = currentSearchIndex ==1 ? -2 : -1;                          
            }

            //Get found
            if (result == 1)
            {
                currentSearchIndex +=changeSearchIndex;

                // A match beyond every earlier forward match pins the backward range's end to that
                // match's end. A match beyond every earlier backward match pins the forward
                // range's end to that match's start.
                if (currentSearchIndex > maxSearchIndex)
                {
                    maxSearchIndex = currentSearchIndex;
                    //constrain search direction searches in order
                    BackwardSearchRange.EndLocation = rangeEndLocation;
                }
                else if (currentSearchIndex < minSearchIndex)
                {
                    minSearchIndex = currentSearchIndex;
                    //constrain search direction searches in order
                    ForwardSearchRange.EndLocation = rangeStartLocation;
                }

                // The next forward search begins after this match and the next backward search
                // begins before it, so repeated calls do not return the same match again.
                ForwardSearchRange.StartLocation = rangeEndLocation;
                BackwardSearchRange.StartLocation = rangeStartLocation;

                RangeVO foundRange = new RangeVO();
                foundRange.StartLocation = rangeStartLocation;
                foundRange.EndLocation = rangeEndLocation;
                // The native locations from reader_findText are released once they have been
                // assigned to foundRange.
                RMSDK_API.location_release(rangeStartLocation);
                RMSDK_API.location_release(rangeEndLocation);

                return foundRange;
            }
            //Hit boundary without get found
            else if (currentSearchIndex != 0)
            {
               // Nothing was found after earlier matches: the current range ends become the new
               // start/end, and the indices go back to 0.
               if( isForward)
                {
                    Reset(ForwardSearchRange.EndLocation, ForwardSearchRange.StartLocation);
                }
               else
                {
                    Reset(BackwardSearchRange.StartLocation, BackwardSearchRange.EndLocation);
                }
                // An empty RangeVO means the search hit a boundary after earlier matches. Null (at
                // 151) means the first search since a reset found nothing.
                return new RangeVO();
            }

            return null;
        }

    }
}
