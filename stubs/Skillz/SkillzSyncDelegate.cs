// Stand-in of the Skillz SDK (a tournament service): the callbacks of a synchronous match. The
// stand-in plays no synchronous matches, so it never calls them.

public interface SkillzSyncDelegate : SkillzMatchDelegate
{
    void OnMatchCompleted();

    void OnDidReceiveData(byte[] value);

    void OnOpponentHasLostConnection(ulong playerId);

    void OnOpponentHasReconnected(ulong playerId);

    void OnOpponentHasLeftMatch(ulong playerId);

    void OnCurrentPlayerHasLostConnection();

    void OnCurrentPlayerHasReconnected();

    void OnCurrentPlayerHasLeftMatch();
}
