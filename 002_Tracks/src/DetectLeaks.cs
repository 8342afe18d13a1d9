using UnityEngine;
using Core.Constants;

public class DetectLeaks : MonoBehaviour
{
}
