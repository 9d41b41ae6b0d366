namespace Xna.Common.Core.Events
{
    /// <summary>
    /// Ids of the system events; each is also the key of its event pool.
    /// </summary>
    public enum SystemEventsEnum
    {
        QuitGame = -1,
        ChangeGameState = -2,
        ChangeGameObject = -3,
        RestartGame = -4,
        PlaySFX = -5,
        PlayMusic = -6,
        PlayVFX = -7,
    }
}
