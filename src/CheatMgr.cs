/*
 * Holds cheat state; Outfit.IsUnlocked treats every outfit as unlocked while allUnlocked is set.
 */
using UnityEngine;

public class CheatMgr : MonoBehaviour
{
    public int numCheatTouches;
    private float cheatTimer;
    public static DefaultHandler OnCheatUnlock;
    public static bool allUnlocked;
}
