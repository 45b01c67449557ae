using UnityEngine;
using CyveTix.Game.Data;

namespace CyveTix.Game.Utility
{
    /** Event for score being updated */ 
    public interface IGameScoreListener
    {
        /// <summary>
        /// Receives the score id and its new integer value.
        /// </summary>
        void ScoreUpdated(string id, int score);
    }

}
