/*
 * Pairs a FileInfo with a date stored separately for that file.
 */
using System;
using System.IO;

namespace SydaTia.ViewModels
{
    public class VideoFileInfo
    {
        public FileInfo FileInfo { get; set; }

        public DateTime FileDateTime { get; set; }
    }
}
