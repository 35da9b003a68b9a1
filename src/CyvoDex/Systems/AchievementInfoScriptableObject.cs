/*
 * Editor asset describing one achievement; AchievementsManager matches it to saved progress by
 * achievementID.
 */
using UnityEngine;

namespace CyvoDex.Systems
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/Achievement", order = 1)]
    public class AchievementInfoScriptableObject : ScriptableObject
    {
        public string achievementID;
        public Sprite textureSprite;
        public bool isProgressAchivement = false;
        public string debugName;
        /// <summary>
        /// Progress needed to unlock; at 0 the first increment unlocks it.
        /// </summary>
        public int amount = 0;
        public bool isHidden;
    }
}
