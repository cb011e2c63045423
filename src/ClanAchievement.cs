/// <summary>
/// Holds one clan achievement as plain data: an id, a title, a text for the achieved state and one
/// for the unachieved state, an owned status and a hidden flag. ClanManager.GetUserClan fills one
/// of these from each entry of the reply's achievements array.
/// </summary>
public class ClanAchievement
{
    private string _id = null;
    private string _title = null;
    private string _unachievedDescription = null;
    private string _achievedDescription = null;
    /// <summary>
    /// Starts as NOT_OWNED, and the parser changes it only when the reply's status is exactly
    /// owned.
    /// </summary>
    private ClanAchievementStatus _status = ClanAchievementStatus.CLAN_ACHIEVEMENT_NOT_OWNED;
    /// <summary>
    /// Stays false unless the reply contains a hidden key.
    /// </summary>
    private bool _hidden = false;

    /// <summary>
    /// NOT_OWNED is listed first, so it is also the enum's default value.
    /// </summary>
    public enum ClanAchievementStatus
    {
        CLAN_ACHIEVEMENT_NOT_OWNED,
        CLAN_ACHIEVEMENT_OWNED
    };

    public ClanAchievement()
    {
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

    public string title
    {
        get
        {
            return _title;
        }
        set
        {
            _title = value;
        }
    }

    public string unachievedDescription
    {
        get
        {
            return _unachievedDescription;
        }
        set
        {
            _unachievedDescription = value;
        }
    }

    public string achievedDescription
    {
        get
        {
            return _achievedDescription;
        }
        set
        {
            _achievedDescription = value;
        }
    }

    public ClanAchievementStatus status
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

    public bool hidden
    {
        get
        {
            return _hidden;
        }
        set
        {
            _hidden = value;
        }
    }
}
