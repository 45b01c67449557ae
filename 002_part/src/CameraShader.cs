/*
 * Runs each rendered frame through mat as a full-screen blit, and animates the material's "_Blend"
 * float over time. Fade starts the animation and gives a callback that runs when it ends. The
 * component disables itself in Awake, and Fade enables it. Callers reach it through the static
 * Instance.
 */
using UnityEngine;
using UnityEngine.Events;
public class CameraShader : MonoBehaviour
{
    public static CameraShader Instance { get; private set; }

    public Material mat;
    public float fadeValue;
    void Awake()
    {
        Instance = this;
        this.enabled = false;
    }

    public float speed = -0.5f;
    bool fade = true;
    private const float MaxValue = 0.98f;
    private UnityAction callBack;

    public void Fade(float s,UnityAction callBack)
    {
        fade = true;
        this.callBack = callBack;
        speed = s;
        // A positive speed fades up from 0; a zero or negative speed fades down from 0.98.
        fadeValue = speed > 0 ? 0 : MaxValue;
        this.enabled = true;
        BlendValue = fadeValue;
    }

    public float BlendValue { get => mat.GetFloat("_Blend"); set =>mat.SetFloat("_Blend", value); }


    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if (mat != null)
        {
            Graphics.Blit(src, dest, mat);
        }
    }

    private void Update()
    {
        if (fade)
        {
            // With speed 0.5 and a 0.02 s frame, the value rises by 0.01 per frame, clamped to
            // 0–1.
            fadeValue = Mathf.Clamp01(Time.deltaTime * speed + fadeValue);
            if (speed > 0)
            {
                if (fadeValue >= MaxValue)
                {
                    fade = false;
                    // Snaps to a full 1 and, unlike the fade down, leaves the component enabled.
                    fadeValue = 1;
                    if (callBack != null) callBack();
                }
            }
            else
            {
                if (fadeValue <= 0)
                {
                    fade = false;
                    fadeValue = 0;
                    this.enabled = false;
                    if (callBack != null) callBack();
                }
            }
            BlendValue = fadeValue;
        }

    }
}
