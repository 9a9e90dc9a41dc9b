/*
 * Loads a WAV file from streaming assets at startup and plays it through AudioPlayer. The file is
 * read and parsed off the main thread, the result is passed back to the main thread, and the
 * AudioClip is built from the parsed samples there.
 */
using System;
using System.Collections;
using System.IO;
using TelsaFen.MeldaVel.Client.Util;
using UniRx;
using UnityEngine;

/// <summary>
/// Test audio rx. 
/// </summary>
public class TestAudioRx : MonoBehaviour
{
    private IObservable<WAV> LoadClip(string path)
    {
        // Observable.Start runs the read on the thread pool, and ObserveOnMainThread delivers the
        // result on Unity's main thread, where AudioClip.Create and SetData are called. A missing
        // file reaches the subscriber's error handler as a FileLoadException.
        return Observable.Start(() =>
        {
            if(File.Exists(path))
            {
                byte[] fileBytes = File.ReadAllBytes(path);
                WAV file = new WAV(fileBytes);
                return file;

            }
            else
            {
                var exception = new FileLoadException("File path is wrong: " + path);
                throw exception;

            }
        }).ObserveOnMainThread();
    }

    private IEnumerator PlayClip(string path)
    {
        WWW www = new WWW(path);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Error: " + www.error);
        }
        else
        {
            AudioClip clip = www.GetAudioClip(false, false);
            AudioPlayer.Instance.Play(clip, false);
        }
    }

    private float[] ConvertByteToFloat(byte[] array)
    {
        float[] floatArr = new float[array.Length / 4];
        for (int i = 0; i < floatArr.Length; i++)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(array, i * 4, 4);
            }

            floatArr[i] = BitConverter.ToSingle(array, i * 4) / 0x80000000;
        }

        return floatArr;
    }
    
    private void Start ()
    {
        string path = Path.Combine(Application.streamingAssetsPath, "back_4.wav");
        Debug.Log("file://" + path);

        LoadClip(path)
            .Subscribe(
                (r)=>
                    {
                        // The clip is created as mono, using the WAV's sample count and frequency,
                        // and is filled from LeftChannel only, starting at sample 0.
                        AudioClip ad = AudioClip.Create("testSound", r.SampleCount, 1, r.Frequency, false, false);
                        ad.SetData(r.LeftChannel, 0);
                        AudioPlayer.Instance.Play(ad, false);
                    },
                (ex)=> { Debug.Log(ex.Message); });
    }


    private void Update ()
    {
        
    }
}
