/*
 * Handles the client version check and self-update: it reads the local version from Config, asks
 * the server for the newest version, then downloads an installer and launches it. Download and
 * RunNewestInstallPackage share the fixed path Installer.exe under BizVCInitTask.AppPath, so
 * Download must finish before the installer is run. If the file is absent, running it does
 * nothing.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SydaTia.Service;
using SydaTia.Models.Request;
using SydaTia.Models.Response;

namespace SydaTia.ServiceLogic
{
    public class AppService : BaseService
    {
        #region 构造函数

        public AppService()
        {
            Bootstrap.Initialize();
        }

        #endregion
        /// <summary>
        /// 获取当前系统版本信息
        /// </summary>
        /// <returns>系统版本</returns>
        public string GetAppCurrentVersion()
        {
            return Config.GetInstance().Version;
        }

        /// <summary>
        /// 获取最新版本信息
        /// </summary>
        /// <returns>最新版本</returns>
        public CheckingVerstionResult GetNewestVersionInformation()
        {
            using (var vBaseService = new BaseService<CheckingVerstionResult>("clientapi/checkVersion"))
            {
                var checkUpdateModel = new CheckUpdateModel(SydaTia.Service.Config.GetInstance());
                var result = vBaseService.GetData(checkUpdateModel);
                if (result.HandleResult())
                {
                    return result;
                }
                // A failed check gives null rather than an empty result, so callers must test for
                // null.
                return null;
            }
        }

        public async Task Download(string url, IProgress<double> progress, CancellationToken token)
        {
            using (var vBaseService = new BaseService<SimpleResult>(""))
            {
                var path = Path.Combine(BizVCInitTask.AppPath, "Installer.exe");
                // Any previous installer is deleted before the stream opens, so a partial earlier
                // download is not reused. The stream is closed in finally even when the download
                // faults or is cancelled through the token.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate,
                         FileAccess.ReadWrite);

                try
                {
                    await vBaseService.Download(url, progress, fileStream, token);
                }
                finally
                {
                    fileStream.Close();
                }
            }
        }

        public void RunNewestInstallPackage()
        {
            string installPath = Path.Combine(BizVCInitTask.AppPath, "Installer.exe");
            if (File.Exists(installPath))
            {
                System.Diagnostics.Process Proc = new System.Diagnostics.Process();
                Proc.StartInfo.UseShellExecute = true;
                Proc.StartInfo.FileName = installPath;
                Proc.StartInfo.CreateNoWindow = false;
                Proc.Start();

                // After starting the installer through the shell, this process waits two seconds
                // and exits with code 1, so the method does not return when the installer file
                // exists.
                System.Threading.Thread.Sleep(2000);

                Environment.Exit(1);
            }
        }

    }
}
