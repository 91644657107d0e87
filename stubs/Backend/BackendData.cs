// Stand-in for the meeting backend's stored data: accounts, devices, meeting rooms, avatars and uploaded logs, kept in memory.
using System;
using System.Collections.Generic;
using System.Text;

namespace Backend;

/// <summary>An account the backend knows; requests find it by the AuthKey header (its sign-in token).</summary>
public class Account
{
    public string Id;
    public string Token;
    public string Name;
    /// <summary>The role the user/role endpoint answers: "free", "lite", "personal", "enterprise" or "xr-suite".</summary>
    public string PaidType = "free";
    /// <summary>Free-user remaining usage in seconds.</summary>
    public int RemainingUsage;
    /// <summary>Booking limit (hours) answered by the time-slot check.</summary>
    public int BookingLimit;
    /// <summary>Saved data text per service ("personalinfoinviverse", "personalinfoinchurch"), as the set request sent it.</summary>
    public readonly Dictionary<string, string> PersonalData = new Dictionary<string, string>();
    public readonly List<Device> Devices = new List<Device>();
    public readonly List<Avatar> Avatars = new List<Avatar>();
    public long CurrentAvatarId;
    /// <summary>The business admin console's record (user/me's agree_legal): the user has answered the usage tracking agreement.</summary>
    public bool AgreeLegal;
    /// <summary>The user agreed to the terms of use (recorduseraction/recordagreetermofuse).</summary>
    public bool AgreedTermOfUse;
    /// <summary>Data collection settings by type (e.g. "application_usage_tracking"), 1 = agreed.</summary>
    public readonly Dictionary<string, int> DataCollect = new Dictionary<string, int>();
    /// <summary>Tokens that were replaced by a later sign-in; they get 401.</summary>
    public readonly List<string> OldTokens = new List<string>();
}

/// <summary>A registered device (user/device).</summary>
public class Device
{
    public string SN;
    public string Name;
    public string Type;
    public string CreatedAt;
    public string UpdatedAt;
}

/// <summary>A saved avatar in the avatar list.</summary>
public class Avatar
{
    public long Id;
    public string Data;
    public int DataType;
    public string BinaryDataUrl;
    public long UpdateTime;
}

/// <summary>A meeting room: joined by room ID and password (participant code) or host code.</summary>
public class Room
{
    public long Id;
    public string RoomId;
    public string Token;
    /// <summary>Participant code.</summary>
    public string Password;
    /// <summary>Host code; joining with it makes the user host.</summary>
    public string HostCode;
    public string Description = "";
    /// <summary>Account id of the creator.</summary>
    public string Creator = "";
    public string OwnerName = "";
    /// <summary>Unix seconds; 0 means no limit.</summary>
    public long StartTime;
    public long EndTime;
    public bool IsRecurring;
    public string CustomScene = "";
    public bool IsPersonalOffice;
    public bool IsPersonal;
    public string AreaKey = "us01";
    public string RoomType = "";
    public int MaxNumberCanJoin = 16;
    public string Key;
    public string Iv;
    /// <summary>Account ids that added this room to their invited office list.</summary>
    public readonly HashSet<string> Invited = new HashSet<string>();
    /// <summary>Account ids in the room now (joined and not left).</summary>
    public readonly HashSet<string> Present = new HashSet<string>();
}

/// <summary>One upload to the log shipper: its form fields and files.</summary>
public class UploadedLog
{
    public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
    public readonly List<UploadedFile> Files = new List<UploadedFile>();
}

public class UploadedFile
{
    public string FieldName;
    public string FileName;
    public byte[] Content;
}

/// <summary>One request as it arrived.</summary>
public class RequestRecord
{
    public string Method;
    public string Path;
    public string Query;
    public string AuthKey;
    public string Body;
}

/// <summary>Reads multipart/form-data and url-encoded bodies.</summary>
public static class FormReader
{
    public static void Read(string contentType, byte[] body, Dictionary<string, string> fields, List<UploadedFile> files)
    {
        contentType ??= "";
        if (contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
        {
            ReadMultipart(contentType, body, fields, files);
        }
        else if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
        {
            foreach (var pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                string v = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                fields[k] = v;
            }
        }
    }

    private static void ReadMultipart(string contentType, byte[] body, Dictionary<string, string> fields, List<UploadedFile> files)
    {
        string boundary = null;
        foreach (var part in contentType.Split(';'))
        {
            var p = part.Trim();
            if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
            {
                boundary = p.Substring(9).Trim('"');
            }
        }
        if (string.IsNullOrEmpty(boundary)) return;

        byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
        int pos = IndexOf(body, delimiter, 0);
        while (pos >= 0)
        {
            int start = pos + delimiter.Length;
            if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
            start += 2; // CRLF after the delimiter
            int next = IndexOf(body, delimiter, start);
            if (next < 0) break;
            int end = next - 2; // CRLF before the next delimiter
            int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
            if (headerEnd < 0 || headerEnd > end) break;
            string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
            int dataStart = headerEnd + 4;
            byte[] data = new byte[Math.Max(0, end - dataStart)];
            Array.Copy(body, dataStart, data, 0, data.Length);

            string name = HeaderParam(headers, "name");
            string fileName = HeaderParam(headers, "filename");
            if (fileName != null)
            {
                files.Add(new UploadedFile { FieldName = name, FileName = fileName, Content = data });
            }
            else if (name != null)
            {
                fields[name] = Encoding.UTF8.GetString(data);
            }
            pos = next;
        }
    }

    private static string HeaderParam(string headers, string key)
    {
        foreach (var line in headers.Split("\r\n"))
        {
            if (!line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase)) continue;
            foreach (var part in line.Split(';'))
            {
                var p = part.Trim();
                if (p.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                {
                    return p.Substring(key.Length + 1).Trim('"');
                }
            }
        }
        return null;
    }

    private static int IndexOf(byte[] data, byte[] pattern, int from)
    {
        for (int i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
        {
            int j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j]) j++;
            if (j == pattern.Length) return i;
        }
        return -1;
    }
}
