/*
 * Converts PlayerData and GameStats to and from JSON with Unity's JsonUtility.
 */
using System;
using UnityEngine;

public static class Json
{
    public static string PlayerDataToJson(net.galvevel.PlayerData data)
    {
        return JsonUtility.ToJson(data);
    }

    public static net.galvevel.PlayerData JsonToPlayerData(string jsonString)
    {
        // Parse errors yield an empty PlayerData instead of throwing.
        try
        {
            return JsonUtility.FromJson<net.galvevel.PlayerData>(jsonString);
        }
        catch (Exception)
        {
            return new net.galvevel.PlayerData { };
        }
    }

    public static string GameStatsToJson(net.galvevel.GameStats stats)
    {
        return JsonUtility.ToJson(stats);
    }

    public static net.galvevel.GameStats JsonToGameStats(string jsonString)
    {
        // No catch here: parse errors reach the caller.
        return JsonUtility.FromJson<net.galvevel.GameStats>(jsonString);
    }
}
