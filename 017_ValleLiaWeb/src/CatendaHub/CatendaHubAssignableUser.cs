/*
 * Pairs an optional user with an optional team, each a CatendaHubUser, and reads their ids and
 * names through null-safe properties. Create is the only way to build one, and it never allows
 * both to be absent.
 */
using System;
using System.Text.Json.Serialization;

namespace ValleLia.Web.CatendaHub;

public class CatendaHubAssignableUser
{
    public CatendaHubUser User { get; private set; }
    public CatendaHubUser Team { get; private set; }
    public string UserId
    {
        get
        {
            return User?.Id;
        }
    }
    public string UserName
    {
        get
        {
            return User?.Name;
        }
    }
    public string TeamId
    {
        get
        {
            return Team?.Id;
        }
    }
    public string TeamName
    {
        get
        {
            return Team?.Name;
        }
    }

    public override string ToString()
    {
        if (User == null)
        {
            return $"@{TeamName}";
        }
        else if (Team == null)
        {
            return $"{UserName}";
        }
        else
        {
            return $"{UserName}@{TeamName}";
        }
    }

    private CatendaHubAssignableUser()
    {
    }

    internal static CatendaHubAssignableUser Create(CatendaHubUser user, CatendaHubUser team)
    {
        // Rejecting the both-null case ensures that ToString always has at least one side to
        // print.
        if ((user == null) && (team == null))
        {
            throw new ArgumentException();
        }
        else
        {
            return new CatendaHubAssignableUser()
            {
                User = user,
                Team = team
            };
        }
    }
}
