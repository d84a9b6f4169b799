/*
 * Plays this object's AudioSource after a delay, sets its volume and stops it; none of these calls
 * touches audio when Start found no AudioSource.
 */
using System.Collections;
using UnityEngine;

public class ArrowSFXControl : MonoBehaviour
{
    AudioSource bounceSFX;

    void Start()
    {
        bounceSFX = GetComponent<AudioSource>();
    }

    public void SetVolume(float volume)
    {
        if(bounceSFX != null)
        {
            bounceSFX.volume = volume;
        }
    }

    public void StartBounceSFX(float delay)
    {
        if(bounceSFX != null)
        {
            // Starting the coroutine by name lets StopBounceSFX cancel a delay that is still
            // waiting.
            StartCoroutine("StartBounceSFXCoroutine", delay);
        }
    }

    IEnumerator StartBounceSFXCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        bounceSFX.Play();
    }

    public void StopBounceSFX()
    {
        StopCoroutine("StartBounceSFXCoroutine");

        if(bounceSFX != null)
        {
            bounceSFX.Stop();
        }
    }
}
