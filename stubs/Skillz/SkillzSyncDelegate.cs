// Stand-in of the Skillz SDK (a tournament service): the delegate of a synchronous match. The
// stand-in plays no synchronous matches, so it declares none of its callbacks.

public interface SkillzSyncDelegate : SkillzMatchDelegate
{
}
