// Stand-in for the meeting backend: the account service's sign-in and profile routes (mail and password sign-in,
// the signed-in account's profile and user id), and the app's account settings that point the account service here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Utilities.Encoders;

namespace Backend;

public partial class BackendServer
{
    // Mail and password of the accounts that sign in with them, by account id.
    private readonly Dictionary<string, (string Mail, string Password)> credentials = new Dictionary<string, (string, string)>();

    /// <summary>The account can also sign in with this mail address and password (a new token is issued each time).</summary>
    public void SetPassword(string accountId, string mail, string password)
    {
        lock (gate)
        {
            Need(accountId);
            credentials[accountId] = (mail, password);
        }
    }

    /// <summary>Writes the account settings: ViveAccountCfg.json (in the app's data folder, "VRMeeting") names this
    /// server as the account and profile domain; ViveRegisterApp.json names it as the user API domain.</summary>
    public void WriteAccountConfig(string folder)
    {
        if (BaseUrl == null) throw new InvalidOperationException("Start the server first.");
        Directory.CreateDirectory(Path.Combine(folder, "VRMeeting"));
        File.WriteAllText(Path.Combine(folder, "VRMeeting", "ViveAccountCfg.json"),
            new JObject { ["AccountDomain"] = BaseUrl, ["ProfileDomain"] = BaseUrl }.ToString());
        File.WriteAllText(Path.Combine(folder, "ViveRegisterApp.json"), new JObject { ["userApiDomain"] = UserApiDomain }.ToString());
    }

    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteSignIn(Req q, string key);

    private partial Reply RouteSignIn(Req q, string key)
    {
        switch (key)
        {
            case "ss/api/authentication/v1/email/sign-in":
                return SignInWithMail(q.Json);
            case "ws/profiles/v3/me":
            {
                var account = FindAccount(q.AuthKey);
                return account == null ? Unauthorized()
                    : Raw(new JObject { ["id"] = account.Id, ["publicName"] = account.Name, ["languageCode"] = "", ["location"] = "" });
            }
            case "ss/api/user-identity/v1/user-id":
            {
                var account = FindAccount(q.AuthKey);
                return account == null ? Unauthorized() : Raw(new JObject { ["userId"] = account.Id });
            }
        }
        return null;
    }

    // The sign-in ticket is "<timestamp>.<hash>": the upper-case hex Whirlpool of (the upper-case hex Whirlpool of the
    // password) followed by the timestamp. A right ticket gets a new token; the account's old token gets 401 from then on.
    private Reply SignInWithMail(JObject body)
    {
        string mail = (string)body["emailAddress"];
        string[] ticket = ((string)body["authTicket"] ?? "").Split('.');
        string accountId = credentials.FirstOrDefault(c => string.Equals(c.Value.Mail, mail, StringComparison.OrdinalIgnoreCase)).Key;
        if (accountId == null)
        {
            return new Reply(404, new JObject { ["code"] = 7, ["message"] = "User does not exist" }.ToString());
        }
        if (ticket.Length != 2 || ticket[1] != Whirlpool(Whirlpool(credentials[accountId].Password) + ticket[0]))
        {
            return new Reply(401, new JObject { ["code"] = 6, ["message"] = "Invalid credential" }.ToString());
        }
        var account = Need(accountId);
        if (!string.IsNullOrEmpty(account.Token)) account.OldTokens.Add(account.Token);
        account.Token = "mail-" + Guid.NewGuid().ToString("N");
        return Raw(new JObject
        {
            ["accessToken"] = account.Token,
            ["refreshToken"] = "refresh-" + account.Token,
            ["expiresIn"] = 86400,
            ["account"] = new JObject { ["emailAddress"] = mail, ["accountId"] = account.Id },
        });
    }

    private static string Whirlpool(string text)
    {
        var digest = new WhirlpoolDigest();
        byte[] input = Encoding.UTF8.GetBytes(text), output = new byte[digest.GetDigestSize()];
        digest.BlockUpdate(input, 0, input.Length);
        digest.DoFinal(output, 0);
        return Hex.ToHexString(output).ToUpperInvariant();
    }

    private static Reply Unauthorized() => new Reply(401, new JObject { ["code"] = 401, ["message"] = "Invalid token" }.ToString());
}
