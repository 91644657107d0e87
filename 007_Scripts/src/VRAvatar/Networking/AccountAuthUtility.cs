/*
 * Builds JSON sign-in bodies for email or phone accounts, each carrying an auth ticket derived
 * from the password. The Create*Object methods get the ticket from BuildAuthTicket, then add the
 * client ID and either the email address or the phone number. The overloads that take scopes then
 * attach a scopes array. The ticket hashes the password with Whirlpool, then hashes that digest's
 * uppercase hex together with the current Unix time in milliseconds, and prefixes the result with
 * that time, so tickets differ from call to call.
 */
using System;
using System.Text;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Utilities.Encoders;

namespace VRAvatar.Networking
{
public class AccountAuthUtility
{
	public static readonly int ExpriedTimeBuffer = 3600; // 60min.
	public static VRAvatar.JsonObject.JSONObject CreateEmailObject(string clientID, string email, string password)
    {
		GetByte(password);
		string result = BuildAuthTicket(password); // password->Whirlpool->upCase->Whirlpool
		
		VRAvatar.JsonObject.JSONObject jsonObj = new VRAvatar.JsonObject.JSONObject();
        jsonObj.AddField("authTicket", result);
        jsonObj.AddField("clientId", clientID);
        jsonObj.AddField("emailAddress", email);

        return jsonObj;
    }
	
	public static VRAvatar.JsonObject.JSONObject CreatePhoneObject(string clientID, string phoneNumber, string password)
    {
		GetByte(password);
		string result = BuildAuthTicket(password); // password->Whirlpool->upCase->Whirlpool
		
		VRAvatar.JsonObject.JSONObject jsonObj = new VRAvatar.JsonObject.JSONObject();
        jsonObj.AddField("authTicket", result);
        jsonObj.AddField("clientId", clientID);
        jsonObj.AddField("phoneNumber", phoneNumber);

        return jsonObj;
    }

	// The same sign-in objects with the OAuth scopes that the token is asked for.
	public static VRAvatar.JsonObject.JSONObject CreateEmailObject(string clientID, string email, string password, string[] scopes)
	{
		VRAvatar.JsonObject.JSONObject jsonObj = CreateEmailObject(clientID, email, password);
		AddScopes(jsonObj, scopes);
		return jsonObj;
	}

	public static VRAvatar.JsonObject.JSONObject CreatePhoneObject(string clientID, string phoneNumber, string password, string[] scopes)
	{
		VRAvatar.JsonObject.JSONObject jsonObj = CreatePhoneObject(clientID, phoneNumber, password);
		AddScopes(jsonObj, scopes);
		return jsonObj;
	}

	/// <summary>
	/// A null or empty array adds no scopes field at all rather than an empty array, so the body
	/// then matches the one from the three-argument overload.
	/// </summary>
	private static void AddScopes(VRAvatar.JsonObject.JSONObject jsonObj, string[] scopes)
	{
		if (scopes == null || scopes.Length == 0)
			return;
		VRAvatar.JsonObject.JSONObject scopeArray = new VRAvatar.JsonObject.JSONObject(VRAvatar.JsonObject.JSONObject.Type.ARRAY);
		foreach (string scope in scopes)
			scopeArray.Add(scope);
		jsonObj.AddField("scopes", scopeArray);
	}

	// utility *********************************************************************************
	private static byte[] CreateHexOutputFromDigest(byte[] digestBytes)
	{
		// Returns the raw 64-byte Whirlpool digest of the input, not hex text; callers hex-encode
		// it through GetHexString.
		WhirlpoolDigest wpDigest = new WhirlpoolDigest();
		byte[] hexBytes = new byte[wpDigest.GetDigestSize()];
		wpDigest.BlockUpdate(digestBytes, 0, digestBytes.Length);
		wpDigest.DoFinal(hexBytes, 0);
		return hexBytes;
	}

	private static string BuildAuthTicket(string p_password)
	{
		// Step one: the password's UTF-8 bytes are hashed with Whirlpool, turned into 128
		// lowercase hex characters by Hex.ToHexString, uppercased, and converted back to UTF-8
		// bytes.
		byte[] pwdSHAByte_upCase = GetByte(GetHexString(CreateHexOutputFromDigest(GetByte(p_password))).ToUpper());
	
		// The timestamp is read once and used both in the second hash input and as the prefix, so
		// the two always agree.
		string timestampString = GetTimestamp().ToString();	
			
		// Step two: the uppercase hex string with the millisecond timestamp appended is hashed
		// again and uppercased, giving another 128 characters.
		string doubleSHAString_upCase = GetHexString(CreateHexOutputFromDigest(GetByte(GeString(pwdSHAByte_upCase) + timestampString))).ToUpper();
		
		// Add Timestamp at the beginning.
		doubleSHAString_upCase = timestampString + "." + doubleSHAString_upCase;
		
		// The result is the timestamp digits, a dot, then 128 uppercase hex characters.
		return doubleSHAString_upCase;
	}
	
	public static byte[] GetByte(string p_string)
	{
		return Encoding.UTF8.GetBytes(p_string);
	}
	
	public static string GeString(byte[] p_bytes)
	{
		return Encoding.UTF8.GetString(p_bytes);
	}
	
	public static string GetHexString(byte[] p_hex_bytes)
	{
		return Hex.ToHexString(p_hex_bytes);
	}
	
	// Timestamp now
	public static long GetTimestamp()
	{
		// C# System.DateTime.Ticks 
		// returns the number of ticks that have elapsed since 
		// 12:00:00 midnight, January 1, 0001 C.E. (Common Era) in the Gregorian calendar.
	
		// Unix timestamps (UTC time zone) counts the number of seconds 
		// that have elapsed since 00:00:00 Coordinated 
		// Universal Time (UTC), Thursday, 1 January 1970.
	
		// 10,000 ticks in a millisecond	
		DateTime unixZero = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// The cast drops fractional milliseconds, so the value is whole milliseconds since the
		// Unix epoch in UTC, not ticks or seconds.
		return (long)((DateTime.UtcNow - unixZero).TotalMilliseconds);
	}
}
}
