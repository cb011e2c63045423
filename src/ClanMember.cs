/// <summary>
/// Holds one clan member's id, name and role as plain data, which ClanManager.GetUserClan builds
/// from each entry of the members array.
/// </summary>
public class ClanMember
{
    private string _id;
    private string _name;
    private Role _role;

    public ClanMember()
    {
        _id = null;
        _name = null;
        // role stays null when a member entry in the reply has no role key.
        _role = null;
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

    public Role role
    {
        get
        {
            return _role;
        }
        set
        {
            _role = value;
        }
    }
}
