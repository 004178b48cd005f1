/*
 * Logs in with the email and password given on the command line, creates a work named by the third
 * argument, then prints the first page of the user's works. Program ignores what the business
 * calls return. It reads each result afterwards from a singleton parameter object, so each read
 * must come after the call before it. The exit code is 2 for a wrong argument count, 1 for a
 * failed login and 0 for success.
 */
using System;
using System.Text;
using ZenvaRen.Business;
using ZenvaRen.Common;

namespace ZenvaRen.Example
{
    /// <summary>
    /// 示例：登录，新建作品，列出自己的作品
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // Console output is UTF-8 with no byte-order mark, so the Chinese messages are written
            // as UTF-8 without a BOM prefix.
            Console.OutputEncoding = new UTF8Encoding(false);
            if (args.Length != 3)
            {
                Console.WriteLine("用法: ZenvaRen.Example.exe <邮箱> <密码> <作品名>");
                return 2;
            }

            //登录
            UserLoginOperate.UserLogin(args[0], args[1]);
            // The path joins the documents folder (which already ends in ZenvaRen), then
            // ZenvaRens, the email and ULGI, using backslashes, giving
            // ...\ZenvaRen\ZenvaRens\<email>\ULGI.
            UserLoginOperate.GetUserLoginInfor(CommonPara.GmDocumentPath + "\\ZenvaRens\\" + args[0] + "\\ULGI");
            if (!UserLoginPara.Instance.IsLoginSuccess)
            {
                Console.WriteLine("登录失败：" + UserLoginPara.Instance.LoginErrorInfor);
                return 1;
            }
            Console.WriteLine("已登录：" + UserLoginPara.Instance.NickName);

            //新建作品
            UserMovieFileOperate.CreatMovieFile(new UserMovieFileInfor { FilmName = args[2] });
            UserMovieFileOperate.GetCreatMovieResult();
            Console.WriteLine("新建作品：" + MovieLinkPara.Instance.Workid);

            //我的作品
            UserMovieFilePara.Instance.PostPageNum = "1";
            UserMovieFilePara.Instance.PostLimitNum = "20";
            UserMovieFileOperate.GetUserMovieFile();
            foreach (UserMovieFileInfor work in UserMovieFileOperate.GetUserMovieFileDic().Values)
            {
                Console.WriteLine(work.WorkID + "  " + work.Title + "  " + work.State);
            }
            return 0;
        }
    }
}
