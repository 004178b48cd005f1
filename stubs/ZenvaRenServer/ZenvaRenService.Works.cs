// Stand-in for the ZenvaRen web service: the works endpoints (upload, movie show, my works, film search).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using Newtonsoft.Json.Linq;

namespace ZenvaRenServer
{
    public partial class ZenvaRenService
    {
        private class Work
        {
            public JObject Record;
            public string Owner;
            public string UploadKey = "";
            public string Regcer = "";
            public bool GaveUp;
            public int Urges;
            public readonly Dictionary<string, int> Files = new Dictionary<string, int>();
            public readonly SortedDictionary<int, NameValueCollection> Pages = new SortedDictionary<int, NameValueCollection>();
            public readonly Dictionary<string, int> Grades = new Dictionary<string, int>();
        }

        // 作品记录的字段，即 UserMovieFileOperate 读取的字段
        private static readonly string[] workFields = ("workid title sub_title editor_note tv_type tv_snum tv_enum we_score author actor intro showtime zone score "
            + "bpic_id bpic_md5 bpic_url spic_id spic_md5 spic_url firstpage_id firstpage_md5 firstpage_url tags tags_text season_id act_id act_name "
            + "page_count size state movie_id movie_played movie_poptxt movie_like movie_gold movie_comment movie_keep movie_share movie_score movie_lv "
            + "movie_url progress db_url db_id db_name film_id film_name creat_time submit_time update_time takeon_time offline_time online_time "
            + "ck_feedback fb_repay_id fb_verfier_id").Split(' ');

        // 创建和修改作品的表单字段 -> 作品字段
        private static readonly string[,] formFields = {
            { "movie_name", "film_name" }, { "movie_direct", "author" }, { "movie_actor", "actor" }, { "movie_score", "score" },
            { "movie_time", "showtime" }, { "movie_countory", "zone" }, { "subtitle", "sub_title" }, { "movie_bza", "editor_note" },
            { "movie_intro", "intro" }, { "movie_type", "tags" }, { "movie_istv", "tv_type" }, { "movie_snum", "tv_snum" },
            { "movie_enum", "tv_enum" }, { "bpic_md5", "bpic_md5" }, { "spic_md5", "spic_md5" }, { "fpic_md5", "firstpage_md5" } };

        private readonly List<Work> works = new List<Work>();
        private int lastWorkId = 3000;
        private int lastMovieId = 5000;

        partial void AddWorkEndpoints()
        {
            endpoints["ReportMovieFinishCount"] = form => WithWork(form, work => { work.Record["progress"] = form["percent"]; work.Record["update_time"] = Now(); return Ok(); });
            endpoints["GiveUpEditMovie"] = form => WithWork(form, work => { work.GaveUp = true; return Ok(); });
            endpoints["MovieShowById"] = form => MovieShow(Movies().FirstOrDefault(w => (string)w.Record["movie_id"] == form["movie_id"]));
            endpoints["MovieShowRandom"] = form => MovieShow(Movies().OrderBy(w => random.Next()).FirstOrDefault());
            endpoints["MovieShowList"] = MovieShowList;
            endpoints["MovieShowScript"] = MovieShowScript;
            endpoints["SetupMovieUpload"] = SetupMovieUpload;
            endpoints["MovieImageUpload"] = form => WithUpload(form, work => { files.ForEach(f => work.Files[f.Key] = f.Value.Length); return Ok(); });
            endpoints["CleanMovieFile"] = form => WithUpload(form, work => { work.Files.Clear(); return Ok(); });
            endpoints["FileIntroAndQiniu"] = form => WithUpload(form, work => FileIntroAndQiniu(work, form));
            endpoints["GetUserFile"] = GetUserFile;
            endpoints["CreatMovieFile"] = CreatMovieFile;
            endpoints["OperateMovieFile"] = form => WithWork(form, work => OperateMovieFile(work, form["operate"]));
            endpoints["ReplayOfflineReason"] = form => WithWork(form, work => ReplayOfflineReason(work, form));
            endpoints["SearchDbInfor"] = SearchDbInfor;
            endpoints["GetMovieDoingInfor"] = GetMovieDoingInfor;
            endpoints["ScoreOnlineMovie"] = ScoreOnlineMovie;
            endpoints["UrgeOnlineMovie"] = UrgeOnlineMovie;
            endpoints["DeleteEditMovie"] = form => WithWork(form, DeleteEditMovie);
            endpoints["GetUserMovieNum"] = GetUserMovieNum;
            endpoints["GetEditMovieInfor"] = form => WithWork(form, work => Ok(new JObject { ["work"] = work.Record.DeepClone() }));
            endpoints["UpdateEditMovieInfor"] = form => WithWork(form, work => { SetFields(work, form); return Ok(); });
            endpoints["DownloadOfflineFile"] = form => WithWork(form, work => Ok(new JObject { ["downLoadUrl"] = Prefix + "download/" + work.Record["workid"], ["WorkName"] = work.Record["title"] }));
            endpoints["UserMovieFileCheck"] = form => WithWork(form, work => work.Pages.Count > 0 ? Ok() : Fail("作品还没有上传页面"));
        }

        #region 作品

        partial void AddWorkCounts(JObject user)
        {
            List<Work> own = works.Where(w => w.Owner == (string)user["userid"]).ToList();
            user["work_ing"] = own.Count(w => (string)w.Record["state"] == "edit");
            user["work_online"] = own.Count(w => (string)w.Record["state"] == "online");
            user["work_cked"] = own.Count(w => (string)w.Record["state"] == "schedule");
            user["work_offline"] = own.Count(w => (string)w.Record["state"] == "offline");
        }

        private Work FindWork(string workid)
        {
            return works.FirstOrDefault(w => (string)w.Record["workid"] == workid);
        }

        // 登录用户自己的作品
        private object WithWork(NameValueCollection form, Func<Work, object> operate)
        {
            JObject user = SignedIn(form);
            if (user == null)
            {
                return SignInAgain();
            }
            Work work = FindWork(form["workid"]);
            return work == null || work.Owner != (string)user["userid"] ? Fail("没有这个作品") : operate(work);
        }

        private object WithUpload(NameValueCollection form, Func<Work, object> operate)
        {
            return WithWork(form, work => work.UploadKey == "" || work.UploadKey != form["uploadkey"] ? Fail("上传密钥错误") : operate(work));
        }

        private Work NewWork(JObject user, NameValueCollection form)
        {
            Work work = new Work { Record = new JObject(), Owner = (string)user["userid"] };
            foreach (string field in workFields)
            {
                work.Record[field] = "";
            }
            work.Record["workid"] = (++lastWorkId).ToString();
            work.Record["state"] = "edit";
            work.Record["creat_time"] = Now();
            work.Record["db_url"] = form["dburl"] ?? "";
            JObject film = Film(form["dburl"]);
            if (film != null)
            {
                work.Record["db_id"] = film["id"];
                work.Record["db_name"] = film["name"];
                work.Record["film_id"] = film["id"];
            }
            SetFields(work, form);
            works.Add(work);
            return work;
        }

        private static void SetFields(Work work, NameValueCollection form)
        {
            for (int i = 0; i < formFields.GetLength(0); i++)
            {
                if (form[formFields[i, 0]] != null)
                {
                    work.Record[formFields[i, 1]] = form[formFields[i, 0]];
                }
            }
            work.Record["title"] = work.Record["film_name"];
            work.Record["update_time"] = Now();
        }

        private object CreatMovieFile(NameValueCollection form)
        {
            JObject user = SignedIn(form);
            return user == null ? SignInAgain() : Ok(new JObject { ["workid"] = NewWork(user, form).Record["workid"] });
        }

        private object OperateMovieFile(Work work, string operate)
        {
            string state = (string)work.Record["state"];
            if (operate == "offline" && state == "online")
            {
                work.Record["state"] = "offline";
                work.Record["offline_time"] = Now();
            }
            else if (operate == "appeal" && state == "offline")
            {
                work.Record["state"] = "schedule";
            }
            else
            {
                return Fail(operate == "offline" || operate == "appeal" ? "作品当前状态不能这样操作" : "不支持的操作：" + operate);
            }
            return Ok();
        }

        private object ReplayOfflineReason(Work work, NameValueCollection form)
        {
            work.Record["ck_feedback"] = form["msg"];
            work.Record["fb_verfier_id"] = form["verifierid"];
            work.Record["fb_repay_id"] = work.Owner;
            return Ok();
        }

        private object DeleteEditMovie(Work work)
        {
            if ((string)work.Record["state"] != "edit")
            {
                return Fail("只能删除编辑中的作品");
            }
            works.Remove(work);
            return Ok();
        }

        private object GetUserFile(NameValueCollection form)
        {
            JObject user = SignedIn(form);
            if (user == null)
            {
                return SignInAgain();
            }
            List<JToken> own = works.Where(w => w.Owner == (string)user["userid"]
                    && (string.IsNullOrEmpty(form["state"]) || (string)w.Record["state"] == form["state"])
                    && (string.IsNullOrEmpty(form["tv"]) || (string)w.Record["tv_type"] == form["tv"])
                    && (string.IsNullOrEmpty(form["tag"]) || ((string)w.Record["tags"]).Contains(form["tag"])))
                .Reverse().Select(w => w.Record.DeepClone()).ToList();
            return Paged(own, form, "work_total", "works");
        }

        private object GetUserMovieNum(NameValueCollection form)
        {
            JObject user = SignedIn(form);
            if (user == null)
            {
                return SignInAgain();
            }
            JObject answer = Ok();
            foreach (string state in new[] { "edit", "online", "schedule", "official", "offline" })
            {
                answer[state] = works.Count(w => w.Owner == (string)user["userid"] && (string)w.Record["state"] == state);
            }
            return answer;
        }

        private static JObject Paged(List<JToken> items, NameValueCollection form, string countName, string listName)
        {
            int page, limit;
            if (!int.TryParse(form["limit"], out limit) || limit < 1)
            {
                limit = 10;
            }
            if (!int.TryParse(form["page"], out page) || page < 1)
            {
                page = 1;
            }
            return Ok(new JObject
            {
                [countName] = items.Count,
                ["page_total"] = (items.Count + limit - 1) / limit,
                ["page_now"] = page,
                ["page_limit"] = limit,
                [listName] = new JArray(items.Skip((page - 1) * limit).Take(limit)),
            });
        }

        #endregion

        #region 上传

        private object SetupMovieUpload(NameValueCollection form)
        {
            JObject user = SignedIn(form);
            if (user == null)
            {
                return SignInAgain();
            }
            string uploadkey = form["uploadkey"] ?? "";
            Work work = string.IsNullOrEmpty(form["workid"]) ? null : FindWork(form["workid"]);
            if (work == null && !string.IsNullOrEmpty(form["workid"]) || work != null && work.Owner != (string)user["userid"])
            {
                return Fail("没有这个作品");
            }
            if (uploadkey != "" && (work == null || uploadkey != work.UploadKey))
            {
                JObject error = Fail("上传密钥不属于这个作品");
                error["error_uploadkey"] = uploadkey;
                return error;
            }
            if (work == null)
            {
                work = NewWork(user, form);
            }
            else
            {
                SetFields(work, form);
            }
            work.Record["page_count"] = form["movie_imgcount"] ?? "";
            work.UploadKey = uploadkey == "" ? NewKey() : uploadkey;
            work.Regcer = NewKey();
            work.GaveUp = false;
            return Ok(new JObject { ["workid"] = work.Record["workid"], ["uploadkey"] = work.UploadKey, ["regcer"] = work.Regcer });
        }

        private object FileIntroAndQiniu(Work work, NameValueCollection form)
        {
            int pageindex;
            if (form["regcer"] != work.Regcer)
            {
                return Fail("上传凭证错误");
            }
            if (!int.TryParse(form["pageindex"], out pageindex))
            {
                return Fail("页码错误");
            }
            work.Pages[pageindex] = form;
            work.Record["update_time"] = Now();
            if (form["islast"] == "1")
            {
                // 最后一页：作品上映
                work.Record["state"] = "online";
                work.Record["movie_id"] = (++lastMovieId).ToString();
                work.Record["submit_time"] = Now();
                work.Record["online_time"] = Now();
                work.Record["page_count"] = work.Pages.Count;
                work.Record["size"] = work.Files.Values.Sum();
                work.Record["firstpage_url"] = work.Pages.First().Value["imgurl"];
            }
            return Ok();
        }

        #endregion

        #region 映画

        private IEnumerable<Work> Movies()
        {
            return works.Where(w => (string)w.Record["state"] == "online");
        }

        private static JObject MovieMessage(string message)
        {
            return new JObject { ["status"] = 0, ["message"] = message };
        }

        private static JObject Content(JObject content)
        {
            return Ok(new JObject { ["content"] = HttpUtility.UrlEncode(content.ToString(Newtonsoft.Json.Formatting.None)) });
        }

        private static JObject MovieShowItem(Work work)
        {
            return new JObject
            {
                ["id"] = work.Record["movie_id"],
                ["name"] = work.Record["title"],
                ["sub_title"] = work.Record["sub_title"],
                ["intro"] = work.Record["intro"],
                ["bpic"] = work.Record["firstpage_url"],
            };
        }

        private object MovieShow(Work work)
        {
            return work == null ? MovieMessage("没有这个映画") : Content(MovieShowItem(work));
        }

        private object MovieShowList(NameValueCollection form)
        {
            string basetime = form["Basetime"] ?? "";
            List<Work> movies = Movies().Where(w => string.CompareOrdinal((string)w.Record["online_time"], basetime) > 0)
                .Reverse().OrderByDescending(w => (string)w.Record["online_time"]).ToList();
            return movies.Count == 0 ? MovieMessage("没有新的映画") : Content(new JObject { ["movies"] = new JArray(movies.Select(MovieShowItem)) });
        }

        private object MovieShowScript(NameValueCollection form)
        {
            Work work = Movies().FirstOrDefault(w => (string)w.Record["movie_id"] == form["movie_id"]);
            if (work == null)
            {
                return MovieMessage("没有这个映画");
            }
            return Content(new JObject
            {
                ["Item"] = new JArray(work.Pages.Select(page => new JObject
                {
                    ["id"] = work.Record["movie_id"] + "-" + page.Key,
                    ["pindex"] = page.Key,
                    ["image"] = page.Value["imgurl"] ?? "",
                    ["intro"] = page.Value["intro"] ?? "",
                })),
            });
        }

        private object ScoreOnlineMovie(NameValueCollection form)
        {
            JObject user = SignedIn(form);
            if (user == null)
            {
                return SignInAgain();
            }
            Work work = Movies().FirstOrDefault(w => (string)w.Record["workid"] == form["workid"]);
            int grade;
            if (work == null || !int.TryParse(form["grade"], out grade))
            {
                return Fail("只能给上映的作品评分");
            }
            if (work.Grades.ContainsKey((string)user["userid"]))
            {
                return Fail("已经评过分了");
            }
            work.Grades[(string)user["userid"]] = grade;
            work.Record["movie_score"] = work.Grades.Values.Average().ToString("0.0");
            return Ok();
        }

        private object UrgeOnlineMovie(NameValueCollection form)
        {
            if (SignedIn(form) == null)
            {
                return SignInAgain();
            }
            Work work = FindWork(form["workid"]);
            if (work == null || (string)work.Record["state"] == "online")
            {
                return Fail(work == null ? "没有这个作品" : "作品已经上映");
            }
            work.Urges++;
            return Ok();
        }

        #endregion

        #region 影片库

        private JObject Film(string dburl)
        {
            return data["films"].Cast<JObject>().FirstOrDefault(f => (string)f["dburl"] == dburl);
        }

        private object SearchDbInfor(NameValueCollection form)
        {
            if (SignedIn(form) == null)
            {
                return SignInAgain();
            }
            List<JToken> films = data["films"].Where(f => ((string)f["name"]).Contains(form["keywords"] ?? ""))
                .Select(f => (JToken)new JObject { ["id"] = f["id"], ["name"] = f["name"], ["tag"] = f["tag"], ["imgurl"] = f["imgurl"], ["dburl"] = f["dburl"] }).ToList();
            return Paged(films, form, "searchcount", "dbmsg");
        }

        private object GetMovieDoingInfor(NameValueCollection form)
        {
            if (SignedIn(form) == null)
            {
                return SignInAgain();
            }
            JObject film = Film(form["dburl"]);
            if (film == null)
            {
                return Fail("影片库中没有这部影片");
            }
            List<Work> filmWorks = works.Where(w => (string)w.Record["db_url"] == form["dburl"]).ToList();
            List<Work> doing = filmWorks.Where(w => (string)w.Record["state"] == "edit" && !w.GaveUp).ToList();
            List<Work> online = filmWorks.Where(w => (string)w.Record["state"] == "online").ToList();
            return Ok(new JObject
            {
                ["ingcount"] = doing.Count,
                ["okcount"] = online.Count,
                ["weicount"] = filmWorks.Count - online.Count,
                ["waitingcount"] = filmWorks.Sum(w => w.Urges),
                ["contributecount"] = filmWorks.Select(w => w.Owner).Distinct().Count(),
                ["first_finished_reword"] = film["reward"],
                ["dbmsg"] = new JObject
                {
                    ["name"] = film["name"], ["score"] = film["score"], ["author"] = film["author"], ["actors"] = film["actors"],
                    ["tags"] = film["tag"], ["region"] = film["region"], ["pubday"] = film["pubday"], ["coverimg"] = film["imgurl"],
                },
                // 读取方按序号取一个 ingmsg / okmsg 里的各项
                ["ingmsg"] = new JObject { ["item"] = new JArray(doing.Select(w => new JObject
                {
                    ["ingid"] = w.Record["workid"], ["nickname"] = UserById(w.Owner)["nickname"], ["avatar"] = UserById(w.Owner)["avatar"],
                    ["update_time"] = w.Record["update_time"], ["percent"] = w.Record["progress"],
                })) },
                ["okmsg"] = new JObject { ["item"] = new JArray(online.Select(w => new JObject
                {
                    ["okid"] = w.Record["workid"], ["movie_id"] = w.Record["movie_id"], ["userid"] = w.Owner, ["nickname"] = UserById(w.Owner)["nickname"],
                    ["coverimg"] = w.Record["firstpage_url"], ["workname"] = w.Record["title"], ["worksubname"] = w.Record["sub_title"],
                    ["workscore"] = w.Record["movie_score"], ["workscorenum"] = w.Grades.Count,
                })) },
            });
        }

        #endregion
    }
}
