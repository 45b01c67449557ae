/*
 * Rotate starts a tween that moves the z rotation from 0 toward -90 over about an eighth of a
 * second, with Update driving it frame by frame.
 */
using UnityEngine;

public class RotateMark : MonoBehaviour
{
    float turn = 0;
    bool turning = false;

    public float WorldRotation
    {
        get { return transform.rotation.eulerAngles.z; }
        set { transform.rotation = Quaternion.Euler(0,0,value); }
    }

    public void Rotate()
    {
        turn = 0;
        turning = true;
    }

    private void Update()
    {
        if(turning)
        {
            turn = Mathf.Clamp01(turn + Time.deltaTime * 8);
            // Here turn is reset to 0 before the rotation is applied, so the final frame sets the
            // rotation back to 0.
            if(turn == 1)
            {
                turn = 0;
                turning = false;
            }
            WorldRotation = Mathf.Lerp(0, -90, turn);
        }
    }
}
