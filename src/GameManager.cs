/*
 * Holds a scene audio source reference; Start and Update do nothing.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    // オーディオ
    public AudioSource audioSource;

    void Start()
    {
    }

    void Update()
    {
    }
}
