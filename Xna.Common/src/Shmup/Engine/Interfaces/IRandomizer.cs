namespace Shmup.Engine.Interfaces
{
    /// <summary>
    /// Handed in by the caller of SimpleParticleManager.
    /// </summary>
    public interface IRandomizer
    {
        int GetRandomNumber(int min, int max);
    }
}
