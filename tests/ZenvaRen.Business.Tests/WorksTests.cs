/*
 * Tests the life of a work against the shared service: creating it, uploading pages and pictures,
 * publishing, listing and counting a user's works, taking works offline and appealing, film
 * search, in-progress lists, scoring, urging, deleting, editing and download links. Private
 * helpers wrap each request and result pair and return what the tests need. They read results from
 * UploadMoviePara, UserMovieFilePara, DbSearchPara, MovieShowPara and MovieLinkPara. Publish runs
 * StartUpload and then sends two pages, the second marked last, which puts the work online; many
 * tests use it to get a work into that state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xunit;
using ZenvaRen.Business;
using ZenvaRen.Common;

namespace ZenvaRen.Business.Tests
{
    public class WorksTests : ServerTestBase
    {
        /// <summary>
        /// Film page URLs; the numeric path segment becomes the work's DbID, and S36 expects
        /// "1292720".
        /// </summary>
        private const string Gump = "http://db.zenvaren.test/subject/1292720/";
        private const string Spirited = "http://db.zenvaren.test/subject/1291561/";

        public WorksTests(ServerFixture fixture) : base(fixture)
        {
            // xUnit makes a new instance for each test, so each test runs as a freshly registered,
            // signed-in user who starts with no works.
            SignIn(Register("works"), "works");
        }

        private static string CreateWork(string title, string dburl)
        {
            UserMovieFileOperate.CreatMovieFile(new UserMovieFileInfor { FilmName = title, DbUrl = dburl, Author = "导演", SubTitle = "副标题" });
            Assert.True(UserMovieFileOperate.GetCreatMovieResult());
            // The create result leaves the new work id in MovieLinkPara.Workid, which is returned
            // from there.
            return MovieLinkPara.Instance.Workid;
        }

        private static string StartUpload(string title, string dburl)
        {
            // Workid and Uploadkey are cleared so the setup is not tied to an earlier work; S22
            // shows that a key left over from another work is refused.
            UploadMoviePara.Instance.Workid = "";
            UploadMoviePara.Instance.Uploadkey = "";
            UploadMoviePara.Instance.MovieName = title;
            UploadMoviePara.Instance.Dburl = dburl;
            // Two images, matching the two pages that Publish sends.
            UploadMoviePara.Instance.MovieImgcount = "2";
            UploadMovieOperate.SetupMovieUpload();
            UploadMovieOperate.GetSetupMovieUploadResult();
            Assert.True(UploadMoviePara.Instance.IsSetupMovieUploadOk);
            return UploadMoviePara.Instance.Workid;
        }

        private static bool SendPage(string index, string intro, string last)
        {
            // Sends one page's text and picture details. last is "1" only on the final page, after
            // which the work reads back online (S10); a work that has only a "0" page stays in
            // edit (S39).
            UploadMovieOperate.UploadMovieIntroAndQiniuUrl(index, new QiniuTransImageInfor
            {
                ImageIntro = intro, ImageUrl = "http://img.zr.test/" + index + ".jpg", ImageType = "jpg", ImageWidth = "800", ImageHeight = "450", ImageSize = "2048",
            }, last);
            UploadMovieOperate.GetMovieIntroAndQiniuUrlUploadResult();
            return UploadMoviePara.Instance.IsImageUploadSuccess;
        }

        private static string Publish(string title, string dburl)
        {
            string workid = StartUpload(title, dburl);
            Assert.True(SendPage("1", "第一页", "0"));
            Assert.True(SendPage("2", "第二页 A&B=1+1", "1"));
            return workid;
        }

        private static UserMovieFileInfor ReadWork(string workid)
        {
            UserMovieFileOperate.GetEditMovieInfor(workid);
            return UserMovieFileOperate.GetEditMovieInforResult();
        }

        private static Dictionary<string, UserMovieFileInfor> MyWorks(string state, string page, string limit)
        {
            // An empty state lists works in every state, which the offline and schedule checks in
            // S28 rely on.
            UserMovieFilePara.Instance.PostState = state;
            UserMovieFilePara.Instance.PostPageNum = page;
            UserMovieFilePara.Instance.PostLimitNum = limit;
            UserMovieFileOperate.GetUserMovieFile();
            return UserMovieFileOperate.GetUserMovieFileDic();
        }

        private static Dictionary<string, MovieDoingInfor> Doing(string dburl)
        {
            // The dictionary is replaced before the request so the result holds only entries from
            // this call.
            DbSearchPara.Instance.MovieDoingInfotDic = new Dictionary<string, MovieDoingInfor>();
            DbSearchPara.Instance.PostDbUrl = dburl;
            UserMovieFileOperate.GetMovieDoing();
            UserMovieFileOperate.GetMovieDoingResult();
            return DbSearchPara.Instance.MovieDoingInfotDic;
        }

        [Fact]
        public void S7_ReportedProgressShowsInWhoMakesTheFilm()
        {
            MovieLinkPara.Instance.Workid = CreateWork("阿甘的故事", Gump);
            // ReportFinishCount sends CommonPara.FinishCount for the work in MovieLinkPara.Workid;
            // the in-progress list shows it as the string "40".
            CommonPara.FinishCount = 40;
            MovieLibraryOperate.ReportFinishCount();

            MovieDoingInfor doing = Doing(Gump).Values.Single(d => d.IngID == MovieLinkPara.Instance.Workid);
            Assert.Equal("40", doing.FinishCount);
            Assert.Equal(UserLoginPara.Instance.NickName, doing.NickName);
        }

        [Fact]
        public void S8_GiveUpLeavesTheInProgressList()
        {
            string workid = CreateWork("放弃的作品", Gump);
            Assert.Contains(Doing(Gump).Values, d => d.IngID == workid);

            MovieLinkPara.Instance.Workid = workid;
            // Giving up also uses MovieLinkPara.Workid, and it removes the work from the film's
            // in-progress list.
            MovieLibraryOperate.GiveUpEditMovie();
            Assert.DoesNotContain(Doing(Gump).Values, d => d.IngID == workid);
        }

        [Fact]
        public void S9_MovieShowByIdRandomListAndUnknownId()
        {
            string workid = Publish("上映的作品", "");
            string movieId = ReadWork(workid).MovieID;

            MovieShowOperate.MovieShowById(movieId);
            MovieShowOperate.GetMovieShowInforState();
            MovieShowOperate.GetMovieShowInfor();
            Assert.True(MovieShowPara.Instance.IsGetMovieSuccess);
            Assert.Equal(movieId, MovieShowPara.Instance.MovieID);
            Assert.Equal("上映的作品", MovieShowPara.Instance.MovieName);
            Assert.Equal("http://img.zr.test/1.jpg", MovieShowPara.Instance.MoviePic);

            // With an empty BaseTime the list returns the work just published; with "9999", below,
            // it returns nothing.
            MovieShowPara.Instance.BaseTime = "";
            MovieShowOperate.MovieShowList();
            MovieShowOperate.GetMovieShowInforState();
            MovieShowOperate.GetMovieShowInfor();
            Assert.Equal(movieId, MovieShowPara.Instance.MovieID);

            MovieShowOperate.MovieShowRadom();
            MovieShowOperate.GetMovieShowInforState();
            Assert.True(MovieShowPara.Instance.IsGetMovieSuccess);

            // An unknown id fails, and the message lands in MovieShowPara.LoginErrorInfor rather
            // than CommonPara.PostGetErrInfor.
            MovieShowOperate.MovieShowById("no-such-movie");
            MovieShowOperate.GetMovieShowInforState();
            Assert.False(MovieShowPara.Instance.IsGetMovieSuccess);
            Assert.Equal("没有这个映画", MovieShowPara.Instance.LoginErrorInfor);

            MovieShowPara.Instance.BaseTime = "9999";
            MovieShowOperate.MovieShowList();
            MovieShowOperate.GetMovieShowInforState();
            Assert.False(MovieShowPara.Instance.IsGetMovieSuccess);
        }

        [Fact]
        public void S10_S25_PagesSentBecomeTheMovieScript()
        {
            string workid = Publish("有脚本的作品", "");
            MovieShowPara.Instance.MovieID = ReadWork(workid).MovieID;
            MovieShowOperate.MovieShowScript();
            MovieShowOperate.GetMovieShowScriptState();
            MovieShowOperate.GetMovieShowScript();

            Assert.True(MovieShowPara.Instance.IsGetMovieScriptSuccess);
            Assert.Equal(2, MovieShowPara.Instance.MovieShowScriptDic.Count);
            // ScriptAllValue splits one script entry into index, picture URL and intro; the intro
            // containing '&', '=' and '+' must come back unchanged.
            string[] second = MovieShowOperate.ScriptAllValue(MovieShowPara.Instance.MovieShowScriptDic.Keys.Last());
            Assert.Equal(new[] { "2", "http://img.zr.test/2.jpg", "第二页 A&B=1+1" }, second);
            Assert.Equal("online", ReadWork(workid).State);
        }

        [Fact]
        public void S22_StartUploadAndKeyOfAnotherWork()
        {
            // The title contains '&', '+' and '=', and it is checked to read back unchanged.
            string first = StartUpload("猫和老鼠 Tom & Jerry 1+1=2", "");
            Assert.Equal("猫和老鼠 Tom & Jerry 1+1=2", ReadWork(first).Title);
            string firstKey = UploadMoviePara.Instance.Uploadkey;
            Assert.NotEqual("", firstKey);
            Assert.NotEqual("", UploadMoviePara.Instance.Regcer);
            string second = StartUpload("第二个", "");
            Assert.NotEqual(first, second);

            // Pairs the first work's key with the second work's Workid, which is still in
            // UploadMoviePara. The setup is refused, and UploadKeyError echoes the rejected key.
            UploadMoviePara.Instance.Uploadkey = firstKey;
            UploadMovieOperate.SetupMovieUpload();
            UploadMovieOperate.GetSetupMovieUploadResult();
            Assert.False(UploadMoviePara.Instance.IsSetupMovieUploadOk);
            Assert.Equal(firstKey, UploadMoviePara.Instance.UploadKeyError);
        }

        private static void SendPicture(string name, int size)
        {
            NameValueCollection values = new NameValueCollection
            {
                { "userid", UserLoginPara.Instance.UserID }, { "token", UserLoginPara.Instance.UserToken },
                { "workid", UploadMoviePara.Instance.Workid }, { "uploadkey", UploadMoviePara.Instance.Uploadkey },
            };
            // A multipart upload of one zero-filled file of the given byte size under the form
            // name file1, sent with the user and upload credentials above.
            UploadFile[] files = { new UploadFile { Name = "file1", Filename = name, Data = new byte[size] } };
            UploadMovieOperate.MovieImageUpload(new Uri(CommonPara.ServerUrl + "MovieImageUpload"), files, values);
            UploadMovieOperate.GetMovieUploadImageResult();
            Assert.True(UploadMoviePara.Instance.IsImageUploadSuccess);
        }

        [Fact]
        public void S23_S24_UploadPicturesThenClean()
        {
            string workid = StartUpload("有图片的作品", "");
            SendPicture("1.jpg", 600);

            // Cleaning with the current upload key succeeds, while any other key is refused.
            UploadMovieOperate.CleanMovieFile(UploadMoviePara.Instance.Uploadkey);
            UploadMovieOperate.GetCleanMovieFileResult();
            Assert.True(UploadMoviePara.Instance.IsCleanMovieFileSuccess);

            UploadMovieOperate.CleanMovieFile("another-key");
            UploadMovieOperate.GetCleanMovieFileResult();
            Assert.False(UploadMoviePara.Instance.IsCleanMovieFileSuccess);

            // 清理后只剩第二张图片：作品大小即其字节数
            SendPicture("2.jpg", 250);
            Assert.True(SendPage("1", "第一页", "0"));
            Assert.True(SendPage("2", "第二页", "1"));
            Assert.Equal("250", MyWorks("", "1", "10")[workid].Size);
        }

        [Fact]
        public void S25_S39_WrongRegcerAndFileCheck()
        {
            string workid = StartUpload("检查文件", "");
            UserMovieFileOperate.UserMovieFileCheck(workid);
            // Before any page is sent, the file check fails.
            Assert.False(UserMovieFileOperate.GetUserFileCheckedResult());

            string regcer = UploadMoviePara.Instance.Regcer;
            // A wrong Regcer makes the page upload fail with its message in UploadMovieImageError;
            // restoring the real value lets the same page through.
            UploadMoviePara.Instance.Regcer = "wrong";
            Assert.False(SendPage("1", "第一页", "0"));
            Assert.Equal("上传凭证错误", UploadMoviePara.Instance.UploadMovieImageError);

            UploadMoviePara.Instance.Regcer = regcer;
            Assert.True(SendPage("1", "第一页", "0"));
            UserMovieFileOperate.UserMovieFileCheck(workid);
            Assert.True(UserMovieFileOperate.GetUserFileCheckedResult());
            Assert.Equal("edit", ReadWork(workid).State);
        }

        [Fact]
        public void S26_S27_CreateAndListMyWorksPaged()
        {
            string[] created = { CreateWork("作品一", ""), CreateWork("作品二", ""), CreateWork("作品三", "") };

            // Three works at two per page give WorkTotal 3 and PageTotal 2, since 3 / 2 rounds up
            // to 2. Page 1 lists the two newest, newest first, and page 2 lists the oldest.
            Dictionary<string, UserMovieFileInfor> page1 = MyWorks("edit", "1", "2");
            Assert.Equal(3, UserMovieFilePara.Instance.WorkTotal);
            Assert.Equal(2, UserMovieFilePara.Instance.PageTotal);
            Assert.Equal(new[] { created[2], created[1] }, page1.Keys);
            Assert.Equal("作品三", page1[created[2]].Title);
            Assert.Equal("导演", page1[created[2]].Author);

            Dictionary<string, UserMovieFileInfor> page2 = MyWorks("edit", "2", "2");
            Assert.Equal(2, UserMovieFilePara.Instance.PageNow);
            Assert.Equal(new[] { created[0] }, page2.Keys);

            // New works are in edit state, so the online filter finds none.
            Assert.Empty(MyWorks("online", "1", "10"));

            // 服务的失败原因原样给出
            UserLoginPara.Instance.UserToken = "not-issued";
            MyWorks("edit", "1", "2");
            Assert.False(UserMovieFilePara.Instance.IsGetFileSuccess);
            Assert.Equal("登录已失效，请重新登录", UserMovieFilePara.Instance.DescInfor);
        }

        [Fact]
        public void S28_S29_OfflineAppealAndReply()
        {
            string workid = Publish("将下线的作品", "");
            // The work goes offline, then a reply to the offline reason is sent, then an appeal
            // moves it to schedule; from schedule, going offline again is refused.
            UserMovieFileOperate.OperateMovieFile(workid, "offline");
            Assert.True(UserMovieFileOperate.GetOperateMovieResult());
            Assert.Equal("offline", MyWorks("", "1", "10")[workid].State);

            // The reply's verifier id and text come back in the works list as FbVerifierID and
            // CkFeedback.
            UserMovieFileOperate.ReplayMovieOfflineReason(workid, "v7", "已经修改了 A&B=1+1");
            Assert.True(UserMovieFileOperate.GetReplayMovieReasonResult());
            UserMovieFileInfor work = MyWorks("", "1", "10")[workid];
            Assert.Equal("已经修改了 A&B=1+1", work.CkFeedback);
            Assert.Equal("v7", work.FbVerifierID);

            UserMovieFileOperate.OperateMovieFile(workid, "appeal");
            Assert.True(UserMovieFileOperate.GetOperateMovieResult());
            Assert.Equal("schedule", MyWorks("", "1", "10")[workid].State);

            UserMovieFileOperate.OperateMovieFile(workid, "offline");
            Assert.False(UserMovieFileOperate.GetOperateMovieResult());
        }

        [Fact]
        public void S30_FilmSearchPaged()
        {
            DbSearchPara.Instance.PostKeyWord = "千与";
            DbSearchPara.Instance.PostPageNum = "1";
            DbSearchPara.Instance.PostLimitNum = "10";
            // Keyword, page and limit go through DbSearchPara, and a keyword with one match
            // returns a single film.
            UserMovieFileOperate.GetDbSearchMovie();
            DbSearchInfor film = UserMovieFileOperate.GetDbSearchMovieDic().Values.Single();
            Assert.Equal("千与千寻", film.FilmName);
            Assert.Equal(Spirited, film.DbUrl);

            DbSearchPara.Instance.PostKeyWord = "";
            DbSearchPara.Instance.PostPageNum = "3";
            DbSearchPara.Instance.PostLimitNum = "3";
            // An empty keyword matches all 7 films. At 3 per page that gives 3 pages, and page 3
            // holds 7 - 3 - 3 = 1 film.
            UserMovieFileOperate.GetDbSearchMovie();
            Assert.Single(UserMovieFileOperate.GetDbSearchMovieDic());
            Assert.Equal(7, DbSearchPara.Instance.SearchCount);
            Assert.Equal(3, DbSearchPara.Instance.PageTotal);
        }

        [Fact]
        public void S31_S32_WhoMakesTheFilmAndScores()
        {
            string doing = CreateWork("千与千寻图解", Spirited);
            string online = Publish("千与千寻", Spirited);
            // The maker's nickname is kept before switching to a second user, who does the
            // scoring.
            string maker = UserLoginPara.Instance.NickName;

            SignIn(Register("grader"), "grader");
            UserMovieFileOperate.ScoreOnlineMovie(online, "4", "1");
            Assert.True(UserMovieFileOperate.GetScoreOnlineMovieResult());
            // A user may score a work only once; the second attempt is refused with its message in
            // CommonPara.PostGetErrInfor.
            UserMovieFileOperate.ScoreOnlineMovie(online, "5", "1");
            Assert.False(UserMovieFileOperate.GetScoreOnlineMovieResult());
            Assert.Equal("已经评过分了", CommonPara.PostGetErrInfor);

            // Doing also fills DbSearchPara with the film's online works and their scores; a
            // single score of 4 from one voter reads back as "4.0".
            Assert.Contains(Doing(Spirited).Values, d => d.IngID == doing && d.NickName == maker);
            Assert.True(DbSearchPara.Instance.IsGetFileSuccess);
            Assert.True(DbSearchPara.Instance.OkCount >= 1);
            Assert.Equal(40, DbSearchPara.Instance.FirstFinishReward);
            Assert.Equal("宫崎骏", DbSearchPara.Instance.DbMovieInfortDic["千与千寻"].Author);
            MovieOnlineInfor movie = DbSearchPara.Instance.MovieOnlineInforDic.Values.Single(m => m.OkID == online);
            Assert.Equal("4.0", movie.FilmScore);
            Assert.Equal("1", movie.ScoreNum);
        }

        [Fact]
        public void S33_UrgeWorkNotYetOnline()
        {
            // Urging is accepted for a work still being edited and refused once the work is
            // online.
            UserMovieFileOperate.UrgeOnlineMovie(CreateWork("催更的作品", ""));
            Assert.True(UserMovieFileOperate.GetUrgeOnlineMovieResult());

            UserMovieFileOperate.UrgeOnlineMovie(Publish("已上映", ""));
            Assert.False(UserMovieFileOperate.GetUrgeOnlineMovieResult());
            Assert.Equal("作品已经上映", CommonPara.PostGetErrInfor);
        }

        [Fact]
        public void S34_DeleteOnlyWorksInEdit()
        {
            string workid = CreateWork("要删除的作品", "");
            // A work in edit state can be deleted and then disappears from the list, while a
            // published one cannot be deleted.
            UserMovieFileOperate.DeleteEditMovie(workid);
            Assert.True(UserMovieFileOperate.GetDeleteEditMovieResult());
            Assert.False(MyWorks("", "1", "10").ContainsKey(workid));

            UserMovieFileOperate.DeleteEditMovie(Publish("不能删", ""));
            Assert.False(UserMovieFileOperate.GetDeleteEditMovieResult());
        }

        [Fact]
        public void S35_CountMyWorks()
        {
            CreateWork("编辑中", "");
            Publish("上映一", "");
            // The third work is published and then taken offline, so the counts are one online and
            // one offline, with the edit-state work in neither.
            UserMovieFileOperate.OperateMovieFile(Publish("下线一", ""), "offline");
            UserMovieFileOperate.GetOperateMovieResult();

            UserMovieFileOperate.GetUserMovieNum();
            Dictionary<string, string> counts = UserMovieFileOperate.GetUserMovieNumResult();
            Assert.Equal("1", counts["OnlineNum"]);
            Assert.Equal("1", counts["OfflineNum"]);
            Assert.Equal("0", counts["OnDateNum"]);
        }

        [Fact]
        public void S36_S37_ReadAndEditAWork()
        {
            string workid = CreateWork("原来的名字 A&B=1+1", Gump);
            UserMovieFileInfor work = ReadWork(workid);
            Assert.Equal("原来的名字 A&B=1+1", work.Title);
            Assert.Equal(Gump, work.DbUrl);
            // DbID is taken from the numeric segment of DbUrl.
            Assert.Equal("1292720", work.DbID);

            // The edit sets FilmName, which reads back as Title, and the intro containing '%' and
            // '&' must come back unchanged.
            work.FilmName = "新的名字";
            work.Intro = "简介 100% A&B";
            UserMovieFileOperate.UpdateEditMovieInfor(work);
            Assert.True(UserMovieFileOperate.GetUpdateEditMovieInforResult());
            work = ReadWork(workid);
            Assert.Equal("新的名字", work.Title);
            Assert.Equal("简介 100% A&B", work.Intro);

            // An unknown work id gives null rather than an empty record.
            Assert.Null(ReadWork("no-such-work"));
        }

        [Fact]
        public void S38_OfflineDownloadOnlyOfOwnWork()
        {
            string workid = CreateWork("下载的作品", "");
            UserMovieFileOperate.GetMovieDownloadUrl(workid);
            OfflineFileInfor file = UserMovieFileOperate.OfflineFileDownloadInfor();
            // The download URL is ServerUrl + "download/" + workid, and FileName is the work's
            // title.
            Assert.Equal(CommonPara.ServerUrl + "download/" + workid, file.DownloadUrl);
            Assert.Equal("下载的作品", file.FileName);

            SignIn(Register("other"), "other");
            // Another user asking for the same work gets null.
            UserMovieFileOperate.GetMovieDownloadUrl(workid);
            Assert.Null(UserMovieFileOperate.OfflineFileDownloadInfor());
        }
    }
}
