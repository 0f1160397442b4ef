/*
 * Declares an empty QuestsCollection class with no fields or methods.
 */
using UnityEngine;
using Zenject;

namespace Quests
{
    public class QuestsCollection
    {
        
    }
}
