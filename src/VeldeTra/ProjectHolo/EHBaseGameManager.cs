/*
 * Empty virtual setup and per-tick hooks that game managers override.
 */
namespace VeldeTra.ProjectHolo
{
    public class EHBaseGameManager
    {
        public virtual void Initialize()
        {

        }

        public virtual void TickManager()
        {

        }

    }
}
