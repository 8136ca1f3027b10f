/*
 * Declares a MonoBehaviour with empty Start and Update hooks.
 */
using UnityEngine;

public class GUIViewer : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
