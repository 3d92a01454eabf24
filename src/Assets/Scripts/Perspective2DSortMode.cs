/*
 * Makes the camera sort transparent objects by depth along its view axis, in edit mode too.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class Perspective2DSortMode : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<Camera>().transparencySortMode = TransparencySortMode.Orthographic;
    }
}
