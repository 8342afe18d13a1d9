/*
 * Declares an empty Unity component; attaching it adds no behavior.
 */
using UnityEngine;

public class DetectLeaks : MonoBehaviour
{
}
