/*
 * Round-trips the desktop client's local files and checks QR image generation. The files are saved
 * login accounts, the movie library, editor scripts and their backups, the recycle list, config,
 * show scripts, upload bookkeeping and transfer logs. Each test fills a singleton Para object,
 * saves it, clears or overwrites the values in memory, loads again and asserts on the loaded
 * values, so a pass shows the values came back from disk. No server is involved. Each test
 * instance gets its own temporary edit folder, and the constructor points
 * GraphScriptPara.EditFilePath at it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using Xunit;
using ZenvaRen.Business;
using ZenvaRen.Common;
using ZXing;

namespace ZenvaRen.Business.Tests
{
    public class LocalFileTests
    {
        /// <summary>
        /// A GUID-named folder under the system temp path. xUnit builds a new instance for each
        /// test, so no two tests share this folder.
        /// </summary>
        private readonly string editPath = Path.Combine(Path.GetTempPath(), "zr" + Guid.NewGuid().ToString("N"));

        public LocalFileTests()
        {
            // 程序启动时建立的目录
            Directory.CreateDirectory(Path.Combine(CommonPara.GmDocumentPath, "ZenvaRens"));
            // Under editPath only RecycleImages is created, so any other subfolder a save needs,
            // such as config in L5, has to be made by the code under test.
            Directory.CreateDirectory(Path.Combine(CommonPara.GmDocumentPath, "GraphEditor", "GraphEditorLibrary"));
            Directory.CreateDirectory(Path.Combine(editPath, "RecycleImages"));
            GraphScriptPara.Instance.EditFilePath = editPath;
        }

        private string ScriptPath
        {
            // The parts are joined with a backslash, giving a Windows-style path; the file name is
            // CommonPara.GraphEditorScript plus the .ges extension.
            get { return editPath + "\\" + CommonPara.GraphEditorScript + ".ges"; }
        }

        [Fact]
        public void L1_LocalUsersRoundTrip()
        {
            UserLoginPara.Instance.LocalUserDic = new Dictionary<string, LocalLoginInfor>
            {
                { "a@zr.test", new LocalLoginInfor { Email = "a@zr.test", NickName = "阿甲", PassWord = "p1" } },
                { "b@zr.test", new LocalLoginInfor { Email = "b@zr.test", NickName = "B", PassWord = "p2" } },
            };
            UserLoginOperate.SaveLocalUserLogin();
            // Setting the dictionary to null proves GetLocalUserLogin rebuilds it from the file
            // instead of keeping the old object.
            UserLoginPara.Instance.LocalUserDic = null;
            UserLoginOperate.GetLocalUserLogin();

            Assert.Equal(2, UserLoginPara.Instance.LocalUserDic.Count);
            Assert.Equal("阿甲", UserLoginPara.Instance.LocalUserDic["a@zr.test"].NickName);
            Assert.Equal("p2", UserLoginPara.Instance.LocalUserDic["b@zr.test"].PassWord);
        }

        [Fact]
        public void L2_MovieLibraryRoundTripAndEmptyStateIsPC()
        {
            UserMovieFilePara.Instance.LocalMovieFileDic = new Dictionary<string, LocalMovieFileInfor>
            {
                { "d1", new LocalMovieFileInfor { MovieName = "星际", DirName = "d1", OwnerId = "7", MovieState = "online" } },
                { "d2", new LocalMovieFileInfor { MovieName = "海上", DirName = "d2", OwnerId = "7", MovieState = "" } },
            };
            MovieLibraryOperate.SaveMovieLibrary();
            MovieLibraryOperate.GetMovieLibrary();

            Dictionary<string, LocalMovieFileInfor> dic = UserMovieFilePara.Instance.LocalMovieFileDic;
            Assert.Equal(2, dic.Count);
            Assert.Equal("星际", dic["d1"].MovieName);
            Assert.Equal("online", dic["d1"].MovieState);
            // The empty MovieState saved for d2 reads back as "PC", while a non-empty state such
            // as "online" is kept as is.
            Assert.Equal("PC", dic["d2"].MovieState);
        }

        [Fact]
        public void L3_ScriptRoundTrip()
        {
            CommonPara.LastEditPageNum = 2;
            CommonPara.FinishCount = 50;
            CommonPara.CreatTime = "2026-12-01";
            MovieLinkPara.Instance.Workid = "w9";
            MovieLinkPara.Instance.Userid = "u3";
            MovieLinkPara.Instance.PopTitle = "副标题";
            MovieLinkPara.Instance.MovieSendFinish = 1;
            MovieLinkPara.Instance.OkCount = 4;
            DateTime lastBackUpTime = DateTime.Now;
            // The script stores the pages together with the CommonPara and MovieLinkPara values
            // set above. lastBackUpTime is passed by ref because a save can take a backup and move
            // it forward, as the backup test shows.
            GraphScriptOperate.SaveGraphEditorScript(new Dictionary<string, string> { { "1.jpg", "第一页" }, { "2.jpg", "second" } }, ScriptPath, ref lastBackUpTime);

            // Resetting some of these values lets the asserts show that GetScriptInfo restores
            // them from the file.
            CommonPara.LastEditPageNum = 0;
            CommonPara.FinishCount = 0;
            MovieLinkPara.Instance.Workid = "";
            MovieLinkPara.Instance.OkCount = 0;
            Dictionary<string, string> pages = GraphScriptOperate.GetScriptInfo(ScriptPath, false);

            Assert.Equal("第一页", pages["1.jpg"]);
            Assert.Equal("second", pages["2.jpg"]);
            // TotalPageNum is the number of page entries read back, 2 here.
            Assert.Equal(2, CommonPara.TotalPageNum);
            // FilmIntroMD5 is the MD5 of each file name followed by its text, joined in page
            // order: "1.jpg" + "第一页" + "2.jpg" + "second".
            Assert.Equal(CommonMethod.GetMD5("1.jpg第一页2.jpgsecond"), CommonPara.FilmIntroMD5);
            Assert.Equal(2, CommonPara.LastEditPageNum);
            Assert.Equal(50, CommonPara.FinishCount);
            Assert.Equal("2026-12-01", CommonPara.CreatTime);
            Assert.Equal("w9", MovieLinkPara.Instance.Workid);
            Assert.Equal("u3", MovieLinkPara.Instance.Userid);
            Assert.Equal("副标题", MovieLinkPara.Instance.PopTitle);
            Assert.Equal(1, MovieLinkPara.Instance.MovieSendFinish);
            Assert.Equal(4, MovieLinkPara.Instance.OkCount);
        }

        [Fact]
        public void L3_CutOffScriptIsNotReadAsComplete()
        {
            DateTime lastBackUpTime = DateTime.Now;
            GraphScriptOperate.SaveGraphEditorScript(new Dictionary<string, string> { { "1.jpg", "第一页" }, { "2.jpg", "第二页" } }, ScriptPath, ref lastBackUpTime);
            string script = File.ReadAllText(ScriptPath);
            // Cutting the file just before the second page leaves the XML unclosed, so loading
            // must throw an XmlException instead of returning a partial page list; ThrowsAny also
            // accepts subclasses.
            File.WriteAllText(ScriptPath, script.Substring(0, script.IndexOf("2.jpg")));

            Assert.ThrowsAny<XmlException>(() => GraphScriptOperate.GetScriptInfo(ScriptPath, false));
        }

        [Fact]
        public void L3_BackupWhenPageEmptyAndLastBackupAMinuteOld()
        {
            // A page holding only a space, together with a last backup two minutes old, is the
            // case that is expected to produce a backup.
            Dictionary<string, string> pages = new Dictionary<string, string> { { "1.jpg", "text" }, { "2.jpg", " " } };
            DateTime lastBackUpTime = DateTime.Now.AddMinutes(-2);
            GraphScriptOperate.SaveGraphEditorScript(pages, ScriptPath, ref lastBackUpTime);

            // The backup sits next to the script with the .gesBak extension, and the save moves
            // lastBackUpTime to about now.
            string backupPath = Path.ChangeExtension(ScriptPath, ".gesBak");
            Assert.True(File.Exists(backupPath));
            Assert.True(DateTime.Now - lastBackUpTime < TimeSpan.FromMinutes(1));

            // 刚备份过：不再备份
            File.Delete(backupPath);
            // lastBackUpTime now holds the time the previous save set, so a second save within the
            // minute writes no backup.
            GraphScriptOperate.SaveGraphEditorScript(pages, ScriptPath, ref lastBackUpTime);
            Assert.False(File.Exists(backupPath));

            // 一小时前备份过：按总分钟数计，再备份
            lastBackUpTime = DateTime.Now.AddMinutes(-60);
            GraphScriptOperate.SaveGraphEditorScript(pages, ScriptPath, ref lastBackUpTime);
            Assert.True(File.Exists(backupPath));
        }

        [Fact]
        public void L4_RecycleRoundTrip()
        {
            // The empty text for 4.jpg is still kept as an entry, so the recycle list comes back
            // with both pages.
            GraphScriptOperate.SaveRecycleImage(new Dictionary<string, string> { { "3.jpg", "删掉的" }, { "4.jpg", "" } });
            Dictionary<string, string> recycle = GraphScriptOperate.GetRecycleInfo();

            Assert.Equal(2, recycle.Count);
            Assert.Equal("删掉的", recycle["3.jpg"]);
            Assert.Equal("", recycle["4.jpg"]);
        }

        [Fact]
        public void L5_ConfigRoundTripCreatesFolder()
        {
            // The config folder does not exist yet, so SaveConfigParaToXml has to create it.
            string configPath = Path.Combine(editPath, "config", "GCP");
            ConfigPara.Instance.StartCount = 3;
            ConfigPara.Instance.SkinPara = "DefaultSkin";
            ConfigPara.Instance.WordSize = 14;
            ConfigPara.Instance.ExitShow = 1;
            ConfigPara.Instance.ExitPara = 2;
            ConfigPara.Instance.AppAutoRunPara = 1;
            GraphScriptOperate.SaveConfigParaToXml(configPath);

            // Zeroing every saved field makes each assert below depend on GetConfigPara reading
            // the file.
            ConfigPara.Instance.StartCount = 0;
            ConfigPara.Instance.SkinPara = "";
            ConfigPara.Instance.WordSize = 0;
            ConfigPara.Instance.ExitShow = 0;
            ConfigPara.Instance.ExitPara = 0;
            ConfigPara.Instance.AppAutoRunPara = 0;
            GraphScriptOperate.GetConfigPara(configPath);

            Assert.Equal(3, ConfigPara.Instance.StartCount);
            Assert.Equal("DefaultSkin", ConfigPara.Instance.SkinPara);
            Assert.Equal(14, ConfigPara.Instance.WordSize);
            Assert.Equal(1, ConfigPara.Instance.ExitShow);
            Assert.Equal(2, ConfigPara.Instance.ExitPara);
            Assert.Equal(1, ConfigPara.Instance.AppAutoRunPara);
        }

        [Fact]
        public void L6_MovieShowScriptFile()
        {
            string showScriptPath = Path.Combine(editPath, "show.ges");
            // The keys go in as full paths under editPath, but after the script is read back the
            // pages are found by bare file name.
            MovieShowPara.Instance.MovieShowScriptDic = new Dictionary<string, string>
            {
                { Path.Combine(editPath, "1.jpg"), "开场" },
                { Path.Combine(editPath, "2.jpg"), "结尾" },
            };
            // NewMovieShowScript also writes LastEditPageNum, which is reset and read back below.
            CommonPara.LastEditPageNum = 2;
            MovieShowOperate.NewMovieShowScript(showScriptPath);

            CommonPara.LastEditPageNum = 0;
            Dictionary<string, string> pages = GraphScriptOperate.GetScriptInfo(showScriptPath, false);
            Assert.Equal("开场", pages["1.jpg"]);
            Assert.Equal("结尾", pages["2.jpg"]);
            Assert.Equal(2, CommonPara.LastEditPageNum);
        }

        [Fact]
        public void L7_UploadBookkeepingRoundTrip()
        {
            Dictionary<string, string> infor = new Dictionary<string, string>
            {
                { "MovieFilePath", editPath }, { "GesMd5", "abc" }, { "WorkId", "w1" },
                { "UploadKey", "k1" }, { "Regcer", "r1" }, { "LastSendImage", "5.jpg" },
            };
            UploadMoviePara.Instance.UploadMovieInforDic = infor;
            UploadMovieOperate.SaveUploadMovieFileInforToXml();

            // Assert.Equal compares dictionary contents, so every key and value written must come
            // back and nothing may be added.
            Assert.Equal(infor, UploadMovieOperate.GetUploadMovieFileInfor());
        }

        [Fact]
        public void L8_UploadScriptRoundTrip()
        {
            // The keys keep their slash-separated path form through the round trip.
            Dictionary<string, string> script = new Dictionary<string, string> { { "/p/1.jpg", "一" }, { "/p/2.jpg", "二" } };
            UploadMovieOperate.SaveUploadScript(script);

            Assert.Equal(script, UploadMovieOperate.GetUploadScriptInfo());
        }

        [Fact]
        public void L9_TransLogListsEachIndex()
        {
            string logPath = Path.Combine(editPath, "trans.log");
            UploadMovieOperate.SaveTransInforLog(new Dictionary<string, QiniuTransImageInfor>
            {
                { "1", new QiniuTransImageInfor { ImageQiniuRet = "{\"key\":\"a\"}" } },
                { "2", new QiniuTransImageInfor { ImageQiniuRet = "{\"key\":\"b\"}" } },
            }, logPath);

            XmlDocument log = new XmlDocument();
            log.Load(logPath);
            // Each dictionary entry becomes one ImageInfor element, in order, with the entry key
            // as Index and the ImageQiniuRet text as QiniuJason; items[1] is the entry keyed "2".
            XmlNodeList items = log.DocumentElement.GetElementsByTagName("ImageInfor");
            Assert.Equal(2, items.Count);
            Assert.Equal("2", items[1]["Index"].InnerText);
            Assert.Equal("{\"key\":\"b\"}", items[1]["QiniuJason"].InnerText);
        }

        [Fact]
        public void L10_QrCodeDecodesWithAndWithoutLogo()
        {
            const string text = "zenvaren-login-6f1c2d";
            BarcodeReader reader = new BarcodeReader();

            // A null logo gives a plain code, which ZXing's BarcodeReader must decode back to the
            // same text.
            Bitmap plain = (Bitmap)QrCodeOperate.QrCodeImage(text, null);
            Assert.Equal(text, reader.Decode(plain).Text);

            Bitmap logo = new Bitmap(64, 64);
            using (Graphics graphics = Graphics.FromImage(logo))
            {
                graphics.Clear(Color.Red);
            }
            Bitmap withLogo = (Bitmap)QrCodeOperate.QrCodeImage(text, logo);
            // With a 64x64 solid red logo the centre pixel must be pure red, meaning the logo is
            // drawn over the middle, and the code must still decode.
            Color centre = withLogo.GetPixel(withLogo.Width / 2, withLogo.Height / 2);
            Assert.Equal(Color.Red.ToArgb(), centre.ToArgb());
            Assert.Equal(text, reader.Decode(withLogo).Text);
        }
    }
}
