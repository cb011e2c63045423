/*
 * Talks to a remote clan service over HTTP and turns its JSON replies into Clan objects. One
 * shared instance holds the request URL, the product id and the last clan fetched for the player.
 * The environment and version setters rebuild that URL, so they should be set before any request
 * is made. Each public method builds a GET request through ClanRequestManager, adds the product id
 * and access token as fields and sends it. On a 200 reply the body is parsed with SimpleJSON
 * before the success callback runs, and any other status goes to the error callback as an Error.
 */
using System;
using System.Collections.Generic;

namespace Clans
{
    public sealed class ClanManager
    {
        public enum Environment
        {
            DEV,
            QA,
            LIVE
        }

        /// <summary>
        /// Success callback of SearchClan. It receives a new list, which is empty when the reply
        /// holds an error entry.
        /// </summary>
        public delegate void OnClanSearched(List<Clan> clans);
        /// <summary>
        /// Success callback of GetUserClan. It receives the shared playerClan, which may be null or
        /// may be a clan from an earlier call.
        /// </summary>
        public delegate void OnUserClanRetrieved(Clan playerClan);

        #region members

        private const string CLAN_BASE_URL_LIVE = "https://clan-service.example/";
        private const string CLAN_BASE_URL_DEV = "http://localhost:8080/";
        private const string CLAN_VERSION = "1.0";

        /// <summary>
        /// The base URL and the environment segment are kept in separate fields so that changing
        /// either environment or version can rebuild _url from the other parts.
        /// </summary>
        private string _baseUrl = CLAN_BASE_URL_LIVE;
        private string _env = string.Empty;
        private string _version = CLAN_VERSION;
        /// <summary>
        /// Starts equal to what the setters would build for LIVE with version 1.0: the live base
        /// URL followed by clan/v1.0/.
        /// </summary>
        private string _url = CLAN_BASE_URL_LIVE + "clan/v" + CLAN_VERSION + "/";
        /// <summary>
        /// Replaced only by a 200 GetUserClan reply that carries an id, or through the playerClan
        /// setter.
        /// </summary>
        private Clan _playerClan = null;
        /// <summary>
        /// Sent as the product field on every request.
        /// </summary>
        private string _productId = "11";
        /// <summary>
        /// Created when the type is initialized, and the private constructor keeps it the only
        /// instance.
        /// </summary>
        private static ClanManager _instance = new ClanManager();

        #endregion

        #region constructors/instance

        private ClanManager()
        {
        }

        #endregion

        #region public members

        /// <summary>
        /// The full prefix that request paths such as userClan/ and list/ are appended to.
        /// </summary>
        public string CLAN_URL
        {
            get
            {
                return _url;
            }
        }

        public string productId
        {
            get
            {
                return _productId;
            }
            set
            {
                _productId = value;
            }
        }

        public static ClanManager Instance
        {
            get
            {
                return _instance;
            }
        }

        public Clan playerClan
        {
            get
            {
                return _playerClan;
            }
            set
            {
                _playerClan = value;
            }
        }

        /// <summary>
        /// Write-only, and each assignment rebuilds _url from the current base URL, environment
        /// segment and version.
        /// </summary>
        public ClanManager.Environment environment
        {
            set
            {
                switch (value)
                {
                    case ClanManager.Environment.DEV:
                        _env = string.Empty;
                        _baseUrl = CLAN_BASE_URL_DEV;
                        break;

                    case ClanManager.Environment.LIVE:
                        _env = string.Empty;
                        _baseUrl = CLAN_BASE_URL_LIVE;
                        break;

                    // QA keeps whatever base URL was set before and only adds the QA/ segment. For
                    // example, right after start with version 1.0 the URL becomes the live base
                    // followed by QA/clan/v1.0/. After DEV it becomes the local base followed by
                    // the same path.
                    case ClanManager.Environment.QA:
                        _env = "QA/";
                        break;
                }

                // This line runs for every value. Because DEV and LIVE reset _env to empty,
                // switching away from QA drops the QA/ segment.
                _url = _baseUrl + _env + "clan/v" + _version + "/";
            }
        }

        public string version
        {
            set
            {
                // Only the version part changes, so setting 2.0 while DEV is selected gives the
                // local base followed by clan/v2.0/.
                _version = value;
                _url = _baseUrl + _env + "clan/v" + _version + "/";
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Fetches the player's clan, stores it in playerClan and hands it to successCallback. If
        /// any argument is null, no request is sent and neither callback runs.
        /// </summary>
        public void GetUserClan(string accessToken, OnUserClanRetrieved successCallback, Action<Error> errorCallback)
        {
            if (accessToken != null && successCallback != null && errorCallback != null)
            {
                IClanRequest request = ClanRequestManager.CreateRequest(Instance.CLAN_URL + "userClan/", "GET", "text/string");
                request.AddField("product", Instance.productId);
                request.AddField("ubimobi_access_token", accessToken);

                // Send supplies responseCode and response. Any code other than 200 goes to
                // errorCallback with the raw body as the message, and the body is not parsed.
                request.Send((long responseCode, string response) =>
                {
                    if (responseCode == 200)
                    {
                        SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(response);

                        // A reply without an id leaves _playerClan as it was. successCallback
                        // still runs but receives the previous value, which is null if no clan was
                        // ever loaded.
                        if (json != null && json["id"] != null)
                        {
                            // A fresh Clan replaces the old one, so fields missing from this reply
                            // are not carried over from an earlier call.
                            _playerClan = new Clan();
                            _playerClan.id = (string)json["id"];

                            if (json["name"] != null)
                                _playerClan.name = json["name"].Value;

                            if (json["federatedId"] != null)
                                _playerClan.federatedId = json["federatedId"].Value;

                            if (json["description"] != null)
                                _playerClan.description = json["description"].Value;

                            // Visibility strings other than private, public and auto_accept leave
                            // the Clan's default visibility.
                            if (json["visibility"] != null)
                            {
                                if (json["visibility"] == "private")
                                    _playerClan.visibility = Clan.Visibility.Private;
                                else if (json["visibility"] == "public")
                                    _playerClan.visibility = Clan.Visibility.Public;
                                else if (json["visibility"] == "auto_accept")
                                    _playerClan.visibility = Clan.Visibility.Auto_Accept;
                            }

                            if (json["tags"] != null)
                            {
                                // tags stays unset when the key is missing, and becomes an empty
                                // list when the array is empty.
                                _playerClan.tags = new List<string>();
                                SimpleJSON.JSONArray tags = json["tags"].AsArray;
                                for (int i = 0; i < tags.Count; ++i)
                                    _playerClan.tags.Add((string)tags[i]);
                            }

                            if (json["requirements"] != null)
                            {
                                _playerClan.requirements = new List<Clan.Requirement>();
                                SimpleJSON.JSONArray requirements = json["requirements"].AsArray;
                                for (int i = 0; i < requirements.Count; ++i)
                                {
                                    SimpleJSON.JSONClass requirement = requirements[i].AsObject;
                                    // A requirement missing any of its four keys is skipped
                                    // without failing the rest of the parse.
                                    if (requirement["name"] != null && requirement["type"] != null && requirement["value"] != null && requirement["operator"] != null)
                                    {
                                        // The requirement is filled field by field, so a type
                                        // other than int, double, string or array leaves value at
                                        // its default.
                                        Clan.Requirement r = default(Clan.Requirement);
                                        r.name = (string)requirement["name"];
                                        r.type = (string)requirement["type"];
                                        if (r.type == "int")
                                            r.value = requirement["value"].AsInt;
                                        else if (r.type == "double")
                                            r.value = requirement["value"].AsDouble;
                                        else if (r.type == "string")
                                            r.value = requirement["value"].Value;
                                        else if (r.type == "array")
                                        {
                                            // Each element is read through Value, so the
                                            // requirement's value ends up as a string array
                                            // whatever the element types are.
                                            SimpleJSON.JSONArray array = requirement["value"].AsArray;
                                            string[] val = new string[array.Count];
                                            for (int j = 0; j < array.Count; ++j)
                                                val[j] = array[j].Value;

                                            r.value = val;
                                        }

                                        // The operator strings are checked one by one, and an
                                        // unmatched string leaves op at its default.
                                        if (requirements[i]["operator"] == "min")
                                            r.op = Clan.Operator.Min;

                                        if (requirements[i]["operator"] == "max")
                                            r.op = Clan.Operator.Max;

                                        if (requirements[i]["operator"] == "equal")
                                            r.op = Clan.Operator.Equal;

                                        if (requirements[i]["operator"] == "in")
                                            r.op = Clan.Operator.In;

                                        _playerClan.requirements.Add(r);
                                    }
                                }
                            }

                            if (json["members"] != null)
                            {
                                SimpleJSON.JSONArray members = json["members"].AsArray;
                                _playerClan.members = new List<ClanMember>();
                                for (int i = 0; i < members.Count; ++i)
                                {
                                    ClanMember member = new ClanMember();
                                    if (members[i]["id"] != null)
                                        member.id = members[i]["id"].Value;

                                    if (members[i]["name"] != null)
                                        member.name = members[i]["name"].Value;

                                    // Any role string other than leader, coleader or elder maps to
                                    // Member. A missing role key leaves role null.
                                    if (members[i]["role"] != null)
                                    {
                                        if (members[i]["role"].Value == "leader")
                                            member.role = Role.RoleFromType(Role.RoleType.Leader);
                                        else if (members[i]["role"].Value == "coleader")
                                            member.role = Role.RoleFromType(Role.RoleType.Coleader);
                                        else if (members[i]["role"].Value == "elder")
                                            member.role = Role.RoleFromType(Role.RoleType.Elder);
                                        else
                                            member.role = Role.RoleFromType(Role.RoleType.Member);
                                    }
                                    
                                    _playerClan.members.Add(member);
                                }
                            }

                            if (json["achievements"] != null)
                            {
                                SimpleJSON.JSONArray achievements = json["achievements"].AsArray;
                                _playerClan.achievements = new List<ClanAchievement>();
                                for (int i = 0; i < achievements.Count; ++i)
                                {
                                    ClanAchievement achievement = new ClanAchievement();
                                    if (achievements[i]["id"] != null)
                                        achievement.id = achievements[i]["id"].Value;

                                    if (achievements[i]["title"] != null)
                                        achievement.title = achievements[i]["title"].Value;

                                    // The reply's description field fills the achieved text, and
                                    // unachieved_description fills the other text.
                                    if (achievements[i]["description"] != null)
                                        achievement.achievedDescription = achievements[i]["description"].Value;

                                    if (achievements[i]["unachieved_description"] != null)
                                        achievement.unachievedDescription = achievements[i]["unachieved_description"].Value;

                                    // A status that is present but is not owned leaves the
                                    // constructor default NOT_OWNED. That gives the same result as
                                    // a missing status, so only the exact string owned marks the
                                    // achievement as owned.
                                    if (achievements[i]["status"] != null)
                                    {
                                        if (achievements[i]["status"].Value == "owned")
                                            achievement.status = ClanAchievement.ClanAchievementStatus.CLAN_ACHIEVEMENT_OWNED;
                                    }
                                    else
                                    {
                                        achievement.status = ClanAchievement.ClanAchievementStatus.CLAN_ACHIEVEMENT_NOT_OWNED;
                                    }

                                    // hidden changes only when the key exists, and otherwise stays
                                    // false.
                                    if (achievements[i]["hidden"] != null)
                                        achievement.hidden = achievements[i]["hidden"].AsBool;

                                    _playerClan.achievements.Add(achievement);
                                }
                            }
                        }

                        // Reached for every 200 reply, including one with no id.
                        successCallback(_playerClan);
                    }
                    else
                    {
                        errorCallback(new Error(responseCode, response));
                    }
                });
            }
        }

        /// <summary>
        /// Searches for clans that match the given filters and the optional requirements. No
        /// request is sent, and no callback runs, if any required argument is null or filters is
        /// empty.
        /// </summary>
        public void SearchClan(string accessToken, OnClanSearched successCallback, string[] filters, Action<Error> errorCallback, List<Clan.Requirement> requirements = null)
        {
            if (accessToken != null && successCallback != null && filters != null && filters.Length > 0 && errorCallback != null)
            {
                IClanRequest request = ClanRequestManager.CreateRequest(Instance.CLAN_URL + "list/", "GET", "text/string");
                request.AddField("product", Instance.productId);
                request.AddField("ubimobi_access_token", accessToken);

                // The filters are joined by hand into a JSON array of strings. For example,
                // {"a","b"} gives ["a","b"].
                string filterJson = "[";
                for (int i = 0; i < filters.Length; ++i)
                {
                    filterJson += "\"" + filters[i] + "\"";
                    if (i < filters.Length - 1)
                        filterJson += ",";
                }
                filterJson += "]";
                request.AddField("filters", filterJson);

                // The requirements field is sent only when at least one requirement is given.
                if (requirements != null && requirements.Count > 0)
                {
                    string requirementJson = "[";
                    for (int i = 0; i < requirements.Count; ++i)
                    {
                        // Each requirement becomes one object with the keys name, operation, type
                        // and value. The operator's enum name is lowercased, so Min is sent as
                        // min. The value is written in quotes through its string form, so an int 5
                        // goes out as "5".
                        requirementJson += "{\"name\":\"" + requirements[i].name + "\",";
                        requirementJson += "\"operation\":\"" + requirements[i].op.ToString().ToLower() + "\",";
                        requirementJson += "\"type\":\"" + requirements[i].type + "\",";
                        requirementJson += "\"value\":\"" + requirements[i].value + "\"}";
                        if (i < (requirements.Count - 1))
                            requirementJson += ",";
                    }
                    requirementJson += "]";
                    request.AddField("requirements", requirementJson);
                }

                request.Send((long responseCode, string response) =>
                {
                    // The list is created before the status check, so a 200 reply always yields a
                    // list. It is empty when parsing gives null or the body has an error key.
                    List<Clan> clanList = new List<Clan>();

                    if (responseCode == 200)
                    {
                        SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(response);
                        if (json != null && json["error"] == null)
                        {
                            // The reply is read as a top-level array of clans.
                            SimpleJSON.JSONArray array = json.AsArray;
                            for (int i = 0; i < array.Count; ++i)
                            {
                                Clan c = new Clan();
                                // Only id, name, description and tags are read, and members,
                                // requirements and achievements stay unset.
                                if (array[i]["id"] != null)
                                    c.id = array[i]["id"].Value;

                                if (array[i]["name"] != null)
                                    c.name = array[i]["name"].Value;

                                if (array[i]["description"] != null)
                                    c.description = array[i]["description"].Value;

                                if (array[i]["tags"] != null)
                                {
                                    c.tags = new List<string>();
                                    SimpleJSON.JSONArray tags = array[i]["tags"].AsArray;
                                    for (int j = 0; j < tags.Count; ++j)
                                        c.tags.Add((string)tags[j]);
                                }

                                // Every search result is marked Public whatever the reply says.
                                c.visibility = Clan.Visibility.Public;

                                clanList.Add(c);
                            }
                        }

                        // A search does not touch playerClan.
                        successCallback(clanList);
                    }
                    else
                    {
                        errorCallback(new Error(responseCode, response));
                    }
                });
            }
        }

        #endregion
    }
}
