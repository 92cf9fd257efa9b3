/*
 * Steps a TEXT_SIZE one level up or down along the fixed chain SMALL, MEDIUM, LARGE, EXTRA_LARGE,
 * ULTRA_LARGE, and holds a table of five numeric size values.
 */
namespace DE.Utils
{
    public static class TextSizeUtil
    {
        public static uint[] TEXT_SIZE_VALUES = 
        {
            9,
            13,
            17,
            21,
            25
        };

        /// <summary>
        /// ULTRA_LARGE has no successor, so it maps to UNKNOWN, as does any value outside the
        /// chain; callers must check for UNKNOWN before applying the result.
        /// </summary>
        public static TEXT_SIZE getNext(TEXT_SIZE ts)
        {
            switch (ts)
            {
                case TEXT_SIZE.SMALL:   return TEXT_SIZE.MEDIUM;
                case TEXT_SIZE.MEDIUM:  return TEXT_SIZE.LARGE;
                case TEXT_SIZE.LARGE:   return TEXT_SIZE.EXTRA_LARGE;
                case TEXT_SIZE.EXTRA_LARGE: return TEXT_SIZE.ULTRA_LARGE;
                default:                return TEXT_SIZE.UNKNOWN;
            }
        }

        /// <summary>
        /// Mirror of getNext: SMALL, the bottom of the chain, and any unlisted value yield UNKNOWN.
        /// </summary>
        public static TEXT_SIZE getPrevious(TEXT_SIZE ts)
        {
            switch (ts)
            {
                case TEXT_SIZE.MEDIUM:       return TEXT_SIZE.SMALL;
                case TEXT_SIZE.LARGE:        return TEXT_SIZE.MEDIUM;
                case TEXT_SIZE.EXTRA_LARGE:  return TEXT_SIZE.LARGE;
                case TEXT_SIZE.ULTRA_LARGE:  return TEXT_SIZE.EXTRA_LARGE;
                default:                     return TEXT_SIZE.UNKNOWN;
            }
        }
    }
}
