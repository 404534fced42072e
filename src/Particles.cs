using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns a set of particle systems that play together on Start and all stop after 55 seconds.
/// </summary>
public class Particles : Singleton<Particles>
{
    public ParticleSystem[] particles;

    // Start is called before the first frame update
    void Start()
    {
        Play();
    }

    public static Particles Instance
    {
        // This reads the base singleton, which finds the scene copy or creates one when none
        // exists.
        get => (Particles)Singleton<Particles>.mInstance;
        set => Singleton<Particles>.mInstance = value;
    }

    public void Stop()
    {
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Stop();
        }
    }

    public void Play()
    {
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Play();
        }

        // Each call to Play drops the earlier stop timer and starts its own, so the particles run
        // 55 seconds from the last Play.
        StopAllCoroutines();
        StartCoroutine(StopAll());
    }

    IEnumerator StopAll()
    {
        yield return new WaitForSeconds(55);
        Stop();
    }
}
