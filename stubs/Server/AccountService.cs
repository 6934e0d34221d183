// Stand-in for the game's account service (/user/login, guest_login, reg, bind, modify_pwd).
// Accounts live in memory for the life of the process; the request sign is not checked.
// Every reply is {"status":N,"msg":"..."} plus "data" on success; status 0 is success, which
// is all the UIs branch on (they show msg otherwise).
using System;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// Serves the account actions from an in-memory store indexed twice, by username and by passport
/// id, with both maps pointing at the same Account objects. Handle dispatches on the action under a
/// lock on the instance and turns missing parameters into empty strings. Each action checks its
/// inputs in a fixed order and returns the status of the first check that fails. Reply builds the
/// JSON string, and only guest logins return the generated username and password.
/// </summary>
public class AccountService
{
    /// <summary>
    /// Each action runs its checks in a fixed order, so a request with several faults gets the
    /// status of the earliest check.
    /// </summary>
    public const int OK = 0;
    public const int MISSING_PARAM = 1;
    public const int NO_SUCH_USER = 2;
    public const int WRONG_PASSWORD = 3;
    public const int NAME_TAKEN = 4;
    public const int NO_SUCH_PASSPORT = 5;
    public const int NOT_GUEST = 6;

    class Account
    {
        public string passportid;
        public string username;
        public string pwd;
        public string userType;     // "0" account, "1" guest
        public string uuid;
    }

    /// <summary>
    /// Every account sits in both maps. Create adds it to both, and Bind, which renames, must
    /// remove the old name key itself.
    /// </summary>
    readonly Dictionary<string, Account> byName = new Dictionary<string, Account>();
    readonly Dictionary<string, Account> byPassport = new Dictionary<string, Account>();
    readonly Random random = new Random();
    /// <summary>
    /// Passport ids come from this counter as decimal strings: the first account gets 100001, the
    /// next 100002.
    /// </summary>
    int nextPassportId = 100001;

    /// <summary>
    /// Answers the action named by the last path segment; null when it is not an account action.
    /// </summary>
    public string Handle(string action, Dictionary<string, string> p)
    {
        // All actions go through this one lock, so the counter and both maps change one request at
        // a time.
        lock (this)
        {
            switch (action)
            {
                case "login": return Login(Get(p, "username"), Get(p, "pwd"));
                case "guest_login": return GuestLogin(Get(p, "uuid"));
                case "reg": return Register(Get(p, "username"), Get(p, "pwd"), Get(p, "uuid"));
                case "bind": return Bind(Get(p, "passportid"), Get(p, "username"), Get(p, "pwd"));
                case "modify_pwd": return ModifyPwd(Get(p, "passportid"), Get(p, "pwd"), Get(p, "newpwd"));
                default: return null;
            }
        }
    }

    string Login(string username, string pwd)
    {
        // An absent parameter and an empty one look the same here, since Get turns a missing key
        // into an empty string.
        if (username == "" || pwd == "")
        {
            return Reply(MISSING_PARAM, "username or password is empty");
        }
        Account account;
        if (!byName.TryGetValue(username, out account))
        {
            return Reply(NO_SUCH_USER, "account does not exist");
        }
        if (account.pwd != pwd)
        {
            return Reply(WRONG_PASSWORD, "wrong password");
        }
        return Reply(OK, "login success", account);
    }

    string GuestLogin(string uuid)
    {
        // A device that already has a guest account gets it back.
        foreach (Account a in byPassport.Values)
        {
            // The search is a scan over all accounts. An empty uuid never matches, so each guest
            // login without a uuid makes a new account.
            if (a.userType == "1" && uuid != "" && a.uuid == uuid)
            {
                return Reply(OK, "guest login success", a, true);
            }
        }
        // The random password is eight hex digits, because Next's lower bound 0x10000000 already
        // has eight. The name comes from Create, as guest plus the passport id, for example
        // guest100001.
        Account account = Create("", random.Next(0x10000000, int.MaxValue).ToString("x8"), "1", uuid);
        return Reply(OK, "guest login success", account, true);
    }

    string Register(string username, string pwd, string uuid)
    {
        if (username == "" || pwd == "")
        {
            return Reply(MISSING_PARAM, "username or password is empty");
        }
        if (byName.ContainsKey(username))
        {
            // A registration with a taken name creates nothing and leaves the existing account
            // untouched.
            return Reply(NAME_TAKEN, "username already exists");
        }
        return Reply(OK, "register success", Create(username, pwd, "0", uuid));
    }

    string Bind(string passportid, string username, string pwd)
    {
        if (passportid == "" || username == "" || pwd == "")
        {
            return Reply(MISSING_PARAM, "passportid, username or password is empty");
        }
        Account account;
        if (!byPassport.TryGetValue(passportid, out account))
        {
            return Reply(NO_SUCH_PASSPORT, "passportid does not exist");
        }
        // Binding turns the type into "0", so a second bind on the same passport id gives
        // NOT_GUEST.
        if (account.userType != "1")
        {
            return Reply(NOT_GUEST, "account is already bound");
        }
        if (byName.ContainsKey(username))
        {
            return Reply(NAME_TAKEN, "username already exists");
        }
        // The generated guest name is dropped from byName before the new name is added. byPassport
        // needs no change because the passport id stays the same.
        byName.Remove(account.username);
        account.username = username;
        account.pwd = pwd;
        account.userType = "0";
        byName[username] = account;
        return Reply(OK, "bind success", account);
    }

    string ModifyPwd(string passportid, string pwd, string newpwd)
    {
        if (passportid == "" || pwd == "" || newpwd == "")
        {
            return Reply(MISSING_PARAM, "passportid or password is empty");
        }
        Account account;
        if (!byPassport.TryGetValue(passportid, out account))
        {
            return Reply(NO_SUCH_PASSPORT, "passportid does not exist");
        }
        // The old password must match. The account is found by passport id, not by name, so a
        // bound guest changes its password under its new name as well.
        if (account.pwd != pwd)
        {
            return Reply(WRONG_PASSWORD, "wrong password");
        }
        account.pwd = newpwd;
        return Reply(OK, "password changed", account);
    }

    Account Create(string username, string pwd, string userType, string uuid)
    {
        Account account = new Account();
        account.passportid = (nextPassportId++).ToString();
        // A blank username becomes guest plus the new passport id, which is how GuestLogin names
        // its accounts.
        account.username = username == "" ? "guest" + account.passportid : username;
        account.pwd = pwd;
        account.userType = userType;
        account.uuid = uuid;
        // The indexer overwrites an existing key. Register checks for a taken name before calling,
        // but GuestLogin does not.
        byName[account.username] = account;
        byPassport[account.passportid] = account;
        return account;
    }

    static string Get(Dictionary<string, string> p, string key)
    {
        string value;
        return p.TryGetValue(key, out value) ? value : "";
    }

    /// <summary>
    /// data holds passportid and user_type; a guest login adds the username and pwd it made.
    /// </summary>
    static string Reply(int status, string msg, Account account = null, bool withCredentials = false)
    {
        // A failure reply carries no data field at all rather than an empty one.
        if (account == null)
        {
            return JsonSerializer.Serialize(new { status = status, msg = msg });
        }
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["passportid"] = account.passportid;
        data["user_type"] = account.userType;
        // Only GuestLogin passes true, so the generated username and pwd reach the client only in
        // a guest login reply.
        if (withCredentials)
        {
            data["username"] = account.username;
            data["pwd"] = account.pwd;
        }
        return JsonSerializer.Serialize(new { status = status, msg = msg, data = data });
    }
}
