/*
 * Plays a background track by index, showing the matching title from bgmTitles and firing the
 * fade-in animation, so the two arrays must line up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Jukebox : MonoBehaviour
{
    public AudioClip[] bgm;
    public string[] bgmTitles;
    public AudioSource aS;
    public Animator anim;
    public Text bgmLabel;

    void Awake()
    {
        if (aS == null)
        {
            aS = GetComponent<AudioSource>();
        }
    }

    void Start()
    {

    }

    IEnumerator BeyondIrenicus()
    {
        yield return new WaitForSeconds(0.42f);
        // Any index from 0 to bgm.Length - 1.
        int rng = Random.Range(0, bgm.Length);
        PlayBGM(rng);
    }

    public void PlayBGM(int index)
    {
        bgmLabel.text = bgmTitles[index];
        anim.SetTrigger("bgmFadeIn");
        aS.clip = bgm[index];
        aS.Play();
    }
}
