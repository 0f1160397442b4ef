/*
 * Holds no state and has only an empty parameterless constructor.
 */
using Communicate;
using Zenject;

namespace Managers.Target
{
    public class EnemyTargetManager
    {
        public EnemyTargetManager()
        {
        }
    }
}
