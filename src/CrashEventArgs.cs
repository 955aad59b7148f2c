/*
 * Carries crash text lines that handlers append to; the list starts empty so they can add
 * directly.
 */
using System;
using System.Collections.Generic;

namespace Briviro
{
    public class CrashEventArgs : EventArgs
    {
        public List<string>  CrashInfoList { get; set; }

        public CrashEventArgs()
        {
            CrashInfoList = new List<string>();
        }
    }
}
