using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CyveTix.Game.Asset;
using CyveTix.Game.UI;
using System;

namespace CyveTix.Game.Utility
{
   /** Event for score submitting. */ 
   public delegate void GameScoreSubmit( int score );

    /** Event for game time changing */ 
    public delegate void GameTimeChanged( TimeSpan time );
    /** Event for time limit changing */ 
    public delegate void GameTimeLimit( TimeSpan limit );
}
