/*
 * Maps each clan role to a fixed set of permission flags. Roles are built only through
 * RoleFromType, which creates a new Role on each call with the rights for that type. ClanManager
 * uses it when parsing member role strings.
 */
using System;

public class Role
{
    public enum RoleType
    {
        Leader,       // Can manage the clan
        Coleader,     // Can manage the clan
        Elder,        // Can invite members
        Member        // Can't do anything
    };

    /// <summary>
    /// The flags are powers of two so that rights combine with |. Leader's six flags sum to 63 and
    /// Coleader's four sum to 46.
    /// </summary>
    [Flags]
    public enum Rights
    {
        NONE = 0,
        EDIT = 1,
        INVITE = 2,
        ACCEPT_MEMBER = 4,
        PROMOTE_TO_ELDER = 8,
        PROMOTE_TO_CO_LEADER = 16,
        KICK = 32
    };

    private Rights _rights;
    private RoleType _type;

    private Role(RoleType type, Rights rights)
    {
        _rights = rights;
        _type = type;
    }

    public Rights rights
    {
        get
        {
            return _rights;
        }
    }

    public RoleType type
    {
        get
        {
            return _type;
        }
    }

    public static Role RoleFromType(RoleType type)
    {
        Role role = null;
        switch (type)
        {
            case RoleType.Leader:
                role = new Role(type, Rights.EDIT | Rights.INVITE | Rights.ACCEPT_MEMBER | Rights.PROMOTE_TO_ELDER | Rights.PROMOTE_TO_CO_LEADER | Rights.KICK);
                break;
            case RoleType.Coleader:
                role = new Role(type, Rights.INVITE | Rights.ACCEPT_MEMBER | Rights.PROMOTE_TO_ELDER | Rights.KICK);
                break;
            case RoleType.Elder:
                role = new Role(type, Rights.INVITE);
                break;
            case RoleType.Member:
                role = new Role(type, Rights.NONE);
                break;
        }

        // Any value outside the four named types falls through the switch and returns null.
        return role;
    }
}
