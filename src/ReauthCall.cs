/*
 * Bundles a permission list for Facebook reauthorization through Prime31 types with the callback
 * that should request them. Each constructor fills the unused callback with a no-op, so either
 * callback can be called without a null check.
 */
using UnityEngine;
using Prime31;
using ZenrinoMGameAPI;

// Wrapper for Prime31 reauth calls.
public struct ReauthCall
{
    public string[] permissions;
    public FacebookSessionDefaultAudience defaultAudience;
    
    public System.Action<string[]> GetPermissions;
    public System.Action<string[], FacebookSessionDefaultAudience> GetPermissionsDefaultAudience;
    public ReauthCall(string[] permissions, System.Action<string[]> GetPermissions)
    {
        this.permissions = permissions;
        this.GetPermissions = GetPermissions;
        this.GetPermissionsDefaultAudience = (p, da) => { };
        // Without an explicit audience, Friends is used.
        this.defaultAudience = FacebookSessionDefaultAudience.Friends;
    }

    public ReauthCall(string[] permissions, System.Action<string[], FacebookSessionDefaultAudience> GetPermissionsDefaultAudience, FacebookSessionDefaultAudience defaultAudience)
    {
        this.permissions = permissions;
        this.GetPermissions = (p) => { };
        this.GetPermissionsDefaultAudience = GetPermissionsDefaultAudience;
        this.defaultAudience = defaultAudience;
    }
}
