/*
 * Keeps the Animator disabled until PlayAnimation, which enables it and restarts it. SetText
 * writes the same string to the main text and the shadow text.
 */
using UnityEngine;
using TMPro;
public class ScoreEffect : MonoBehaviour
{
    public TextMeshProUGUI normalText;
    public TextMeshProUGUI shadowText;

    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
        animator.enabled = false;
    }

    public void SetText(string t)
    {
        normalText.text = t;
        shadowText.text = t;
    }

    public void PlayAnimation()
    {
        animator.enabled = true;
        animator.Play(0);
    }
}
