/*
 * A STAND-IN for PracticeLog's online service, which can't be had here. It listens on the
 * address given (by default the program's WebHost, http://localhost:8765/) and, while it runs,
 * keeps accounts (name, password, e-mail and a generated ID) and each account's days in memory.
 * It answers WebIF's four requests with what it has stored:
 *   POST users  username, password, email    the new account's ID; 409 when the name is taken
 *   POST login  username, password           the account's ID; 403 for a wrong name or password
 *   GET  days   id                           a line a day: date, minutes, escaped notes, tab-separated
 *   POST day    id, date, minutes, notes     stores that day; 404 for an unknown ID, as days does
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace PracticeLog
{
    public class WebService
    {
        private class Account
        {
            public string Password, Email, ID;
            // Minutes and notes, keyed by date.
            public Dictionary<string, string[]> Days = new Dictionary<string, string[]>();
        }

        private Dictionary<string, Account> myAccounts = new Dictionary<string, Account>();
        private HttpListener myListener = new HttpListener();

        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://localhost:8765/";
            new WebService().start(address);
            Console.WriteLine("PracticeLog online service stand-in listening at " + address + " (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
        }

        public void start(string address)
        {
            myListener.Prefixes.Add(address);
            myListener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void stop()
        {
            myListener.Close();
        }

        private void serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = myListener.GetContext();
                }
                catch (Exception)
                {
                    return;  // stopped
                }
                NameValueCollection values = context.Request.QueryString;
                if (context.Request.HttpMethod == "POST")
                    using (StreamReader reader = new StreamReader(context.Request.InputStream))
                        values = HttpUtility.ParseQueryString(reader.ReadToEnd());
                int status = 200;
                byte[] answer = Encoding.UTF8.GetBytes(handle(context.Request.Url.AbsolutePath, values, ref status));
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        private string handle(string page, NameValueCollection values, ref int status)
        {
            string username = values["username"] ?? "";
            Account account;
            switch (page)
            {
                case "/users":
                    if (myAccounts.ContainsKey(username))
                    {
                        status = 409;
                        return "The username " + username + " is already taken.";
                    }
                    account = new Account { Password = values["password"], Email = values["email"], ID = Guid.NewGuid().ToString("N") };
                    myAccounts.Add(username, account);
                    return account.ID;
                case "/login":
                    if (!myAccounts.TryGetValue(username, out account) || account.Password != values["password"])
                    {
                        status = 403;
                        return "Wrong username or password.";
                    }
                    return account.ID;
                case "/days":
                case "/day":
                    account = myAccounts.Values.FirstOrDefault(a => a.ID == values["id"]);
                    if (account == null)
                    {
                        status = 404;
                        return "No account has the ID " + values["id"] + ".";
                    }
                    if (page == "/day")
                    {
                        account.Days[values["date"]] = new string[] { values["minutes"], values["notes"] };
                        return "Saved";
                    }
                    return String.Concat(account.Days.Select(d => d.Key + "\t" + d.Value[0] + "\t" + Uri.EscapeDataString(d.Value[1]) + "\n"));
                default:
                    status = 404;
                    return "No such page: " + page;
            }
        }
    }
}
