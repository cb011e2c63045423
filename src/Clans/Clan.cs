/*
 * Represents one clan and sends its edit, membership, application, event, messaging and
 * achievement requests to the clan service over HTTP. Each request method checks its arguments,
 * builds a form with ClanRequestManager.CreateRequest under ClanManager.Instance.CLAN_URL, and
 * passes a lambda to Send that parses the reply with SimpleJSON. List-valued fields are hand-built
 * into JSON array text before they are added to the form. Join and GetFullInfo copy the reply into
 * this object's fields. Create, Join, Delete and Leave also set or clear
 * ClanManager.Instance.playerClan. Every method after Create needs id to be set, either by Create
 * or by the caller, before it sends anything useful.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Clans
{
	
	/// <summary>
	/// Holds a clan's state in private fields behind plain get/set properties. The request methods
	/// serialize from those fields and write parsed replies back into them, so a reply can change
	/// an object the caller still holds.
	/// </summary>
	public class Clan
	{
		/// <summary>
		/// Save, Create and Join send or compare these names lowercased, so Auto_Accept goes over
		/// the wire as "auto_accept".
		/// </summary>
		public enum Visibility
		{
			Public,
			Private,
			Auto_Accept
		}

		/// <summary>
		/// Serialized lowercased under the "operation" key when sent. Parsed back from the
		/// "operator" key, which must be "min", "max", "in" or "equal".
		/// </summary>
		public enum Operator
		{
			Min,
	   		Max,
	    	In,
	    	Equal
		}

		/// <summary>
		/// Bit flags that let Save send only some properties. Each value is a distinct power of
		/// two, so any mix can be OR-ed together, as in NAME | TAGS = 9.
		/// </summary>
		[Flags]
		public enum Fields
		{
			NAME 			= 1,
			DESCRIPTION 	= 2,
			VISIBILITY 		= 4,
			TAGS 			= 8,
			REQUIREMENTS 	= 16,
			MEMBERS 		= 32,
		}

		/// <summary>
		/// Bit flags for how a message reaches players. NONE (0) means the message and channels
		/// fields are left out of the request.
		/// </summary>
		[Flags]
		public enum CommunicationChannels
		{
			NONE 				= 0,
			PUSH_NOTIFICATION 	= 1,
			HOUSTON_MESSAGE 	= 2,
		}

		/// <summary>
		/// Sent lowercased as "pending", "accept" or "deny" by AnswerApplication.
		/// </summary>
		public enum ApplicationAnswer
		{
			Pending,
			Accept,
			Deny
		}

		/// <summary>
		/// The OR of all six Fields flags, 1+2+4+8+16+32 = 63. It is the default for Save, which
		/// then sends every non-null property.
		/// </summary>
		private const Fields ALL_FIELDS = Fields.NAME | Fields.DESCRIPTION | Fields.VISIBILITY | Fields.TAGS | Fields.REQUIREMENTS | Fields.MEMBERS;
		private string _id;
		private string _name;
		private string _description;
		private Visibility _visibility;
		/// <summary>
		/// A null list means "not set": Save and Create then send no field for it, while an empty
		/// list is sent as "[]".
		/// </summary>
		private List<string> _tags;
		private List<Requirement> _requirements;
		private List<ClanMember> _members;
		/// <summary>
		/// Starts as an empty list, unlike tags, requirements and members. GetEvents clears and
		/// refills this same list object in place.
		/// </summary>
		private List<ClanEvent> _events;
		private List<ClanAchievement> _achievements;
		/// <summary>
		/// Set only from the "federatedId" key of the GetFullInfo reply; no request method sends
		/// it.
		/// </summary>
		private string _federatedId;

		public string id
		{
			set
			{
				_id = value;
			}
			get
			{
				return _id;
			}
		}

		public string name
		{
			set
			{
				_name = value;
			}
			get
			{
				return _name;
			}
		}

		public string description
		{
			set
			{
				_description = value;
			}
			get
			{
				return _description;
			}
		}

		public Visibility visibility
		{
			set
			{
				_visibility = value;
			}
			get
			{
				return _visibility;
			}
		}

		public List<string> tags
		{
			set
			{
				_tags = value;
			}
			get
			{
				return _tags;
			}
		}

		public List<Requirement> requirements
		{
			set
			{
				_requirements = value;
			}
			get
			{
				return _requirements;
			}
		}

		public List<ClanMember> members
		{
			set
			{
				_members = value;
			}
			get
			{
				return _members;
			}
		}

		public List<ClanEvent> events
		{
			set
			{
				_events = value;
			}
			get
			{
				return _events;
			}
		}

		public List<ClanAchievement> achievements
		{
			set
			{
				_achievements = value;
			}
			get
			{
				return _achievements;
			}
		}

		public string federatedId
		{
			set
			{
				_federatedId = value;
			}
			get
			{
				return _federatedId;
			}
		}

		/// <summary>
		/// Leaves id, name, description, tags, requirements, members and federatedId null, and
		/// visibility Public. Create needs name and description set first, and most other methods
		/// need id.
		/// </summary>
		public Clan()
		{
			_id = null;
			_name = null;
			_description = null;
			_visibility = Visibility.Public;
			_requirements = null;
			_tags = null;
			_members = null;
			_events = new List<ClanEvent>();
			_achievements = new List<ClanAchievement>();
			_federatedId = null;
		}
	    
	    /// <summary>
	    /// One join condition. The runtime type of value follows type: an int for "int", a double
	    /// for "double", a string for "string", and a string[] for "array". When parsing meets any
	    /// other type, value stays null.
	    /// </summary>
	    public struct Requirement
		{
			public string name;
			public string type;
			public Operator op;
			public object value;
		}
    	
		// Save clan ...
		public delegate void OnClanSaved(Clan c, bool isSaved);
		/// <summary>
		/// Edits an existing clan. Name, description, tags, requirements and members are sent only
		/// when their flag is in fieldsToEdit and the field is non-null. successCallback reports
		/// whether the reply carried an id. A non-200 status goes to errorCallback.
		/// </summary>
		public void Save(string accessToken, OnClanSaved successCallback, Action<Error> errorCallback, Fields fieldsToEdit = ALL_FIELDS)
		{
			// A missing argument returns at once without calling either callback, so the caller
			// gets no signal at all.
			if (accessToken == null || successCallback == null || errorCallback == null)
				return;
	
			IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "edit/", "POST", "text/string");
			// Without an id the request object is built but never sent, and neither callback runs.
			if (this._id != null)
			{
				request.AddField("id", this._id);
				request.AddField("product", ClanManager.Instance.productId);
				request.AddField("brimedex_access_token", accessToken);
				// Example: with fieldsToEdit = NAME | TAGS (9), 9 & 1 == 1 sends the name and 9 &
				// 2 == 0 skips the description.
				if ((fieldsToEdit & Fields.NAME) == Fields.NAME)
					if (this._name != null)
						request.AddField("name", this._name);
				if ((fieldsToEdit & Fields.DESCRIPTION) == Fields.DESCRIPTION)
					if (this._description != null)
						request.AddField("description", this._description);
				// Visibility has a Fields flag but is not tested against it, so it is sent on
				// every Save whatever fieldsToEdit holds.
				request.AddField("visibility", _visibility.ToString().ToLower());
				// Builds a JSON array of quoted strings, with a comma after every element except
				// the last. For ["pvp","eu"] this gives ["pvp","eu"]; an empty list gives [].
				if ((fieldsToEdit & Fields.TAGS) == Fields.TAGS)
				if (this._tags != null)
				{
					string tags = "[";
					for (int i = 0; i < _tags.Count; i++)
					{
						tags += "\"" + this._tags [i] + "\"";
						if (i < _tags.Count - 1)
							tags += ",";
					}
					tags += "]";
					request.AddField("tags", tags);
				}
				if ((fieldsToEdit & Fields.REQUIREMENTS) == Fields.REQUIREMENTS)
				if (this._requirements != null)
				{
					// Each requirement becomes an object whose value is always quoted through
					// ToString. For example, name "level", op Min, type "int", value 5 gives
					// {"name":"level","operation":"min","type":"int","value":"5"}.
					string requirements = "[";
					for (int i = 0; i < _requirements.Count; i++)
					{
						requirements += "{\"name\":\"" + _requirements [i].name + "\",";
						requirements += "\"operation\":\"" + _requirements [i].op.ToString().ToLower() + "\",";
						requirements += "\"type\":\"" + _requirements [i].type + "\",";
						requirements += "\"value\":\"" + _requirements [i].value + "\"}";
						if (i < _requirements.Count - 1)
							requirements += ",";
					}
					requirements += "]";
					request.AddField("requirements", requirements);
				}
				if ((fieldsToEdit & Fields.MEMBERS) == Fields.MEMBERS)
				if (this._members != null)
				{
					// Each member is sent as its id and its role's ToString, lowercased, inside a
					// JSON array of objects.
					string members = "[";
					for (int i = 0; i < _members.Count; i++)
					{
						members += "{\"id\":\"" + _members [i].id + "\",";
						members += "\"role\":\"" + _members [i].role.ToString().ToLower() + "\"}";
						if (i < _members.Count - 1)
							members += ",";
					}
					members += "]";
					request.AddField("members", members);
				}
	
				// Runs when the request finishes. A 200 status always reaches successCallback,
				// with true only if the reply parses and has an "id" key; any other status reaches
				// errorCallback with the code and raw body.
				request.Send((responseCode, response) => {
					bool clanSaved = false;
					if (responseCode == 200)
					{
						JSONNode data = JSON.Parse(response);
						if (data != null && data["id"] != null)
						{
							clanSaved = true;
						}
						successCallback(this, clanSaved);
					}
					else
					{
						errorCallback(new Error(responseCode, response));
					}
				});
			}
		}
		
		// Create Clan...
		public delegate void OnClanCreated(Clan c);
		/// <summary>
		/// Registers a new clan from name, description, visibility and any non-null tags,
		/// requirements and members. On a reply with an id, it stores that id on this object, makes
		/// it ClanManager's playerClan, and passes it to successCallback; otherwise successCallback
		/// gets null.
		/// </summary>
		public void Create(string accessToken, OnClanCreated successCallback, Action<Error> errorCallback)
		{
			IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "create/", "POST", "text/string");
			// Name and description are required here, unlike in Save. If any of these is null the
			// method returns with no callback.
			if (successCallback == null || accessToken == null || _name == null || _description == null || errorCallback == null)
				return;

			request.AddField("brimedex_access_token", accessToken);
			request.AddField("name", _name);
			request.AddField("description", _description);
			request.AddField("visibility", _visibility.ToString().ToLower());
			request.AddField("product", ClanManager.Instance.productId);

			// Uses the same array encoding as Save, but with no Fields filter, so every non-null
			// list is sent.
			if (_tags != null)
			{
				string tags = "[";
				for (int i = 0; i < _tags.Count; i++)
				{
					tags += "\"" + _tags[i] + "\"";
					if (i < _tags.Count - 1)
						tags += ",";
				}
				tags += "]";
				request.AddField("tags", tags);
			}
			if (_requirements != null)
			{
				string requirements = "[";
				for (int i = 0; i < _requirements.Count; i++)
				{
					requirements += "{\"name\":\"" + _requirements[i].name + "\",";
					requirements += "\"operation\":\"" + _requirements[i].op.ToString().ToLower() + "\",";
					requirements += "\"type\":\"" + _requirements[i].type + "\",";
					requirements += "\"value\":\"" + _requirements[i].value + "\"}";
					if (i < _requirements.Count - 1)
						requirements += ",";
				}
				requirements += "]";
				request.AddField("requirements", requirements);
			}
			if (_members != null)
			{
				string members = "[";
				for (int i = 0; i < _members.Count; i++)
				{
					members += "{\"id\":\"" + _members[i].id + "\",";
					members += "\"role\":\"" + _members[i].role.ToString().ToLower() + "\"}";
					if (i < _members.Count - 1)
						members += ",";
				}
				members += "]";
				request.AddField("members", members);
			}
			request.Send((responseCode, response) => {
				Clan c = null;
				if (responseCode == 200)
				{
					JSONNode data = JSON.Parse(response);
					// When the reply lacks an id, c stays null and the object's id is not touched.
					if (data != null && data["id"] != null)
					{
						// c is this same object, so the id set on the next line is seen by every
						// holder of this Clan.
						c = this;
						c.id = data["id"].Value;
						ClanManager.Instance.playerClan = this;
					}
					successCallback(c);
				}
				else
				{
					errorCallback(new Error(responseCode, response));
				}
			});
		}

		// Delete clan...
		public delegate void OnClanDeleted(bool isDeleted);
		/// <summary>
		/// Deletes the clan identified by id. On a reply with an id, it clears ClanManager's
		/// playerClan and reports true. A reply without an id reports false and leaves playerClan
		/// set.
		/// </summary>
		public void Delete(string accessToken, OnClanDeleted successCallback, Action<Error> errorCallback)
		{
			if (accessToken == null || successCallback == null || _id == null || errorCallback == null)
				return;

			// The address is built by appending "/delete" to CLAN_URL, while the other methods
			// append a name ending in "/".
			IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "/delete", "POST", "text/string");

			request.AddField("id", _id);
			request.AddField("product", ClanManager.Instance.productId);
			request.AddField("brimedex_access_token", accessToken);

			request.Send((responseCode, response) => {
				bool isDeleted = false;
				if (responseCode == 200)
				{
					JSONNode data = JSON.Parse(response);
					if (data != null && data["id"] != null)
					{
						isDeleted = true;
						// This clears playerClan even when playerClan holds some other Clan
						// object.
						ClanManager.Instance.playerClan = null;
					}
					successCallback(isDeleted);
				}
				else
				{
					errorCallback(new Error(responseCode, response));
				}
			});
		}

		// Leave clan...
		public delegate void OnClanLeft(bool isleft);
		/// <summary>
		/// Removes the caller from this clan. On a reply with an id, it clears ClanManager's
		/// playerClan and reports true; this object's own fields are left as they were.
		/// </summary>
		public void Leave(string accessToken, OnClanLeft successCallback, Action<Error> errorCallback)
		{
			if (accessToken == null || successCallback == null || _id == null || errorCallback == null)
				return;

			IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "leave/", "POST", "text/string");
			
			request.AddField("id", _id);
			request.AddField("product", ClanManager.Instance.productId);
			request.AddField("brimedex_access_token", accessToken);

			request.Send((responseCode, response) => {
				bool isLeft = false;
				if (responseCode == 200)
				{
					JSONNode data = JSON.Parse(response);
					if (data != null && data["id"] != null)
					{
						isLeft = true;
						ClanManager.Instance.playerClan = null;
					}
					
					successCallback(isLeft);
				}
				else
				{
					errorCallback(new Error(responseCode, response));
				}
			});
		}

		// Kick a player...
		public delegate void OnPlayerKicked(bool iskicked);
		/// <summary>
		/// Removes member from the clan, and can notify them when both message and channels are
		/// given. Reports true only for a 200 reply that carries an id.
		/// </summary>
		public void KickPlayer(string accessToken, ClanMember member, OnPlayerKicked successCallback, Action<Error> errorCallback, 
		                       string message = null, CommunicationChannels channels = CommunicationChannels.NONE)
		{
			// member and member.id are both checked, since member.id is sent as "fedid".
			if (accessToken == null || successCallback == null || _id == null || member == null || member.id == null || errorCallback == null)
				return;

			IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "kick/", "POST", "text/string");

			request.AddField("id", _id);
			request.AddField("fedid", member.id);
			request.AddField("product", ClanManager.Instance.productId);
			request.AddField("brimedex_access_token", accessToken);

			// A message with NONE channels, or channels with a null message, sends neither field,
			// so no notification goes out.
			if (message != null && channels != CommunicationChannels.NONE)
			{
				request.AddField("message", message);
				string channelsString = "[";
				bool hasChannels = false;
				// Builds the channels array from the flags. Example: PUSH_NOTIFICATION |
				// HOUSTON_MESSAGE (3) gives ["push","message"]; HOUSTON_MESSAGE alone gives
				// ["message"], with no comma because hasChannels is still false.
				if ((channels & CommunicationChannels.PUSH_NOTIFICATION) == CommunicationChannels.PUSH_NOTIFICATION)
				{
					channelsString += "\"push\"";
					hasChannels = true;
				}
				if ((channels & CommunicationChannels.HOUSTON_MESSAGE) == CommunicationChannels.HOUSTON_MESSAGE)
				{
					if (hasChannels)
						channelsString += ",";
					channelsString += "\"message\"";
				}
				channelsString += "]";
				request.AddField("channels", channelsString);
			}

			request.Send((responseCode, response) => {
				bool iskicked = false;
				if (responseCode == 200)
				{
					JSONNode data = JSON.Parse(response);
					if (data != null && data["id"] != null)
					{
						iskicked = true;
					}
					
					successCallback(iskicked);
				}
				else
				{
					errorCallback(new Error(responseCode, response));
				}
			});
		}

		// Join a clan...
		public delegate void OnClanJoined(bool isJoined);
		/// <summary>
		/// Joins the clan with this id. On a reply with an id, it overwrites this object's fields
		/// from the reply and sets it as ClanManager's playerClan. Keys missing from the reply
		/// leave the matching fields as they were.
		/// </summary>
		public void Join(string accessToken, OnClanJoined successCallback, Action<Error> errorCallback)
		{
			if (accessToken == null || successCallback == null || this._id == null || errorCallback == null)
				return;
				
			IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "join/", "POST", "text/string");
			
			request.AddField("id", this._id);
			request.AddField("product", ClanManager.Instance.productId);
			request.AddField("brimedex_access_token", accessToken);

			request.Send((responseCode, response) => {
				bool isJoined = false;
				if (responseCode == 200)
				{
					JSONNode data = JSON.Parse(response);
					if (data != null && data["id"] != null)
					{
						isJoined = true;
						
						// Each key is copied only when present, so a partial reply keeps the older
						// values for the rest.
						if (data["name"] != null)
							this._name = data["name"].Value;
						if (data["description"] != null)
							this._description = data["description"].Value;
						if (data["visibility"] != null)
						{
							// A visibility string other than these three leaves _visibility
							// unchanged.
							if (data["visibility"] == "private")
								this._visibility = Visibility.Private;
							else if (data["visibility"] == "public")
								this._visibility = Visibility.Public;
							else if (data["visibility"] == "auto_accept")
								this._visibility = Visibility.Auto_Accept;
						}
						// A present "tags" key replaces the whole list, so tags that are no longer
						// on the server do not remain.
						if (data["tags"] != null)
						{
							this._tags = new List<string>();
							JSONArray tags = data["tags"].AsArray;
							for (int i = 0; i < tags.Count; i++)
							{
								this._tags.Add((string)tags[i]);
							}
						}
						if (data["requirements"] != null)
						{
							this._requirements = new List<Requirement>(); 
							JSONArray requirements = data["requirements"].AsArray;
							for (int i = 0; i < requirements.Count; i++)
							{   
								JSONClass requirement = requirements[i].AsObject;
								// An entry missing any of name, type, value or operator is skipped
								// and not added.
								if (requirement["name"] != null && requirement["type"] != null && requirement["value"] != null && requirement["operator"] != null)
								{
									// Starts from default(Requirement), so op is Min and value is
									// null until a branch below sets them.
									Requirement r = default(Requirement);
									r.name = (string)requirement["name"];
									r.type = (string)requirement["type"];
									// Example:
									// {"name":"level","type":"int","value":"5","operator":"min"}
									// yields value 5 as an int and op Min. A type of "bool" would
									// leave value null.
									if (r.type == "int")
									{
										r.value = requirement["value"].AsInt;
									}
									else if (r.type == "double")
									{
										r.value = requirement["value"].AsDouble;
									}
									else if (r.type == "string")
									{
										r.value = requirement["value"].Value;
									}
									else if (r.type == "array")
									{
										JSONArray array = requirement["value"].AsArray;
										string[] value = new string[array.Count];
										for (int j = 0; j < array.Count; j++)
										{
											value[j] = array[j].Value;
										}
										r.value = value;
									}
									// These are separate if statements, not else-if, but the
									// strings differ, so at most one can match. An unknown
									// operator leaves op as Min.
									if (requirement["operator"] == "min")
									{
										r.op = Operator.Min;
									}
									if (requirement["operator"] == "max")
									{
										r.op = Operator.Max;
									}
									if (requirement["operator"] == "equal")
									{
										r.op = Operator.Equal;
									}
									if (requirement["operator"] == "in")
									{
										r.op = Operator.In;
									}
									this._requirements.Add(r);
								}
							}
						}
						if (data["members"] != null)
						{
							JSONArray members = data["members"].AsArray;
							this._members = new List<ClanMember>(); 
							for (int i = 0; i < members.Count; i++)
							{   
								ClanMember member = new ClanMember();
								if (members[i]["id"] != null)
									member.id = (string)members[i]["id"];
								if (members[i]["name"] != null)
									member.name = (string)members[i]["name"];
								// A present but unknown role string falls through to Member. An
								// absent role leaves role as the new ClanMember sets it.
								if (members[i]["role"] != null)
								{
									if (members[i]["role"] == "leader")
									{
										member.role = Role.RoleFromType(Role.RoleType.Leader);
									}
									else if (members[i]["role"] == "coleader")
									{
										member.role = Role.RoleFromType(Role.RoleType.Coleader);
									}
									else if (members[i]["role"] == "elder")
									{
										member.role = Role.RoleFromType(Role.RoleType.Elder);
									}
									else
									{
										member.role = Role.RoleFromType(Role.RoleType.Member);
									}
								}
								this._members.Add(member);
							}
						}
						// Only reached when the reply had an id, so a failed join does not change
						// playerClan.
						ClanManager.Instance.playerClan = this;
					}
					successCallback(isJoined);
				}
				else
				{
					errorCallback(new Error(responseCode, response));
				}
			});
		}

        // applyFor a clan...
        public delegate void OnClanAppliedFor(bool isAppliedFor);
        /// <summary>
        /// Applies to join the clan with this id. Each requirements pair is sent as its own form
        /// field, and the message and channels are encoded as in KickPlayer. Reports true only for
        /// a 200 reply with an id.
        /// </summary>
        public void ApplyFor(string accessToken, Dictionary<string, string> requirements, OnClanAppliedFor successCallback, Action<Error> errorCallback,
                        string message = null, CommunicationChannels channels = CommunicationChannels.NONE)
        {
            if (accessToken == null || successCallback == null || _id == null || errorCallback == null)
                return;

            IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "applyFor/", "POST", "text/string");

            request.AddField("id", _id);
            request.AddField("product", ClanManager.Instance.productId);
            request.AddField("brimedex_access_token", accessToken);
            if (requirements != null)
            {
                // Each entry's key becomes the form field name and its value the field value,
                // added after id, product and the access token.
                foreach (KeyValuePair<string, string> element in requirements)
                    request.AddField(element.Key, element.Value);
            }

            if (message != null && channels != CommunicationChannels.NONE)
            {
                request.AddField("message", message);
                string channelsString = "[";
                bool hasChannels = false;
                if ((channels & CommunicationChannels.PUSH_NOTIFICATION) == CommunicationChannels.PUSH_NOTIFICATION)
                {
                    channelsString += "\"push\"";
                    hasChannels = true;
                }
                if ((channels & CommunicationChannels.HOUSTON_MESSAGE) == CommunicationChannels.HOUSTON_MESSAGE)
                {
                    if (hasChannels)
                        channelsString += ",";
                    channelsString += "\"message\"";
                }
                channelsString += "]";
                request.AddField("channels", channelsString);
            }

            request.Send((responseCode, response) => {
                bool isAppliedFor = false;
                if (responseCode == 200)
                {
                    JSONNode data = JSON.Parse(response);
                    if (data != null && data["id"] != null)
                    {
                        isAppliedFor = true;
                    }

                    successCallback(isAppliedFor);
                }
                else
                {
                    errorCallback(new Error(responseCode, response));
                }
            });
        }

        /// <summary>
        /// One pending join request, holding the application id that AnswerApplication needs and
        /// the applicant's fedId.
        /// </summary>
        public struct ClanApplication
        {
        	public string id;
        	public string fedId;
        }

        //Get the pending applications...
        public delegate void OnPendingApplicationsReceived(List<ClanApplication> applications);
        /// <summary>
        /// Fetches this clan's pending applications from the reply's "data" array. It does not
        /// check that id is set, and it sends no product field.
        /// </summary>
        public void GetPendingApplications(string accessToken, OnPendingApplicationsReceived successCallback, Action<Error> errorCallback)
        {
            if (accessToken == null || successCallback == null || errorCallback == null)
                return;

            // Created before the request, so a 200 reply without "data" still delivers an empty
            // list, not null.
            List<ClanApplication> result = new List<ClanApplication>();

            IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "applications/", "GET", "text/string");

            request.AddField("id", this.id);
            request.AddField("brimedex_access_token", accessToken);

            request.Send((responseCode, response) => {
                if (responseCode == 200)
                {
                    JSONNode data = JSON.Parse(response);
                    if (data != null && data["data"] != null)
                    {
                        JSONArray applications = data["data"].AsArray;
                        for (int i = 0; i < applications.Count; i++)
                        {
                            // Entries missing either "id" or "fed_id" are dropped from the list.
                            if (applications[i]["id"] != null && applications[i]["fed_id"] != null)
                            {
                                ClanApplication app;
                                app.id = (string)applications[i]["id"];
                                app.fedId = (string)applications[i]["fed_id"];
                                result.Add(app);
                            }
                        }
                    }
                    successCallback(result);
                }
                else
                {
                    errorCallback(new Error(responseCode, response));
                }
            });
        }

        //Answer an application...
        public delegate void OnAnsweredApplication(bool isAnswered);
        /// <summary>
        /// Accepts or denies one application by its id, optionally notifying the applicant through
        /// the channels given. Reports true only for a 200 reply with an id.
        /// </summary>
        public void AnswerApplication(string accessToken, string applicationId, ApplicationAnswer answer, OnAnsweredApplication successCallback, Action<Error> errorCallback, string message = null, CommunicationChannels channels = CommunicationChannels.NONE)
        {
            if (accessToken == null || successCallback == null || applicationId == null || id == null || errorCallback == null)
                return;

            IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "answerApplication/", "POST", "text/string");

            request.AddField("id", id);
            request.AddField("applicationId", applicationId);
            // Pending is lowercased to "pending" too; nothing here stops the caller from sending
            // it.
            request.AddField("answer", answer.ToString().ToLower());
            request.AddField("brimedex_access_token", accessToken);

            if (message != null && channels != CommunicationChannels.NONE)
            {
                request.AddField("message", message);
                string channelsString = "[";
                bool hasChannels = false;
                if ((channels & CommunicationChannels.PUSH_NOTIFICATION) == CommunicationChannels.PUSH_NOTIFICATION)
                {
                    channelsString += "\"push\"";
                    hasChannels = true;
                }
                if ((channels & CommunicationChannels.HOUSTON_MESSAGE) == CommunicationChannels.HOUSTON_MESSAGE)
                {
                    if (hasChannels)
                        channelsString += ",";
                    channelsString += "\"message\"";
                }
                channelsString += "]";
                request.AddField("channels", channelsString);
            }

            request.Send((responseCode, response) => {
                bool isAnswered = false;
                if (responseCode == 200)
                {
                    JSONNode data = JSON.Parse(response);
                    if (data != null && data["id"] != null)
                    {
                        isAnswered = true;
                    }

                    successCallback(isAnswered);
                }
                else
                {
                    errorCallback(new Error(responseCode, response));
                }
            });
        }

        // Invite players to clan...
        public delegate void OnPlayersInvited(bool invitationSent);
        /// <summary>
        /// Invites the players listed by federated id to this clan. Unlike the other methods it
        /// does not require errorCallback, so a non-200 reply with a null errorCallback would call
        /// through null.
        /// </summary>
        public void InvitePlayers(string accessToken, string[] federatedIds, OnPlayersInvited successCallback, Action<Error> errorCallback,
                        string message = null, CommunicationChannels channels = CommunicationChannels.NONE)
        {
            // An empty federatedIds array returns early, like a null one, with no callback.
            if (accessToken == null || successCallback == null || _id == null || federatedIds == null || federatedIds.Length <= 0)
                return;

            IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "invite/", "POST", "text/string");

            request.AddField("id", this._id);
            request.AddField("brimedex_access_token", accessToken);
            // Example: ids {"a","b"} become ["a","b"], sent as the "players" field.
            string ids = "[";
            for (int i = 0; i < federatedIds.Length; i++)
            {
            	ids += "\"" + federatedIds[i] + "\"";
            	if (i < federatedIds.Length - 1)
            		ids += ",";
            }
            ids += "]";
            request.AddField("players", ids);
            if (message != null && channels != CommunicationChannels.NONE)
            {
                request.AddField("message", message);
                string channelsString = "[";
                bool hasChannels = false;
                if ((channels & CommunicationChannels.PUSH_NOTIFICATION) == CommunicationChannels.PUSH_NOTIFICATION)
                {
                    channelsString += "\"push\"";
                    hasChannels = true;
                }

                if ((channels & CommunicationChannels.HOUSTON_MESSAGE) == CommunicationChannels.HOUSTON_MESSAGE)
                {
                    if (hasChannels)
                        channelsString += ",";
                    // Here HOUSTON_MESSAGE is sent as "ingame", while KickPlayer, ApplyFor and
                    // AnswerApplication send "message" for the same flag.
                    channelsString += "\"ingame\"";
                }
                channelsString += "]";
                request.AddField("channels", channelsString);
            }

            request.Send((responseCode, response) => {
                bool invitationSent = false;
                if (responseCode == 200)
                {
                    JSONNode data = JSON.Parse(response);
                    if (data != null && data["id"] != null)
                    {
                        invitationSent = true;
                    }

                    successCallback(invitationSent);
                }
                else
                {
                    errorCallback(new Error(responseCode, response));
                }
            });
        }

        //Get Clan events...
        public delegate void OnEventsGot(bool success);
        /// <summary>
        /// Fetches this clan's events, optionally in a given language, and rebuilds the events list
        /// in place. The callback gets only a success flag, and the caller reads the results from
        /// events.
        /// </summary>
        public void GetEvents(string accessToken, OnEventsGot successCallback, Action<Error> errorCallback, string language = null)
        {
            if (accessToken == null || successCallback == null || errorCallback == null)
                return;
                
            IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "events/", "GET", "text/string");

            request.AddField("id", this.id);
            request.AddField("brimedex_access_token", accessToken);
            if (language != null)
                request.AddField("lang", language);

            request.Send((responseCode, response) => {
                bool success = false;
                if (responseCode == 200)
                {
                    JSONNode data = JSON.Parse(response);
                    // A reply is a success when it parses and has no "error" key. The body itself
                    // is then read as the array of events.
                    if (data != null && data["error"] == null)
                    {
                        success = true;
                        JSONArray events = data.AsArray;
                        // Cleared only on success, so a failed or error reply keeps the events
                        // from the last good fetch.
                        this._events.Clear();
                        for (int i = 0; i < events.Count; i++)
                        {
                            ClanEvent e = new ClanEvent();
                            if (events[i]["id"] != null)
                                e.id = (string)events[i]["id"];
                            if (events[i]["name"] != null)
                                e.name = (string)events[i]["name"];
                            if (events[i]["description"] != null)
                                e.description = (string)events[i]["description"];
                            if (events[i]["leaderboard"] != null)
                                e.leaderboard = (string)events[i]["leaderboard"];
                            // DateTime.Parse throws a FormatException on a string it cannot read,
                            // which would end this callback before successCallback runs.
                            if (events[i]["startDate"] != null)
                                e.startDate = DateTime.Parse((string)events[i]["startDate"]);
                            if (events[i]["endDate"] != null)
                                e.endDate = DateTime.Parse((string)events[i]["endDate"]);
                            if (events[i]["status"] != null)
                            {
                                switch ((string)events[i]["status"])
                                {
                                    case "available":
                                        e.status = ClanEvent.EventStatus.CLAN_STATUS_AVAILABLE;
                                        break;
                                    case "preview":
                                        e.status = ClanEvent.EventStatus.CLAN_STATUS_PREVIEW;
                                        break;
                                    case "started":
                                        e.status = ClanEvent.EventStatus.CLAN_STATUS_STARTED;
                                        break;
                                    case "not_attended":
                                        e.status = ClanEvent.EventStatus.CLAN_STATUS_NOT_ATTENDED;
                                        break;
                                    // The server's "attended" maps to CLAN_STATUS_ENDED. A status
                                    // not listed here leaves status as the new ClanEvent sets it.
                                    case "attended":
                                        e.status = ClanEvent.EventStatus.CLAN_STATUS_ENDED;
                                        break;
                                }
                            }

                            // Copies each key of the event's "data" object as a string into
                            // e.data, which must already exist on a new ClanEvent.
                            if (events[i]["data"] != null)
                            {
                                foreach (string dataKey in events[i]["data"].Keys)
                                {
                                    e.data.Add(dataKey, (string)events[i]["data"][dataKey]);
                                }
                            }
                            this._events.Add(e);
                        }
                    }
                    successCallback(success);
                }
                else
                {
                    errorCallback(new Error(responseCode, response));
                }
            });
        }

        //Start event...
        public delegate void OnEventStarted(bool isStarted);
        /// <summary>
        /// Asks the server to start the event eventId for this clan. It reports true only for a 200
        /// reply with an id, and does not check errorCallback before sending.
        /// </summary>
        public void StartEvent(string accessToken, string eventId, OnEventStarted successCallback, Action<Error> errorCallback)
        {
            if (accessToken == null || successCallback == null || eventId == null)
                return;

            IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "startEvent/", "POST", "text/string");

            request.AddField("id", this.id);
            request.AddField("eventId", eventId);
            request.AddField("brimedex_access_token", accessToken);

            request.Send((responseCode, response) =>
            {
                bool isStarted = false;
                if (responseCode == 200)
                {
                    JSONNode data = JSON.Parse(response);
                    if (data != null && data["id"] != null)
                    {
                        isStarted = true;
                    }

                    successCallback(isStarted);
                }
                else
                {
                    errorCallback(new Error(responseCode, response));
                }
            });
        }

        //End event...
        public delegate void OnEventEnded(bool isEnded);
        /// <summary>
        /// Ends the event eventId, optionally sending data as an extra form field. Reports true
        /// only for a 200 reply that carries an id.
        /// </summary>
        public void EndEvent(string accessToken, string eventId, OnEventEnded successCallback, Action<Error> errorCallback, string data = null)
        {
            if (accessToken == null || successCallback == null || eventId == null || errorCallback == null)
                return;

            IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "endEvent/", "POST", "text/string");

            request.AddField("id", this.id);
            request.AddField("eventId", eventId);
            request.AddField("brimedex_access_token", accessToken);
            
            // data is passed as-is, with no encoding or checking of its contents.
            if (data != null)
            {
                request.AddField("data", data);
            }

            request.Send((responseCode, response) => {
                bool isEnded = false;
                if (responseCode == 200)
                {
                    JSONNode d = JSON.Parse(response);
                    if (d != null && d["id"] != null)
                    {
                        isEnded = true;
                    }

                    successCallback(isEnded);
                }
                else
                {
                    errorCallback(new Error(responseCode, response));
                }
            });
        }

        // Send a message to the clan...
        public delegate void OnMessageSent(bool isSent);
        /// <summary>
        /// Posts a chat message to the clan. The text and any extra JSON are wrapped into one JSON
        /// object string, which is sent as the "message" form field.
        /// </summary>
        public void SendMessage(string accessToken, string message, OnMessageSent successCallback, Action<Error> errorCallback, string additionalJSON = null)
        {
            if (accessToken == null || successCallback == null || message == null || errorCallback == null)
                return;
            
            // The message goes inside a JSON string with quotes and backslashes escaped.
            // additionalJSON must already be valid JSON. For example, "hi" with {"k":1} gives
            // {"message":"hi", "extra":{"k":1}}.
            string messageString = "{\"message\":\"";
            messageString += message.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            if (additionalJSON != null)
            {
                messageString += ", \"extra\":" + additionalJSON;
            }
            messageString += "}";

            IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "message/", "POST", "text/string");

            // The value is the JSON text built above, not the raw message.
            request.AddField("message", messageString);
            request.AddField("id", this.id);
            request.AddField("brimedex_access_token", accessToken);

            request.Send((responseCode, response) => {
                bool isSent = false;
                if (responseCode == 200)
                {
                    JSONNode data = JSON.Parse(response);
                    if (data != null && data["id"] != null)
                    {
                        isSent = true;
                    }

                    successCallback(isSent);
                }
                else
                {
                    errorCallback(new Error(responseCode, response));
                }
            });
        }

        // Get messages...
        public delegate void OnMessageReceived(string m);
        /// <summary>
        /// Fetches clan messages, asking the server to long-poll for longpoll seconds. It calls
        /// successCallback once per message, with that message's JSON text, so an empty reply calls
        /// it zero times.
        /// </summary>
        public void GetMessages(string accessToken,  OnMessageReceived successCallback, Action<Error> errorCallback, uint longpoll = 10, int start = -1, int end = -1)
        {
            if (accessToken == null || successCallback == null || errorCallback == null)
                return;

            IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "messages/", "GET", "text/string");

            request.AddField("id", this.id);
            request.AddField("brimedex_access_token", accessToken);
            // Numbers are turned into strings by concatenating them with string.Empty; with the
            // default this sends "10".
            request.AddField("longpoll", string.Empty + longpoll);
            // Only positive values are sent, so the default -1, and also 0, leave start and end
            // out of the request.
            if (start > 0)
                request.AddField("start", string.Empty + start);
            if (end > 0)
                request.AddField("end", string.Empty + end);

            request.Send((responseCode, response) => {
                if (responseCode == 200)
                {
                    JSONNode data = JSON.Parse(response);
                    if (data != null)
                    {
                        JSONArray messages = data.AsArray;
                        // A 200 reply that does not parse calls neither callback.
                        foreach (JSONNode message in messages)
                        {
                            successCallback(message.AsObject.ToString());
                        }
                    }
                }
                else
                {
                    errorCallback(new Error(responseCode, response));
                }
            });
        }

        // Get clan achievements...
        public delegate void OnAchievementsReceived(List<ClanAchievement> achievements);
        /// <summary>
        /// Fetches the clan's achievements into a new list passed to successCallback. The list is
        /// not stored on this object, unlike the achievements filled by GetFullInfo.
        /// </summary>
        public void GetAchievements(string accessToken, OnAchievementsReceived successCallback, Action<Error> errorCallback, string language = null)
        {
            if (accessToken == null || successCallback == null || errorCallback == null)
                return;

            IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "achievements/", "GET", "text/string");

            request.AddField("id", this.id);
            request.AddField("brimedex_access_token", accessToken);
            if (language != null)
                request.AddField("lang", language);

            request.Send((responseCode, response) => {
                // A 200 reply without "data" still delivers this empty list.
                List<ClanAchievement> achievements = new List<ClanAchievement>();
                if (responseCode == 200)
                {
                    JSONNode data = JSON.Parse(response);
                    if (data != null && data["data"] != null)
                    {
                        JSONArray ach = data["data"].AsArray;
                        foreach (JSONNode achievement in ach)
                        {
                            ClanAchievement a = new ClanAchievement();
                            if (achievement["id"] != null)
                                a.id = achievement["id"].Value;
                            if (achievement["achievedDescription"] != null)
                                a.achievedDescription = achievement["achievedDescription"].Value;
                            if (achievement["unachievedDescription"] != null)
                                a.unachievedDescription = achievement["unachievedDescription"].Value;
                            if (achievement["title"] != null)
                                a.title = achievement["title"].Value;
                            // The integer "unlocked" value is cast straight to the enum, so it
                            // must match one of ClanAchievementStatus's numeric values.
                            if (achievement["unlocked"] != null)
                                a.status = (ClanAchievement.ClanAchievementStatus) achievement["unlocked"].AsInt;
                            achievements.Add(a);
                        }
                    }
                    successCallback(achievements);
                }
                else
                {
                    errorCallback(new Error(responseCode, response));
                }
            });
        }

        // Transfer ownership of the clan...
        public delegate void OnOwnershipTransferred(bool isTransferred);
        /// <summary>
        /// Hands the clan to the user fedId. fedId is the last parameter even though it is
        /// required; it is sent as "userId". Reports true only for a 200 reply with an id.
        /// </summary>
        public void TransferOwnership(string accessToken, OnOwnershipTransferred successCallback, Action<Error> errorCallback, string fedId)
        {
            if (accessToken == null || successCallback == null || fedId == null || errorCallback == null)
                return;

            IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "transferOwnership/", "POST", "text/string");

            request.AddField("id", this.id);
            request.AddField("userId", fedId);
            request.AddField("brimedex_access_token", accessToken);

            request.Send((responseCode, response) => {
                bool isTransferred = false;
                if (responseCode == 200)
                {
                    JSONNode data = JSON.Parse(response);
                    if (data != null && data["id"] != null)
                    {
                        isTransferred = true;
                    }

                    successCallback(isTransferred);
                }
                else
                {
                    errorCallback(new Error(responseCode, response));
                }
            });
        }

        //Full info...
        public delegate void OnFullInfo(bool isUpdated);
        /// <summary>
        /// Reloads this clan from the server, overwriting each field whose key is in the reply,
        /// including federatedId and achievements. The keys it reads for achievements differ from
        /// GetAchievements: "description", "unachieved_description", "status" and "hidden".
        /// </summary>
        public void GetFullInfo(string accessToken, OnFullInfo successCallback, Action<Error> errorCallback)
        {
            if (accessToken == null || successCallback == null || this._id == null || errorCallback == null)
                return;
            IClanRequest request = ClanRequestManager.CreateRequest(ClanManager.Instance.CLAN_URL + "clan/", "GET", "text/string");
            request.AddField("id", this.id);
            request.AddField("brimedex_access_token", accessToken);

            request.Send((responseCode, response) => {
                bool isUpdated = false;
                if (responseCode == 200)
                {
                    JSONNode data = JSON.Parse(response);
                    if (data != null && data["id"] != null)
                    {
                        // Fields whose keys are absent keep their current values, as in Join.
                        if (data["name"] != null)
                            this.name = data["name"].Value;
                        if (data["federatedId"] != null)
                            this.federatedId = data["federatedId"].Value;
                        if (data["description"] != null)
                            this.description = data["description"].Value;
                        // Any visibility other than "private" or "auto_accept" becomes
                        // Public here, as in Join.
                        if (data["visibility"] != null)
                        {
                            if (data["visibility"] == "private")
                                this.visibility = Visibility.Private;
                            else if (data["visibility"] == "auto_accept")
                                this.visibility = Visibility.Auto_Accept;
                            else
                                this.visibility = Visibility.Public;
                        }
                        // Each present list key replaces the whole list with a fresh one built
                        // from the reply.
                        if (data["tags"] != null)
                        {
                            this.tags = new List<string>();
                            JSONArray tags = data["tags"].AsArray;
                            for (int i = 0; i < tags.Count; i++)
                            {
                                this.tags.Add((string)tags[i]);
                            }
                        }
                        // Requirements are parsed exactly as in Join: incomplete entries are
                        // skipped, an unknown type leaves value null, and an unknown operator
                        // leaves Min.
                        if (data["requirements"] != null)
                        {
                            this.requirements = new List<Requirement>(); 
                            JSONArray requirements = data["requirements"].AsArray;
                            for (int i = 0; i < requirements.Count; i++)
                            {   
                                JSONClass requirement = requirements[i].AsObject;
                                if (requirement["name"] != null && requirement["type"] != null && requirement["value"] != null && requirement["operator"] != null)
                                {
                                    Requirement r = default(Requirement);
                                    r.name = (string)requirement["name"];
                                    r.type = (string)requirement["type"];
                                    if (r.type == "int")
                                    {
                                        r.value = requirement["value"].AsInt;
                                    }
                                    else if (r.type == "double")
                                    {
                                        r.value = requirement["value"].AsDouble;
                                    }
                                    else if (r.type == "string")
                                    {
                                        r.value = requirement["value"].Value;
                                    }
                                    else if (r.type == "array")
                                    {
                                        JSONArray array = requirement["value"].AsArray;
                                        string[] value = new string[array.Count];
                                        for (int j = 0; j < array.Count; j++)
                                        {
                                            value[j] = array[j].Value;
                                        }
                                        r.value = value;
                                    }
                                    if (requirement["operator"] == "min")
                                    {
                                        r.op = Operator.Min;
                                    }
                                    if (requirement["operator"] == "max")
                                    {
                                        r.op = Operator.Max;
                                    }
                                    if (requirement["operator"] == "equal")
                                    {
                                        r.op = Operator.Equal;
                                    }
                                    if (requirement["operator"] == "in")
                                    {
                                        r.op = Operator.In;
                                    }
                                    this.requirements.Add(r);
                                }
                            }
                        }
                        // Roles are matched on .Value strings; any role other than leader,
                        // coleader or elder becomes Member.
                        if (data["members"] != null)
                        {
                            JSONArray membersArray = data["members"].AsArray;
                            this.members = new List<ClanMember>(); 
                            for (int i = 0; i < membersArray.Count; i++)
                            {   
                                ClanMember member = new ClanMember();
                                if (membersArray[i]["id"] != null)
                                    member.id = membersArray[i]["id"].Value;
                                if (membersArray[i]["name"] != null)
                                    member.name = membersArray[i]["name"].Value;
                                if (membersArray[i]["role"] != null)
                                {
                                    if (membersArray[i]["role"].Value == "leader")
                                    {
                                        member.role = Role.RoleFromType(Role.RoleType.Leader); 
                                    }
                                    else if (membersArray[i]["role"].Value == "coleader")
                                    {
                                        member.role = Role.RoleFromType(Role.RoleType.Coleader); 
                                    }
                                    else if (membersArray[i]["role"].Value == "elder")
                                    {
                                        member.role = Role.RoleFromType(Role.RoleType.Elder);
                                    }
                                    else
                                    {
                                        member.role = Role.RoleFromType(Role.RoleType.Member);
                                    }
                                }
                                this.members.Add(member);
                            }
                        }
                        // Replaces the list that the constructor created, so a reference taken
                        // earlier from achievements will not see these entries.
                        if (data["achievements"] != null)
                        {
                            JSONArray achs = data["achievements"].AsArray;
                            this.achievements = new List<ClanAchievement>(); 
                            for (int i = 0; i < achs.Count; i++)
                            {   
                                ClanAchievement a = new ClanAchievement();
                                if (achs[i]["id"] != null)
                                    a.id = achs[i]["id"].Value;
                                if (achs[i]["title"] != null)
                                    a.title = achs[i]["title"].Value;
                                if (achs[i]["description"] != null)
                                    a.achievedDescription = achs[i]["description"].Value;
                                if (achs[i]["unachieved_description"] != null)
                                    a.unachievedDescription = achs[i]["unachieved_description"].Value;
                                // A "status" of "owned" gives OWNED, and a missing status gives
                                // NOT_OWNED. Any other status string leaves status as the new
                                // ClanAchievement sets it.
                                if (achs[i]["status"] != null)
                                {
                                    if (achs[i]["status"].Value == "owned")
                                    {
                                        a.status = ClanAchievement.ClanAchievementStatus.CLAN_ACHIEVEMENT_OWNED;
                                    }
                                }
                                else
                                {
                                    a.status = ClanAchievement.ClanAchievementStatus.CLAN_ACHIEVEMENT_NOT_OWNED;
                                }
                                // "hidden" is read with AsBool and set only when the key is
                                // present.
                                if (achs[i]["hidden"] != null)
                                {
                                    a.hidden = achs[i]["hidden"].AsBool;
                                }
                                this.achievements.Add(a);
                            }
                        }
                    }
                    // isUpdated is true for every 200 reply, even one that did not parse or had no
                    // id and so changed nothing.
                    isUpdated = true;
                    successCallback(isUpdated);
                }
                else
                {
                    errorCallback(new Error(responseCode, response));
                }
            });
        }

	}
}
