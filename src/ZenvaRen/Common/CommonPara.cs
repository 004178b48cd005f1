/*
 * Holds process-wide static settings: the per-user documents folder, version strings, the text of
 * the last request error, counters for script editing, and the service endpoint URLs. Each URL
 * property is rebuilt on every read by appending a fixed endpoint name to ServerUrl. Changing
 * ServerUrl at run time therefore moves every endpoint at once, and ServerUrl must carry its own
 * trailing separator, so a base of "X/" gives "X/EmailLogin". All fields are plain mutable statics
 * with no locking.
 */
using System;
using System.Configuration;
using System.IO;

namespace ZenvaRen.Common
{
    /// <summary>
    /// 公共参数
    /// </summary>
    public static class CommonPara
    {
        #region 程序参数

        /// <summary>
        /// 文档目录
        /// </summary>
        public static string GmDocumentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ZenvaRen");

        /// <summary>
        /// 内部版本
        /// </summary>
        public static string InternalVersion = "1";

        /// <summary>
        /// 系统版本
        /// </summary>
        public static string OsVersion = Environment.OSVersion.ToString();

        /// <summary>
        /// 请求返回的错误信息
        /// </summary>
        public static string PostGetErrInfor = "";

        #endregion

        #region 编辑脚本参数

        /// <summary>
        /// GraphEditorScript holds a fixed name, not script content. The editing fields after it
        /// start empty or at zero.
        /// </summary>
        public static string GraphEditorScript = "GraphEditorScript";
        public static string FilmIntroMD5 = "";
        /// <summary>
        /// TotalPageNum, LastEditPageNum and FinishCount are ints starting at 0, and nothing here
        /// ties them together, so LastEditPageNum is not kept at or below TotalPageNum.
        /// </summary>
        public static int TotalPageNum = 0;
        public static int LastEditPageNum = 0;
        public static int FinishCount = 0;
        /// <summary>
        /// Both times are stored as strings, so no date parsing or time-zone conversion happens in
        /// this class.
        /// </summary>
        public static string CreatTime = "";
        public static string LastEditTime = "";

        #endregion

        #region 服务地址

        /// <summary>
        /// 服务地址，读取配置ServerUrl
        /// </summary>
        public static string ServerUrl = ConfigurationManager.AppSettings["ServerUrl"] ?? "";

        /// <summary>
        /// Endpoints are read-only properties, not fields, so each read reflects the current
        /// ServerUrl. If the ServerUrl key is missing from AppSettings, ServerUrl is empty and each
        /// property returns only the bare name, such as "AppCollectUserInfor".
        /// </summary>
        public static string AppCollectUserInforUrl { get { return ServerUrl + "AppCollectUserInfor"; } }
        public static string ChangeEmailUrl { get { return ServerUrl + "ChangeEmail"; } }
        public static string ChangePwdUrl { get { return ServerUrl + "ChangePwd"; } }
        public static string CheckEmailUrl { get { return ServerUrl + "CheckEmail"; } }
        public static string CheckNickNameUrl { get { return ServerUrl + "CheckNickName"; } }
        public static string CheckVerifyEmailUrl { get { return ServerUrl + "CheckVerifyEmail"; } }
        public static string CleanMovieFileUrl { get { return ServerUrl + "CleanMovieFile"; } }
        /// <summary>
        /// The spelling CreatMovieFile is part of the request path, so renaming it changes the URL
        /// the server receives.
        /// </summary>
        public static string CreatMovieFileUrl { get { return ServerUrl + "CreatMovieFile"; } }
        public static string DeleteEditMovieUrl { get { return ServerUrl + "DeleteEditMovie"; } }
        public static string DownloadOfflineFileUrl { get { return ServerUrl + "DownloadOfflineFile"; } }
        public static string EmailLoginUrl { get { return ServerUrl + "EmailLogin"; } }
        public static string FileIntroAndQiniuUrl { get { return ServerUrl + "FileIntroAndQiniu"; } }
        public static string GetEditMovieInforUrl { get { return ServerUrl + "GetEditMovieInfor"; } }
        public static string GetFtpMobileConnectUrl { get { return ServerUrl + "GetFtpMobileConnect"; } }
        public static string GetFtpQrKeyUrl { get { return ServerUrl + "GetFtpQrKey"; } }
        public static string GetGmsUrl { get { return ServerUrl + "GetGms"; } }
        public static string GetLoginQrKeyUrl { get { return ServerUrl + "GetLoginQrKey"; } }
        public static string GetMovieDoingInforUrl { get { return ServerUrl + "GetMovieDoingInfor"; } }
        public static string GetSkinListUrl { get { return ServerUrl + "GetSkinList"; } }
        public static string GetUserFileUrl { get { return ServerUrl + "GetUserFile"; } }
        public static string GetUserMovieNumUrl { get { return ServerUrl + "GetUserMovieNum"; } }
        public static string GiveUpEditMovieUrl { get { return ServerUrl + "GiveUpEditMovie"; } }
        public static string MovieShowByIdUrl { get { return ServerUrl + "MovieShowById"; } }
        public static string MovieShowListUrl { get { return ServerUrl + "MovieShowList"; } }
        public static string MovieShowRandomUrl { get { return ServerUrl + "MovieShowRandom"; } }
        public static string MovieShowScriptUrl { get { return ServerUrl + "MovieShowScript"; } }
        public static string OperateMovieFileUrl { get { return ServerUrl + "OperateMovieFile"; } }
        public static string ReplayOfflineReasonUrl { get { return ServerUrl + "ReplayOfflineReason"; } }
        public static string ReportMovieFinishCountUrl { get { return ServerUrl + "ReportMovieFinishCount"; } }
        public static string ScoreOnlineMovieUrl { get { return ServerUrl + "ScoreOnlineMovie"; } }
        public static string SearchDbInforUrl { get { return ServerUrl + "SearchDbInfor"; } }
        public static string SendVerifyEmailUrl { get { return ServerUrl + "SendVerifyEmail"; } }
        public static string SetupMovieUploadUrl { get { return ServerUrl + "SetupMovieUpload"; } }
        public static string UpdateEditMovieInforUrl { get { return ServerUrl + "UpdateEditMovieInfor"; } }
        public static string UpdatePostUrl { get { return ServerUrl + "UpdatePost"; } }
        public static string UpdateUserLocationUrl { get { return ServerUrl + "UpdateUserLocation"; } }
        public static string UrgeOnlineMovieUrl { get { return ServerUrl + "UrgeOnlineMovie"; } }
        public static string UserMovieFileCheckUrl { get { return ServerUrl + "UserMovieFileCheck"; } }
        public static string UserQrLoginUrl { get { return ServerUrl + "UserQrLogin"; } }

        #endregion
    }
}
