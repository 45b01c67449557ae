/*
 * Two parameterless methods, each playing one named sound: dialog or result.
 */
using UnityEngine;

using CyveTix.Audio;


public class HeadPicture : MonoBehaviour
{
    public void PlaySoundEffect()
    {
        AudioManager.PlaySound("dialog");
    }

    public void PlaySoundEffect2()
    {
        AudioManager.PlaySound("result");
    }
}
