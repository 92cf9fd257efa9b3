/*
 * Pairs a string buffer with an integer size for ACSM data.
 */
using System;

namespace DE.Model.Utils
{
    public struct ACSM_DATA
    {
        public String buffer;
        public int bufferSize;
    }
}
