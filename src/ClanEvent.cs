/*
 * Holds one clan event as plain data: its identity and text, a status, a time window, a
 * string-to-string data map and a leaderboard name. The constructor starts status at NOT_ATTENDED
 * and data as an empty dictionary, and leaves the other strings null.
 */
using System;
using System.Collections.Generic;

public class ClanEvent
{
    private string _id;
    private string _name;
    private string _description;
    private EventStatus _status;
    private DateTime _startDate;
    private DateTime _endDate;
    private Dictionary<string, string> _data;
    private string _leaderboard;

    public enum EventStatus
    {
        /// <summary>
        /// ENDED is pinned to 0, so it is also default(EventStatus), and the other values follow as
        /// 1 to 4.
        /// </summary>
        CLAN_STATUS_ENDED = 0,
        CLAN_STATUS_STARTED,
        CLAN_STATUS_AVAILABLE,
        CLAN_STATUS_PREVIEW,
        CLAN_STATUS_NOT_ATTENDED
    };

    /// <summary>
    /// startDate and endDate are not set here, so they stay at DateTime.MinValue until assigned.
    /// </summary>
    public ClanEvent()
    {
        _id = null;
        _description = null;
        // A new event counts as not attended rather than ENDED, even though ENDED is the enum
        // default.
        _status = EventStatus.CLAN_STATUS_NOT_ATTENDED;
        _name = null;
        _data = new Dictionary<string, string>();
        _leaderboard = null;
    }

    public string id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    public string name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    public string description
    {
        get
        {
            return _description;
        }
        set
        {
            _description = value;
        }
    }

    public EventStatus status
    {
        get
        {
            return _status;
        }
        set
        {
            _status = value;
        }
    }

    public DateTime startDate
    {
        get
        {
            return _startDate;
        }
        set
        {
            _startDate = value;
        }
    }

    public DateTime endDate
    {
        get
        {
            return _endDate;
        }
        set
        {
            _endDate = value;
        }
    }

    /// <summary>
    /// The setter replaces the whole dictionary, so data becomes null if null is assigned.
    /// </summary>
    public Dictionary<string, string> data
    {
        get
        {
            return _data;
        }
        set
        {
            _data = value;
        }
    }

    public string leaderboard
    {
        get
        {
            return _leaderboard;
        }
        set
        {
            _leaderboard = value;
        }
    }
}
