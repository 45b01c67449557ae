/*
 * Loads the asset named "GameKeys" from a Resources folder the first time Keys is read and caches
 * it. data holds the key strings set in that asset.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CyveTix.Game.Data
{
    [CreateAssetMenu(fileName = "GameKeys", menuName = "Game System/GameKeys")]
    [System.Serializable]
    public class GameKeys : ScriptableObject
    {
        [SerializeField]
        public List<string> data = new List<string>();

        static GameKeys keys;
        public static GameKeys Keys
        {
            get
            {
                if (keys == null)
                {
                    keys = Resources.Load<GameKeys>("GameKeys");
                }
                return keys;
            }
        }

        static GameKeys()
        {
        }
    }
}
