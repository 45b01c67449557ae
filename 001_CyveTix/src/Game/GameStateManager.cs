/*
 * Base MonoBehaviour for a frame-driven integer state machine. Subclasses request a state with
 * SetGameState or WaitGameState, and Update switches to it once any wait has run out, calling
 * OnGameStateChanged on the switch. It then calls OnGameState and UpdateGame on every frame.
 */
using UnityEngine;

namespace CyveTix.Game
{
    public class GameStateManager : MonoBehaviour
    {
        
        private int prevState = 0;  // Game Previous State
        private int currState = 0;  // Game Current State
        private int nextState = 0;  // Game Next State

        private float waitTime = 0.0f;  // Game Wait time 

        protected void SetGameState(int state)
        {
            nextState = state;
        }

        protected int GetGameState()
        {
            return currState;
        }

        protected int GetNextState()
        {
            return nextState;
        }

        protected void WaitGameState(int state, float time)
        {
            waitTime = time;
            nextState = state;
        }

        // Game state changed
        protected virtual void OnGameStateChanged(int state)
        {
        }

        // State event
        protected virtual void OnGameState(int state)
        {
        }

        // Update game
        protected virtual void UpdateGame()
        {
        }

        void Update()
        {
            // waitTime keeps falling on every frame, even with no change pending, so
            // WaitGameState(2, 1.5f) switches about 1.5 s later. A SetGameState made in between
            // inherits whatever wait remains.
            waitTime -= Time.deltaTime;
            if(currState != nextState && waitTime <= 0.0f)
            {
                prevState = currState;
                currState = nextState;
                OnGameStateChanged(currState);
            }

            OnGameState(currState);
            UpdateGame();
        }
    }
}
