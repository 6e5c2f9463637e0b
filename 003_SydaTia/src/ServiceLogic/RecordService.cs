/*
 * Lists, opens, plays and deletes meeting recordings kept as subfolders of RecordFiles under
 * BizVCInitTask.AppPath. GetAllRecords builds one RecordDataModel per subfolder from its name and
 * creation time. The other methods take the folder path from such a model. Playback opens a fixed
 * file name with the shell's default application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using SydaTia.Models;
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using System.Windows;

namespace SydaTia.ServiceLogic
{
    public class RecordService
    {
        public RecordService() { }
        /// <summary>
        /// Only the immediate subfolders become records, and files lying directly in RecordFiles
        /// are ignored. The list keeps the order the file system returns. GetDirectories throws if
        /// RecordFiles does not exist.
        /// </summary>
        public List<RecordDataModel> GetAllRecords() {
            var recordList = new List<RecordDataModel>();
            DirectoryInfo recordFilesDirectory = new DirectoryInfo(System.IO.Path.Combine( BizVCInitTask.AppPath ,"RecordFiles"));
            foreach (DirectoryInfo folder in recordFilesDirectory.GetDirectories())
            {
                    // RecordTime uses "HH", a 24-hour clock, so 14:05 shows as "14:05"; sort on
                    // RecordDateTime instead.
                    recordList.Add(new RecordDataModel()
                    {
                        RecordDate = folder.CreationTime.ToString("yyyy-MM-dd"),
                        RecordName = folder.Name,
                        RecordPath = folder.FullName,
                        RecordTime = folder.CreationTime.ToString("HH:mm"),
                        RecordDateTime = folder.CreationTime
                    }
                    );
            }

            return recordList;
        }

        public void OpenFolder(string folderPath) {
                Process.Start("explorer.exe", folderPath);
        }

        public bool PlayVideo(string folderPath)
        {
            // Only this exact file name is checked. The false result lets the caller report that
            // the folder holds no video.
            string meetingRecFile = Path.Combine(folderPath, "meetingrec_0.mp4");

            if (File.Exists(meetingRecFile))
            {
                Process.Start(meetingRecFile);
                return true;
            }
            else
            {
                return false;
            }

        }
        public bool PlayVoice(string folderPath)
        {
            string audioFilePath = Path.Combine(folderPath, "audio_only.m4a");

            if (File.Exists(audioFilePath))
            {
                Process.Start(audioFilePath);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes a folder's files first, then calls itself for each subfolder, and finally
        /// removes the now-empty folder with the non-recursive Directory.Delete, which needs it
        /// empty. A missing folder returns quietly. A failure inside the try becomes a
        /// RalbeVikUIBizException with the key "videoList_fileCannotAccess".
        /// </summary>
        public void DeleteRecord(string folderPath)
        {

            if (!Directory.Exists(folderPath))
                return;

            DirectoryInfo DirectoryInfoObj = new DirectoryInfo(folderPath);
            FileInfo[] Files = DirectoryInfoObj.GetFiles();
            try
            {
                foreach (FileInfo file in Files)
                {
                    File.Delete(file.FullName);
                }
                if (DirectoryInfoObj.GetDirectories().Length != 0)
                {
                    foreach (DirectoryInfo d in DirectoryInfoObj.GetDirectories())
                    {
                        DeleteRecord(DirectoryInfoObj.ToString()+ "\\"+d.ToString());
                    }
                }
                Directory.Delete(folderPath);
            }
            catch (Exception)
            {
                throw new RalbeVikUIBizException("videoList_fileCannotAccess");
            }
        }

    }
}
