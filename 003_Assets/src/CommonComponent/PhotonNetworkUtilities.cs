/*
 * Bridges game-side data and Photon. It translates server regions and Photon error codes into the
 * game's ServerId and NetworkConnectionErrorCode enums, and converts PlayerInfo objects and room
 * dictionaries to and from Photon Hashtables under a fixed set of string keys. Player properties
 * are written whole by CreatePlayerProperties or as a changed-field subset by
 * CreatePlayerDiffProperties, and are read back by GetPlayerInfoFromPhotonPlayer, which
 * FindTargetActorIdList also uses to resolve a player id to actor numbers. A second group reads
 * and validates two CSV settings files located through GetUserDataFolder, and can write
 * placeholder templates that the validators reject until they are edited. SerializationHelper
 * turns objects into UTF-8 JSON bytes and back.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.StructWrapping;
using GameDataStructure = CommonComponent;
using Newtonsoft.Json;

namespace CommonComponent
{
    //This code is showing some Photon utilities function for easy to use
    public static class PhotonNetworkUtility
    {
        /// <summary>
        /// File name appended to GetUserDataFolder(); its first CSV row holds the PUN app id in the
        /// first cell and the voice app id in the second.
        /// </summary>
        public static string photonAppIdFileName = "PhotonAppId.csv";

        /// <summary>
        /// File name appended to GetUserDataFolder(); its first CSV row holds either a region code
        /// (JP, USW, USE, EU) or a server address followed by a port.
        /// </summary>
        public static string serverSettingsFileName = "LanProfile.csv";


        /// <summary>
        /// Maps a ServerId to its short region string; SERVER_ID_None and any value not listed
        /// yield an empty string rather than throwing.
        /// </summary>
        public static string GetRegionFromServerId(GameDataStructure.ServerId serverId)
        {
        switch (serverId)
            {
                case GameDataStructure.ServerId.SERVER_ID_Asia:
                    return "asia";
                case GameDataStructure.ServerId.SERVER_ID_Australia:
                    return "au";
                case GameDataStructure.ServerId.SERVER_ID_Canada:
                    return "cae";
                case GameDataStructure.ServerId.SERVER_ID_Europe:
                    return "eu";
                case GameDataStructure.ServerId.SERVER_ID_Japan:
                    return "jp";
                case GameDataStructure.ServerId.SERVER_ID_South_America:
                    return "sa";
                case GameDataStructure.ServerId.SERVER_ID_USA_East:
                    return "us";
                case GameDataStructure.ServerId.SERVER_ID_USA_West:
                    return "usw";
                case GameDataStructure.ServerId.SERVER_ID_China:
                    return "cn";
                case GameDataStructure.ServerId.SERVER_ID_None:
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Inverse of GetRegionFromServerId, except that an unknown, null or empty region maps to
        /// SERVER_ID_None.
        /// </summary>
        public static GameDataStructure.ServerId GetServerIdFromRegion(string region)
        {
            if (!string.IsNullOrEmpty(region) && region.Contains("/*"))
            {
                region = region.Substring(0, region.Length - 2);
            }

            // Matching is case-sensitive, so "EU" yields SERVER_ID_None; the upper-case codes in
            // the server settings file are handled separately by ReadServerSettingsFromFile.
            switch (region)
            {
                case "asia":
                    return GameDataStructure.ServerId.SERVER_ID_Asia;
                case "au":
                    return GameDataStructure.ServerId.SERVER_ID_Australia;
                case "cae":
                    return GameDataStructure.ServerId.SERVER_ID_Canada;
                case "eu":
                    return GameDataStructure.ServerId.SERVER_ID_Europe;
                case "jp":
                    return GameDataStructure.ServerId.SERVER_ID_Japan;
                case "sa":
                    return GameDataStructure.ServerId.SERVER_ID_South_America;
                case "us":
                    return GameDataStructure.ServerId.SERVER_ID_USA_East;
                case "usw":
                    return GameDataStructure.ServerId.SERVER_ID_USA_West;
                case "cn":
                    return GameDataStructure.ServerId.SERVER_ID_China;
            }

            return GameDataStructure.ServerId.SERVER_ID_None;
        }

        public static PlayerInfo GetPlayerInfoFromPhotonPlayer(Player player)
        {
            // Rebuilds a PlayerInfo from the Hashtable written by CreatePlayerProperties; it
            // returns null when there are no properties or no playerId, so callers must check for
            // null.
            Hashtable ht = player.CustomProperties;
            if (ht == null)
            {
                Debug.Log("[PhotonNetworkUtility] There is no custom properties!!!");
                return null;
            }

            if (ht["playerId"] == null)
            {
                Debug.Log("[PhotonNetworkUtility] There is no custom properties!!! Please set player info!!!");
                return null;
            }

            // Only the seven keys read below through ContainsKey are optional and get defaults;
            // every other key passed to the constructor is cast directly and must be present with
            // exactly the cast type.
            string playerOrgId = "";
            if (ht.ContainsKey("playerOrgId"))
            {
                playerOrgId = (string)ht["playerOrgId"];
            }

            // A player with no isMute key is treated as muted.
            bool isMute = true;
            if (ht.ContainsKey("isMute"))
            {
                isMute = (bool)ht["isMute"];
            }

            bool isAccepted = true;
            //If empty index isAccepted remains true
            if (ht.ContainsKey("isAccepted"))
            {
                isAccepted = (bool)ht["isAccepted"];
            }

            bool isRoomOwner = false;
            //If empty index isRoomOwner remains false
            if (ht.ContainsKey("isRoomOwner"))
            {
                isRoomOwner = (bool)ht["isRoomOwner"];
            }

            int captionLanguage = 0;//SYSTEM_LANGUAGE_INDEX 
            if (ht.ContainsKey("captionLanguage"))
            {
                captionLanguage = (int)ht["captionLanguage"];
            }

            bool isCaptionOrMeetingAvailable = false;
            if (ht.ContainsKey("isCaptionOrMeetingAvailable"))
            {
                isCaptionOrMeetingAvailable = (bool)ht["isCaptionOrMeetingAvailable"];
            }

            bool isCaptionStarted = false;
            if (ht.ContainsKey("isCaptionStarted"))
            {
                isCaptionStarted = (bool)ht["isCaptionStarted"];
            }


            // Argument order must match the PlayerInfo constructor; IsLocal and the actor number
            // come from the Photon Player, not from the properties, and the "vrPlatform" key
            // carries the value CreatePlayerProperties takes from vrHeadSetDevice.
            return new PlayerInfo((string)ht["playerId"], (string)ht["playerName"], playerOrgId, (int)ht["ranking"], (int)ht["wins"], (int)ht["loses"], player.IsLocal, (int)ht["vrPlatform"], (Dictionary<int, object>)ht["customData"], (string)ht["communityUserData"], isMute, (byte[])ht["picture"], (int)ht["orderingOnLeaderboard"], player.ActorNumber, (int)ht["avatarId"], isAccepted, isRoomOwner, captionLanguage, isCaptionOrMeetingAvailable, isCaptionStarted);
        }

        public static Hashtable CreatePlayerProperties(PlayerInfo player)
        {
            // A null player gives an empty Hashtable rather than null.
            Hashtable playerProperties = new Hashtable();
            if (player != null)
            {
                // Writes all eighteen keys that GetPlayerInfoFromPhotonPlayer reads; the key names
                // must stay identical on both sides.
                playerProperties.Add("playerId", player.playerId);
                playerProperties.Add("playerName", player.playerName);
                playerProperties.Add("playerOrgId", player.playerOrgId);
                playerProperties.Add("ranking", player.ranking);
                playerProperties.Add("wins", player.wins);
                playerProperties.Add("loses", player.loses);
                playerProperties.Add("isMute", player.isMute);
                playerProperties.Add("picture", player.picture);
                playerProperties.Add("orderingOnLeaderboard", player.orderingOnLeaderboard);
                playerProperties.Add("avatarId", player.avatarId);
                playerProperties.Add("vrPlatform", player.vrHeadSetDevice);
                playerProperties.Add("isAccepted", player.isAccepted);
                playerProperties.Add("isRoomOwner", player.isRoomOwner);
                playerProperties.Add("customData", player.customData);
                playerProperties.Add("communityUserData", player.communityUserData);
                playerProperties.Add("captionLanguage", player.captionLanguage);
                playerProperties.Add("isCaptionOrMeetingAvailable", player.isCaptionOrMeetingAvailable);
                playerProperties.Add("isCaptionStarted", player.isCaptionStarted);
            }
            return playerProperties;
        }

        /**
        * @func CreatePlayerDiffProperties
        * @brief Create a new Photon hashtable with the difference property
        * between old and new player info. If the oldPlayerInfo is null, return
        * the hashtable whose properties fully mapping the newPlayerInfo.
        * @param <oldPlayerInfo> The old player info.
        * @param <newPlayerInfo> The new player info.
        * @return The new Photon hashtable whose properties are different
        * between oldPlayerInfo and newPlayerInfo.
        */
        public static Hashtable CreatePlayerDiffProperties(PlayerInfo oldPlayerInfo, PlayerInfo newPlayerInfo)
        {
            if (oldPlayerInfo == null)
            {
                return CreatePlayerProperties(newPlayerInfo);
            }

            // Each field below is added only when it differs, so an unchanged player yields an
            // empty table; newPlayerInfo is dereferenced on every line, so it must not be null
            // here.
            Hashtable playerProperties = new Hashtable();

            if (oldPlayerInfo.playerId != newPlayerInfo.playerId)
            {
                playerProperties.Add("playerId", newPlayerInfo.playerId);
            }
            if (oldPlayerInfo.playerName != newPlayerInfo.playerName)
            {
                playerProperties.Add("playerName", newPlayerInfo.playerName);
            }
            if (oldPlayerInfo.playerOrgId != newPlayerInfo.playerOrgId)
            {
                playerProperties.Add("playerOrgId", newPlayerInfo.playerOrgId);
            }
            if (oldPlayerInfo.ranking != newPlayerInfo.ranking)
            {
                playerProperties.Add("ranking", newPlayerInfo.ranking);
            }
            if (oldPlayerInfo.wins != newPlayerInfo.wins)
            {
                playerProperties.Add("wins", newPlayerInfo.wins);
            }
            if (oldPlayerInfo.loses != newPlayerInfo.loses)
            {
                playerProperties.Add("loses", newPlayerInfo.loses);
            }
            if (oldPlayerInfo.isMute != newPlayerInfo.isMute)
            {
                playerProperties.Add("isMute", newPlayerInfo.isMute);
            }
            // Arrays compare by reference, so a new byte[] with identical contents still counts as
            // changed and is sent again.
            if (oldPlayerInfo.picture != newPlayerInfo.picture)
            {
                playerProperties.Add("picture", newPlayerInfo.picture);
            }
            if (oldPlayerInfo.orderingOnLeaderboard != newPlayerInfo.orderingOnLeaderboard)
            {
                playerProperties.Add("orderingOnLeaderboard", newPlayerInfo.orderingOnLeaderboard);
            }
            if (oldPlayerInfo.avatarId != newPlayerInfo.avatarId)
            {
                playerProperties.Add("avatarId", newPlayerInfo.avatarId);
            }
            if (oldPlayerInfo.vrHeadSetDevice != newPlayerInfo.vrHeadSetDevice)
            {
                playerProperties.Add("vrPlatform", newPlayerInfo.vrHeadSetDevice);
            }
            if (oldPlayerInfo.isAccepted != newPlayerInfo.isAccepted)
            {
                playerProperties.Add("isAccepted", newPlayerInfo.isAccepted);
            }
            if (oldPlayerInfo.isRoomOwner != newPlayerInfo.isRoomOwner)
            {
                playerProperties.Add("isRoomOwner", newPlayerInfo.isRoomOwner);
            }
            // customData is compared through PlayerInfo.IsCustomDataSame rather than with !=.
            if (!PlayerInfo.IsCustomDataSame(oldPlayerInfo.customData, newPlayerInfo.customData))
            {
                playerProperties.Add("customData", newPlayerInfo.customData);
            }
            // Strings compare by value with !=, so only an actual text change is sent.
            if (oldPlayerInfo.communityUserData != newPlayerInfo.communityUserData)
            {
                playerProperties.Add("communityUserData", newPlayerInfo.communityUserData);
            }
            if (oldPlayerInfo.captionLanguage != newPlayerInfo.captionLanguage)
            {
                playerProperties.Add("captionLanguage", newPlayerInfo.captionLanguage);
            }
            if (oldPlayerInfo.isCaptionOrMeetingAvailable != newPlayerInfo.isCaptionOrMeetingAvailable)
            {
                playerProperties.Add("isCaptionOrMeetingAvailable", newPlayerInfo.isCaptionOrMeetingAvailable);
            }
            if (oldPlayerInfo.isCaptionStarted != newPlayerInfo.isCaptionStarted)
            {
                playerProperties.Add("isCaptionStarted", newPlayerInfo.isCaptionStarted);
            }

            return playerProperties;
        }


        public static Hashtable CreateRoomProperties(Dictionary<string, object> roomProperties)
        {
            // A null dictionary yields an empty Hashtable.
            Hashtable room_properties = new Hashtable();

            if (roomProperties != null)
            {
                //You should not put same key to any properties Hashtables.
                foreach (KeyValuePair<string, object> item in roomProperties)
                {
                    // Keys come from a Dictionary and are therefore unique, so Add never meets a
                    // duplicate within one call.
                    room_properties.Add(item.Key, item.Value);
                }
            }

            return room_properties;
        }

        public static Dictionary<string, object> GetRoomPropertyFromPhotonRoomProperty(Hashtable ht)
        {
            // Returns null, not an empty dictionary, when ht is null.
            if (ht == null)
            {
                Debug.Log("[PhotonNetworkUtility] There is no room custom properties!!!");
                return null;
            }

            Dictionary<string, object> roomProperty = new Dictionary<string, object>();

            foreach (System.Collections.DictionaryEntry entry in ht)
            {
                // Each key is cast to string, so the table must contain only string keys.
                roomProperty.Add((string)entry.Key, entry.Value);
            }

            return roomProperty;
        }

        /// <summary>
        /// Resolves a message's target setting into actor numbers of players in the current room,
        /// in PhotonNetwork.PlayerList order; an unrecognised target logs a warning and yields an
        /// empty list.
        /// </summary>
        public static List<int> FindTargetActorIdList(MessageInfo messageInfo)
        {
            List<int> actorIdList = new List<int>();

            switch (messageInfo.targets)
            {
                case NetworkTargets.ALL:
                    // ALL includes the local player.
                    foreach (Player player in PhotonNetwork.PlayerList)
                    {
                        actorIdList.Add(player.ActorNumber);
                    }
                    break;
                case NetworkTargets.OTHERS:
                    foreach (Player player in PhotonNetwork.PlayerList)
                    {
                        // Compares actor numbers so that only the local player is left out.
                        if (player.ActorNumber != PhotonNetwork.LocalPlayer.ActorNumber)
                        {
                            actorIdList.Add(player.ActorNumber);
                        }
                    }
                    break;
                case NetworkTargets.SPECIFIC_PLAYER:
                    foreach (Player player in PhotonNetwork.PlayerList)
                    {
                        // Reads every player's custom properties to match playerId; players
                        // without properties are skipped, and if several share the id, all of
                        // their actor numbers are returned.
                        PlayerInfo playerInfo = GetPlayerInfoFromPhotonPlayer(player);
                        if (playerInfo != null && playerInfo.playerId == messageInfo.targetPlayerId)
                        {
                            actorIdList.Add(player.ActorNumber);
                        }
                    }
                    break;
                default:
                    Debug.LogWarning("[PhotonNetworkUtility][FindTargetActorIdList] Invalid targets!!!");
                    break;

            }

            return actorIdList;
        }

        public static string ReadAppIdFromFile()
        {
            // GetUserDataFolder ends with a slash, so plain concatenation forms the path.
            string filePath = GetUserDataFolder() + photonAppIdFileName;

            if (!File.Exists(filePath))
            {
                Debug.Log("[PhotonNetworkUtility][ReadAppIdFromFile] " + filePath + " does not exist!!!");
                return null;
            }

            string[][] userObject = CsvParser2.Parse(File.ReadAllText(filePath));

            // Returns only the first cell of the first row, the PUN app id; the voice id is
            // ignored.
            return userObject[0][0];
        }

        public static bool ReadAppIdFromFile(out string punAppId, out string punVoiceAppId)
        {
            string filePath = GetUserDataFolder() + photonAppIdFileName;

            // Outputs start empty so that every return path leaves them assigned.
            punAppId = string.Empty;
            punVoiceAppId = string.Empty;

            if (!File.Exists(filePath))
            {
                Debug.Log("[PhotonNetworkUtility][ReadAppIdFromFile] " + filePath + " does not exist!!!");
                return false;
            }

            string[][] userObject = CsvParser2.Parse(File.ReadAllText(filePath));

            // Guards against an empty file or row; a missing second cell leaves punVoiceAppId
            // empty.
            if (userObject.Length > 0 && userObject[0].Length> 0)
            {
                if (userObject[0][0] != null)
                {
                    punAppId = userObject[0][0];
                }

                if (userObject[0].Length>1 && userObject[0][1] != null)
                {
                    punVoiceAppId = userObject[0][1];
                }
            }

            // Returns true whenever the file exists, even if both ids stayed empty;
            // IsAppIdFileVaild is the check on the contents.
            return true;
        }

        /// <summary>
        /// Valid only when both ids are present and neither is the placeholder written by
        /// CreateAppIdFileTemplate.
        /// </summary>
        public static bool IsAppIdFileVaild()
        {
            string filePath = GetUserDataFolder() + photonAppIdFileName;

            if (!File.Exists(filePath))
            {
                Debug.Log("[PhotonNetworkUtility][IsAppIdFileExist] " + filePath + " does not exist!!!");
                return false;
            }

            string punAppId = string.Empty;
            string punVoiceAppId = string.Empty;

            string[][] userObject = CsvParser2.Parse(File.ReadAllText(filePath));

            if (userObject.Length > 0 && userObject[0].Length > 0)
            {
                if (userObject[0][0] != null)
                {
                    punAppId = userObject[0][0];
                }

                if (userObject[0].Length > 1 && userObject[0][1] != null)
                {
                    punVoiceAppId = userObject[0][1];
                }
            }

            // Example: a fresh template "Pun_Id,Voice_Id" fails both placeholder checks, and a row
            // with only one id fails because the voice id stays empty.
            if (punAppId == "Pun_Id" || punAppId == string.Empty ||
                punVoiceAppId == "Voice_Id" || punVoiceAppId == string.Empty)
            {
                return false;
            }

            return true;
        }

        public static bool IsAppIdFileExist()
        {
            string filePath = GetUserDataFolder() + photonAppIdFileName;

            return File.Exists(filePath);
        }

        public static void CreateAppIdFileTemplate()
        {
            // Creates the folder first so the FileStream can open a path inside it; an existing
            // file is never overwritten.
            Directory.CreateDirectory(GetUserDataFolder());
            string filePath = GetUserDataFolder() + photonAppIdFileName;

            try
            {
                if (!File.Exists(filePath))
                {
                    // Only IOException is caught and logged; other exceptions reach the caller.
                    StreamWriter fileIO = new StreamWriter(new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write));
                    // Placeholder row that IsAppIdFileVaild rejects until it is replaced with real
                    // ids.
                    fileIO.WriteLine("Pun_Id,Voice_Id");
                    fileIO.Close();
                }
            }
            catch (IOException e)
            {
                Debug.LogError("[PhotonNetworkUtility][CreateAppIdFileTemplate] Fail to create AppId template file. " + e.Message);
            }
        }

        /// <summary>
        /// Returns true whenever the file exists, whether or not a port was parsed; outputs default
        /// to an empty address, port 0 and SERVER_ID_None.
        /// </summary>
        public static bool ReadServerSettingsFromFile(out string serverAddress, out int port, out GameDataStructure.ServerId serverId)
        {
            string filePath = GetUserDataFolder() + serverSettingsFileName;

            serverAddress = "";
            port = 0;
            serverId = GameDataStructure.ServerId.SERVER_ID_None;

            if (!File.Exists(filePath))
            {
                Debug.Log("[PhotonNetworkUtility][ReadServerSettingsFromFile] " + filePath + " does not exist!!!");
                return false;
            }

            string[][] userObject = CsvParser2.Parse(File.ReadAllText(filePath));

            // Reads the first cell with no row-count check, so the file must parse to at least one
            // row with one cell.
            serverAddress = userObject[0][0];

            // A region code in the first cell selects a cloud region and leaves port at 0; the raw
            // code also stays in serverAddress.
            if (serverAddress == "JP")
            {
                serverId = GameDataStructure.ServerId.SERVER_ID_Japan;
            }
            else if (serverAddress == "USW")
            {
                serverId = GameDataStructure.ServerId.SERVER_ID_USA_West;
            }
            else if (serverAddress == "USE")
            {
                serverId = GameDataStructure.ServerId.SERVER_ID_USA_East;
            }
            else if (serverAddress == "EU")
            {
                serverId = GameDataStructure.ServerId.SERVER_ID_Europe;
            }
            else if (userObject[0].Length >= 2)
            {
                // Any other first cell is taken as a host with the port in the second cell; for
                // example, "host,5055" gives serverAddress "host", port 5055 and SERVER_ID_None. A
                // failed TryParse leaves port 0.
                if (int.TryParse(userObject[0][1], out port))
                {
                    Debug.Log("[PhotonNetworkUtility][ReadServerSettingsFromFile] serverAddress: " + serverAddress + "; port: " + port);
                }
                else
                {
                    Debug.Log("[PhotonNetworkUtility][ReadServerSettingsFromFile] can not parse port number.");
                }
            }
            else
            {
                Debug.Log("[PhotonNetworkUtility][ReadServerSettingsFromFile] port not found.");
            }

            return true;
        }

        /// <summary>
        /// Follows the same rules as ReadServerSettingsFromFile: the template placeholder and an
        /// empty address fail, a region code passes without a port, and any other address needs a
        /// port other than 0.
        /// </summary>
        public static bool IsServerSettingsFileValid()
        {
            string filePath = GetUserDataFolder() + serverSettingsFileName;

            if (!File.Exists(filePath))
            {
                Debug.Log("[PhotonNetworkUtility][IsServerSettingsFileValid] " + filePath + " does not exist!!!");
                return false;
            }

            string serverAddr = string.Empty;
            int port = 0;

            string[][] userObject = CsvParser2.Parse(File.ReadAllText(filePath));
            if (userObject[0].Length >= 1)
            {
                serverAddr = userObject[0][0];
            }
            if (userObject[0].Length >= 2)
            {
                // A non-numeric port makes TryParse set port to 0, which fails the check below for
                // a host address.
                int.TryParse(userObject[0][1], out port);
            }

            if (serverAddr == "Server_IP" || serverAddr == string.Empty)
            {
                return false;
            }

            if (serverAddr == "JP" || serverAddr == "EU" || serverAddr == "USW" || serverAddr == "USE")
            {
                return true;
            }

            // For example, "host,abc" or "host" alone reaches here with port 0 and is rejected,
            // while "host,5055" passes.
            if (port == 0)
            {
                return false;
            }

            return true;
        }

        public static bool IsServerSettingsFileExist()
        {
            string filePath = GetUserDataFolder() + serverSettingsFileName;

            return File.Exists(filePath);
        }

        public static void CreateServerSettingFileTemplate()
        {
            // Same pattern as CreateAppIdFileTemplate: ensure the folder exists, write only when
            // the file is absent, and log an IOException.
            Directory.CreateDirectory(GetUserDataFolder());
            string filePath = GetUserDataFolder() + serverSettingsFileName;

            try
            {
                if (!File.Exists(filePath))
                {
                    StreamWriter fileIO = new StreamWriter(new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write));
                    // The Server_IP placeholder is rejected by IsServerSettingsFileValid until it
                    // is replaced.
                    fileIO.WriteLine("Server_IP,5055");
                    fileIO.Close();
                }
            }
            catch (IOException e)
            {
                Debug.LogError("[PhotonNetworkUtility][CreateServerSettingFileTemplate] Fail to create server setting template file. " + e.Message);
            }
        }

        public static string GetUserDataFolder()
        {
            // Every return value ends with a slash, because callers append file names directly.
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.OSXEditor)
            {
                // In the editor, dataPath is the project's Assets folder, so "/../" points at the
                // project root.
                return Application.dataPath + "/../";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                return "/storage/emulated/0/Download/";
            }
            else
            {
                // Other platforms use a path relative to the process working directory.
                return "./";
            }
        }

        public static GameDataStructure.NetworkConnectionErrorCode PhotonDisconnectCauseToNetworkConnectionErrorCode(Photon.Realtime.DisconnectCause cause)
        {
            // Causes not listed fall back to Exception.
            switch (cause)
            {
                //Connection error
                case DisconnectCause.ExceptionOnConnect:
                    return NetworkConnectionErrorCode.ExceptionOnConnect;

                case DisconnectCause.ServerTimeout:
                    return NetworkConnectionErrorCode.DisconnectByServerTimeout;

                case DisconnectCause.DisconnectByServerLogic:
                    return NetworkConnectionErrorCode.DisconnectByServerLogic;

                case DisconnectCause.DisconnectByServerReasonUnknown:
                    return NetworkConnectionErrorCode.DisconnectByServerReasonUnknown;

                //Authentication Errors
                case DisconnectCause.Exception:
                    return NetworkConnectionErrorCode.Exception;

                case DisconnectCause.InvalidAuthentication:
                    return NetworkConnectionErrorCode.InvalidAuthentication;

                case DisconnectCause.CustomAuthenticationFailed:
                    return NetworkConnectionErrorCode.CustomAuthenticationFailed;

                case DisconnectCause.MaxCcuReached:
                    return NetworkConnectionErrorCode.MaxCcuReached;

                case DisconnectCause.InvalidRegion:
                    return NetworkConnectionErrorCode.InvalidRegion;

                //Special cases some times needed
                case DisconnectCause.ClientTimeout:
                    return NetworkConnectionErrorCode.DisconnectByClientTimeout;

                case DisconnectCause.AuthenticationTicketExpired:
                    return NetworkConnectionErrorCode.AuthenticationTicketExpired;

                case DisconnectCause.OperationNotAllowedInCurrentState:
                    return NetworkConnectionErrorCode.OperationNotAllowedInCurrentState;

                case DisconnectCause.DisconnectByClientLogic:
                    // A disconnect the client itself requested is reported as Success, not as an
                    // error.
                    return NetworkConnectionErrorCode.Success;
                default:
                    return NetworkConnectionErrorCode.Exception;

            }
        }

        public static GameDataStructure.NetworkConnectionErrorCode PhotonJoinRoomFailedErrorCodeToJoinRoomFailedErrorCode(short errorCode)
        {
            // Only the two codes below get a specific result; every other value maps to Exception.
            switch (errorCode)
            {
                case 32758:
                    return NetworkConnectionErrorCode.GameNotExist;
                case 32765:
                    return NetworkConnectionErrorCode.GameFull;
                default:
                    return NetworkConnectionErrorCode.Exception;
            }
        }
    }

    /// <summary>
    /// Stores a Vector3 or Quaternion as named float fields; the type given to the constructor
    /// picks which fields are written and read, and any other type writes nothing and returns obj
    /// unchanged.
    /// </summary>
    public class SerializationSurrogate : System.Runtime.Serialization.ISerializationSurrogate
    {
        private Type type;

        public SerializationSurrogate(Type type)
        {
            this.type = type;
        }

        public void GetObjectData(
            object obj, System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Branches on the type given at construction, not on obj's runtime type, so the
            // surrogate must be registered for the same type it was built with.
            if (type == typeof(UnityEngine.Vector3))
            {
                var vector = (UnityEngine.Vector3)obj;
                info.AddValue("x", vector.x);
                info.AddValue("y", vector.y);
                info.AddValue("z", vector.z);
            }
            else if (type == typeof(UnityEngine.Quaternion))
            {
                var rotation = (UnityEngine.Quaternion)obj;
                info.AddValue("x", rotation.x);
                info.AddValue("y", rotation.y);
                info.AddValue("z", rotation.z);
                info.AddValue("w", rotation.w);
            }
        }

        public object SetObjectData(
            object obj, System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context, System.Runtime.Serialization.ISurrogateSelector selector)
        {
            if (type == typeof(UnityEngine.Vector3))
            {
                // obj is a boxed struct, so the cast yields a copy; the edited copy is assigned
                // back to obj and returned, otherwise the values read would be lost.
                var vector = (UnityEngine.Vector3)obj;
                vector.x = (float)info.GetValue("x", typeof(float));
                vector.y = (float)info.GetValue("y", typeof(float));
                vector.z = (float)info.GetValue("z", typeof(float));
                obj = vector;
            }
            else if (type == typeof(UnityEngine.Quaternion))
            {
                var rotation = (UnityEngine.Quaternion)obj;
                rotation.x = (float)info.GetValue("x", typeof(float));
                rotation.y = (float)info.GetValue("y", typeof(float));
                rotation.z = (float)info.GetValue("z", typeof(float));
                rotation.w = (float)info.GetValue("w", typeof(float));
                obj = rotation;
            }

            return obj;
        }
    }

    /// <summary>
    /// The byte format is UTF-8 JSON through Newtonsoft.Json; T matters only when deserializing,
    /// while ObjectToByteArray accepts any object.
    /// </summary>
    public static class SerializationHelper<T>
    {
        /// <summary>
        /// Registers the Vector3 and Quaternion surrogates for all streaming contexts and assigns
        /// the selector to the given BinaryFormatter.
        /// </summary>
        static void AddSurrogateSelector(System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter)
        {
            var selector = new System.Runtime.Serialization.SurrogateSelector();
            var vectorSurrogate = new SerializationSurrogate(typeof(UnityEngine.Vector3));
            var rotationSurrogate = new SerializationSurrogate(typeof(UnityEngine.Quaternion));

            selector.AddSurrogate(typeof(UnityEngine.Vector3), new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.All), vectorSurrogate);
            selector.AddSurrogate(typeof(UnityEngine.Quaternion), new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.All), rotationSurrogate);

            formatter.SurrogateSelector = selector;
        }

        public static byte[] SerializeToBytes(T data)
        {
            // null becomes an empty array, which DeserializeFromBytes maps back to default(T), so
            // null round-trips.
            if (data == null)
            {
                return new byte[] { };
            }
            else
            {
                return ObjectToByteArray(data);
            }
        }

        public static T DeserializeFromBytes(byte[] binData)
        {
            // Null and empty input both give default(T) without calling the JSON parser.
            if (binData == null)
            {
                return default(T);
            }
            else if (binData.Length == 0)
            {
                return default(T);
            }
            else
            {
                return ByteArrayToObject(binData);
            }
        }

        public static byte[] ObjectToByteArray(object objData)
        {
            if (objData == null)
            {
                return new byte[] { };
            }

            var jsonSettings = new JsonSerializerSettings();
            // ReferenceLoopHandling.Serialize tells Newtonsoft.Json to serialize looped references
            // instead of raising an error or skipping them.
            jsonSettings.ReferenceLoopHandling = ReferenceLoopHandling.Serialize;

            // Output is the JSON text encoded as UTF-8; for example, an object whose only field is
            // a = 3 becomes the bytes of {"a":3}.
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(objData, jsonSettings));
        }

        public static T ByteArrayToObject(byte[] binData)
        {
            if (binData == null)
            {
                return default(T);
            }
            else if (binData.Length == 0)
            {
                return default(T);
            }

            // Decodes the bytes as UTF-8 and parses the JSON into T; malformed text makes
            // Newtonsoft.Json throw.
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(binData));
        }
    }
}
