/*
 * Implements the Skillz sync and match delegate callbacks with empty bodies. Every connection,
 * data, player and match event is received and ignored.
 */
using UnityEngine;

public class GameSyncController : MonoBehaviour, SkillzSyncDelegate, SkillzMatchDelegate
{
    public void OnCurrentPlayerHasLeftMatch()
    {
    }

    public void OnCurrentPlayerHasLostConnection()
    {
    }

    public void OnCurrentPlayerHasReconnected()
    {
    }

    public void OnDidReceiveData(byte[] value)
    {
    }

    public void OnMatchCompleted()
    {
    }

    public void OnMatchWillBegin(SkillzSDK.Match matchInfo)
    {
    }

    public void OnOpponentHasLeftMatch(ulong playerId)
    {
    }

    public void OnOpponentHasLostConnection(ulong playerId)
    {
    }

    public void OnOpponentHasReconnected(ulong playerId)
    {
    }

    public void OnSkillzWillExit()
    {
    }
}
