/*
 * Waits one frame after the scene starts, then loads the World scene; Path is a static string that
 * any code can set.
 */
using Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Load : MonoBehaviour
{
    public static string Path { get; set; }
    
    IEnumerator Start()
    {
        yield return null;
        Application.LoadLevel("World");
    }
}
