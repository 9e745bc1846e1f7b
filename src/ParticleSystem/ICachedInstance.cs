/*
 * Contract for pooled objects that can be reset and toggled active.
 */
namespace ParticleSystem
{
  public interface ICachedInstance
  {
    void Reset();
    bool Active { get; set; }
  };
}
