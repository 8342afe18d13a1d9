/*
 * Declares an empty behaviour that can only be added beside a Camera.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class PlayerCamera : MonoBehaviour
{

}
