/*
 * Wraps the account web calls for the signed-in user: renaming, password change, avatar upload and
 * fetch, and meeting-room option changes. Each method builds a request model from App.UserName and
 * App.Password and sends it through a short-lived generic BaseService bound to one endpoint path.
 * Success is whatever HandleResult reports for the reply. Avatar upload first runs the image
 * through CompressImageToAvalialeSize, which uses GetImageExtension to name a temporary file and
 * GetPicThumbnail to re-encode it at falling quality. ChangePassword is the only method that
 * writes back to App and the stored settings.
 */
using System;
using System.IO;
using System.Text;
using SydaTia.Service;
using SydaTia.Models;
using SydaTia.ViewModels;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using SydaTia.Models.Request;
using SydaTia.Models.Response;

namespace SydaTia.ServiceLogic
{
    public class AccountService : BaseService
    {
        #region 构造函数

        /// <summary>
        /// Bootstrap.Initialize runs on every construction, before any request method can be
        /// called.
        /// </summary>
        public AccountService()
        {
            Bootstrap.Initialize();
        }

        #endregion

        #region ModifyUserInfo

        /// <summary>
        /// 修改用户信息
        /// </summary>
        public bool ModifyUserInfo(string newName)
        {
            // The using block disposes the endpoint service once the reply is handled; the method
            // returns the HandleResult value for the posted response.
            using (var vBaseService = new BaseService<ResultWithData<DataModel>>("appapi/modifyUserInfo"))
            {
                ModifyUserInfoModel vModifyUserInfoModel = new ModifyUserInfoModel(App.UserName,App.Password);
                vModifyUserInfoModel.NickName = newName;

                return vBaseService.PostData(vModifyUserInfoModel).HandleResult();
            }
        } 
        #endregion

        #region ModifyUserPassword

        /// <summary>
        /// 修改用户密码
        /// </summary>
        /// <param name="oldPW">旧密码</param>
        /// <param name="newPW">新密码</param>
        /// <returns>true:修改成功；false:修改失败</returns>
        public bool ChangePassword(string oldPW,string newPW)
        {
            using (var vBaseService = new BaseService<ResultWithData<DataModel>>("appapi/changePassword"))
            {
                ChangePasswordModel vModifyPasswordModel = new ChangePasswordModel(App.UserName, App.Password);
                // The old password is sent after passing through BaseTokenDataModel.MD5Hash, while
                // the new one is sent as typed.
                vModifyPasswordModel.OldPassword = BaseTokenDataModel.MD5Hash(oldPW);
                vModifyPasswordModel.NewPassword = newPW;

                if (vBaseService.PostData(vModifyPasswordModel).HandleResult())
                {
                    // App.Password is replaced with the hashed new password only after the server
                    // accepts the change, so later requests built from App keep matching. The
                    // stored password in settings follows only when auto-login is on, and nothing
                    // here calls Save on the settings.
                    App.Password = BaseTokenDataModel.MD5Hash(newPW);
                    if (Properties.Settings.Default.AutoLogin)
                    {
                        Properties.Settings.Default.StoredPwd = App.Password;
                    }
                    return true;
                }
                return false;
             
            }
        } 
        #endregion

        #region UploadUserLogo

        /// <summary>
        /// 上传用户头像
        /// </summary>
        public string UploadUserLogo(string imagePath)
        {
            using (var vBaseService = new BaseService<ResultWithData<ImageDataModel>>("appapi/uploadUserLogo"))
            {
                UploadUserLogoModel vUploadUserLogoModel = new UploadUserLogoModel(App.UserName,App.Password);
                ResultWithData<ImageDataModel> vResult = null;
                // The stream opens either the original path or the compressed temporary copy. It
                // is closed before the result is checked, and the upload sends it under the form
                // field name imgFile.
                using (FileStream vFileStream = File.Open(CompressImageToAvalialeSize(imagePath,70), FileMode.Open, FileAccess.Read,
                                                    FileShare.Read))
                {
                    vResult = vBaseService.UploadFile("imgFile", vFileStream, vUploadUserLogoModel);
                }
                // On failure an empty string is returned rather than null, so callers test for an
                // empty path.
                if (vResult.HandleResult())
                {
                    return vResult.Data.ImgFile;
                }
                else
                {
                    return "";
                }


            }
        
        } 

        #endregion

        #region GetUserLogo

        /// <summary>
        /// 获取当前用户头像
        /// </summary>
        public string GetUserLogo()
        {
            using (var vBaseService = new BaseService<ResultWithData<ImageDataModel>>("appapi/getUserLogo"))
            {
                BaseTokenDataModel vBaseTokenDataModel = new BaseTokenDataModel(App.UserName, App.Password );
                ResultWithData<ImageDataModel> vResult = null;

                // This call uses GetData rather than PostData. It returns the reply's ImgFile on
                // success and an empty string otherwise.
                vResult = vBaseService.GetData(vBaseTokenDataModel);
                if (vResult.HandleResult())
                {
                    return vResult.Data.ImgFile;
                }
                else
                {
                    return "";
                }


            }

        } 
        #endregion

        /// <summary>
        /// 修改会议室
        /// </summary>
        public bool ModifyConfRoom(ZSConfModel vModel)
        {
            using (var vBaseService = new BaseService<SimpleResult>("appapi/zsconfModify"))
            {
                ZSConfDataModel vZSConfDataModel = new ZSConfDataModel(App.UserName, App.Password);
                // Each boolean option becomes the Yes or No member of its own status enum, cast to
                // int, because the request model carries integers.
                vZSConfDataModel.OptionJbh = vModel.OptionJbh ? (int)OptionJbhStatus.Yes : (int)OptionJbhStatus.No;
                vZSConfDataModel.OptionVideoHost = vModel.OptionVideoHost ? (int)OptionVideoHostStatus.Yes : (int)OptionVideoHostStatus.No;
                vZSConfDataModel.OptionVideoParticipants = vModel.OptionVideoParticipants ? (int)OptionVideoParticipantsStatus.Yes : (int)OptionVideoParticipantsStatus.No;
                vZSConfDataModel.HostKey = vModel.HostKey;
                vZSConfDataModel.MeetingNumber = vModel.MeetingNumber;

                return vBaseService.PostData(vZSConfDataModel).HandleResult();
            }
        }

        #region CompressImageToAvalialeSize

        /// <summary>
        /// compress the given image into a temporary file of avaliable size
        /// </summary>
        /// <param name="imagePath"></param>
        /// <param name="compressRatio"></param>
        /// <returns></returns>
        public string CompressImageToAvalialeSize(string imagePath, int compressRatio = 70)
        {
            System.IO.FileInfo vFileInfo = new FileInfo(imagePath);

            String vImagePathTemp = "";
            // Files of 256 KB (262144 bytes) or less are returned unchanged, because
            // vImagePathTemp stays empty and the second block is skipped.
            if (vFileInfo.Length > 256 * 1024)
            {
                // The source is opened only to read its format and is disposed at once, so it does
                // not hold the file while GetPicThumbnail opens it again.
                System.Drawing.Image imgSource = System.Drawing.Image.FromFile(imagePath);
                string extension = GetImageExtension(imgSource);
                imgSource.Dispose();
                // The temporary copy is always named avatar in AppPath, with the matched format
                // name as extension, e.g. avatar.Jpeg. Any earlier copy is deleted first, so every
                // call, including each recursive one, starts from a fresh file.
                vImagePathTemp = Path.Combine(BizVCInitTask.AppPath, String.IsNullOrEmpty(extension)?"avatar":"avatar." + extension);
                if (File.Exists(vImagePathTemp))
                {
                    File.Delete(vImagePathTemp);
                }

            }

            if (!String.IsNullOrEmpty(vImagePathTemp))
            {
                // a failed save leaves no temporary file, so the original image is used
                if (!GetPicThumbnail(imagePath, vImagePathTemp, compressRatio))
                {
                    return imagePath;
                }
                System.IO.FileInfo vFileInfoTemp = new FileInfo(vImagePathTemp);
                // the quality is lowered in steps of 10, to no less than 10
                if (vFileInfoTemp.Length > 256 * 1024 && compressRatio > 10)
                {
                    // Each retry re-encodes the original file, not the previous copy. From the
                    // default 70 that is at most seven encodings, and at quality 10 the copy is
                    // returned even if it is still over 256 KB.
                    return CompressImageToAvalialeSize(imagePath,compressRatio - 10);
                }

                imagePath = vImagePathTemp;
            }

            return imagePath;
        } 
        #endregion

        #region 压缩图片

        /// <summary>
        /// Compress Image
        /// </summary>
        /// <param name="sFile">原图片路径，如：c:\test.jpg</param>
        /// <param name="outPath">输出路径：如：d:\test.jpg</param>
        /// <param name="quality">压缩质量 1-100</param>
        /// <returns></returns>
        public static bool GetPicThumbnail(string sFile, string outPath, int quality)
        {
            // Loading sits outside the try block, so a missing or unreadable source file throws to
            // the caller instead of returning false.
            System.Drawing.Image image = System.Drawing.Image.FromFile(sFile);
            ImageFormat tFormat = image.RawFormat;

            EncoderParameters ep = new EncoderParameters();
            long[] qy = new long[1];
            qy[0] = quality;     //设置压缩的比例1-100
            EncoderParameter eParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qy);
            ep.Param[0] = eParam;
            try
            {

                // The first encoder whose FormatDescription is exactly JPEG is used with the
                // quality parameter, so the output is JPEG whatever the source format. If none is
                // found, the image is saved in its original format and the quality setting is not
                // applied.
                ImageCodecInfo[] arrayICI = ImageCodecInfo.GetImageEncoders();
                ImageCodecInfo jpegICIinfo = null;
                for (int x = 0; x < arrayICI.Length; x++)
                {
                    if (arrayICI[x].FormatDescription.Equals("JPEG"))
                    {
                        jpegICIinfo = arrayICI[x];
                        break;
                    }
                }
                if (jpegICIinfo != null)
                {
                    image.Save(outPath, jpegICIinfo, ep);//outPath是压缩后的新路径 
                }
                else
                {
                    image.Save(outPath, tFormat);
                }
                return true;
            }
            catch
            {



                // Any exception while saving is reported as false, and the finally block still
                // disposes the image and the encoder parameters.
                return false;
            }
            finally
            {
                image.Dispose();
                ep.Dispose();
            }
        }

        #endregion

        #region GetImageExtension

        /// <summary>
        /// Compares the image's RawFormat Guid with each public static ImageFormat property and
        /// returns the first matching property name, e.g. Png. With no match it returns an empty
        /// string.
        /// </summary>
        public string GetImageExtension(System.Drawing.Image p_Image)
        {
            System.Reflection.PropertyInfo[] pty = typeof(System.Drawing.Imaging.ImageFormat).
                GetProperties(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            for (int i = 0; i != pty.Length; i++)
                if ((pty[i].GetValue(null, null) as System.Drawing.Imaging.ImageFormat).Guid == p_Image.RawFormat.Guid)
                    return pty[i].Name;
            return "";
        } 
        #endregion
    }
}
