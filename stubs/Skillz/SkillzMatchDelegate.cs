// Stand-in of the Skillz SDK (a tournament service): the delegate told when a match begins and
// when the player leaves the service back to the game.

public interface SkillzMatchDelegate
{
    void OnMatchWillBegin(SkillzSDK.Match matchInfo);

    void OnSkillzWillExit();
}
