// Stand-in for the game's clan service (the calls of src/Clans): clans kept in memory, changed and read by the requests.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubServices
{
    /// <summary>
    /// A player is known by the access token sent with each call. Calls that change something
    /// answer {"id": ...}; a refusal is a 4xx with {"error": ...}. Roles are "leader", "coleader",
    /// "elder" and "member"; the leader and co-leaders manage the clan, elders may invite.
    /// </summary>
    internal sealed class ClanService
    {
        private sealed class Member
        {
            public string id;
            public string role;
        }

        private sealed class Application
        {
            public string id;
            public string fedId;
        }

        private sealed class Clan
        {
            public string id;
            public string product;
            public string name;
            public string description;
            public string visibility = "public";
            public JsonArray tags = new JsonArray();
            public JsonArray requirements = new JsonArray();
            public readonly List<Member> members = new List<Member>();
            public readonly List<Application> applications = new List<Application>();
            public readonly List<JsonObject> messages = new List<JsonObject>();
        }

        private readonly Dictionary<string, Clan> m_Clans = new Dictionary<string, Clan>();
        private int m_NextId = 1;

        public Answer Handle(string call, string method, Dictionary<string, string> fields)
        {
            string user = Field(fields, "brimedex_access_token") ?? Field(fields, "ubimobi_access_token");
            if (string.IsNullOrEmpty(user))
            {
                return Answer.Error(401, "An access token is needed.");
            }
            bool post = method == "POST";
            switch (call)
            {
            case "userClan": return post ? NotAllowed() : UserClan(user, Field(fields, "product"));
            case "list": return post ? NotAllowed() : Search(fields);
            case "create": return post ? Create(user, fields) : NotAllowed();
            }

            Clan clan;
            if (!m_Clans.TryGetValue(Field(fields, "id") ?? "", out clan))
            {
                return Answer.Error(404, "No such clan.");
            }
            Member self = clan.members.Find(m => m.id == user);
            bool manager = self != null && (self.role == "leader" || self.role == "coleader");
            string other;
            Member target;
            switch (call)
            {
            case "clan":
                return post ? NotAllowed() : Answer.Json(Describe(clan).ToJsonString());
            case "edit":
                if (!post) return NotAllowed();
                if (self == null || self.role != "leader") return Answer.Error(403, "Only the leader edits the clan.");
                Fill(clan, fields);
                return Done(clan.id);
            case "delete":
                if (!post) return NotAllowed();
                if (self == null || self.role != "leader") return Answer.Error(403, "Only the leader deletes the clan.");
                m_Clans.Remove(clan.id);
                return Done(clan.id);
            case "leave":
                if (!post) return NotAllowed();
                if (self == null) return Answer.Error(409, "Not a member.");
                Remove(clan, self);
                return Done(clan.id);
            case "kick":
                if (!post) return NotAllowed();
                target = clan.members.Find(m => m.id == Field(fields, "fedid"));
                if (!manager) return Answer.Error(403, "Only the leader and co-leaders kick.");
                if (target == null || target.role == "leader") return Answer.Error(409, "That player can't be kicked.");
                Remove(clan, target);
                return Done(clan.id);
            case "join":
                if (!post) return NotAllowed();
                if (FindClanOf(user) != null) return Answer.Error(409, "Already in a clan.");
                if (clan.visibility == "private") return Answer.Error(403, "The clan is private: apply for it.");
                clan.members.Add(new Member { id = user, role = "member" });
                return Answer.Json(Describe(clan).ToJsonString());
            case "applyFor":
                if (!post) return NotAllowed();
                if (FindClanOf(user) != null) return Answer.Error(409, "Already in a clan.");
                Application application = clan.applications.Find(a => a.fedId == user);
                if (application == null)
                {
                    application = new Application { id = (m_NextId++).ToString(), fedId = user };
                    clan.applications.Add(application);
                }
                return Done(application.id);
            case "applications":
                if (post) return NotAllowed();
                if (!manager) return Answer.Error(403, "Only the leader and co-leaders see applications.");
                JsonArray applications = new JsonArray();
                foreach (Application a in clan.applications)
                {
                    applications.Add(new JsonObject { ["id"] = a.id, ["fed_id"] = a.fedId });
                }
                return Answer.Json(new JsonObject { ["data"] = applications }.ToJsonString());
            case "answerApplication":
                if (!post) return NotAllowed();
                if (!manager) return Answer.Error(403, "Only the leader and co-leaders answer applications.");
                Application answered = clan.applications.Find(a => a.id == Field(fields, "applicationId"));
                if (answered == null) return Answer.Error(404, "No such application.");
                string answer = Field(fields, "answer");
                if (answer == "accept" || answer == "deny")
                {
                    clan.applications.Remove(answered);
                    if (answer == "accept" && FindClanOf(answered.fedId) == null)
                    {
                        clan.members.Add(new Member { id = answered.fedId, role = "member" });
                    }
                }
                return Done(answered.id);
            case "invite":
                if (!post) return NotAllowed();
                if (self == null || self.role == "member") return Answer.Error(403, "Members can't invite.");
                return Done(clan.id);
            case "events":
                return post ? NotAllowed() : Answer.Json("[]");
            case "startEvent":
            case "endEvent":
                return post ? Answer.Error(404, "No such event.") : NotAllowed();
            case "message":
                if (!post) return NotAllowed();
                if (self == null) return Answer.Error(403, "Only members post messages.");
                JsonObject message;
                try
                {
                    message = JsonNode.Parse(Field(fields, "message") ?? "") as JsonObject;
                }
                catch (JsonException)
                {
                    message = null;
                }
                if (message == null) return Answer.Error(400, "The message must be a JSON object.");
                message["id"] = clan.messages.Count + 1;
                message["sender"] = user;
                clan.messages.Add(message);
                return Done(message["id"].ToString());
            case "messages":
                if (post) return NotAllowed();
                if (self == null) return Answer.Error(403, "Only members read messages.");
                int start, end;
                if (!int.TryParse(Field(fields, "start"), out start)) start = 1;
                if (!int.TryParse(Field(fields, "end"), out end)) end = clan.messages.Count;
                JsonArray messages = new JsonArray();
                for (int i = Math.Max(1, start); i <= Math.Min(end, clan.messages.Count); i++)
                {
                    messages.Add(clan.messages[i - 1].DeepClone());
                }
                return Answer.Json(messages.ToJsonString());
            case "achievements":
                return post ? NotAllowed() : Answer.Json("{\"data\":[]}");
            case "transferOwnership":
                if (!post) return NotAllowed();
                other = Field(fields, "userId");
                target = clan.members.Find(m => m.id == other);
                if (self == null || self.role != "leader") return Answer.Error(403, "Only the leader hands the clan on.");
                if (target == null) return Answer.Error(409, "Not a member.");
                self.role = "coleader";
                target.role = "leader";
                return Done(clan.id);
            }
            return Answer.Error(404, "No clan call " + call);
        }

        private Answer UserClan(string user, string product)
        {
            Clan clan = FindClanOf(user);
            return Answer.Json(clan == null || clan.product != product ? "{}" : Describe(clan).ToJsonString());
        }

        /// <summary>The product's clans whose name, description or tags hold every filter (ignoring case).</summary>
        private Answer Search(Dictionary<string, string> fields)
        {
            JsonArray filters;
            try
            {
                filters = JsonNode.Parse(Field(fields, "filters") ?? "[]") as JsonArray;
            }
            catch (JsonException)
            {
                filters = null;
            }
            if (filters == null) return Answer.Error(400, "filters must be a JSON array.");

            JsonArray found = new JsonArray();
            foreach (Clan clan in m_Clans.Values)
            {
                string text = clan.name + "\n" + clan.description + "\n" + clan.tags.ToJsonString();
                bool matches = clan.product == Field(fields, "product");
                foreach (JsonNode filter in filters)
                {
                    matches &= text.IndexOf(filter?.ToString() ?? "", StringComparison.OrdinalIgnoreCase) >= 0;
                }
                if (matches)
                {
                    found.Add(new JsonObject
                    {
                        ["id"] = clan.id,
                        ["name"] = clan.name,
                        ["description"] = clan.description,
                        ["tags"] = clan.tags.DeepClone(),
                    });
                }
            }
            return Answer.Json(found.ToJsonString());
        }

        private Answer Create(string user, Dictionary<string, string> fields)
        {
            if (string.IsNullOrEmpty(Field(fields, "name"))) return Answer.Error(400, "A clan needs a name.");
            if (FindClanOf(user) != null) return Answer.Error(409, "Already in a clan.");
            Clan clan = new Clan { id = (m_NextId++).ToString(), product = Field(fields, "product") };
            clan.members.Add(new Member { id = user, role = "leader" });
            Fill(clan, fields);
            m_Clans[clan.id] = clan;
            return Done(clan.id);
        }

        /// <summary>Sets the fields the request holds: name, description, visibility, tags, requirements, members.</summary>
        private void Fill(Clan clan, Dictionary<string, string> fields)
        {
            clan.name = Field(fields, "name") ?? clan.name;
            clan.description = Field(fields, "description") ?? clan.description;
            clan.visibility = Field(fields, "visibility") ?? clan.visibility;
            clan.tags = ParseArray(Field(fields, "tags")) ?? clan.tags;
            JsonArray requirements = ParseArray(Field(fields, "requirements"));
            if (requirements != null)
            {
                // Sent as {"name","operation","type","value"}, read back as {"name","type","value","operator"}.
                clan.requirements = new JsonArray();
                foreach (JsonNode r in requirements)
                {
                    string type = r?["type"]?.ToString();
                    string value = r?["value"]?.ToString();
                    JsonNode typed = value;
                    long whole;
                    double real;
                    if (type == "int" && long.TryParse(value, out whole)) typed = whole;
                    else if (type == "double" && double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out real)) typed = real;
                    else if (type == "array") typed = new JsonArray(value);
                    clan.requirements.Add(new JsonObject
                    {
                        ["name"] = r?["name"]?.ToString(),
                        ["type"] = type,
                        ["value"] = typed,
                        ["operator"] = r?["operation"]?.ToString(),
                    });
                }
            }
            JsonArray members = ParseArray(Field(fields, "members"));
            if (members != null)
            {
                // The leader stays; the others are the listed players who are in no other clan.
                clan.members.RemoveAll(m => m.role != "leader");
                foreach (JsonNode m in members)
                {
                    string id = m?["id"]?.ToString();
                    string role = m?["role"]?.ToString();
                    Clan current = FindClanOf(id);
                    if (id != null && (current == null || current == clan) && !clan.members.Exists(x => x.id == id))
                    {
                        clan.members.Add(new Member { id = id, role = role == "coleader" || role == "elder" ? role : "member" });
                    }
                }
            }
        }

        /// <summary>Takes the member out; a leaving leader hands on to the next member, and an empty clan ends.</summary>
        private void Remove(Clan clan, Member member)
        {
            clan.members.Remove(member);
            if (clan.members.Count == 0)
            {
                m_Clans.Remove(clan.id);
            }
            else if (member.role == "leader")
            {
                clan.members[0].role = "leader";
            }
        }

        private Clan FindClanOf(string user)
        {
            foreach (Clan clan in m_Clans.Values)
            {
                if (clan.members.Exists(m => m.id == user))
                {
                    return clan;
                }
            }
            return null;
        }

        private static JsonObject Describe(Clan clan)
        {
            JsonArray members = new JsonArray();
            foreach (Member m in clan.members)
            {
                members.Add(new JsonObject { ["id"] = m.id, ["name"] = m.id, ["role"] = m.role });
            }
            return new JsonObject
            {
                ["id"] = clan.id,
                ["name"] = clan.name,
                ["federatedId"] = clan.id,
                ["description"] = clan.description,
                ["visibility"] = clan.visibility,
                ["tags"] = clan.tags.DeepClone(),
                ["requirements"] = clan.requirements.DeepClone(),
                ["members"] = members,
                ["achievements"] = new JsonArray(),
            };
        }

        private static JsonArray ParseArray(string json)
        {
            try
            {
                return json == null ? null : JsonNode.Parse(json) as JsonArray;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : null;
        }

        private static Answer Done(string id)
        {
            return Answer.Json(new JsonObject { ["id"] = id }.ToJsonString());
        }

        private static Answer NotAllowed()
        {
            return Answer.Error(405, "Wrong method for this call.");
        }
    }
}
